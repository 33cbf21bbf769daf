/*
 * Sets up a fresh temporary folder per instance, lets a test write the camera file into it, then
 * runs the example there and returns what it printed; Dispose removes the folder and everything in
 * it. WriteCameras should come before Run, because Run only points ARENA_CAMERAS at the file and
 * does not create it.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace ProgramTests
{
    /// <summary>
    /// Runs a built example as its own process in a new temporary folder, with ARENA_CAMERAS set
    /// to a camera file there and the given text on standard input.
    /// </summary>
    public sealed class ProgramRun : IDisposable
    {
        public ProgramRun()
        {
            Folder = Directory.CreateTempSubdirectory("arena-").FullName;
        }

        public string Folder { get; }

        public string Path(string name) => System.IO.Path.Combine(Folder, name);

        public void WriteCameras(params string[] cameras)
        {
            // The camera fragments are joined with no separator inside one root; with no arguments
            // the file is "<Cameras></Cameras>".
            File.WriteAllText(Path("cameras.xml"), "<Cameras>" + string.Concat(cameras) + "</Cameras>");
        }

        public string Run(string program, string input = "")
        {
            ProcessStartInfo start = new ProcessStartInfo("dotnet", System.IO.Path.Combine(AppContext.BaseDirectory, program + ".dll"))
            {
                WorkingDirectory = Folder,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                UseShellExecute = false
            };
            start.Environment["ARENA_CAMERAS"] = Path("cameras.xml");
            using (Process process = Process.Start(start))
            {
                process.StandardInput.Write(input);
                // Closing standard input ends the input, so a program that reads to the end does
                // not wait forever.
                process.StandardInput.Close();
                // Output is read to the end before waiting, so a full output pipe cannot stall the
                // child while this side waits for it to exit.
                string output = process.StandardOutput.ReadToEnd();
                // The 60000 ms timeout is one minute; a program still running then fails the test.
                Assert.True(process.WaitForExit(60000), "the program did not end");
                return output;
            }
        }

        public void Dispose() => Directory.Delete(Folder, true);
    }
}
