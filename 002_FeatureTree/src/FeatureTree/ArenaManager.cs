/*
 * Wraps the ArenaNET system object for the window: it finds devices by serial number, opens and
 * closes them, and reads or writes their feature nodes by name, converting each value to and from
 * text. Calls that work on whole devices refresh m_deviceInfos first. Node calls look up the
 * connected device's node map into m_nodeMap, so a device must be connected with ConnectDevice
 * before any node call for its serial. Node handling branches on the text form of the principal
 * interface type, such as "intfIInteger".
 */
using ArenaNET;
using System;
using System.Collections.Generic;

namespace FeatureTree
{
  public class ArenaManager
  {
    /// <summary>
    /// Opens the system once per manager. The device dictionary starts empty, and m_deviceInfos
    /// stays null until a method that calls UpdateDevices runs.
    /// </summary>
    public ArenaManager()
    {
      m_system = Arena.OpenSystem();
      m_connectedDevices = new Dictionary<string, IDevice>();
    }

    /// <summary>
    /// Refreshes the device list, then opens the device whose serial number equals UId and stores
    /// it under that key. Throws if no device has that serial. Dictionary.Add also throws if UId is
    /// already connected, so each serial is connected once.
    /// </summary>
    public void ConnectDevice(string UId)
    {
      UpdateDevices();
      for (int i = 0; i < m_deviceInfos.Count; i++)
      {
        if (m_deviceInfos[i].SerialNumber == UId)
        {
          IDevice device = m_system.CreateDevice(m_deviceInfos[i]);
          m_connectedDevices.Add(UId, device);
          return;
        }
      }
      throw new Exception();
    }

    /// <summary>
    /// Destroys the device before dropping it from the dictionary; an unknown UId throws
    /// KeyNotFoundException before anything changes.
    /// </summary>
    public void DisconnectDevice(string UId)
    {
      m_system.DestroyDevice(m_connectedDevices[UId]);
      m_connectedDevices.Remove(UId);
    }

    /// <summary>
    /// Stores the connected device's node map in the shared m_nodeMap. Every node method calls this
    /// first, so m_nodeMap belongs to the UId of the current call; it throws if UId is not
    /// connected.
    /// </summary>
    private void GetNodeMap(string UId, string nodeMap = "DeviceNodeMap") => m_nodeMap = m_connectedDevices[UId].NodeMap;

    public List<string> ConnectedDevices()
    {
      // Copies the keys, so callers can connect or disconnect devices while holding the list.
      List<string> UIds = new List<string>(m_connectedDevices.Keys);

      return UIds;
    }

    /// <summary>
    /// Returns the serial numbers of every device found by a fresh refresh, connected or not.
    /// </summary>
    public List<string> GetDeviceUIds()
    {
      UpdateDevices();
      List<string> UIds = new List<string>();
      for (int i = 0; i < m_deviceInfos.Count; i++)
      {
        UIds.Add(m_deviceInfos[i].SerialNumber);
      }

      return UIds;
    }

    public List<string> GetNodeChildren(string UId, string nodeName)
    {
      GetNodeMap(UId);

      List<string> values = new List<string>();
      INode node = m_nodeMap.GetNode(nodeName);
      // Only category nodes have children, so callers check for "intfICategory" first. For any
      // other node, cat is null and reading Features throws.
      ICategory cat = node as ICategory;
      List<IValue> features = cat.Features;
      foreach (IValue f in features)
      {
        values.Add(f.Name);
      }

      return values;
    }

    /// <summary>
    /// Reads m_deviceInfos as left by the last refresh, without refreshing. Either name form works,
    /// so "ModelName" and "DeviceModelName" both give the model name. Any other node name, or an
    /// unknown UId, returns "Invalid argument".
    /// </summary>
    public string GetDeviceName(string UId, string node)
    {
      for (int i = 0; i < m_deviceInfos.Count; i++)
      {
        if (m_deviceInfos[i].SerialNumber == UId)
        {
          if (node == "DeviceUserID" || node == "UserDefinedName") return m_deviceInfos[i].UserDefinedName;
          if (node == "DeviceModelName" || node == "ModelName") return m_deviceInfos[i].ModelName;
        }
      }
      return "Invalid argument";
    }

