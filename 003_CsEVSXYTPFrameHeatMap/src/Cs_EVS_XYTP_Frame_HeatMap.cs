using System;
using System.Collections.Generic;
using System.Linq;
using ArenaNET;
using SaveNET;

namespace Cs_EVS_XYTP_Frame_HeatMap
{
    internal class Cs_EVS_XYTP_Frame_HeatMap
    {
        private const string TAB1 = "  ";
        private const string TAB2 = "    ";

        // Timeout for grabbing an image in ms
        private const uint TIMEOUT = 2000;
        // PixelFormat_XYPT_Frame_Float's pixel format size
        private const int SRC_PIXELFORMAT_SIZE = 16;
        // File name of the converted heatmap
        private const string FILE_NAME = "Cs_EVS_XYTP_Frame_HeatMap/Cs_EVS_XYTP_Frame_HeatMap.jpg";
        static ArenaNET.EPfncFormat PIXEL_FORMAT = ArenaNET.EPfncFormat.PfncFormat_BGR8;

        private static void CreateHeatMapAndSaveImage(IImage image, string filename)
        {
            uint width = image.Width;
            uint height = image.Height;

            // Count the number of valid x,y locations from the locations buffers
            int validPixelCount = (int)(image.SizeFilled / (image.BitsPerPixel / 8U));
            Console.WriteLine("{0}Number of valid event pixel is: {1}", TAB2, validPixelCount);

            // Create buffer for storing heatmap image
            byte[] data = image.DataArray;
            uint bits_per_pixel = Arena.GetBitsPerPixel((UInt64)PIXEL_FORMAT);
            int bytes_per_pixel = (int)bits_per_pixel / 8;
            // Pixels with no event keep the default value 0, so they stay black in the heatmap.
            byte[] dataHeatmap = new byte[width * height * bytes_per_pixel];

            // Iterate over valid pixels and find the minimum and maximum timestamp
            float minTimestamp = float.MaxValue;
            float maxTimestamp = float.MinValue;
            for (int i = 0; i < validPixelCount; i++)
            {
                // Each XYPT record is 16 bytes: x, y and timestamp are 4-byte floats at offsets 0,
                // 4 and 8. Only the timestamp is read here to find the range before any colour is
                // chosen.
                float timestamp = BitConverter.ToSingle(data, (i * SRC_PIXELFORMAT_SIZE) + 8);
                minTimestamp = Math.Min(minTimestamp, timestamp);
                maxTimestamp = Math.Max(maxTimestamp, timestamp);
            }

            // Calculate timestamp thresholds
            double timeDiff = maxTimestamp - minTimestamp;
            // The timestamp range is split into four equal bands. Example: min 100 and max 500
            // give thresholds of 200, 300 and 400, plus 500.
            double threshold1 = minTimestamp + 1.0 * timeDiff / 4;
            double threshold2 = minTimestamp + 2.0 * timeDiff / 4;
            double threshold3 = minTimestamp + 3.0 * timeDiff / 4;
            double threshold4 = maxTimestamp;

            // Iterate over valid pixels and populate the heatmap buffer
            for (int i = 0; i < validPixelCount; i++)
            {
                int x = (int)BitConverter.ToSingle(data, (i * SRC_PIXELFORMAT_SIZE) + 0);
                int y = (int)BitConverter.ToSingle(data, (i * SRC_PIXELFORMAT_SIZE) + 4);
                float timestamp = BitConverter.ToSingle(data, (i * SRC_PIXELFORMAT_SIZE) + 8);

                double red, green, blue;
                // The color map is:
                // timestamp = min -> blue
                // timestamp = thres1 -> green
                // timestamp = thres2 -> cyan
                // timestamp = thres3 -> red
                // timestamp = thres4 -> magenta
                if (timestamp <= threshold1)
                {
                    // With all events at one timestamp, timeDiff is 0 and every event is drawn
                    // blue, as the earliest.
                    double ratio = timeDiff > 0 ? (timestamp - minTimestamp) / (threshold1 - minTimestamp) : 0;
                    red = 0;
                    green = 255 * ratio;
                    blue = 255;
                }
                else if (timestamp <= threshold2)
                {
                    double ratio = (timestamp - threshold1) / (threshold2 - threshold1);
                    red = 0;
                    green = 255;
                    blue = 255 - 255 * ratio;
                } else if (timestamp <= threshold3)
                {
                    double ratio = (timestamp - threshold2) / (threshold3 - threshold2);
                    red = 255 * ratio;
                    green = 255;
                    blue = 0;
                } else if (timestamp <= threshold4)
                {
                    double ratio = (timestamp - threshold3) / (threshold4 - threshold3);
                    red = 255;
                    green = 255 - 255 * ratio;
                    blue = 0;
                }
                else {
                    red = 255;
                    green = 0;
                    blue = 0;
                }

                // Populate heatmap buffer
                uint offset = (uint)(((y * width) + x) * bytes_per_pixel);
                // BGR8 stores blue first, so blue, green and red go to offsets 0, 1 and 2.
                dataHeatmap[offset] = (byte)blue;
                dataHeatmap[offset + 1] = (byte)green;
                dataHeatmap[offset + 2] = (byte)red;
            }

            Console.WriteLine("{0}Create BGR heatmap from XYPT Frame", TAB2);
            // Create heatmap image
            IImage imageHeatmap = ImageFactory.Create(dataHeatmap, width, height, PIXEL_FORMAT);

            // Prepare heatmap image parameters in ImageParams instance
            ImageParams imageParams = new ImageParams(width, height, bits_per_pixel);

            // Prepare the filepathname in ImageWriter instance
            ImageWriter writer = new ImageWriter(imageParams, FILE_NAME);

            // Save heatmap image
            writer.Save(imageHeatmap.DataArray);

            Console.WriteLine("{0}Save heatmap image as jpg to {1}", TAB2,
                writer.GetLastFileName());
            return;
        }

