namespace ArenaInstaller.View
{
    /// <summary>
    /// Defines the original installation images
    /// </summary>
    public enum BackgroundImages
    {
        /// <summary>
        /// Colour choices for the wizard background image.
        /// </summary>
        Blue,
        Green,
        Red,
        Dark_Grey
    }
}
