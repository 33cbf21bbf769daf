/*
 * Exercises ArenaManager against three cameras listed in a cameras.xml that each test writes into
 * its own ProgramRun folder and points ARENA_CAMERAS at. Tests connect the one valid camera, walk
 * its feature tree, write nodes of each type and rewrite the file mid-test to see a camera dropped
 * and found again, and Dispose hands cleanup to the run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using FeatureTree;

namespace ProgramTests
{
    public class ArenaManagerTests : IDisposable
    {
        const string Valid = "<Camera Model=\"Mono Camera\" Serial=\"700001\" UserName=\"\" Ip=\"169.254.20.11\" SubnetMask=\"255.255.0.0\" InterfaceIp=\"169.254.1.1\" InterfaceSubnetMask=\"255.255.0.0\" Width=\"16\" Height=\"8\" />";
        const string OtherMask = "<Camera Model=\"Mask Camera\" Serial=\"700008\" UserName=\"\" Ip=\"169.254.0.5\" SubnetMask=\"255.255.255.0\" InterfaceIp=\"169.254.1.1\" InterfaceSubnetMask=\"255.255.0.0\" Width=\"16\" Height=\"8\" />";
        const string OtherSubnet = "<Camera Model=\"Far Camera\" Serial=\"700009\" UserName=\"far\" Ip=\"192.168.5.20\" SubnetMask=\"255.255.0.0\" InterfaceIp=\"169.254.1.1\" InterfaceSubnetMask=\"255.255.0.0\" Width=\"16\" Height=\"8\" />";

        private readonly ProgramRun m_run = new ProgramRun();
        private readonly ArenaManager m_arena;

        public ArenaManagerTests()
        {
            m_run.WriteCameras(Valid, OtherMask, OtherSubnet);
            // Set before the manager is constructed, so it already names the list just written
            // when the manager is created.
            Environment.SetEnvironmentVariable("ARENA_CAMERAS", m_run.Path("cameras.xml"));
            m_arena = new ArenaManager();
        }

        public void Dispose() => m_run.Dispose();

        // The walk PopulateFeatureTree makes, reading what selecting each leaf shows.
        private void Walk(string node, Dictionary<string, string> leaves)
        {
            // Category nodes add no entry of their own; their children are walked depth first, so
            // only leaves land in the dictionary.
            if (m_arena.IsNodeType("700001", node, "intfICategory"))
            {
                foreach (string child in m_arena.GetNodeChildren("700001", node))
                    Walk(child, leaves);
                return;
            }
            string type = m_arena.GetNodeInterfaceType("700001", node);
            // Each entry starts with access mode and interface type, e.g. "RO intfIInteger" for
            // Width; the value follows only when readable, which is why the write-only
            // TimestampLatch shows none.
            string info = m_arena.GetNodeAccessMode("700001", node) + " " + type;
            if (m_arena.IsNodeReadable("700001", node))
                info += " = " + m_arena.GetNodeValue("700001", node);
            // Extra info goes to commands and to writable nodes other than booleans and strings;
            // with the one space added here, ExposureTime's value 5000 and its info "  Maximum: …"
            // join as "5000   Maximum", three spaces, while read-only Width gets none.
            if (type == "intfICommand" || (!m_arena.IsNodeReadOnly("700001", node) && type != "intfIBoolean" && type != "intfIString"))
                info += " " + m_arena.GetAdditionalNodeInfo("700001", node);
            // Dictionary.Add throws on a repeated key, so two leaves with the same name make the
            // walk fail.
            leaves.Add(m_arena.GetNodeName("700001", node), info);
        }

        [Fact]
        public void ShowsTheWholeFeatureTreeOfAConnectedCamera()
        {
            Assert.Equal(new[] { "700001", "700008", "700009" }, m_arena.GetDeviceUIds());
            m_arena.ConnectDevice("700001");

            Dictionary<string, string> leaves = new Dictionary<string, string>();
            Walk("Root", leaves);

            Assert.Equal("RO intfIString = Mono Camera", leaves["DeviceModelName"]);
            // After the current value SingleFrame, the enumeration's info lists every entry on its
            // own line.
            Assert.Equal("RW intfIEnumeration = SingleFrame - Continuous\n- SingleFrame\n- MultiFrame", leaves["AcquisitionMode"]);
            Assert.Equal("RW intfIFloat = 5000   Maximum: 1000000\n  Minimum: 20", leaves["ExposureTime"]);
            Assert.Equal("RW intfIInteger = 1500   Maximum: 9000\n  Minimum: 576\n  Increment: 4", leaves["GevSCPSPacketSize"]);
            Assert.Equal("RW intfIBoolean = False", leaves["GevSCPSDoNotFragment"]);
            Assert.Equal("RO intfIInteger = 16", leaves["Width"]);
            Assert.Equal("WO intfICommand (To execute this command, enter '1' in text box)", leaves["TimestampLatch"]);
        }

        [Fact]
        public void ChecksTheCameraIsOnTheInterfaceSubnet()
        {
            Assert.True(m_arena.IsNetworkValid("700001"));
            Assert.False(m_arena.IsNetworkValid("700008"));
            Assert.False(m_arena.IsNetworkValid("700009"));
            Assert.Equal("far", m_arena.GetDeviceName("700009", "DeviceUserID"));
        }

        [Fact]
        public void WritesEachTypeAndRunsACommandOnlyOnOne()
        {
            m_arena.ConnectDevice("700001");

            m_arena.SetNodeValue("700001", "ExposureTime", "2500.5");
            Assert.Equal("2500.5", m_arena.GetNodeValue("700001", "ExposureTime"));
            m_arena.SetNodeValue("700001", "GevSCPSPacketSize", "9000");
            m_arena.SetNodeValue("700001", "GevSCPSDoNotFragment", "True");
            m_arena.SetNodeValue("700001", "PixelFormat", "Mono8");
            m_arena.SetNodeValue("700001", "AcquisitionMode", "Continuous");
            m_arena.SetNodeValue("700001", "DeviceUserID", "bench");
            Assert.Equal("9000", m_arena.GetNodeValue("700001", "GevSCPSPacketSize"));
            Assert.Equal("True", m_arena.GetNodeValue("700001", "GevSCPSDoNotFragment"));
            Assert.Equal("Continuous", m_arena.GetNodeValue("700001", "AcquisitionMode"));
            Assert.Equal("bench", m_arena.GetNodeValue("700001", "DeviceUserID"));

            // A command refuses any value but "1", and the refused write leaves
            // TimestampLatchValue at 0; writing "1" then latches a positive value.
            Assert.ThrowsAny<Exception>(() => m_arena.SetNodeValue("700001", "TimestampLatch", "0"));
            Assert.Equal("0", m_arena.GetNodeValue("700001", "TimestampLatchValue"));
            Thread.Sleep(5);
            m_arena.SetNodeValue("700001", "TimestampLatch", "1");
            Assert.True(long.Parse(m_arena.GetNodeValue("700001", "TimestampLatchValue")) > 0);
        }

        [Fact]
        public void DropsAndReleasesACameraTakenOutOfTheFile()
        {
            m_arena.ConnectDevice("700001");
            // Rewriting the list while 700001 is connected must drop it from the next
            // GetDeviceUIds without building a new manager.
            m_run.WriteCameras(OtherSubnet);

            Assert.Equal(new[] { "700009" }, m_arena.GetDeviceUIds());
            // Disconnecting the vanished camera still empties the connected list, and its nodes
            // can no longer be read.
            m_arena.DisconnectDevice("700001");
            Assert.Empty(m_arena.ConnectedDevices());
            Assert.ThrowsAny<Exception>(() => m_arena.GetNodeValue("700001", "Width"));

            // Once the camera is back in the file it can be connected again.
            m_run.WriteCameras(Valid, OtherSubnet);
            m_arena.ConnectDevice("700001");
            Assert.Equal(new[] { "700001" }, m_arena.ConnectedDevices());
        }
    }
}
