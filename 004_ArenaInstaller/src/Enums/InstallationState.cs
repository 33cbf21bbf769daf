namespace ArenaInstaller.Enums
{
    /// <summary>
    /// Represents the internal progress state of the manual BA
    /// </summary>
    public enum InstallationState
    {
        /// <summary>
        /// Listed in phase order, ending in Applied or Failed.
        /// </summary>
        Initializing,
        Detecting,
        Waiting,
        Planning,
        Applying,
        Applied,
        Failed
    }
};
