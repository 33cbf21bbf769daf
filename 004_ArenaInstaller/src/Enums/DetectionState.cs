namespace ArenaInstaller.Enums
{
    /// <summary>
    /// The current detection state of ARENA
    /// </summary>
    public enum DetectionState
    {
        /// <summary>
        /// Absent, present, or a newer version already installed.
        /// </summary>
        Absent,
        Present,
        Newer
    }
}
