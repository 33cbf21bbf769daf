/*
 * Plain data objects bound by the window: TreeItem builds the device and feature tree, and
 * TreeItemInfo is one row of node details.
 */
using System.Collections.ObjectModel;

namespace FeatureTree
{
  public class TreeItem
  {
    public TreeItem()
    {
      Items = new ObservableCollection<TreeItem>();
    }

    public string UId { get; set; } = "";
    public string Title { get; set; }
    public bool isRoot { get; set; }
    public bool isLeaf { get; set; }
    public ObservableCollection<TreeItem> Items { get; set; }
  }

  public class TreeItemInfo
  {
    public string Name { get; set; }

    public string Value { get; set; }

    /// <summary>
    /// Holds visibility text, "Visible" or "Hidden".
    /// </summary>
    public string Visible { get; set; } = "Visible";

    public bool Editable { get; set; } = false;

    /// <summary>
    /// The window sets 1 for editable value rows and 0 otherwise.
    /// </summary>
    public int Border { get; set; } = 0;
  }
}
