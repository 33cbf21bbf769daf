/*
 * Checks the installer's feature-tree model against the bundle loaded by BundleXMLLoader. Profiles
 * become feature and package requests, checkbox changes spread through the features they depend on
 * and up to parent nodes, and detected feature states are turned back into a tree. Ids carry an
 * architecture suffix, so lookups append Arch, and lists are sorted before comparison so order
 * plays no part.
 */
using System.Collections.Generic;
using System.Linq;
using ArenaInstaller.Model;
using ArenaInstaller.ViewModel;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace ProgramTests
{
    public class InstallerModelTests
    {
        static readonly string Arch = ArenaInstaller.Wow.Is64BitOperatingSystem ? ".x64" : ".x86";

        /// <summary>
        /// Depth-first search returning the first node with the name, a node before its children,
        /// or null when none matches.
        /// </summary>
        static FeatureTreeViewWithCheckboxesModel Find(FeatureTreeViewWithCheckboxesModel node, string name) =>
            node.Name == name ? node : node.Children.Select(c => Find(c, name)).FirstOrDefault(f => f != null);

        static List<string> Requested(Bundle bundle) =>
            bundle.PackageFeatures.Where(f => f.RequestedState == FeatureAction.AddLocal).Select(f => f.Id).OrderBy(id => id).ToList();

        static List<string> Ids(params string[] ids) => ids.Select(id => id + Arch).OrderBy(id => id).ToList();

        [Fact]
        public void TurnsEachProfileIntoPackageAndFeatureRequests()
        {
            Bundle bundle = BundleXMLLoader.Load();

            // One bundle takes three profiles in turn, so each copy must replace the requests of
            // the one before; the Empty profile at the end must leave none.
            bundle.CopyFromFeatureTreeToBundle(FeatureTreeViewWithCheckboxesModel.InitFeatureTree(ProfileType.CameraUser));
            List<string> cameraUser = Ids("feat.arena.core_runtime", "feat.arena.arenaview", "feat.arena.docs", "feat.lucid.driver");
            // Only on a 64-bit system does the camera-user profile also request the RDMA driver
            // feature.
            if (Arch == ".x64")
                cameraUser = cameraUser.Append("feat.lucid.driver.rdma.x64").OrderBy(id => id).ToList();
            Assert.Equal(cameraUser, Requested(bundle));
            Assert.Equal(FeatureAction.Remove, bundle.GetFeatureRequestedState("feat.arena.cs_sdk" + Arch));
            Assert.Equal(RequestState.Present, bundle.GetPackageRequestedState("msi.lucid.driver" + Arch));
            Assert.Equal(RequestState.Absent, bundle.GetPackageRequestedState("msi.arena.cs_sdk" + Arch));
            // Packages of the other architecture are never requested.
            Assert.All(bundle.Packages.Where(p => !p.Id.EndsWith(Arch)), p => Assert.Equal(RequestState.Absent, p.RequestedState));

            bundle.CopyFromFeatureTreeToBundle(FeatureTreeViewWithCheckboxesModel.InitFeatureTree(ProfileType.Developer));
            // The developer profile must request exactly half of all listed features and every
            // package of this architecture.
            Assert.Equal(bundle.PackageFeatures.Count / 2, Requested(bundle).Count);
            Assert.All(bundle.Packages.Where(p => p.Id.EndsWith(Arch)), p => Assert.Equal(RequestState.Present, p.RequestedState));

            bundle.CopyFromFeatureTreeToBundle(FeatureTreeViewWithCheckboxesModel.InitFeatureTree(ProfileType.Empty));
            Assert.Empty(Requested(bundle));
        }

        [Fact]
        public void TreeSetsAndClearsWhatFeaturesRestOn()
        {
            FeatureTreeViewWithCheckboxesModel root = FeatureTreeViewWithCheckboxesModel.InitFeatureTree(ProfileType.Empty)[0];
            Assert.False(root.IsChecked);

            // Checking the C# SDK also checks the two runtimes it needs but not the C runtime,
            // leaving the runtime group and the root null, the mixed state of a three-state
            // checkbox.
            Find(root, "Arena C# SDK").IsChecked = true;
            Assert.True(Find(root, "Arena C# Runtime").IsChecked);
            Assert.True(Find(root, "Arena Core (C++) Runtime").IsChecked);
            Assert.False(Find(root, "Arena C Runtime").IsChecked);
            Assert.Null(Find(root, "Arena Runtime Packages").IsChecked);
            Assert.Null(root.IsChecked);

            Find(root, "ArenaView").IsChecked = true;
            // Clearing the C++ runtime also clears what needs it: the C# SDK, the C# runtime and
            // ArenaView, though ArenaView was just checked; the root then reads false.
            Find(root, "Arena Core (C++) Runtime").IsChecked = false;
            Assert.False(Find(root, "Arena C# SDK").IsChecked);
            Assert.False(Find(root, "Arena C# Runtime").IsChecked);
            Assert.False(Find(root, "ArenaView").IsChecked);
            Assert.False(root.IsChecked);

            // Checking a group checks its children.
            Find(root, "Drivers").IsChecked = true;
            Assert.True(Find(root, "Lucid Lwf Driver").IsChecked);
        }

        [Fact]
        public void FeatureTreeFollowsDetectedFeatures()
        {
            Bundle bundle = BundleXMLLoader.Load();
            // Installed features (Local) and ones already requested for install (AddLocal) both
            // show as checked, and the checked C SDK brings in the C runtime.
            bundle.SetFeatureState("feat.arena.c_sdk" + Arch, FeatureState.Local);
            bundle.SetFeatureState("feat.lucid.driver" + Arch, FeatureState.Local);
            bundle.PackageFeatures.Find(f => f.Id == "feat.arena.docs" + Arch).RequestedState = FeatureAction.AddLocal;
            List<FeatureTreeViewWithCheckboxesModel> tree = null;

            // The tree goes in as null and is built by the call.
            bundle.CopyBundleFeaturesToFeatureTree(ref tree);

            Assert.True(Find(tree[0], "Arena C SDK").IsChecked);
            Assert.True(Find(tree[0], "Arena C Runtime").IsChecked);
            Assert.True(Find(tree[0], "Lucid Lwf Driver").IsChecked);
            Assert.True(Find(tree[0], "Arena Documentation").IsChecked);
            Assert.False(Find(tree[0], "ArenaView").IsChecked);
            Assert.False(Find(tree[0], "Arena C# SDK").IsChecked);
        }

        [Fact]
        public void DefaultsAndUninstallRequestTheRightPackages()
        {
            Bundle bundle = BundleXMLLoader.Load();
            // Defaults request the core runtime, ArenaView and driver features;
            // UpdateParentPackages then marks their packages Present, while docs, with no
            // requested feature, stays None.
            bundle.SetDefaultFeatures();
            bundle.UpdateParentPackages();
            Assert.Equal(Ids("feat.arena.core_runtime", "feat.arena.arenaview", "feat.lucid.driver"), Requested(bundle));
            Assert.Equal(RequestState.Present, bundle.GetPackageRequestedState("msi.lucid.driver" + Arch));
            Assert.Equal(RequestState.Present, bundle.GetPackageRequestedState("msi.arena.arenaview" + Arch));
            Assert.Equal(RequestState.None, bundle.GetPackageRequestedState("msi.arena.docs" + Arch));

            bundle = BundleXMLLoader.Load();
            bundle.SetPackageState("msi.arena.docs" + Arch, PackageState.Present);
            bundle.SetFeatureState("feat.arena.docs" + Arch, FeatureState.Local);
            // Uninstall touches only what is installed: docs, set Present and Local, becomes
            // Absent and Remove, while the C SDK, never installed, stays None.
            bundle.ConfigureForUninstall();
            Assert.Equal(RequestState.Absent, bundle.GetPackageRequestedState("msi.arena.docs" + Arch));
            Assert.Equal(FeatureAction.Remove, bundle.GetFeatureRequestedState("feat.arena.docs" + Arch));
            Assert.Equal(RequestState.None, bundle.GetPackageRequestedState("msi.arena.c_sdk" + Arch));
            Assert.Equal(FeatureAction.None, bundle.GetFeatureRequestedState("feat.arena.c_sdk" + Arch));
        }
    }
}
