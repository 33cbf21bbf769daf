/*
 * Opens the Arena system, picks one camera and captures a single QOI_Mono8 compressed frame from
 * it. AcquireImages first checks that the camera offers QOI_Mono8 and remembers the current pixel
 * format. It then switches to QOI_Mono8, enables packet-size negotiation and packet resend, and
 * starts the stream. The one buffer it grabs goes first to saveRAWInputImage and then to
 * processAndSaveDecompressedImage, and is requeued only after both have used it. The stream is
 * then stopped and the old format restored. Any exception raised in Main is caught and its message
 * printed, and the program always waits for Enter before exiting.
 */
using ArenaNET;
using SaveNET;
using System;
using System.Collections.Generic;
using System.IO;

namespace Cs_Acquisition_CompressedImageHandling
{
    class Cs_Acquisition_CompressedImageHandling
    {
        // Tabs for output
        const string TAB1 = "  ";
        const string TAB2 = "    ";

        // Length of time to wait for a buffer (in ms).
        const uint TIMEOUT = 2000;

        // Path, file name for saving compressed image as a RAW file.
        const string RAW_FILE_PATH = "Images\\Cs_Acquisition_CompressedImageHandling";
        const string RAW_FILE_NAME = "CompressedImage.raw";
        /// <summary>
        /// Built at compile time from the two constants above, giving the RAW path inside the
        /// Images subfolder; the PNG name below is built the same way inside that folder.
        /// </summary>
        const string RAW_FULL_FILE_NAME = RAW_FILE_PATH + "\\" + RAW_FILE_NAME;

        // File name for saving the decompressed image as a PNG file.
        const string PNG_FILE_NAME = RAW_FILE_PATH + "\\DecompressedImage.png";

        /// <summary>
        /// This function saves a compressed image to a RAW file.
        /// </summary>
        static void saveRAWInputImage(ICompressedImage compressedImage)
        {
            Console.Write("{0}Save compressed image to ", TAB2);
            // The array is sized from SizeFilled, so the loop copies only the filled part of
            // DataArray and the RAW file holds exactly the compressed bytes.
            byte[] data = new byte[compressedImage.SizeFilled];

            byte[] dataArray = compressedImage.DataArray;
            for (int i = 0; i < data.Length; i++)
            {
                data[i] = dataArray[i];
            }

            // Directory.CreateDirectory also creates any missing parent folders, so both Images
            // and its subfolder exist before either file is written.
            if (!Directory.Exists(RAW_FILE_PATH))
            {
                Directory.CreateDirectory(RAW_FILE_PATH);
            }

            ImageWriter.SaveRawData(RAW_FULL_FILE_NAME, data, (UInt32)data.Length);

            Console.WriteLine("{0}", RAW_FULL_FILE_NAME);
        }

        /// <summary>
        /// This function decompresses a QOI compressed image to a Mono8 image and saves it to a PNG file.
        /// </summary>
        static void processAndSaveDecompressedImage(ICompressedImage compressedImage)
        {
            Console.WriteLine("{0}Decompress to Mono8", TAB2);
            // The decompressed image is a separate IImage that this method releases with
            // ImageFactory.Destroy at its end. The compressed buffer stays with the caller, which
            // requeues it.
            IImage imgDecompressed = ImageFactory.DecompressImage(compressedImage);
            
            Console.WriteLine("{0}Mono8 image size: {1} bytes", TAB2, imgDecompressed.SizeFilled);
                
            Console.Write("{0}Save decompressed QOI image to ", TAB2);
            // Width, height and bits per pixel come from the decompressed image, so the PNG
            // matches its layout.
            ImageParams imgParams = new ImageParams(imgDecompressed.Width, imgDecompressed.Height, imgDecompressed.BitsPerPixel, true);
            ImageWriter imgWriter = new ImageWriter(imgParams, PNG_FILE_NAME);
            imgWriter.SetPng(".png", 0, false);
            imgWriter.Save(imgDecompressed.DataArray, true);
            Console.WriteLine("{0}", PNG_FILE_NAME);
            ImageFactory.Destroy(imgDecompressed);
        }