        private static void AcquireAndSaveImage(IDevice device)
        {
            // The initial AcquisitionMode is read before the try block, so the catch path can
            // still restore it.
            IEnumeration enumAcquisitionMode = (IEnumeration)device.NodeMap.GetNode("AcquisitionMode");
            String acquisitionModeInitialSymbolic = enumAcquisitionMode.Entry.Symbolic;
            Console.WriteLine("{0}Set acquisition mode to 'Continuous'", TAB1);
            enumAcquisitionMode.FromString("Continuous");

            Console.WriteLine("{0}Set buffer handling mode to 'NewestOnly'", TAB1);
            // NewestOnly lets GetImage return the most recent buffer instead of an older queued
            // one.
            IEnumeration enumBufferHandlingMode = (IEnumeration)device.TLStreamNodeMap.GetNode("StreamBufferHandlingMode");
            enumBufferHandlingMode.FromString("NewestOnly");

            try
            {
                IEnumeration enumEventFormat = (IEnumeration)device.NodeMap.GetNode("EventFormat");
                // Each initial value is captured just before it is changed, so it can be restored
                // after the stream stops.
                String eventFormatInitialSymbolic = enumEventFormat.Entry.Symbolic;
                Console.WriteLine("{0}Set Event Format to EVT3.0", TAB1);
                // This is the first EVS-specific node access. If the camera has no event support,
                // the exception raised here reaches the "not implemented" check in the catch
                // block.
                enumEventFormat.FromString("EVT3_0");

                Console.WriteLine("{0}Set Camera Event Rate to 10 Mev/s", TAB1);
                IBoolean boolErcEnable = (IBoolean)device.NodeMap.GetNode("ErcEnable");
                Boolean boolErcEnableInitialValue = boolErcEnable.Value;
                boolErcEnable.Value = true;
                IFloat floatErcRateLimit = (IFloat)device.NodeMap.GetNode("ErcRateLimit");
                double floatErcRateLimitInitialValue = floatErcRateLimit.Value;
                floatErcRateLimit.Value = 10.0; // 10 Mev/s

                Console.WriteLine("{0}Set EVS output format to XYTPFrame", TAB1);
                IEnumeration streamEvsOutputFormat = (IEnumeration)device.TLStreamNodeMap.GetNode("StreamEvsOutputFormat");
                // StreamEvsOutputFormat is a transport-stream node and is set before StartStream.
                // It decides that buffers come as XYTP frames, which is the layout
                // CreateHeatMapAndSaveImage parses.
                streamEvsOutputFormat.FromString("XYTPFrame");

                Console.WriteLine("{0}Start stream", TAB1);
                device.StartStream();
                Console.WriteLine("{0}Get one image", TAB2);
                // This waits at most TIMEOUT (2000 ms) for a buffer.
                IImage image = device.GetImage(TIMEOUT);

                if (image.IsIncomplete)
                {
                    Console.WriteLine("{0}Image {1} is incomplete.", TAB2, image.FrameId);
                }
                else
                {
                    // Create heatmap image and save to file
                    CreateHeatMapAndSaveImage(image, FILE_NAME);
                }

                // Requeue the buffer
                device.RequeueBuffer(image);

                Console.WriteLine("{0}Stop stream", TAB1);
                device.StopStream();

                // Revert the camera event rate limit to the initial value
                floatErcRateLimit.Value = floatErcRateLimitInitialValue;

                // Restore the camera event rate control enable to the initial value
                boolErcEnable.Value = boolErcEnableInitialValue;

                // Restore the event format to the initial value
                enumEventFormat.FromString(eventFormatInitialSymbolic);

                // Restore acquisition mode initial value
                enumAcquisitionMode.FromString(acquisitionModeInitialSymbolic);
            }
            catch (System.Exception exception)
            {
                // Only exceptions whose message contains "not implemented" restore the acquisition
                // mode here, as the stream has not started yet. Every exception is rethrown to
                // Main, which destroys the device.
                if (exception.Message.Contains("not implemented"))
                {
                    // Restore acquisition mode initial value
                    enumAcquisitionMode.FromString(acquisitionModeInitialSymbolic);
                    // Console message
                    Console.WriteLine("{0}\nConnected camera does not support any EventFormats\n", TAB1);
                }
                throw;
            }
        }

