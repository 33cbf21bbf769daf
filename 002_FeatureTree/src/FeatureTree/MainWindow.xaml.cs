using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Threading;

namespace FeatureTree
{
  /// <summary>
  /// Interaction logic for MainWindow.xaml
  /// </summary>
  public partial class MainWindow : Window
  {
    /// <summary>
    /// Arena is created before UpdateDeviceList needs it. InitializeComponent runs before that call
    /// because the list fills DeviceTreeView.
    /// </summary>
    public MainWindow()
    {
      Arena = new ArenaManager();

      InitializeComponent();
      UpdateDeviceList();
    }

    private void Refresh_Click(object sender, RoutedEventArgs e)
    {
      UpdateDeviceList();
    }

    private void DeviceTreeView_OnItemSelected(object sender, RoutedEventArgs e)
    {
      // Store clicked object so its value can be updated
      DeviceTreeView.Tag = e.OriginalSource;
      NodeInfoListView.Items.Clear();
      NodeInfoListView.Tag = null;
      // OriginalSource is the TreeViewItem that raised Selected. Its DataContext is the TreeItem
      // built in PopulateFeatureTree.
      TreeViewItem item = e.OriginalSource as TreeViewItem;
      TreeItem treeItem = item.DataContext as TreeItem;

      // if any of the Arena methods throw an exception
      try
      {
        // If root directory, only update "Device Name" node
        if (treeItem.isRoot)
        {
          // This header row shows only its label. Hidden keeps the text box's space but does not
          // show it.
          NodeInfoListView.Items.Add(new TreeItemInfo() { Name = Arena.GetNodeName(treeItem.UId, "Root"),
            Visible = "Hidden"});
          NodeInfoListView.Items.Add(new TreeItemInfo() { Name = "Device Name: ", Value = treeItem.Title });
        }
        // Otherwise it is a node below the root
        else
        {
          string mode = Arena.GetNodeAccessMode(treeItem.UId, treeItem.Title);
          string nodeType = Arena.GetNodeInterfaceType(treeItem.UId, treeItem.Title);
          string name = Arena.GetNodeName(treeItem.UId, treeItem.Title);
          string value = Arena.GetNodeValue(treeItem.UId, treeItem.Title);

          bool readable = Arena.IsNodeReadable(treeItem.UId, treeItem.Title);
          bool readOnly = Arena.IsNodeReadOnly(treeItem.UId, treeItem.Title);

          // update listview to display correct properties about the selected node
          // (on the right of GUI)
          if (readable)
          {
            NodeInfoListView.Items.Add(new TreeItemInfo() { Name = name, Visible = "Hidden" });
            NodeInfoListView.Items.Add(new TreeItemInfo() { Name = "Principal Interface Type: ", Value = nodeType });

            if (treeItem.isLeaf)
            {
              NodeInfoListView.Items.Add(new TreeItemInfo() { Name = "Access Mode: ", Value = mode });
              // The value box takes focus and shows a border only for writable nodes; otherwise it
              // reads like a label.
              NodeInfoListView.Items.Add(new TreeItemInfo() { Name = "Value: ", Value = value, 
                Editable = !readOnly, Border = (!readOnly ? 1 : 0) });
            }

            // Ranges and choices are added only for writable enumerations, floats and integers.
            // These are types GetAdditionalNodeInfo handles without throwing.
            if ((nodeType == "intfIEnumeration" || nodeType == "intfIFloat" || nodeType == "intfIInteger")
              && !readOnly)
              NodeInfoListView.Items.Add(new TreeItemInfo() { 
                Name = Arena.GetAdditionalNodeInfo(treeItem.UId, treeItem.Title), Visible = "Hidden"});
          }
          else if (nodeType == "intfICommand")
          {
            // Commands are not readable, so they get their own rows. Their value box takes "1" to
            // run the command.
            NodeInfoListView.Items.Add(new TreeItemInfo() { Name = name, Visible = "Hidden" });
            NodeInfoListView.Items.Add(new TreeItemInfo() { Name = "Principal Interface Type: ", Value = nodeType });

            NodeInfoListView.Items.Add(new TreeItemInfo() { Name = "Access Mode: ", Value = mode});

            NodeInfoListView.Items.Add(new TreeItemInfo() { Name = "Value: ", Value = "0",
              Editable = !readOnly, Border = (!readOnly ? 1 : 0) });

            NodeInfoListView.Items.Add(new TreeItemInfo() {
                Name = Arena.GetAdditionalNodeInfo(treeItem.UId, treeItem.Title), Visible = "Hidden" });
          }
          else
          {
            NodeInfoListView.Items.Add(new TreeItemInfo() { Name = "(not available)", Visible = "Hidden" });
          }
        }
      }
      catch
      {
        // A device was disconnected or a node could no longer be accessed; update device list
        UpdateDeviceList();
      }
    }

    /// <summary>
    /// Enter commits the edit. LostFocus commits too, but not the text that was last committed, so
    /// a command run with Enter is not run again when the box loses focus.
    /// </summary>
    private void NodeInfo_KeyUp(object sender, KeyEventArgs e)
    {
      if (e.Key != Key.Return)
      {
        return;
      }

      TextBox box = sender as TextBox;
      // Only the first line of the box is sent.
      string str = box.GetLineText(0);

      // if any of the Arena methods throw an exception
      try
      {
        // If an item is selected in the TreeView, update its value; otherwise, do nothing
        TreeViewItem itemSelected = DeviceTreeView.Tag as TreeViewItem;
        if (itemSelected != null)
        {
          TreeItem treeItem = itemSelected.DataContext as TreeItem;
          try
          {
            // The inner catch restores the shown value. If rereading also throws, the outer catch
            // rebuilds the device list.
            Arena.SetNodeValue(treeItem.UId, treeItem.Title, str);
            box.Tag = str;
          }
          catch
          {
            // Some type of error setting value occured; reset value to old value
            // if node is no longer accessible, device disconnects and list gets updated
            box.Text = Arena.GetNodeValue(treeItem.UId, treeItem.Title);
          }
        }
      }
      catch
      {
        // A device was disconnected or a node could no longer be accessed; update device list
        UpdateDeviceList();
      }
    }

