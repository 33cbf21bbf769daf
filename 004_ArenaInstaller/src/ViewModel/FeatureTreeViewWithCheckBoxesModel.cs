using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace ArenaInstaller.ViewModel
{
    /// <summary>
    /// Checkable node of the installer feature tree. A node with an empty FeatureId is a grouping
    /// node; its state is derived from its children and is null when they disagree.
    /// </summary>
    public class FeatureTreeViewWithCheckboxesModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Get a list of feature trees.
        /// Each feature tree is initialized to represent each feature in the Arena SDK installer and their defaults.
        /// </summary>
        /// <param name="profileType">
        /// Optional parameter to choose initialize default settings based on a profile. See SetDefaults for more details
        /// </param>
        /// <returns>
        /// Returns a list of FeatureTreeViewWithCheckboxesModel.
        /// Each FeatureTreeViewWithCheckboxesModel represents the tree structure of the Arena SDK installer feature tree.
        /// </returns>
        public static List<FeatureTreeViewWithCheckboxesModel> InitFeatureTree(ProfileType profileType = ProfileType.Custom)
        {
            FeatureTreeViewWithCheckboxesModel root_node = new FeatureTreeViewWithCheckboxesModel("Arena SDK Installer Features");

            FeatureTreeViewWithCheckboxesModel package_node = new FeatureTreeViewWithCheckboxesModel("Arena Runtime Packages");

            FeatureTreeViewWithCheckboxesModel core_runtime_node = new FeatureTreeViewWithCheckboxesModel("Arena Core (C++) Runtime", "feat.arena.core_runtime", "msi.arena.core_runtime");
            FeatureTreeViewWithCheckboxesModel cs_runtime_node = new FeatureTreeViewWithCheckboxesModel("Arena C# Runtime", "feat.arena.cs_runtime", "msi.arena.cs_runtime");
            FeatureTreeViewWithCheckboxesModel c_runtime_node = new FeatureTreeViewWithCheckboxesModel("Arena C Runtime", "feat.arena.c_runtime", "msi.arena.c_runtime");

            FeatureTreeViewWithCheckboxesModel driver_node = new FeatureTreeViewWithCheckboxesModel("Drivers");

            FeatureTreeViewWithCheckboxesModel lwf_driver_node = new FeatureTreeViewWithCheckboxesModel("Lucid Lwf Driver", "feat.lucid.driver", "msi.lucid.driver");
            // The RDMA feature lives in the same MSI package as the Lwf driver, so both nodes
            // share "msi.lucid.driver" and either one being checked marks that package as chosen.
            FeatureTreeViewWithCheckboxesModel rdma_driver_node = new FeatureTreeViewWithCheckboxesModel("RDMA Driver", "feat.lucid.driver.rdma", "msi.lucid.driver");

            FeatureTreeViewWithCheckboxesModel arenaview_node = new FeatureTreeViewWithCheckboxesModel("ArenaView", "feat.arena.arenaview", "msi.arena.arenaview");

            FeatureTreeViewWithCheckboxesModel package_sdk_node = new FeatureTreeViewWithCheckboxesModel("Arena SDK Packages");

            FeatureTreeViewWithCheckboxesModel core_sdk_node = new FeatureTreeViewWithCheckboxesModel("Arena Core (C++) SDK", "feat.arena.core_sdk", "msi.arena.core_sdk");
            FeatureTreeViewWithCheckboxesModel cs_sdk_node = new FeatureTreeViewWithCheckboxesModel("Arena C# SDK", "feat.arena.cs_sdk", "msi.arena.cs_sdk");
            FeatureTreeViewWithCheckboxesModel c_sdk_node = new FeatureTreeViewWithCheckboxesModel("Arena C SDK", "feat.arena.c_sdk", "msi.arena.c_sdk");

            FeatureTreeViewWithCheckboxesModel arena_docs_node = new FeatureTreeViewWithCheckboxesModel("Arena Documentation", "feat.arena.docs", "msi.arena.docs");

            FeatureTreeViewWithCheckboxesModel python_api_package_node = new FeatureTreeViewWithCheckboxesModel("Arena Python API and Jupyter Notebooks Packages");

            FeatureTreeViewWithCheckboxesModel python_api_runtime_node = new FeatureTreeViewWithCheckboxesModel("Arena Python API and Jupyter Notebooks Runtime", "feat.arena.arena_api", "msi.arena.arena_api");
            // Runtime and SDK share one package; the SDK node differs only by its feature id.
            FeatureTreeViewWithCheckboxesModel python_api_sdk_node = new FeatureTreeViewWithCheckboxesModel("Arena Python API and Jupyter Notebooks SDK", "feat.arena.arena_api.examples", "msi.arena.arena_api");


            // Parent links are left null here and filled in by Initialize, which must run before
            // SetDefaults because SetIsChecked walks _parent.
            root_node._parent = null;
            root_node.IsInitiallySelected = false;
                root_node.Children.Add(package_node);
                root_node.Children.Add(driver_node);
                root_node.Children.Add(arenaview_node);
                root_node.Children.Add(package_sdk_node);
                root_node.Children.Add(python_api_package_node);
                root_node.Children.Add(arena_docs_node);

                package_node.Children.Add(core_runtime_node);
                package_node.Children.Add(cs_runtime_node);
                package_node.Children.Add(c_runtime_node);

                driver_node.Children.Add(lwf_driver_node);
                // On a 32-bit system the RDMA node is never attached to the tree, so neither the
                // profiles nor IsItemChecked can ever see it.
                if (Wow.Is64BitOperatingSystem)
                {
                    driver_node.Children.Add(rdma_driver_node);
                }

                package_sdk_node.Children.Add(core_sdk_node);
                package_sdk_node.Children.Add(cs_sdk_node);
                package_sdk_node.Children.Add(c_sdk_node);

                python_api_package_node.Children.Add(python_api_runtime_node);
                python_api_package_node.Children.Add(python_api_sdk_node);

                // Set which packages work together.
                package_node._dependent_clear.Add(package_sdk_node);
                package_node._dependent_clear.Add(python_api_package_node);

                // Unchecking the C++ core runtime unchecks everything built on it, including
                // ArenaView and the Python packages.
                core_runtime_node._dependent_clear.Add(core_sdk_node);
                core_runtime_node._dependent_clear.Add(c_runtime_node);
                core_runtime_node._dependent_clear.Add(c_sdk_node);
                core_runtime_node._dependent_clear.Add(cs_runtime_node);
                core_runtime_node._dependent_clear.Add(cs_sdk_node);
                core_runtime_node._dependent_clear.Add(python_api_runtime_node);
                core_runtime_node._dependent_clear.Add(python_api_sdk_node);
                core_runtime_node._dependent_clear.Add(arenaview_node);

                // Checking a node checks every node in its _dependent_set; this mirrors the
                // _dependent_clear entries of those nodes, so the two lists must be kept in step
                // when adding a feature.
                cs_runtime_node._dependent_set.Add(core_runtime_node);
                cs_runtime_node._dependent_clear.Add(cs_sdk_node);

                c_runtime_node._dependent_set.Add(core_runtime_node);
                c_runtime_node._dependent_clear.Add(c_sdk_node);
                c_runtime_node._dependent_clear.Add(python_api_runtime_node);
                c_runtime_node._dependent_clear.Add(python_api_sdk_node);


                // Dependents are written directly to _isChecked without recursion, so checking the
                // SDK group checks the runtime group node but not its individual runtimes.
                package_sdk_node._dependent_set.Add(package_node);
                
                core_sdk_node._dependent_set.Add(core_runtime_node);

                cs_sdk_node._dependent_set.Add(cs_runtime_node);
                cs_sdk_node._dependent_set.Add(core_runtime_node);

                c_sdk_node._dependent_set.Add(c_runtime_node);
                c_sdk_node._dependent_set.Add(core_runtime_node);

                python_api_package_node._dependent_set.Add(c_runtime_node);
                python_api_package_node._dependent_set.Add(core_runtime_node);

                python_api_runtime_node._dependent_set.Add(c_runtime_node);
                python_api_runtime_node._dependent_set.Add(core_runtime_node);
                python_api_runtime_node._dependent_clear.Add(python_api_sdk_node);

                python_api_sdk_node._dependent_set.Add(python_api_runtime_node);
                python_api_sdk_node._dependent_set.Add(c_runtime_node);
                python_api_sdk_node._dependent_set.Add(core_runtime_node);

                arenaview_node._dependent_set.Add(core_runtime_node);   

            // Must follow all Children.Add calls; nodes added afterwards get no parent and break
            // VerifyCheckState in SetIsChecked.
            root_node.Initialize();
            root_node.SetDefaults(profileType);

            return new List<FeatureTreeViewWithCheckboxesModel> { root_node };
        }

        /// <summary>
        ///  Determine if a specific MSI is set to installed.
        /// </summary>
        /// <param name="featureList">
        /// A list of features to search for a specific feature. This list is returned by InitFeatureTree
        /// </param>
        /// <param name="itemName">
        /// The string of the MSI item name.
        /// </param>
        /// <returns>
        /// Returns true if an item is marked as installed. If the same item appears multiple times, the function
        /// returns if any of them are set to installed
        /// </returns>
        public static bool IsItemChecked(List<FeatureTreeViewWithCheckboxesModel> featureList, string itemName)
        {
            // Only the first entry is searched; InitFeatureTree always returns a single-element
            // list holding the root.
            return IsItemCheckedHelper(featureList[0], itemName);
        }


        /// <summary>
        /// Helper function to recursively determine if a MSI feature is installed or not.
        /// </summary>
        /// <param name="root">
        /// The root FeatureTreeViewWithCheckboxesModel object to start searching. 
        /// </param>
        /// <param name="itemName">
        /// A string of the name of the MSI items to search. 
        /// </param>
        /// <returns>
        /// Returns true if the specific MSI is installed or not. If the same item appears multiple times, the function
        /// returns if any of them are set to installed
        /// </returns>
        public static bool IsItemCheckedHelper(FeatureTreeViewWithCheckboxesModel root, string itemName)
        {
            // If the current root is checked or partially checked, return true.
            // Item names carry an architecture suffix, e.g. "feat.arena.core_runtime" becomes
            // "feat.arena.core_runtime.x64" on a 64-bit system. A null (partial) state counts as
            // chosen.
            if ((root.FeatureId + (Wow.Is64BitOperatingSystem ? ".x64" : ".x86")).Equals(itemName) && (root.IsChecked == true || root.IsChecked == null))
            {
                return true;
            }
            
            // Check to see if this is a package that is checked
            // or if ANY of its children are checked.
            if ((root.ParentPkgId + (Wow.Is64BitOperatingSystem ? ".x64" : ".x86")).Equals(itemName) && root.IsChecked != false )
            {
                return true;
            }

            // Recursively finish searching the tree.
            foreach (FeatureTreeViewWithCheckboxesModel item in root.Children)
            {
                if (IsItemCheckedHelper(item, itemName))
                {
                    return true;
                }
            }

            return false;
        }


        private bool? _isChecked = false;
        FeatureTreeViewWithCheckboxesModel _parent = null;

        /// <summary>
        /// List of FeatureTreeViewModels which share a set operation. If the parent item of this current object is set to true, all
        /// children in this list must match it's value and vice versa. Used by the node to build the initial tree,
        /// and not intended for normal end user use.
        /// </summary>
        List<FeatureTreeViewWithCheckboxesModel> _dependent_set;
        
        /// <summary>
        /// List of FeatureTreeViewModels which share a clear operation. If the parent item of this current object is set to false, all
        /// children in this list must match it's value. Used by the node to build the initial tree,
        /// and not intended for normal end user use.
        /// </summary>
        List<FeatureTreeViewWithCheckboxesModel> _dependent_clear;

        /// <summary>
        /// The constructor for initializing the object.
        /// </summary>
        /// <param name="name">
        /// A string to the display name of this element which will be visible in the Install Custom GUI.
        /// </param>
        /// <param name="featureId">
        /// A string for the Feature Id of this object. This information is parsed by BootstrapperApplication.cs to determine
        /// what this object represents in the actual feature tree. If this object does not represent a specific MSI feature
        /// (such as a select all category), then the featureId is left empty.
        /// </param>
        /// <param name="parentPkgId">
        /// A string which points to the MSI package which holds this Feature Id. Also used by BootstrapperApplication.cs
        /// </param>
        /// <param name="isChecked">
        /// A bool? which determines if this node will default to an installed state on the tree. 
        /// </param>
        private FeatureTreeViewWithCheckboxesModel(string name, string featureId="", string parentPkgId ="", bool? isChecked = false)
        {
            this.Name = name;
            this.FeatureId = featureId;
            this.ParentPkgId = parentPkgId;
            this.Children = new List<FeatureTreeViewWithCheckboxesModel>();
            this.IsChecked = isChecked;
            this._dependent_clear = new List<FeatureTreeViewWithCheckboxesModel>();
            this._dependent_set = new List<FeatureTreeViewWithCheckboxesModel>();
        }

        /// <summary>
        /// Used for introducing the relationship of every node to it's parent element.
        /// </summary>
        private void Initialize()
        {
            foreach (FeatureTreeViewWithCheckboxesModel child in this.Children)
            {
                child._parent = this;
                child.Initialize();
            }
        }


        /// <summary>
        /// Adjust the check box defaults during the tree creation process from values in InitFeatureTree.
        /// </summary>
        /// <param name="profileType">
        /// The identifier of the ProfileType. This can be CameraUser, Developer, Custom or Empty. 
        /// </param>
        private void SetDefaults(ProfileType profileType = ProfileType.Custom)
        {
            // Find the right predefine candidate check boxes.

            switch (profileType)
            {
                // SetDefaults runs on every node, but each case only tests the node's children by
                // display name, so renaming a node in InitFeatureTree silently drops it from the
                // profile.
                case ProfileType.CameraUser:
                    foreach (FeatureTreeViewWithCheckboxesModel item in this.Children)
                    {
                        // Always include these IDs
                        if (item.Name.Equals("Arena Core (C++) Runtime")
                           || item.Name.Equals("Lucid Lwf Driver")
                           || (item.Name.Equals("RDMA Driver") && Wow.Is64BitOperatingSystem)
                           || item.Name.Equals("ArenaView")
                           || item.Name.Equals("Arena Documentation"))
                        {
                            // The full SetIsChecked path runs, so dependents are checked too; for
                            // example checking ArenaView also checks the C++ core runtime.
                            item.SetIsChecked(true, true, true);
                        }
                        item.SetDefaults(profileType);
                    }
                    break;
                case ProfileType.Developer:
                    foreach (FeatureTreeViewWithCheckboxesModel item in this.Children)
                    {
                        // Always include these IDs
                        if (item.Name.Equals("Arena Core (C++) Runtime")
                            || item.Name.Equals("Arena C Runtime")
                            || item.Name.Equals("Arena C# Runtime")
                            || item.Name.Equals("Lucid Lwf Driver")
                            || (item.Name.Equals("RDMA Driver") && Wow.Is64BitOperatingSystem)
                            || item.Name.Equals("ArenaView")
                            || item.Name.Equals("Arena Core (C++) SDK")
                            || item.Name.Equals("Arena C SDK")
                            || item.Name.Equals("Arena C# SDK")
                            || item.Name.Equals("Arena Documentation")
                            || item.Name.Equals("Arena Python API and Jupyter Notebooks Runtime")
                            || item.Name.Equals("Arena Python API and Jupyter Notebooks SDK"))
                        {
                            item.SetIsChecked(true, true, true);
                        }
                        item.SetDefaults(profileType);
                    }
                    break;
                case ProfileType.Custom:
                    foreach (FeatureTreeViewWithCheckboxesModel item in this.Children)
                    {
                        // Always include these IDs
                        if (item.Name.Equals("Arena Core (C++) Runtime")
                           || item.Name.Equals("Lucid Lwf Driver")
                           || (item.Name.Equals("RDMA Driver") && Wow.Is64BitOperatingSystem)
                           || item.Name.Equals("ArenaView")
                           || item.Name.Equals("Arena Documentation"))
                        {
                            item.SetIsChecked(true, true, true);
                        }
                        item.SetDefaults(profileType);
                    }
                    break;
                // Clears every child recursively, and the clear rules then cascade to dependents.
                case ProfileType.Empty:
                    foreach (FeatureTreeViewWithCheckboxesModel item in this.Children)
                    {
                        item.SetIsChecked(false, true, true);
                        item.SetDefaults(profileType);
                    }
                    break;
            }

        }

        /// <summary>
        /// Recursive search by suffixed feature id; the first match is set with full propagation
        /// and the search stops in that branch only, because the return leaves just the current
        /// loop.
        /// </summary>
        public void UpdateBundleFeatureCheckbox(string featureId, bool isChecked)
        {
            foreach (FeatureTreeViewWithCheckboxesModel item in this.Children)
            {
                if ((item.FeatureId + (Wow.Is64BitOperatingSystem ? ".x64" : ".x86")).Equals(featureId))
                {
                    item.SetIsChecked(isChecked, true, true);
                    return;
                }
                else
                {
                    item.UpdateBundleFeatureCheckbox(featureId, isChecked);
                }
            }
        }

        /// <summary>
        /// Return a list of FeatureTreeViewWithCheckboxesModel which compose the children of this check box item.
        /// </summary>
        public List<FeatureTreeViewWithCheckboxesModel> Children { get; private set; }
        
        /// <summary>
        /// Returns the initial installed state of a Check box item
        /// </summary>
        public bool IsInitiallySelected { get; private set; }

        /// <summary>
        /// Returns the string of the Check box display name
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// Return the FeatureId of the Check box item.
        /// </summary>
        public string FeatureId { get; private set; }

        /// <summary>
        /// Return the Optional ParentPkgId of the Check box item.
        /// </summary>
        public string ParentPkgId { get; set; }

        /// <summary>
        /// Determine if a Check Box item is installed or not. Also updates internal state to determine
        /// what other dependencies there are.
        /// </summary>
        public bool? IsChecked 
        {
            // Get the checkbox state
            get { return this._isChecked; } 
            // Set the checkbox state
            set { SetIsChecked(value, true, true); }
        }

        /// <summary>
        /// Set the installed state of the checkbox
        /// </summary>
        /// <param name="value">
        /// Installed state value is to be set to this element.
        /// </param>
        /// <param name="updateChildren">
        /// This will update the installed state of the children items in the tree too.
        /// </param>
        /// <param name="updateParent">
        /// If any state changes the parent elements, this will update the installed state of the parent tree.
        /// </param>
        private void SetIsChecked(bool? value, bool updateChildren, bool updateParent)
        {
            // Stops recursion: parent and dependent updates call back into SetIsChecked, and an
            // unchanged value ends the cycle.
            if (value == this._isChecked)
                return;

            this._isChecked = value;

            // A null value is never pushed down; a partial state is only derived from children,
            // never imposed on them.
            if (updateChildren && this._isChecked.HasValue)
                this.Children.ForEach(c => c.SetIsChecked(this._isChecked, true, false));


            if (value == true && this._dependent_set != null)
            {
                // Dependents are assigned directly rather than through SetIsChecked, so their own
                // dependents and children are not updated, and no event fires for them until the
                // notifications at the end.
                this._dependent_set.ForEach(i => i._isChecked = value);
                if (updateParent)
                {
                    // Recomputes each dependent's parent. Every node in these lists is a child of
                    // some node, so _parent is set after Initialize; the root is never a
                    // dependent.
                    this._dependent_set.ForEach(i => i._parent.VerifyCheckState());
                }
            }

            if (value == false && this._dependent_clear != null)
            {
                this._dependent_clear.ForEach(i => i._isChecked = value);
                if (updateParent)
                {
                    this._dependent_clear.ForEach(i => i._parent.VerifyCheckState());
                }
            }

            if (updateParent && this._parent != null)
            {
                this._parent.VerifyCheckState();
            }

            // Dependents are notified as well because their _isChecked may have been changed above
            // without raising an event.
            this.OnPropertyChanged("IsChecked");
            if (this._dependent_set != null)
            {
                this._dependent_set.ForEach(i => i.OnPropertyChanged("IsChecked"));
            }
            if (this._dependent_clear != null)
            {
                this._dependent_clear.ForEach(i => i.OnPropertyChanged("IsChecked"));
            }
        }

        /// <summary>
        /// Derives this node's state from its children: all equal gives that value, any mismatch
        /// gives null. With no children the state becomes null.
        /// </summary>
        private void VerifyCheckState()
        {
            bool? state = null;
            for (int i = 0; i < this.Children.Count; i++)
            {
                bool? current = this.Children[i].IsChecked;
                if (i == 0)
                {
                    state = current;
                }
                else if (state != current)
                {
                    state = null;
                    break;
                }
            }
            // Children are not updated, which would overwrite their mixed states; the parent is,
            // so the change moves up to the root.
            this.SetIsChecked(state, false, true);
        }

        void OnPropertyChanged(string prop)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(prop));
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion
    }
}