        private static IDeviceInfo SelectDevice(List<IDeviceInfo> deviceInfos)
        {
            // Main returns before this call when no device is found, so the list always holds at
            // least one entry here.
            if (deviceInfos.Count == 1)
            {
                Console.WriteLine("{0}Only one device detected: {1} {2} {3}.",
                    TAB1, deviceInfos[0].ModelName, deviceInfos[0].SerialNumber, deviceInfos[0].IpAddressStr);
                Console.WriteLine("{0}Automatically selecting this device.", TAB1);
                return deviceInfos[0];
            }
            else
            {
                Console.WriteLine("{0}Select device:", TAB1);
                for (int i = 0; i < deviceInfos.Count; i++)
                {
                    Console.WriteLine("{0}{1}. {2} {3} {4}",
                        TAB2, (i + 1), deviceInfos[i].ModelName, deviceInfos[i].SerialNumber, deviceInfos[i].IpAddressStr);
                }
                // 0 means no valid choice yet. Every rejected input resets selection to 0 so that
                // the loop repeats.
                int selection = 0;
                do
                {
                    Console.Write("{0}Make selection (1-{1}): ", TAB1, deviceInfos.Count);
                    if (!int.TryParse(Console.ReadLine(), out selection))
                    {
                        Console.WriteLine("{0}Invalid input. Please enter a number.", TAB1);
                        selection = 0;
                    }
                    else if (selection <= 0 || selection > deviceInfos.Count)
                    {
                        Console.WriteLine("{0}Invalid device selected. Please select a device in the range (1-{1}).", TAB1, deviceInfos.Count);
                        selection = 0;
                    }
                }
                while (selection == 0);

                // The menu shows numbers starting at 1, so the list index is selection - 1.
                return deviceInfos[selection - 1];
            }
        }

        private static void Main(string[] args)
        {
            Console.WriteLine("Cs_EVS_XYTP_Frame_HeatMap");

            ISystem system = null;
            IDevice device = null;
            try
            {
                system = Arena.OpenSystem();
                // This waits up to 100 ms for devices to be discovered before the list is read.
                system.UpdateDevices(100);
                if (system.Devices.Count == 0)
                {
                    Console.WriteLine("\nNo camera connected\nPress enter to complete");
                    Console.Read();
                    return;
                }

                IDeviceInfo selectedDeviceInfo = SelectDevice(system.Devices);

                device = system.CreateDevice(selectedDeviceInfo);

                Console.WriteLine("Commence example\n");

                AcquireAndSaveImage(device);

                Console.WriteLine("\nExample complete");
            }
            catch (Exception e)
            {
                Console.WriteLine("Exception thrown: {0}", e.Message);
            }
            finally
            {
                // The device is destroyed before the system is closed, also after an error or
                // when no camera is found.
                if (device != null)
                    system.DestroyDevice(device);
                if (system != null)
                    Arena.CloseSystem(system);
            }

            Console.WriteLine("Press enter to complete");
            Console.Read();
        }
    }
}
