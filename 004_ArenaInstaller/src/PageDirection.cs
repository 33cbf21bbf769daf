/*
 * Tells which way a page change moves through the installer pages.
 */
namespace ArenaInstaller
{
    public enum PageDirection
    {
        Forward,
        Backward
    }
}
