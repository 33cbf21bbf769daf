using System;

namespace ArenaInstaller
{
    /// <summary>
    /// The operating system's bitness, which picks the .x64 or .x86 packages and features.
    /// </summary>
    public static class Wow
    {
        public static bool Is64BitOperatingSystem => Environment.Is64BitOperatingSystem;
    }
}
