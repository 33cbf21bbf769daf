// Stand-in for the system and discovery of the camera library ArenaNET. The cameras are devices
// and are not rebuilt: each UpdateDevices reads the XML file named by ARENA_CAMERAS anew, and every
// Camera element in it is one stand-in camera. Its addresses are data only; nothing connects.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Xml.Linq;

namespace ArenaNET
{
    public static class Arena
    {
        public static ISystem OpenSystem() => new ArenaSystem();

        public static void CloseSystem(ISystem system) => ((ArenaSystem)system).Close();

        // PFNC codes carry the pixel size in bits 16 to 23.
        public static uint GetBitsPerPixel(UInt64 pixelFormat) => (uint)((pixelFormat >> 16) & 0xFF);
    }

    public interface ISystem
    {
        List<IDeviceInfo> Devices { get; }
        void UpdateDevices(UInt64 timeout);
        IDevice CreateDevice(IDeviceInfo deviceInfo);
        void DestroyDevice(IDevice device);
        INodeMap GetTLInterfaceNodeMap(IDeviceInfo deviceInfo);
    }

    public interface IDeviceInfo
    {
        string ModelName { get; }
        string SerialNumber { get; }
        string UserDefinedName { get; }
        string IpAddressStr { get; }
        UInt32 IpAddress { get; }
        UInt32 SubnetMask { get; }
    }

    class DeviceInfo : IDeviceInfo
    {
        public DeviceInfo(XElement camera, string folder)
        {
            ModelName = Text(camera, "Model");
            SerialNumber = Text(camera, "Serial");
            UserDefinedName = Text(camera, "UserName");
            IpAddressStr = Text(camera, "Ip");
            IpAddress = Address(IpAddressStr);
            SubnetMask = Address(Text(camera, "SubnetMask"));
            InterfaceIp = Address(Text(camera, "InterfaceIp"));
            InterfaceSubnetMask = Address(Text(camera, "InterfaceSubnetMask"));
            ImageFile = FilePath(camera, "Image", folder);
            EventsFile = FilePath(camera, "Events", folder);
            Qoi = Text(camera, "Qoi") == "true";
            Width = UInt32.Parse(Text(camera, "Width", "0"), CultureInfo.InvariantCulture);
            Height = UInt32.Parse(Text(camera, "Height", "0"), CultureInfo.InvariantCulture);
        }

        public string ModelName { get; }
        public string SerialNumber { get; }
        public string UserDefinedName { get; }
        public string IpAddressStr { get; }
        public UInt32 IpAddress { get; }
        public UInt32 SubnetMask { get; }
        public UInt32 InterfaceIp { get; }
        public UInt32 InterfaceSubnetMask { get; }
        public string ImageFile { get; }
        public string EventsFile { get; }
        public bool Qoi { get; }
        public UInt32 Width { get; }
        public UInt32 Height { get; }

        private static string Text(XElement camera, string name, string fallback = "") => (string)camera.Attribute(name) ?? fallback;

        private static string FilePath(XElement camera, string name, string folder)
        {
            string file = Text(camera, name);
            return file == "" ? null : Path.Combine(folder, file);
        }

        // The first octet is the most significant byte, so masks and subnets compare as numbers.
        private static UInt32 Address(string text)
        {
            if (text == "")
                return 0;
            byte[] bytes = IPAddress.Parse(text).GetAddressBytes();
            return (UInt32)(bytes[0] << 24 | bytes[1] << 16 | bytes[2] << 8 | bytes[3]);
        }
    }

    class ArenaSystem : ISystem
    {
        private readonly List<Device> m_openDevices = new List<Device>();

        public List<IDeviceInfo> Devices { get; private set; } = new List<IDeviceInfo>();

        /// <summary>
        /// The timeout is ignored and no network is searched, unlike the library, which discovers
        /// connected cameras until the timeout; with ARENA_CAMERAS unset or naming no file, the
        /// list becomes empty.
        /// </summary>
        public void UpdateDevices(UInt64 timeout)
        {
            List<IDeviceInfo> devices = new List<IDeviceInfo>();
            string file = Environment.GetEnvironmentVariable("ARENA_CAMERAS");
            if (!String.IsNullOrEmpty(file) && File.Exists(file))
            {
                string folder = Path.GetDirectoryName(Path.GetFullPath(file));
                foreach (XElement camera in XDocument.Load(file).Root.Elements("Camera"))
                {
                    devices.Add(new DeviceInfo(camera, folder));
                }
            }
            Devices = devices;
        }

        public IDevice CreateDevice(IDeviceInfo deviceInfo)
        {
            if (m_openDevices.Exists(d => d.Info.SerialNumber == deviceInfo.SerialNumber))
                throw new InvalidOperationException(String.Format("Device {0} is already open", deviceInfo.SerialNumber));
            Device device = new Device((DeviceInfo)deviceInfo);
            m_openDevices.Add(device);
            return device;
        }

        public void DestroyDevice(IDevice device)
        {
            if (!m_openDevices.Remove((Device)device))
                throw new InvalidOperationException("Device is not open");
        }

        /// <summary>
        /// Only the interface's subnet address and mask are offered, whereas the library's
        /// interface node map holds many more nodes; GetNode here throws for any other name.
        /// </summary>
        public INodeMap GetTLInterfaceNodeMap(IDeviceInfo deviceInfo)
        {
            DeviceInfo info = (DeviceInfo)deviceInfo;
            NodeMap map = new NodeMap();
            map.Add(new IntegerNode("GevInterfaceSubnetIPAddress", info.InterfaceIp, 0, UInt32.MaxValue, 1, EAccessMode.RO));
            map.Add(new IntegerNode("GevInterfaceSubnetMask", info.InterfaceSubnetMask, 0, UInt32.MaxValue, 1, EAccessMode.RO));
            return map;
        }

        public void Close() => m_openDevices.Clear();
    }
}