        /// <summary>
        /// This function acquires compressed images in QOI format.
        /// </summary>
        static void AcquireImages(IDevice device)
        {
            // Get pixel format node
            IEnumeration pixelFormatNode = (IEnumeration)device.NodeMap.GetNode("PixelFormat");
            
            // Check available entries for pixel format, make sure QOI_Mono8 is available
            List<IEnumEntry> entries = pixelFormatNode.Entries;
            // The scan stops at the first entry that is both available and named QOI_Mono8;
            // entries that are listed but unavailable are skipped.
            bool isAvailable = false;
            for (int i = 0; i < entries.Count; i++)
            {
                IEnumEntry entry = entries[i];
                if (entry.IsAvailable)
                {
                    if (entry.Symbolic == "QOI_Mono8")
                    {
                        isAvailable = true;
                        break;
                    }
                }
            }


            // Returning here happens before any node is changed or the stream is started, so the
            // camera keeps its settings.
            if (!isAvailable)
            {
                Console.WriteLine("{0}QOI_Mono8 is not available in the PixelFormat enumeration for this camera.", TAB1);
                return;
            }

            // The current format is read before it is overwritten, so it can be restored by name
            // at the end.
            string initPixelFormatSymbolic = pixelFormatNode.Entry.Symbolic;

            // Set QOI_Mono8 pixel format
            Console.WriteLine("{0}Set pixel format to 'QOI_Mono8'", TAB1);
            pixelFormatNode.Symbolic = "QOI_Mono8";

            // Enable stream packet size negotiation and packet resend
            Console.WriteLine("{0}Enable stream to auto negotiate packet size", TAB1);
            IBoolean autoPacketNode = (IBoolean)device.TLStreamNodeMap.GetNode("StreamAutoNegotiatePacketSize");
            autoPacketNode.Value = true;

            Console.WriteLine("{0}Enable stream packet resend", TAB1);
            IBoolean packetResendNode = (IBoolean)device.TLStreamNodeMap.GetNode("StreamPacketResendEnable");
            packetResendNode.Value = true;

            // Start stream
            Console.WriteLine("{0}Start stream", TAB1);
            device.StartStream();

            // Get compressed image
            Console.WriteLine("{0}Getting compressed image", TAB2);
            // Waits up to TIMEOUT (2000 ms) for one compressed buffer.
            ICompressedImage compressedImage = device.GetCompressedImage(TIMEOUT);

            // Report the compressed image size
            Console.WriteLine("{0}QOI_Mono8 compressed image size: {1} bytes", TAB2, compressedImage.SizeFilled);
            // Both helpers read the same buffer, so they must run before RequeueBuffer hands it
            // back to the device.
            saveRAWInputImage(compressedImage);
            processAndSaveDecompressedImage(compressedImage);

            // Requeue buffer
            Console.WriteLine("{0}Requeue buffer", TAB2);
            device.RequeueBuffer(compressedImage);

            // Stop stream
            Console.WriteLine("{0}Stop stream", TAB1);
            device.StopStream();

            // Restored after StopStream, so the format is changed back only once the stream is no
            // longer running.
            pixelFormatNode.FromString(initPixelFormatSymbolic);
        }

        /// <summary>
        /// Main calls this only with a non-empty list, so index 0 always exists. Several devices
        /// give a 1-based menu; for example, with three devices an input of 3 returns
        /// deviceInfos[2], while 0 or 4 is rejected and the prompt repeats.
        /// </summary>
        static IDeviceInfo SelectDevice(List<IDeviceInfo> deviceInfos)
        {
            if (deviceInfos.Count == 1)
            {
                Console.WriteLine("{0}Only one device detected: {1} {2} {3}.", TAB1, deviceInfos[0].ModelName, deviceInfos[0].SerialNumber, deviceInfos[0].IpAddressStr);
                Console.WriteLine("{0}Automatically selecting this device.", TAB1);
                return deviceInfos[0];
            }

            Console.WriteLine("{0}Select device:", TAB1);

            for (int i = 0; i < deviceInfos.Count; i++)
            {
                Console.WriteLine("{0}{1}. {2} {3} {4}", TAB2, i + 1, deviceInfos[i].ModelName, deviceInfos[i].SerialNumber, deviceInfos[i].IpAddressStr);
            }

            // Zero marks that no valid choice has been made yet and keeps the loop running.
            int choice = 0;
            while (choice == 0)
            {
                Console.Write("{0}Make selection (1-{1}): ", TAB1, deviceInfos.Count);

                // Text that is not a number, such as "abc", fails to parse and leads to another
                // prompt.
                if (!Int32.TryParse(Console.ReadLine(), out choice))
                {
                    Console.WriteLine("{0}Invalid input. Please enter a number.", TAB1);
                    choice = 0;
                    continue;
                }

                if (choice <= 0 || choice > deviceInfos.Count)
                {
                    Console.WriteLine("{0}Invalid device selected. Please select a device in the range (1-{1}).", TAB1, deviceInfos.Count);
                    choice = 0;
                    continue;
                }
            }

            return deviceInfos[choice - 1];
        }

        static void Main(string[] args)
        {
            Console.WriteLine("Cs_Acquisition_CompressedImageHandling");

            try
            {
                // Open system
                ISystem system = Arena.OpenSystem();

                // Update devices
                system.UpdateDevices(100);
                // With no camera found the program waits for input and exits without creating a
                // device.
                if (system.Devices.Count == 0)
                {
                    Console.WriteLine("\nNo camera connected\nPress enter to complete");
                    Console.Read();
                    return;
                }

                // Select device
                IDeviceInfo deviceInfo = SelectDevice(system.Devices);

                // Create device
                IDevice device = system.CreateDevice(deviceInfo);

                Console.WriteLine("Commence example\n");

                // Acquire images
                AcquireImages(device);

                Console.WriteLine("\nExample complete");

                // Destroy device
                system.DestroyDevice(device);

                // Close system
                Arena.CloseSystem(system);

            }
            catch (Exception ex)
            {
                // Only the message is printed. Cleanup calls later in the try block are not
                // reached once an exception is thrown.
                Console.WriteLine("Exception thrown: {0}", ex.Message);
            }

            Console.WriteLine("Press enter to complete");
            // Console input is line-buffered, so Read returns only after Enter is pressed.
            Console.Read();
        }
    }
}
