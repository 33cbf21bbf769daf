namespace ArenaInstaller.ViewModel
{
    /// <summary>
    /// Profiles preselect features. Custom is the profile CopyBundleFeaturesToFeatureTree builds
    /// its tree from.
    /// </summary>
    public enum ProfileType
    {
        /// <summary>
        /// A basic setup for ARENA users(rt,viewer and links only)
        /// </summary>
        CameraUser,
        /// <summary>
        /// A extended setup for ARENA developers(full ARENA set as default)
        /// </summary>
        Developer,
        /// <summary>
        /// A custom profile is a already selected profile a custom feature selection adjustment.
        /// </summary>
        Custom,
        /// <summary>
        /// A empty profile. ARENA is much in the process of loading
        /// </summary>
        Empty
    }
}
