/*
 * Drives the installer engine through detect, plan and apply, using engine events and the user's
 * commands, and records each phase in the root view model's InstallState. Detection records
 * whether this bundle is present, newer or older. DetectComplete then picks a dialog mode and
 * either opens the wizard's first page or, without the full UI, plans the command's action
 * straight away. Planning feeds the Bundle's requests into each package and MSI feature. A
 * successful plan is applied at once, and a failed plan or a finished apply stores its status in
 * Model.Result and calls Finish. Work that touches pages and command state is marshalled onto
 * ArenaBA.Dispatcher.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using ArenaInstaller.Enums;
using ArenaInstaller.Model;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace ArenaInstaller.ViewModel
{
    /// <summary>
    /// Joins the wizard to the installer engine: detection fills the Bundle and picks the dialog
    /// mode, planning takes each request from the Bundle, and applying reports progress and the
    /// result. The install, modify, repair and uninstall commands start a plan. WPF asks the
    /// commands again only after input, so each change the engine makes asks it at once.
    /// </summary>
    public class InstallationViewModel
    {
        /// <summary>
        /// Every handler reads and writes the root view model's Bundle, states, page manager and
        /// button flags, so this class keeps no install state of its own apart from the two
        /// detected versions.
        /// </summary>
        private RootViewModel m_root;

        /// <summary>
        /// Wires each engine event to a handler, then builds the four commands; each command's
        /// CanExecute reads one button flag on the root view model.
        /// </summary>
        public InstallationViewModel(RootViewModel root)
        {
            m_root = root;
            BootstrapperApplication ba = root.BAModel.BootstrapperApplication;
            ba.DetectBegin += DetectBegin;
            ba.DetectRelatedBundle += DetectRelatedBundle;
            // Detected package and feature states go straight into the Bundle, which later
            // supplies the plan requests and, for an installed bundle, the starting feature tree.
            ba.DetectPackageComplete += (sender, e) => m_root.Bundle.SetPackageState(e.PackageId, e.State);
            ba.DetectMsiFeature += (sender, e) => m_root.Bundle.SetFeatureState(e.FeatureId, e.State);
            ba.DetectComplete += DetectComplete;
            ba.PlanPackageBegin += PlanPackageBegin;
            ba.PlanMsiFeature += PlanMsiFeature;
            ba.PlanComplete += PlanComplete;
            ba.ExecutePackageBegin += ExecutePackageBegin;
            // Cache and execute progress only pass through Progress so that a pressed Cancel is
            // answered; they do not move the bar.
            ba.CacheAcquireProgress += (sender, e) => Progress(e);
            ba.ExecuteProgress += (sender, e) => Progress(e);
            // The bar follows the engine's overall progress alone.
            ba.Progress += (sender, e) => { m_root.ProgressStatusVal = e.OverallPercentage; Progress(e); };
            ba.ApplyComplete += ApplyComplete;

            InstallCommand = new RelayCommand(
                param => { ApplyFeatureTree(); Plan(LaunchAction.Install); },
                param => m_root.InstallButtonEnabled);
            InstallModifyCommand = new RelayCommand(
                param => { ApplyFeatureTree(); Plan(LaunchAction.Modify); },
                param => m_root.InstallModifyButtonEnabled);
            // PlannedAction is set before the page moves on, so the page manager goes straight to
            // progress.
            RepairCommand = new RelayCommand(
                param => Plan(LaunchAction.Repair),
                param => m_root.RepairButtonEnabled);
            // Uninstall ignores the feature tree; ConfigureForUninstall prepares the Bundle's
            // requests instead.
            UninstallCommand = new RelayCommand(
                param => { m_root.Bundle.ConfigureForUninstall(); Plan(LaunchAction.Uninstall); },
                param => m_root.UninstallButtonEnabled);
        }

        public Version InstalledNewerVersion { get; private set; }

        /// <summary>
        /// A non-null value makes DetectComplete choose Upgrade, unless the command is uninstall or
        /// a newer bundle was found.
        /// </summary>
        public Version InstalledOlderVersion { get; private set; }

        private ArenaInstaller.Model.Model BAModel => m_root.BAModel;

        /// <summary>
        /// Passive display also shows the window in ArenaBA.Run but counts as not full here, so it
        /// skips the wizard pages and plans at once.
        /// </summary>
        private bool FullUI => BAModel.Command.Display == Display.Full;

        #region Commands

        public ICommand InstallCommand { get; }

        public ICommand InstallModifyCommand { get; }

        public ICommand RepairCommand { get; }

        public ICommand UninstallCommand { get; }

        /// <summary>
        /// Must run before Plan, because the engine reads InstallFolder and PlanPackageBegin and
        /// PlanMsiFeature read the Bundle while planning.
        /// </summary>
        private void ApplyFeatureTree()
        {
            m_root.Bundle.CopyFromFeatureTreeToBundle(m_root.ArenaFeatureTree);
            BAModel.InstallDirectory = m_root.InstallType_InstallDirectory;
        }

        /// <summary>
        /// InstallState becomes Planning before Engine.Plan, so PlanComplete copies Planning into
        /// PreApplyState.
        /// </summary>
        private void Plan(LaunchAction action)
        {
            BAModel.PlannedAction = action;
            m_root.PageManager.ChangePage(PageDirection.Forward);
            m_root.InstallState = InstallationState.Planning;
            BAModel.Engine.Plan(action);
        }

        #endregion

        #region Detection

        private void DetectBegin(object sender, DetectBeginEventArgs e)
        {
            // DetectRelatedBundle may later overwrite this Present or Absent with Newer.
            m_root.DetectState = e.Installed ? DetectionState.Present : DetectionState.Absent;
            m_root.InstallState = InstallationState.Detecting;
        }

        private void DetectRelatedBundle(object sender, DetectRelatedBundleEventArgs e)
        {
            // Compared with this bundle's WixBundleVersion. A related bundle at 2.0 against 1.5
            // gives Newer and records 2.0. One at 1.0 records only InstalledOlderVersion and
            // leaves DetectState alone. An equal version changes nothing.
            if (e.Version > BAModel.Version)
            {
                m_root.DetectState = DetectionState.Newer;
                InstalledNewerVersion = e.Version;
            }
            else if (e.Version < BAModel.Version)
            {
                InstalledOlderVersion = e.Version;
            }
        }

        private void DetectComplete(object sender, DetectCompleteEventArgs e)
        {
            // Runs on the dispatcher because it changes pages, the feature tree and command state
            // that the UI binds to.
            ArenaBA.Dispatcher.Invoke(() =>
            {
                // A negative status is an HRESULT failure and marks detection Failed; zero or
                // positive counts as success.
                m_root.InstallState = e.Status >= 0 ? InstallationState.Waiting : InstallationState.Failed;

                // The order of the checks sets priority. An uninstall command wins, then a newer
                // installed bundle, then an older one, then this bundle being present. Only a
                // machine with none of these gets FreshInstall; for example, a present bundle with
                // an older related bundle gets Upgrade.
                if (BAModel.Command.Action == LaunchAction.Uninstall)
                {
                    m_root.DialogMode = DialogMode.Uninstall;
                }
                else if (m_root.DetectState == DetectionState.Newer)
                {
                    m_root.DialogMode = DialogMode.Downgrade;
                }
                else if (InstalledOlderVersion != null)
                {
                    m_root.DialogMode = DialogMode.Upgrade;
                }
                else if (m_root.DetectState == DetectionState.Present)
                {
                    m_root.DialogMode = DialogMode.ModifyRepair;
                    // The tree starts from what is installed.
                    List<FeatureTreeViewWithCheckboxesModel> tree = m_root.ArenaFeatureTree;
                    // A property cannot be passed by ref, so a local copy is passed and the
                    // possibly replaced list is assigned back.
                    m_root.Bundle.CopyBundleFeaturesToFeatureTree(ref tree);
                    m_root.ArenaFeatureTree = tree;
                }
                else
                {
                    m_root.DialogMode = DialogMode.FreshInstall;
                }

                // In the full wizard nothing is planned here; a user command later calls Plan.
                if (FullUI)
                {
                    if (m_root.DialogMode == DialogMode.ModifyRepair)
                        m_root.PageManager.SetSpecificPage(Pages.WelcomePageModifyRepair);
                    else
                        m_root.PageManager.SetFirstPage();
                }
                else if (m_root.InstallState == InstallationState.Failed)
                {
                    // Without the full UI, a failed detection ends the installer: the status
                    // becomes the code Engine.Quit receives once the dispatcher stops.
                    BAModel.Result = e.Status;
                    ArenaBA.Dispatcher.InvokeShutdown();
                }
                else
                {
                    // Without the full wizard, the command's action is planned at once.
                    if (BAModel.Command.Action == LaunchAction.Install)
                    {
                        // An unattended install has no feature tree from the user, so the Bundle
                        // takes its default features before planning.
                        m_root.Bundle.SetDefaultFeatures();
                        m_root.Bundle.UpdateParentPackages();
                    }
                    else if (BAModel.Command.Action == LaunchAction.Uninstall)
                    {
                        m_root.Bundle.ConfigureForUninstall();
                    }
                    // Other actions, such as repair, leave the Bundle unchanged before planning.
                    BAModel.PlannedAction = BAModel.Command.Action;
                    m_root.InstallState = InstallationState.Planning;
                    // The progress header follows the dialog mode, which is known only now.
                    if (BAModel.Command.Display == Display.Passive)
                        m_root.PageManager.SetSpecificPage(Pages.ProgressPage);
                    BAModel.Engine.Plan(BAModel.Command.Action);
                }
                // Re-runs every command's CanExecute now that the dialog mode and install state
                // have changed; otherwise the buttons would update only after the next input.
                CommandManager.InvalidateRequerySuggested();
            });
        }

        #endregion

        #region Planning

        // A package or feature the Bundle asks nothing of keeps the engine's own request.
        private void PlanPackageBegin(object sender, PlanPackageBeginEventArgs e)
        {
            // Example: a package the Bundle requests as Absent is planned Absent whatever the
            // engine proposed.
            RequestState request = m_root.Bundle.GetPackageRequestedState(e.PackageId);
            if (request != RequestState.None)
                e.State = request;
        }

        private void PlanMsiFeature(object sender, PlanMsiFeatureEventArgs e)
        {
            FeatureAction action = m_root.Bundle.GetFeatureRequestedState(e.FeatureId);
            // AddLocal and Reinstall both map to Local and Remove maps to Absent; any other action
            // leaves the engine's planned state.
            if (action == FeatureAction.AddLocal || action == FeatureAction.Reinstall)
                e.State = FeatureState.Local;
            else if (action == FeatureAction.Remove)
                e.State = FeatureState.Absent;
        }

        private void PlanComplete(object sender, PlanCompleteEventArgs e)
        {
            if (e.Status >= 0)
            {
                // PreApplyState keeps the state from before applying, which is Planning whether
                // Plan or DetectComplete started the plan.
                m_root.PreApplyState = m_root.InstallState;
                m_root.InstallState = InstallationState.Applying;
                // Only the command requery is marshalled; Apply itself is called on the thread
                // that raised PlanComplete.
                ArenaBA.Dispatcher.Invoke(() => CommandManager.InvalidateRequerySuggested());
                // The engine gets the wizard's window handle as the parent for any windows it
                // shows; the handle is assigned only when ArenaBA.Run showed the window.
                BAModel.Engine.Apply(m_root.ViewWindowHandle);
            }
            else
            {
                // A failed plan never applies: its status becomes the exit code, and Finish moves
                // to the finish page or shuts down.
                BAModel.Result = e.Status;
                m_root.InstallState = InstallationState.Failed;
                Finish();
            }
        }

        #endregion

        #region Applying

        private void ExecutePackageBegin(object sender, ExecutePackageBeginEventArgs e)
        {
            // Shows the running package's display name, or its raw id when the Bundle has no such
            // package.
            Package package = m_root.Bundle.Packages.Find(p => p.Id == e.PackageId);
            m_root.ProgressStatusText = package != null ? package.DisplayName : e.PackageId;
            Progress(e);
        }

        // Every progress answer cancels once Cancel has been pressed.
        private void Progress(ResultEventArgs e)
        {
            if (m_root.CancelButtonPressed)
            {
                // Setting Cancel on the callback's result is what tells the engine to stop;
                // Canceled records that the user asked for it.
                e.Result = Result.Cancel;
                m_root.Canceled = true;
            }
        }

        private void ApplyComplete(object sender, ApplyCompleteEventArgs e)
        {
            // Result is set before Finish, so a shutdown without the full UI quits the engine with
            // this status.
            BAModel.Result = e.Status;
            m_root.InstallState = e.Status >= 0 ? InstallationState.Applied : InstallationState.Failed;
            Finish();
        }

        // The full wizard moves on to the finish page; otherwise the installer ends.
        private void Finish()
        {
            // InvokeShutdown ends Dispatcher.Run in ArenaBA.Run, which then calls Engine.Quit with
            // Result.
            if (FullUI)
                ArenaBA.Dispatcher.Invoke(() =>
                {
                    m_root.PageManager.ChangePage(PageDirection.Forward);
                    CommandManager.InvalidateRequerySuggested();
                });
            else
                ArenaBA.Dispatcher.InvokeShutdown();
        }

        #endregion
    }
}
