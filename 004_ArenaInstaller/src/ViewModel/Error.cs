namespace ArenaInstaller.ViewModel
{
    // Error codes from WinError.h
    public enum Error
    {
        /// <summary>
        /// The value must equal the Windows code, so do not renumber it.
        /// </summary>
        UserCancelled = 1223,                   // The operation was canceled by the user.
    }
}