    public string GetNodeAccessMode(string UId, string nodeName)
    {
      GetNodeMap(UId);
      INode node = m_nodeMap.GetNode(nodeName);
      string mode = node.AccessMode.ToString();
      
      return mode;
    }

    public string GetNodeName(string UId, string nodeName)
    {
      GetNodeMap(UId);
      INode node = m_nodeMap.GetNode(nodeName);

      return node.Name;
    }

    public string GetNodeInterfaceType(string UId, string nodeName)
    {
      GetNodeMap(UId);
      INode node = m_nodeMap.GetNode(nodeName);

      return node.PrincipalInterfaceType.ToString();
    }
    
    public string GetNodeValue(string UId, string nodeName)
    {
      GetNodeMap(UId);
      INode node = m_nodeMap.GetNode(nodeName);
      string nodeType = node.PrincipalInterfaceType.ToString();
      string value = null;

      if (nodeType == "intfIBoolean")
      {
        IBoolean bNode = (IBoolean)node;
        value = bNode.Value.ToString();
      }
      else if (nodeType == "intfICommand")
      {
        // A command has no readable value, so "0" is shown, which matches the "enter '1'" hint.
        value = "0";
      }
      else if (nodeType == "intfIEnumEntry")
      {
        IEnumEntry eNode = (IEnumEntry)node;
        value = eNode.ToString();
      }
      else if (nodeType == "intfIEnumeration")
      {
        IEnumeration eNode = (IEnumeration)node;
        value = eNode.ToString();
      }
      else if (nodeType == "intfIFloat")
      {
        IFloat fNode = (IFloat)node;
        // Rounds to one decimal before formatting, so 12.36 shows as 12.4 in the current culture's
        // format.
        value = Math.Round(fNode.Value, 1).ToString();
      }
      else if (nodeType == "intfIInteger")
      {
        IInteger iNode = (IInteger)node;
        value = iNode.Value.ToString();
      }
      else if (nodeType == "intfIRegister")
      {
        IRegister rNode = (IRegister)node;
        value = rNode.ToString();
      }
      else if (nodeType == "intfIString")
      {
        IString sNode = (IString)node;
        value = sNode.Value;
      }
      else
      {
        // Unknown types return this text instead of throwing, so it is shown as the value.
        value = "Error getting value of node with interface type " + nodeType;
      }

      return value;
    }

    /// <summary>
    /// Builds help text for the value box. It throws for any type other than command, enumeration,
    /// float or integer, so the window asks only for those.
    /// </summary>
    public string GetAdditionalNodeInfo(string UId, string nodeName)
    {
      GetNodeMap(UId);
      INode node = m_nodeMap.GetNode(nodeName);
      string nodeType = node.PrincipalInterfaceType.ToString();
      string value = "";

      if (nodeType == "intfICommand")
      {
        value = "(To execute this command, enter '1' in text box)";
      }
      else if (nodeType == "intfIEnumeration")
      {
        IEnumeration eNode = (IEnumeration)node;
        List<string> symbolics = eNode.Symbolics;
        value = "- ";
        foreach (string s in symbolics)
        {
          // The first symbolic joins the leading dash directly, and each later one starts a new
          // line, so symbolics A and B give "- A\n- B".
          if (value == "- ") value += s;
          else value = value + "\n" + "- " + s;
        }
      }
      else if (nodeType == "intfIFloat")
      {
        IFloat fNode = (IFloat)node;
        value = "  Maximum: " + fNode.Max.ToString() + "\n  Minimum: " + fNode.Min.ToString();
      }
      else if (nodeType == "intfIInteger")
      {
        IInteger iNode = (IInteger)node;
        value = "  Maximum: " + iNode.Max.ToString() + "\n  Minimum: " + iNode.Min.ToString() +
          "\n  Increment: " + iNode.Inc.ToString();
      }
      else
      {
        throw new Exception();
      }

      return value;
    }

    public bool IsNodeReadable(string UId, string nodeName)
    {
      GetNodeMap(UId);
      INode node = m_nodeMap.GetNode(nodeName);

      return node.IsReadable;
    }

    public bool IsNodeReadOnly(string UId, string nodeName)
    {
      // True only when the access mode text is exactly "RO"; any other mode gives false.
      return GetNodeAccessMode(UId, nodeName) == "RO";
    }