    private void NodeInfo_LostFocus(object sender, RoutedEventArgs e)
    {
      TextBox box = sender as TextBox;
      string str = box.GetLineText(0);
      if (str == box.Tag as string)
      {
        return;
      }

      // if any of the Arena methods throw an exception
      try
      {
        // If an item is selected in the TreeView, update its value; otherwise, do nothing
        TreeViewItem itemSelected = DeviceTreeView.Tag as TreeViewItem;
        if (itemSelected != null)
        {
          TreeItem treeItem = itemSelected.DataContext as TreeItem;
          try
          {
            Arena.SetNodeValue(treeItem.UId, treeItem.Title, str);
            box.Tag = str;
          }
          catch
          {
            // Some type of error setting value occured; reset value to old value
            // if node is no longer accessible, device disconnects and list gets updated
            box.Text = Arena.GetNodeValue(treeItem.UId, treeItem.Title);
          }
        }
      }
      catch
      {
        // A device was disconnected or a node could no longer be accessed; update device list
        UpdateDeviceList();
      }
    }

    /// <summary>
    /// Adds serials not yet listed and removes ones no longer discovered. Entries already listed
    /// are kept as they are, so a camera marked unreachable keeps that label until it drops out of
    /// discovery.
    /// </summary>
    private void UpdateDeviceList()
    {
      List<string> UIds = Arena.GetDeviceUIds();

      // Add unlisted devices
      for (int i = 0; i < UIds.Count; i++)
      {
        if (!DeviceTreeView.Items.Cast<TreeItem>().Any(item => item.UId == UIds[i]))
        {
          // Only cameras on a matching subnet are opened. A camera that fails to connect is still
          // listed, labelled so the user can see it.
          if (Arena.IsNetworkValid(UIds[i]))
          {
            try
            {
              Arena.ConnectDevice(UIds[i]);
              DeviceTreeView.Items.Add(PopulateFeatureTree(UIds[i], "Root"));
            }
            catch
            {
              // Uses the user-defined name and falls back to the model name when it is empty.
              DeviceTreeView.Items.Add(new TreeItem()
              {
                Title = (Arena.GetDeviceName(UIds[i], "DeviceUserID") != "" ? 
                  Arena.GetDeviceName(UIds[i], "DeviceUserID") : 
                  Arena.GetDeviceName(UIds[i], "DeviceModelName")) + " (unable to connect)",
                UId = UIds[i]
              });
            }
          }
          else
          {
            DeviceTreeView.Items.Add(new TreeItem()
            {
              Title = (Arena.GetDeviceName(UIds[i], "DeviceUserID") != "" ?
                  Arena.GetDeviceName(UIds[i], "DeviceUserID") :
                  Arena.GetDeviceName(UIds[i], "DeviceModelName")) + " (invalid network settings)",
              UId = UIds[i]
            });
          }
        }
      }

      // Remove unseen devices
      for (int i = 0; i < DeviceTreeView.Items.Count; i++)
      {
        TreeItem item = DeviceTreeView.Items[i] as TreeItem;
        if (!UIds.Any(UId => UId == item.UId))
        {
          // Only connected cameras are destroyed; entries labelled unreachable never had a device
          // opened.
          if (Arena.ConnectedDevices().Contains(item.UId))
          {
            Arena.DisconnectDevice(item.UId);
          }

          // If a device is disconnected before a node is selected, then the tag will be null
          TreeViewItem itemSelected = DeviceTreeView.Tag as TreeViewItem;
          // Clears the detail pane when it shows a node of the camera being removed.
          if (itemSelected != null)
          {
            TreeItem itemSelectedData = itemSelected.DataContext as TreeItem;
            if (itemSelectedData.UId == item.UId)
            {
              DeviceTreeView.Tag = null;
              NodeInfoListView.Items.Clear();
            }
          }

          DeviceTreeView.Items.Remove(DeviceTreeView.Items[i]);
          // Removal shifts the later items down by one, so the same index is checked again.
          i--;
        }
      }
    }
    
    /// <summary>
    /// Builds the subtree recursively: category nodes become branches and all others become leaves.
    /// The node named "Root" becomes the camera entry, titled with its user name or model name.
    /// </summary>
    private TreeItem PopulateFeatureTree(string UId, string nodeName)
    {
      TreeItem root;
      if (Arena.GetNodeName(UId, nodeName) == "Root")
        root = new TreeItem()
        {
          Title = (Arena.GetNodeValue(UId, "DeviceUserID") != "") ?
            Arena.GetNodeValue(UId, "DeviceUserID") :
            Arena.GetNodeValue(UId, "DeviceModelName"),
          UId = UId,
          isRoot = true
        };
      else
        root = new TreeItem() { Title = Arena.GetNodeName(UId, nodeName), UId = UId };

      if (Arena.IsNodeType(UId, nodeName, "intfICategory"))
      {
        // Category node, populate subnodes
        List<string> children = Arena.GetNodeChildren(UId, nodeName);
        foreach (string child in children)
        {
          root.Items.Add(PopulateFeatureTree(UId, child));
        }
      }
      else
      {
        root.isLeaf = true;
      }

      return root;
    }

    private ArenaManager Arena;
  }
}
