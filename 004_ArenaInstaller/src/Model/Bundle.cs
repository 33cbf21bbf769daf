/*
 * Holds the bundle's packages and features as read from the WiX bootstrapper application data XML,
 * and tracks a current state and a requested state for each of them. Lookups by id use List.Find
 * with an exact string match. For an unknown id, setters do nothing and getters return None or
 * Unknown. Checkbox choices from the feature tree come in through CopyFromFeatureTreeToBundle and
 * go back out through CopyBundleFeaturesToFeatureTree. UpdateParentPackages reads the features'
 * requested states, so those must be set before it is called.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Xml;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using ArenaInstaller.ViewModel;

namespace ArenaInstaller.Model
{
    /// <summary>
    /// The root element name and namespace must match the document exactly, or XmlSerializer
    /// rejects the file when it deserializes it.
    /// </summary>
    [XmlRootAttribute("BootstrapperApplicationData", Namespace = "http://schemas.microsoft.com/wix/2010/BootstrapperApplicationData", IsNullable = false)]
    public class Bundle
    {
        /// <summary>
        /// Each repeated element of this name becomes one entry of the list below.
        /// </summary>
        [XmlElement("WixBundleProperties")]
        public BundleAttributes BundleAttributes { get; set; }
        [XmlElement("WixPackageProperties")]
        public List<Package> Packages { get; set; }
        [XmlElement("WixPackageFeatureInfo")]
        public List<Feature> PackageFeatures { get; set; }

        /// <summary>
        /// The lists start empty, so the Find calls below have a list to search even for a bundle
        /// not built from XML.
        /// </summary>
        public Bundle()
        {
            Packages = new List<Package>();
            PackageFeatures = new List<Feature>();
        }

        public void SetFeatureState(string featureId, FeatureState state)
        {
            // Find returns only the first feature with this id, so if an id is duplicated only the
            // first entry is updated.
            Feature f = PackageFeatures.Find(x => x.Id.Equals(featureId));
            if(f != null)
            {
                f.CurrentState = state;
            }
        }

        public void SetPackageState(string packageId, PackageState state)
        {
            Package p = Packages.Find(x => x.Id.Equals(packageId));
            if (p != null)
            {
                p.CurrentState = state;
            }
        }

        public FeatureAction GetFeatureRequestedState(string featureId)
        {
            Feature f = PackageFeatures.Find(x => x.Id.Equals(featureId));
            if (f != null)
            {
                return f.RequestedState;
            }
            return FeatureAction.None;
        }

        public FeatureState GetFeatureCurrentState(string featureId)
        {
            Feature f = PackageFeatures.Find(x => x.Id.Equals(featureId));
            if (f != null)
            {
                return f.CurrentState;
            }
            return FeatureState.Unknown;
        }

        public RequestState GetPackageRequestedState(string packageId)
        {
            Package p = Packages.Find(x => x.Id.Equals(packageId));
            if (p != null)
            {
                return p.RequestedState;
            }
            return RequestState.None;
        }

        public PackageState GetPackageCurrentState(string packageId)
        {
            Package p = Packages.Find(x => x.Id.Equals(packageId));
            if (p != null)
            {
                return p.CurrentState;
            }
            return PackageState.Unknown;
        }


        /// <summary>
        /// Turns the checkbox tree into an install plan. Every feature gets AddLocal if checked, or
        /// Remove if not, so a feature that is installed and left unchecked is uninstalled.
        /// </summary>
        public void CopyFromFeatureTreeToBundle(List<FeatureTreeViewWithCheckboxesModel> FeatureTree)
        {
            foreach(Feature feature in PackageFeatures)
            {
                if (FeatureTreeViewWithCheckboxesModel.IsItemChecked(FeatureTree, feature.Id))
                {
                    feature.RequestedState = FeatureAction.AddLocal;
                }
                else
                {
                    //Uninstall
                    feature.RequestedState = FeatureAction.Remove;
                }
            }
            //Reset RequestState
            foreach (Package package in Packages)
            {
                package.RequestedState = RequestState.None;
            }
            // Each package is driven by its own checkbox, found by package id, and becomes Present
            // or Absent.
            foreach (Package package in Packages)
            {
                if (FeatureTreeViewWithCheckboxesModel.IsItemChecked(FeatureTree, package.Id))
                {
                    package.RequestedState = RequestState.Present;
                }
                else
                {
                    package.RequestedState = RequestState.Absent;
                }
            }

            
        }

        /// <summary>
        /// Requests only three features, choosing the suffix from the OS bitness. On a 64-bit OS it
        /// matches "feat.lucid.driver.x64" but not the ".x86" one. The requested state of every
        /// other feature is left unchanged.
        /// </summary>
        public void SetDefaultFeatures()
        {
            foreach (Feature feature in PackageFeatures)
            {
                if (feature.Id.Equals("feat.arena.core_runtime" + (Wow.Is64BitOperatingSystem ? ".x64" : ".x86")) ||
                    feature.Id.Equals("feat.arena.arenaview" + (Wow.Is64BitOperatingSystem ? ".x64" : ".x86")) ||
                    feature.Id.Equals("feat.lucid.driver" + (Wow.Is64BitOperatingSystem ? ".x64" : ".x86")))
                {
                    feature.RequestedState = FeatureAction.AddLocal;
                }
            }
        }

        /// <summary>
        /// Through the ref parameter, the caller's list is replaced by a fresh Custom tree. A
        /// feature is checked if it is installed locally or already requested as AddLocal or
        /// Reinstall, and unchecked otherwise.
        /// </summary>
        public void CopyBundleFeaturesToFeatureTree(ref List<FeatureTreeViewWithCheckboxesModel> FeatureTree)
        {
            FeatureTree = FeatureTreeViewWithCheckboxesModel.InitFeatureTree(ProfileType.Custom);


            foreach (Feature feature in PackageFeatures)
            {
				if (feature.CurrentState == FeatureState.Local ||
					feature.RequestedState == FeatureAction.AddLocal ||
					feature.RequestedState == FeatureAction.Reinstall)
				{
                    FeatureTree[0].UpdateBundleFeatureCheckbox(feature.Id, true);                    
                }
                else
                {
                    FeatureTree[0].UpdateBundleFeatureCheckbox(feature.Id, false);                    
                }
            }
        }

        /// <summary>
        /// Marks a package Present if at least one of its features is requested as AddLocal. This
        /// only ever raises a package; it never sets one to Absent.
        /// </summary>
        public void UpdateParentPackages()
        {
            foreach (Package package in Packages)
            {
                Feature feature = PackageFeatures.Find(x => x.PackageId.Equals(package.Id) && x.RequestedState == FeatureAction.AddLocal);
                if (feature != null)
                {
                    package.RequestedState = RequestState.Present;
                }
            }
        }

        /// <summary>
        /// Only packages that are Present and features that are Local are changed. Everything else
        /// keeps whatever requested state it already had.
        /// </summary>
        public void ConfigureForUninstall()
        {
            foreach (Package package in Packages)
            {
                if (package.CurrentState == PackageState.Present)
                {
                    package.RequestedState = RequestState.Absent;
                }
            }

            foreach (Feature feature in PackageFeatures)
            {
                if (feature.CurrentState == FeatureState.Local)
                {
                    feature.RequestedState = FeatureAction.Remove;
                }
            }
        }
    }
}
