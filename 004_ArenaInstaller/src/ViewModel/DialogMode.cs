namespace ArenaInstaller.ViewModel
{
    /// <summary>
    /// The wizard mode, chosen by comparing installed and bundled state. Each value's comment gives
    /// its current and target state.
    /// </summary>
    public enum DialogMode
    {
        /// <summary>
        /// Represents the install state. Current is absent, target is present.
        /// </summary>
        FreshInstall,

        /// <summary>
        /// Represents the modify repair state. Current is present, target is present.
        /// </summary>
        ModifyRepair,

        /// <summary>
        /// Represents the downgrade state. Current is present, target is an older verison and target is present.
        /// </summary>
        Downgrade,

        /// <summary>
        /// Represents the upgrade state. Current is present, target is an newer version and target is present.
        /// </summary>
        Upgrade,

        /// <summary>
        /// Represents the uninstall state. Current is present and target is absent.
        /// </summary>
        Uninstall,
    }
}
