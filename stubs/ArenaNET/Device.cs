// Stand-in for an open camera of the camera library ArenaNET. Its node maps keep their state
// while it is open; its frames are made from the image or the events that the camera file names.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Sdcb.SimdCodecs.Abstractions;
using Sdcb.SimdCodecs.Pnm;
using Sdcb.SimdCodecs.Qoi;

namespace ArenaNET
{
    public interface IDevice
    {
        INodeMap NodeMap { get; }
        INodeMap TLStreamNodeMap { get; }
        void StartStream();
        void StopStream();
        IImage GetImage(UInt64 timeout);
        ICompressedImage GetCompressedImage(UInt64 timeout);
        void RequeueBuffer(IBuffer buffer);
    }

    class Device : IDevice
    {
        private readonly NodeMap m_nodeMap = new NodeMap();
        private readonly NodeMap m_streamNodeMap = new NodeMap();
        private readonly EnumerationNode m_pixelFormat;
        private readonly EnumerationNode m_evsOutputFormat;
        private readonly byte[] m_pixels;
        private readonly List<float[]> m_events = new List<float[]>();
        private readonly uint m_width;
        private readonly uint m_height;
        private readonly DateTime m_opened = DateTime.UtcNow;
        private bool m_streaming;
        private UInt64 m_frameId;

        public Device(DeviceInfo info)
        {
            Info = info;
            m_width = info.Width;
            m_height = info.Height;
            if (info.ImageFile != null)
                m_pixels = ReadGrey(File.ReadAllBytes(info.ImageFile), out m_width, out m_height);
            if (info.EventsFile != null)
            {
                foreach (string line in File.ReadAllLines(info.EventsFile))
                {
                    if (line.Trim() != "")
                        m_events.Add(Array.ConvertAll(line.Split(','), v => Single.Parse(v, CultureInfo.InvariantCulture)));
                }
            }
            // The event nodes exist on every camera, but only an event camera implements them.
            EAccessMode evs = info.EventsFile != null ? EAccessMode.RW : EAccessMode.NI;

            IntegerNode latchValue = m_nodeMap.Add(new IntegerNode("TimestampLatchValue", 0, 0, Int64.MaxValue, 1, EAccessMode.RO));
            CategoryNode deviceControl = m_nodeMap.Add(new CategoryNode("DeviceControl",
                m_nodeMap.Add(new StringNode("DeviceModelName", info.ModelName, EAccessMode.RO)),
                m_nodeMap.Add(new StringNode("DeviceSerialNumber", info.SerialNumber, EAccessMode.RO)),
                m_nodeMap.Add(new StringNode("DeviceUserID", info.UserDefinedName)),
                m_nodeMap.Add(new CommandNode("TimestampLatch", () => latchValue.Update((DateTime.UtcNow - m_opened).Ticks * 100))),
                latchValue));

            m_pixelFormat = m_nodeMap.Add(new EnumerationNode("PixelFormat", "Mono8",
                new EnumEntryNode("Mono8", true), new EnumEntryNode("QOI_Mono8", info.Qoi)));
            CategoryNode imageFormatControl = m_nodeMap.Add(new CategoryNode("ImageFormatControl", m_pixelFormat,
                m_nodeMap.Add(new IntegerNode("Width", m_width, 1, m_width, 1, EAccessMode.RO)),
                m_nodeMap.Add(new IntegerNode("Height", m_height, 1, m_height, 1, EAccessMode.RO))));

            CategoryNode acquisitionControl = m_nodeMap.Add(new CategoryNode("AcquisitionControl",
                m_nodeMap.Add(new EnumerationNode("AcquisitionMode", "SingleFrame",
                    new EnumEntryNode("Continuous", true), new EnumEntryNode("SingleFrame", true), new EnumEntryNode("MultiFrame", true))),
                m_nodeMap.Add(new FloatNode("ExposureTime", 5000.0, 20.0, 1000000.0))));

            CategoryNode transportLayerControl = m_nodeMap.Add(new CategoryNode("TransportLayerControl",
                m_nodeMap.Add(new IntegerNode("GevSCPSPacketSize", 1500, 576, 9000, 4)),
                m_nodeMap.Add(new BooleanNode("GevSCPSDoNotFragment", false))));

            EnumerationNode eventFormat = m_nodeMap.Add(new EnumerationNode("EventFormat", "EVT2_0",
                new EnumEntryNode("EVT2_0", true), new EnumEntryNode("EVT3_0", true)));
            eventFormat.AccessMode = evs;
            CategoryNode eventControl = m_nodeMap.Add(new CategoryNode("EventControl", eventFormat,
                m_nodeMap.Add(new BooleanNode("ErcEnable", false, evs)),
                m_nodeMap.Add(new FloatNode("ErcRateLimit", 20.0, 1.0, 1000.0, evs))));

            m_nodeMap.Add(new CategoryNode("Root", deviceControl, imageFormatControl, acquisitionControl, transportLayerControl, eventControl));

            m_streamNodeMap.Add(new BooleanNode("StreamAutoNegotiatePacketSize", false));
            m_streamNodeMap.Add(new BooleanNode("StreamPacketResendEnable", false));
            m_streamNodeMap.Add(new EnumerationNode("StreamBufferHandlingMode", "OldestFirst",
                new EnumEntryNode("OldestFirst", true), new EnumEntryNode("OldestFirstOverwrite", true), new EnumEntryNode("NewestOnly", true)));
            m_evsOutputFormat = m_streamNodeMap.Add(new EnumerationNode("StreamEvsOutputFormat", "EVT",
                new EnumEntryNode("EVT", true), new EnumEntryNode("XYTPFrame", true)));
            m_evsOutputFormat.AccessMode = evs;
        }

