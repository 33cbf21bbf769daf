/*
 * Runs the compressed-image example program against a one-frame camera and checks what it prints
 * and saves. WriteScene writes a random grey image as a binary PGM that the camera entries point
 * to and returns its pixels, so the saved PNG and the raw QOI file can both be decoded and
 * compared with them.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Sdcb.SimdCodecs.Abstractions;
using Sdcb.SimdCodecs.Png;
using Sdcb.SimdCodecs.Qoi;

namespace ProgramTests
{
    public class CompressedImageTests
    {
        const string Program = "Cs_Acquisition_CompressedImageHandling";

        static string Camera(string serial, bool qoi) =>
            $"<Camera Model=\"Mono\" Serial=\"{serial}\" Ip=\"169.254.0.{serial.Length}\" Image=\"scene.pgm\" Qoi=\"{(qoi ? "true" : "false")}\" />";

        static byte[] WriteScene(ProgramRun run, int width, int height)
        {
            byte[] pixels = new byte[width * height];
            // A fixed seed gives the same pixels on every run.
            new Random(7).NextBytes(pixels);
            File.WriteAllBytes(run.Path("scene.pgm"), Encoding.ASCII.GetBytes($"P5 {width} {height} 255\n").Concat(pixels).ToArray());
            return pixels;
        }

        static string SavedFile(string output, string what) =>
            Regex.Match(output, "Save " + what + " to (\\S+)").Groups[1].Value;

        [Fact]
        public void GrabsOneQoiFrameAndSavesItRawAndAsPng()
        {
            using ProgramRun run = new ProgramRun();
            byte[] scene = WriteScene(run, 40, 30);
            run.WriteCameras(Camera("700001", true));

            // One blank line is enough when the single camera is selected automatically.
            string output = run.Run(Program, "\n");

            Assert.Contains("Automatically selecting this device", output);
            Assert.Contains("Example complete", output);
            byte[] png = File.ReadAllBytes(run.Path(SavedFile(output, "decompressed QOI image")));
            Assert.True(PngImageDecoder.TryReadInfo(png, out ImageInfo info));
            Assert.Equal((40, 30), (info.Width, info.Height));
            byte[] decoded = new byte[40 * 30];
            Assert.True(PngImageDecoder.TryDecodeInto(png, decoded, 40, PixelFormat.Gray8, DecodeOptions.Default, default));
            Assert.Equal(scene, decoded);

            byte[] raw = File.ReadAllBytes(run.Path(SavedFile(output, "compressed image")));
            byte[] fromRaw = new byte[40 * 30];
            QoiDecoder.DecodeTo(raw, fromRaw, PixelFormat.Gray8, 0);
            Assert.Equal(scene, fromRaw);
        }

        [Fact]
        public void RejectsBadSelectionsAndStopsWithoutQoiOrCamera()
        {
            using ProgramRun run = new ProgramRun();
            WriteScene(run, 8, 8);
            run.WriteCameras(Camera("700001", false), Camera("700002", true));

            // "text" is not a number, 0 and 3 fall outside 1-2 and each print "Invalid device
            // selected", then 1 picks 700001, which has no QOI format.
            string output = run.Run(Program, "text\n0\n3\n1\n");

            Assert.Contains("Make selection (1-2)", output);
            Assert.Contains("Invalid input. Please enter a number.", output);
            Assert.Equal(2, Regex.Matches(output, "Invalid device selected").Count);
            Assert.Contains("QOI_Mono8 is not available", output);
            Assert.DoesNotContain("Set pixel format", output);
            // Stopping before the pixel format is set leaves nothing beside the two inputs;
            // sorting makes the file system's listing order irrelevant.
            Assert.Equal(new[] { "cameras.xml", "scene.pgm" }, Directory.GetFileSystemEntries(run.Folder).Select(Path.GetFileName).Order());

            // An empty list makes the program stop with "No camera connected".
            run.WriteCameras();
            Assert.Contains("No camera connected", run.Run(Program, "\n"));
        }
    }
}