    /// <summary>
    /// nodeType must be the full text form, such as "intfICategory".
    /// </summary>
    public bool IsNodeType(string UId, string nodeName, string nodeType)
    {
      GetNodeMap(UId);
      INode node = m_nodeMap.GetNode(nodeName);

      string t = node.PrincipalInterfaceType.ToString();
      return t == nodeType;
    }

    /// <summary>
    /// Compares the device's address and mask with those read from the transport-layer interface
    /// node map for that device. The masks must match exactly, and both addresses must share the
    /// masked part. With mask 0xFFFFFF00, device 0x105 and interface 0x1FE both give 0x100 and
    /// pass, while interface 0x205 gives 0x200 and fails. Throws if UId is not found.
    /// </summary>
    public bool IsNetworkValid(string UId)
    {
      UpdateDevices();
      for (int i = 0; i < m_deviceInfos.Count; i++)
      {
        if (m_deviceInfos[i].SerialNumber == UId)
        {
          uint ipAddress = m_deviceInfos[i].IpAddress;
          uint subnetMask = m_deviceInfos[i].SubnetMask;

          IInteger interfaceIPAddress = (IInteger)m_system.GetTLInterfaceNodeMap(m_deviceInfos[i]).GetNode("GevInterfaceSubnetIPAddress");
          IInteger interfaceSubnetMask = (IInteger)m_system.GetTLInterfaceNodeMap(m_deviceInfos[i]).GetNode("GevInterfaceSubnetMask");
          uint interfaceAddress = (uint)interfaceIPAddress.Value;
          uint interfaceMask = (uint)interfaceSubnetMask.Value;

          if (subnetMask != interfaceMask) return false;
          if ((ipAddress & subnetMask) != (interfaceAddress & interfaceMask)) return false;
          return true;
        }
      }
      throw new Exception();
    }

    /// <summary>
    /// Parsing follows Convert rules, so bad text throws and the callers restore the shown value. A
    /// command runs only for "1". Floats take decimals such as "2.5"; integers take whole numbers in
    /// Int32 range. Node types not listed are left unchanged.
    /// </summary>
    public void SetNodeValue(string UId, string nodeName, string val)
    {
      GetNodeMap(UId);
      INode node = m_nodeMap.GetNode(nodeName);
      string nodeType = node.PrincipalInterfaceType.ToString();

      if (nodeType == "intfIBoolean")
      {
        IBoolean bNode = (IBoolean)node;
        // Convert.ToBoolean accepts "true" or "false" in any letter case; "1" or "yes" throws.
        bNode.Value = Convert.ToBoolean(val);
      }
      else if (nodeType == "intfICommand")
      {
        ICommand cNode = (ICommand)node;
        if (val == "1") cNode.Execute();
        else throw new Exception();
      }
      else if (nodeType == "intfIEnumEntry")
      {
        IEnumEntry eNode = (IEnumEntry)node;
        eNode.FromString(val);
      }
      else if (nodeType == "intfIEnumeration")
      {
        IEnumeration eNode = (IEnumeration)node;
        eNode.FromString(val);
      }
      else if (nodeType == "intfIFloat")
      {
        IFloat fNode = (IFloat)node;
        fNode.Value = Convert.ToDouble(val);
      }
      else if (nodeType == "intfIInteger")
      {
        IInteger iNode = (IInteger)node;
        iNode.Value = Convert.ToInt32(val);
      }
      else if (nodeType == "intfIRegister")
      {
        IRegister rNode = (IRegister)node;
        rNode.FromString(val);
      }
      else if (nodeType == "intfIString")
      {
        IString sNode = (IString)node;
        sNode.Value = val;
      }
    }

    /// <summary>
    /// Refreshes the system's device list and caches it for the loops that search by serial number.
    /// </summary>
    private void UpdateDevices()
    {
      m_system.UpdateDevices(100);
      m_deviceInfos = m_system.Devices;
    }

    private List<IDeviceInfo> m_deviceInfos;
    /// <summary>
    /// Holds the open devices, keyed by serial number; ConnectDevice adds entries and
    /// DisconnectDevice removes them.
    /// </summary>
    private Dictionary<string, IDevice> m_connectedDevices;
    private ISystem m_system = null;
    private INodeMap m_nodeMap = null;
  }
}
