/*
 * Runs the event-camera heat-map example on events read from a CSV file and checks the JPEG it
 * saves and the messages it prints. One test decodes the image and samples pixels inside three
 * event blocks and one empty spot; the others check that a failed save and a camera without events
 * are reported and stop the program before it completes.
 */
using System.IO;
using System.Text;
using Sdcb.SimdCodecs.Jpeg;

namespace ProgramTests
{
    public class HeatMapTests
    {
        const string Program = "Cs_EVS_XYTP_Frame_HeatMap";
        const string EventCamera = "<Camera Model=\"Event\" Serial=\"700002\" Ip=\"169.254.0.2\" Events=\"events.csv\" Width=\"64\" Height=\"48\" />";

        // Events fill an 8 x 8 block at (left, top), all at the time t.
        static void AddBlock(StringBuilder events, int left, int top, int t)
        {
            // Each line reads "x,y,t,1", giving 64 events per block.
            for (int y = top; y < top + 8; y++)
                for (int x = left; x < left + 8; x++)
                    events.AppendLine($"{x},{y},{t},1");
        }

        [Fact]
        public void DrawsEarliestEventsBlueAndLatestRedOnBlack()
        {
            using ProgramRun run = new ProgramRun();
            StringBuilder events = new StringBuilder();
            // Three blocks at times 100, 300 and 500 give 3 × 64 = 192 events, the count the
            // program must report.
            AddBlock(events, 8, 8, 100);
            AddBlock(events, 32, 16, 300);
            AddBlock(events, 48, 32, 500);
            File.WriteAllText(run.Path("events.csv"), events.ToString());
            run.WriteCameras(EventCamera);

            string output = run.Run(Program, "\n");

            Assert.Contains("Number of valid event pixel is: 192", output);
            Assert.Contains("Example complete", output);
            byte[] jpeg = File.ReadAllBytes(run.Path("Cs_EVS_XYTP_Frame_HeatMap/Cs_EVS_XYTP_Frame_HeatMap.jpg"));
            JpegInfo info = JpegDecoder.ReadInfo(jpeg);
            Assert.Equal((64, 48), (info.Width, info.Height));
            byte[] rgba = new byte[64 * 48 * 4];
            // Rgba32 rows are 64 × 4 bytes wide; Pixel reads red, green and blue at offset (y × 64
            // + x) × 4 and skips alpha.
            JpegDecoder.DecodeTo(jpeg, rgba, 64 * 4, JpegPixelFormat.Rgba32, JpegScale.Full);
            (int, int, int) Pixel(int x, int y) => (rgba[(y * 64 + x) * 4], rgba[(y * 64 + x) * 4 + 1], rgba[(y * 64 + x) * 4 + 2]);

            // (11, 11) lies in the earliest block at (8, 8), (35, 19) in the middle one at (32,
            // 16), (51, 35) in the latest at (48, 32), and (27, 35) in no block, so it must stay
            // black.
            AssertNear((0, 0, 255), Pixel(11, 11));
            AssertNear((0, 255, 0), Pixel(35, 19));
            AssertNear((255, 0, 0), Pixel(51, 35));
            AssertNear((0, 0, 0), Pixel(27, 35));
        }

        static void AssertNear((int R, int G, int B) expected, (int R, int G, int B) actual)
        {
            // Each channel may stray by up to 39, since JPEG compression shifts pixel values.
            Assert.True(System.Math.Abs(expected.R - actual.R) < 40 && System.Math.Abs(expected.G - actual.G) < 40 && System.Math.Abs(expected.B - actual.B) < 40,
                $"expected about {expected}, found {actual}");
        }

        [Fact]
        public void ReportsAnImageThatCannotBeSaved()
        {
            using ProgramRun run = new ProgramRun();
            File.WriteAllText(run.Path("events.csv"), "1,1,100,1\n");
            run.WriteCameras(EventCamera);
            // A file stands where the heat map's folder goes.
            File.WriteAllText(run.Path("Cs_EVS_XYTP_Frame_HeatMap"), "");

            string output = run.Run(Program, "\n");

            // The failed save must surface as a reported exception, not as completion.
            Assert.Contains("Exception thrown:", output);
            Assert.DoesNotContain("Example complete", output);
        }

        [Fact]
        public void ReportsACameraWithoutEvents()
        {
            using ProgramRun run = new ProgramRun();
            run.WriteCameras("<Camera Model=\"Mono\" Serial=\"700001\" Ip=\"169.254.0.1\" Width=\"8\" Height=\"8\" />");

            string output = run.Run(Program, "\n");

            Assert.Contains("Connected camera does not support any EventFormats", output);
            Assert.Contains("Exception thrown: Node EventFormat is not implemented", output);
            Assert.DoesNotContain("Example complete", output);
            // The program stops before creating its output folder.
            Assert.False(Directory.Exists(run.Path("Cs_EVS_XYTP_Frame_HeatMap")));
        }
    }
}