        public DeviceInfo Info { get; }
        public INodeMap NodeMap => m_nodeMap;
        public INodeMap TLStreamNodeMap => m_streamNodeMap;

        public void StartStream()
        {
            if (m_streaming)
                throw new InvalidOperationException("The stream is already started");
            m_streaming = true;
        }

        public void StopStream()
        {
            CheckStreaming();
            m_streaming = false;
        }

        // An XYTP frame holds every event of the camera: x, y, t and p as floats, 16 bytes a record.
        public IImage GetImage(UInt64 timeout)
        {
            CheckStreaming();
            // The timeout is ignored and only an event camera set to XYTPFrame is served, at once
            // and always with every event. The library instead waits up to the timeout for the
            // next streamed frame in whatever format is set, and fails when none arrives.
            if (m_evsOutputFormat.AccessMode == EAccessMode.NI || m_evsOutputFormat.Symbolic != "XYTPFrame")
                throw new InvalidOperationException("Only XYTPFrame images are served; set StreamEvsOutputFormat");
            byte[] data = new byte[m_events.Count * 16];
            for (int i = 0; i < m_events.Count; i++)
            {
                for (int j = 0; j < 4; j++)
                {
                    BitConverter.TryWriteBytes(new Span<byte>(data, i * 16 + j * 4, 4), m_events[i][j]);
                }
            }
            return new Image(data, m_width, m_height, 128, m_frameId++);
        }

        public ICompressedImage GetCompressedImage(UInt64 timeout)
        {
            // Here too the timeout is ignored and the same picture is encoded on each call, unlike
            // the library's stream, which delivers a new frame per call.
            CheckStreaming();
            if (m_pixelFormat.Symbolic != "QOI_Mono8")
                throw new InvalidOperationException("Compressed images need the pixel format QOI_Mono8");
            if (m_pixels == null)
                throw new InvalidOperationException("This camera has no image");
            return new CompressedImage(QoiEncoder.Encode(m_pixels, (int)m_width, (int)m_height, PixelFormat.Gray8));
        }

        /// <summary>
        /// The buffer is neither checked nor returned anywhere and only the stream state is tested,
        /// whereas the library hands the buffer back to the stream for reuse.
        /// </summary>
        public void RequeueBuffer(IBuffer buffer) => CheckStreaming();

        private void CheckStreaming()
        {
            if (!m_streaming)
                throw new InvalidOperationException("The stream is not started");
        }

        // The camera's picture, as 8-bit grey, from a Netpbm file.
        private static byte[] ReadGrey(byte[] file, out uint width, out uint height)
        {
            PnmInfo info = PnmDecoder.ReadInfo(file);
            byte[] pixels = new byte[info.Width * info.Height];
            PnmDecoder.DecodeTo(file, pixels, PixelFormat.Gray8, 0);
            width = (uint)info.Width;
            height = (uint)info.Height;
            return pixels;
        }
    }
}
