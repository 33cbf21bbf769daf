/*
 * Holds the whole state of a multi-page installer wizard for WPF binding: page visibility flags,
 * button texts and enablement, page blurbs, profile choices, install directory, progress values
 * and finish-page options. Most setters store a value and raise a change notification through the
 * base class. Navigation goes through a PageManager built in InitPageManager, and the CanNext,
 * BackButtonEnabled and CanModify getters are computed from its current page rather than stored.
 * The install, modify, repair and uninstall commands come from an InstallationViewModel that the
 * constructor creates with this object. The constructor must finish, and InitPageManager must run,
 * before anything reads the page-based getters or runs the navigation commands.
 */
using ArenaBA.Core;
using ArenaInstaller.Enums;
using ArenaInstaller.Model;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ArenaInstaller.ViewModel;
using System.Windows.Forms;
using System.IO;

namespace ArenaInstaller.ViewModel
{
    /// <summary>
    /// Derives from PropertyNotifyBase. Every notifying setter calls its OnPropertyChanged with
    /// nameof of the property, so renaming a property keeps its notification name in step.
    /// </summary>
    public class RootViewModel : PropertyNotifyBase
    {
        /// <summary>
        /// Installer model passed to the constructor. It supplies Version for the version string
        /// and the starting InstallDirectory, and it receives the new InstallDirectory when the
        /// user browses for one.
        /// </summary>
        public Model.Model BAModel;

        /// <summary>
        /// Command objects are created on the first read of the matching property and then reused,
        /// so every later read returns the same instance.
        /// </summary>
        private ICommand cancelCommand;
        private ICommand closeCommand;
        private ICommand modifyCommand;
        private ICommand nextCommand;
        private ICommand backCommand;
        private ICommand changeInstallDirCommand;
        /// <summary>
        /// canceled and cancelButtonPressed are separate flags. The Cancel command only sets
        /// cancelButtonPressed, while canceled is written through the Canceled property and,
        /// together with installState, decides whether Cancel can run.
        /// </summary>
        private bool canceled;
        private bool cancelButtonPressed;
        /// <summary>
        /// Backing values for InstallState and DetectState. Their setters ignore assignments of the
        /// current value and re-raise CancelEnabled on a real change.
        /// </summary>
        private InstallationState installState;
        private DetectionState detectState;
        private DialogMode m_InstallerMode;
        private System.Windows.Controls.TreeView m_featureTree;
        /// <summary>
        /// Loaded by BundleXMLLoader.Load in the constructor. The Bundle setter raises no
        /// notification, so replacing the bundle later does not refresh bindings.
        /// </summary>
        private Bundle m_bundle;
        /// <summary>
        /// Stays null until InitPageManager runs. The CanNext, BackButtonEnabled and CanModify
        /// getters and the Next, Back and Modify commands all dereference it.
        /// </summary>
        private PageManager m_pageManager;
        private System.Windows.FrameworkElement m_currentControl;
        private string m_InstallerVersionString;
        private bool m_InstallType_CameraUserChecked;
        private bool m_InstallType_DeveloperChecked;
        private bool m_InstallType_CustomChecked;
        private bool m_InstallType_ChangeInstallDirControlsEnabled;
        private bool m_licenceAcceptCheckbox;
        private bool m_WelcomePageEnabled;
        private bool m_WelcomeInitialPageEnabled;
        private bool m_WelcomePageModifyRepairEnabled;
        private bool m_Welcome_Install_Text_Enabled;
        private bool m_Welcome_Uninstall_Text_Enabled;
        private bool m_Welcome_Downgrade_Text_Enabled;
        private bool m_Welcome_Upgrade_Text_Enabled;
        private bool m_LicencePageEnabled;
        private bool m_InstallTypePageEnabled;
        private bool m_DriverSelectionPageEnabled;
        private bool m_ConfirmInstallPageEnabled;
        private bool m_FeatureSelectionPageEnabled;
        private bool m_ProgressPageEnabled;
        private bool m_FinishPageEnabled;
        private string m_InstallButtonText;
        private bool m_InstallButtonEnabled;
        private bool m_CanInstall;
        private string m_InstallModifyButtonText;
        private bool m_InstallModifyButtonEnabled;
        private bool m_CanInstallModify;
        private string m_UninstallButtonText;
        private bool m_UninstallButtonEnabled;
        private bool m_CanUninstall;
        private string m_RepairButtonText;
        private bool m_RepairButtonEnabled;
        private bool m_CanRepair;
        private string m_ModifyButtonText;
        private bool m_ModifyButtonEnabled;
        private bool m_CanModify;
        private string m_ExitButtonText;
        private bool m_ExitButtonEnabled;
        private bool m_CanExit;
        private string m_BackButtonText;
        private bool m_BackButtonEnabled;
        private bool m_CanBack;
        private string m_CancelButtonText;
        private bool m_CancelButtonEnabled;
        private bool m_CanCancel;
        private string m_NextButtonText;
        private bool m_NextButtonEnabled;
        private bool m_CanNext;
        private string m_WelcomeText;
        private string m_Welcome_Install_Text;
        private string m_Welcome_Uninstall_Text;
        private string m_Welcome_Downgrade_Text;
        private string m_Welcome_Upgrade_Text;
        private string m_LicenceBlurb;
        private bool m_LicenseCheckbox;
        private string m_InstallTypeBlurb;
        private List<List<string>> m_FeatureList;
        private string m_Feature_blurb;
        private bool m_LwfDriverCheckbox;
        private string m_ConfirmBlurb;
        private string m_SelectedProfileBlurb;
        private string m_DriverWillBeInstalledBlurb;
        private bool m_RdmaProfileBlurbVisible;
        private int m_ProgressStatusVal;
        private string m_ProgressStatusText;
        private string m_ProgressHeaderText;
        private string m_FinishBlurb;
        private string m_FinalPageHeaderText;
        private string m_FinalPageBodyText;
        private bool m_postLaunchGSMCheckbox;
        private bool m_postLaunchGSMIsChecked;
        private bool m_postLaunchSDKDocCheckbox;
        private bool m_postLaunchSDKDocIsChecked;
        private bool m_postLaunchArenaViewCheckbox;
        private bool m_postLaunchArenaViewIsChecked;
        private bool m_postShortcutArenaViewCheckbox;
        private bool m_postShortcutArenaViewIsChecked;
        private bool m_postLaunchRestartNowCheckbox;
        private bool m_postLaunchRestartNowIsChecked;
        private string m_FinishFailureBlurb;
        /// <summary>
        /// There are three separately built trees. The Custom tree is exposed as ArenaFeatureTree
        /// and is the one CanNext checks. The Camera User and Developer trees are built once in the
        /// constructor and are exposed without change notification.
        /// </summary>
        private List<FeatureTreeViewWithCheckboxesModel> m_CameraUserProfile;
        private List<FeatureTreeViewWithCheckboxesModel> m_DeveloperProfile;
        private List<FeatureTreeViewWithCheckboxesModel> m_arenaFeatureTree;
        /// <summary>
        /// Path shown on the install type page. It is seeded from BAModel.InstallDirectory and is
        /// written together with it when the user picks a folder through ChangeInstallDirCommand.
        /// </summary>
        private string m_InstallType_InstallDirectory;

        public DialogMode DialogMode
        {
            get => m_InstallerMode;
            set
            {
                m_InstallerMode = value;
                OnPropertyChanged(nameof(DialogMode));
            }
        }
        public System.Windows.Controls.TreeView FeatureTree
        {
            get => m_featureTree;
            set
            {
                m_featureTree = value;
                OnPropertyChanged(nameof(FeatureTree));
            }
        }
        public Bundle Bundle
        {
            get => m_bundle;
            set => m_bundle = value;
        }
        /// <summary>
        /// Outside code can only read this. InitPageManager assigns the backing field directly
        /// instead of going through this private setter.
        /// </summary>
        public PageManager PageManager
        {
            get => m_pageManager;
            private set => m_pageManager = value;
        }
        /// <summary>
        /// Every assignment notifies, even when the same element is assigned again.
        /// </summary>
        public System.Windows.FrameworkElement CurrentControl
        {
            get => m_currentControl;
            set
            {
                m_currentControl = value;
                OnPropertyChanged(nameof(CurrentControl));
            }
        }

        #region Branding String Definitions

        /// <summary>
        /// Computed on every read and never announced through a notification. For example, a
        /// Version whose ToString gives 1.2.3 yields v1.2.3.
        /// </summary>
        public string InstallerVersionString => "v" + BAModel.Version.ToString();

        #endregion

        #region Install Type Page

        /// <summary>
        /// Turning this profile on rewrites SelectedProfileBlurb for the confirm page; turning it
        /// off leaves the blurb alone, so the blurb names the last profile turned on. CanNext is
        /// re-announced because, on the install type page, any one of the three profile flags being
        /// true makes Next available. The Developer and Custom setters follow the same pattern.
        /// </summary>
        public bool InstallType_CameraUserChecked
        {
            get => m_InstallType_CameraUserChecked;
            set
            {
                if (value)
                    SelectedProfileBlurb = "Selected Installation Profile: Camera User";
                m_InstallType_CameraUserChecked = value;
                OnPropertyChanged(nameof(InstallType_CameraUserChecked));
                // The getter of CanNext is computed, so this notification is what makes bound
                // controls ask it again after the profile changes.
                OnPropertyChanged(nameof(CanNext));
            }
        }

        public bool InstallType_DeveloperChecked
        {
            get => m_InstallType_DeveloperChecked;
            set
            {
                if (value)
                    SelectedProfileBlurb = "Selected Installation Profile: Developer";
                m_InstallType_DeveloperChecked = value;
                OnPropertyChanged(nameof(InstallType_DeveloperChecked));
                OnPropertyChanged(nameof(CanNext));
            }
        }

        public bool InstallType_CustomChecked
        {
            get => m_InstallType_CustomChecked;
            set
            {
                if (value)
                    SelectedProfileBlurb = "Selected Installation Profile: Custom";
                m_InstallType_CustomChecked = value;
                OnPropertyChanged(nameof(InstallType_CustomChecked));
                OnPropertyChanged(nameof(CanNext));
            }
        }

        public bool InstallType_ChangeInstallDirControlsEnabled
        {
            get => m_InstallType_ChangeInstallDirControlsEnabled;
            set { m_InstallType_ChangeInstallDirControlsEnabled = value; OnPropertyChanged(nameof(InstallType_ChangeInstallDirControlsEnabled)); }
        }

        /// <summary>
        /// Read by ValidateInstallPath. The constructor seeds it from BAModel, and
        /// ChangeInstallDirCommand writes it together with BAModel.InstallDirectory.
        /// </summary>
        public string InstallType_InstallDirectory { get => m_InstallType_InstallDirectory; set { m_InstallType_InstallDirectory = value; OnPropertyChanged(nameof(InstallType_InstallDirectory)); } }

        #endregion

        #region License Page

        /// <summary>
        /// On the licence page this flag alone decides CanNext, so each change re-raises CanNext.
        /// LicenseCheckbox is a different property and CanNext does not read it.
        /// </summary>
        public bool LicenceAcceptCheckbox
        {
            get => m_licenceAcceptCheckbox;
            set
            {
                m_licenceAcceptCheckbox = value;
                OnPropertyChanged(nameof(LicenceAcceptCheckbox));
                OnPropertyChanged(nameof(CanNext));
            }
        }

        #endregion

        #region Welcome Page

        /// <summary>
        /// The welcome page flags below have no logic or defaults here. They start false, and
        /// nothing in this class assigns them.
        /// </summary>
        public bool WelcomePageEnabled
        {
            get => m_WelcomePageEnabled;
            set { m_WelcomePageEnabled = value; OnPropertyChanged(nameof(WelcomePageEnabled)); }
        }
        public bool WelcomeInitialPageEnabled
        {
            get => m_WelcomeInitialPageEnabled;
            set { m_WelcomeInitialPageEnabled = value; OnPropertyChanged(nameof(WelcomeInitialPageEnabled)); }
        }
        public bool WelcomePageModifyRepairEnabled
        {
            get => m_WelcomePageModifyRepairEnabled;
            set { m_WelcomePageModifyRepairEnabled = value; OnPropertyChanged(nameof(WelcomePageModifyRepairEnabled)); }
        }

        public bool Welcome_Install_Text_Enabled
        {
            get => m_Welcome_Install_Text_Enabled;
            set { m_Welcome_Install_Text_Enabled = value; OnPropertyChanged(nameof(Welcome_Install_Text_Enabled)); }
        }
        public bool Welcome_Uninstall_Text_Enabled
        {
            get => m_Welcome_Uninstall_Text_Enabled;
            set { m_Welcome_Uninstall_Text_Enabled = value; OnPropertyChanged(nameof(Welcome_Uninstall_Text_Enabled)); }
        }

        public bool Welcome_Downgrade_Text_Enabled
        {
            get => m_Welcome_Downgrade_Text_Enabled;
            set { m_Welcome_Downgrade_Text_Enabled = value; OnPropertyChanged(nameof(Welcome_Downgrade_Text_Enabled)); }
        }

        public bool Welcome_Upgrade_Text_Enabled
        {
            get => m_Welcome_Upgrade_Text_Enabled;
            set { m_Welcome_Upgrade_Text_Enabled = value; OnPropertyChanged(nameof(Welcome_Upgrade_Text_Enabled)); }
        }

        #endregion

        #region Page Enablement Status

        /// <summary>
        /// These per-page flags start false, and no code in this class assigns them.
        /// </summary>
        public bool LicencePageEnabled
        {
            get => m_LicencePageEnabled;
            set { m_LicencePageEnabled = value; OnPropertyChanged(nameof(LicencePageEnabled)); }
        }

        public bool InstallTypePageEnabled
        {
            get => m_InstallTypePageEnabled;
            set { m_InstallTypePageEnabled = value; OnPropertyChanged(nameof(InstallTypePageEnabled)); }
        }

        public bool DriverSelectionPageEnabled
        {
            get => m_DriverSelectionPageEnabled;
            set { m_DriverSelectionPageEnabled = value; OnPropertyChanged(nameof(DriverSelectionPageEnabled)); }
        }

        public bool ConfirmInstallPageEnabled
        {
            get => m_ConfirmInstallPageEnabled;
            set { m_ConfirmInstallPageEnabled = value; OnPropertyChanged(nameof(ConfirmInstallPageEnabled)); }
        }

        public bool FeatureSelectionPageEnabled
        {
            get => m_FeatureSelectionPageEnabled;
            set { m_FeatureSelectionPageEnabled = value; OnPropertyChanged(nameof(FeatureSelectionPageEnabled)); }
        }

        public bool ProgressPageEnabled
        {
            get => m_ProgressPageEnabled;
            set { m_ProgressPageEnabled = value; OnPropertyChanged(nameof(ProgressPageEnabled)); }
        }

        public bool FinishPageEnabled
        {
            get => m_FinishPageEnabled;
            set { m_FinishPageEnabled = value; OnPropertyChanged(nameof(FinishPageEnabled)); }
        }

        #endregion

        #region Button Enablement/Text

        /// <summary>
        /// Each button has a text, an Enabled flag and a Can flag. Most of these are plain stored
        /// values given their starting state in InitializeControlValues. BackButtonEnabled,
        /// CanModify and CanNext instead have getters computed from the current page.
        /// </summary>
        public string InstallButtonText
        {
            get => m_InstallButtonText;
            set { m_InstallButtonText = value; OnPropertyChanged(nameof(InstallButtonText)); }
        }

        public bool InstallButtonEnabled
        {
            get => m_InstallButtonEnabled;
            set { m_InstallButtonEnabled = value; OnPropertyChanged(nameof(InstallButtonEnabled)); }
        }

        public bool CanInstall
        {
            get => m_CanInstall;
            set { m_CanInstall = value; OnPropertyChanged(nameof(CanInstall)); }
        }

        public string InstallModifyButtonText
        {
            get => m_InstallModifyButtonText;
            set { m_InstallModifyButtonText = value; OnPropertyChanged(nameof(InstallModifyButtonText)); }
        }

        public bool InstallModifyButtonEnabled
        {
            get => m_InstallModifyButtonEnabled;
            set { m_InstallModifyButtonEnabled = value; OnPropertyChanged(nameof(InstallModifyButtonEnabled)); }
        }

        public bool CanInstallModify
        {
            get => m_CanInstallModify;
            set { m_CanInstallModify = value; OnPropertyChanged(nameof(CanInstallModify)); }
        }

        public string UninstallButtonText
        {
            get => m_UninstallButtonText;
            set { m_UninstallButtonText = value; OnPropertyChanged(nameof(UninstallButtonText)); }
        }

        public bool UninstallButtonEnabled
        {
            get => m_UninstallButtonEnabled;
            set { m_UninstallButtonEnabled = value; OnPropertyChanged(nameof(UninstallButtonEnabled)); }
        }

        public bool CanUninstall
        {
            get => m_CanUninstall;
            set { m_CanUninstall = value; OnPropertyChanged(nameof(CanUninstall)); }
        }

        public string RepairButtonText
        {
            get => m_RepairButtonText;
            set { m_RepairButtonText = value; OnPropertyChanged(nameof(RepairButtonText)); }
        }

        public bool RepairButtonEnabled
        {
            get => m_RepairButtonEnabled;
            set { m_RepairButtonEnabled = value; OnPropertyChanged(nameof(RepairButtonEnabled)); }
        }

        public bool CanRepair
        {
            get => m_CanRepair;
            set { m_CanRepair = value; OnPropertyChanged(nameof(CanRepair)); }
        }
        public string ModifyButtonText
        {
            get => m_ModifyButtonText;
            set { m_ModifyButtonText = value; OnPropertyChanged(nameof(ModifyButtonText)); }
        }

        public bool ModifyButtonEnabled
        {
            get => m_ModifyButtonEnabled;
            set { m_ModifyButtonEnabled = value; OnPropertyChanged(nameof(ModifyButtonEnabled)); }
        }
        /// <summary>
        /// True only while the page manager is on the modify/repair welcome page. A value assigned
        /// through the setter does not change what the getter returns; the assignment only raises
        /// the notification so bindings read the page-based result again.
        /// </summary>
        public bool CanModify
        {
            get => m_pageManager.CurrPage == Pages.WelcomePageModifyRepair;
            set { m_CanModify = value; OnPropertyChanged(nameof(CanModify)); }
        }

        public string ExitButtonText
        {
            get => m_ExitButtonText;
            set { m_ExitButtonText = value; OnPropertyChanged(nameof(ExitButtonText)); }
        }

        public bool ExitButtonEnabled
        {
            get => m_ExitButtonEnabled;
            set { m_ExitButtonEnabled = value; OnPropertyChanged(nameof(ExitButtonEnabled)); }
        }

        public bool CanExit
        {
            get => m_CanExit;
            set { m_CanExit = value; OnPropertyChanged(nameof(CanExit)); }
        }

        public string BackButtonText
        {
            get => m_BackButtonText;
            set { m_BackButtonText = value; OnPropertyChanged(nameof(BackButtonText)); }
        }

        /// <summary>
        /// True only on five pages: licence, install type, feature selection, driver selection and
        /// confirm. The welcome, modify/repair welcome, progress and finish pages report false; for
        /// example, once the progress page is current, Back is disabled. Assignments, such as the
        /// true set in InitializeControlValues, do not change the result and only notify.
        /// </summary>
        public bool BackButtonEnabled
        {
            get
            {
                Pages curPage = m_pageManager.CurrPage;
                return curPage == Pages.LicencePage || curPage == Pages.InstallTypePage || curPage == Pages.FeatureSelectionPage ||
                    curPage == Pages.DriverSelectionPage || curPage == Pages.ConfirmInstallPage;
            }
            set { m_BackButtonEnabled = value; OnPropertyChanged(nameof(BackButtonEnabled)); }
        }

        /// <summary>
        /// Starts false from InitializeControlValues. BackCommand is gated by BackButtonEnabled,
        /// not by this flag.
        /// </summary>
        public bool CanBack
        {
            get => m_CanBack;
            set { m_CanBack = value; OnPropertyChanged(nameof(CanBack)); }
        }
        public string CancelButtonText
        {
            get => m_CancelButtonText;
            set { m_CancelButtonText = value; OnPropertyChanged(nameof(CancelButtonText)); }
        }

        public bool CancelButtonEnabled
        {
            get => m_CancelButtonEnabled;
            set { m_CancelButtonEnabled = value; OnPropertyChanged(nameof(CancelButtonEnabled)); }
        }

        public bool CanCancel
        {
            get => m_CanCancel;
            set { m_CanCancel = value; OnPropertyChanged(nameof(CanCancel)); }
        }

        public string NextButtonText
        {
            get => m_NextButtonText;
            set { m_NextButtonText = value; OnPropertyChanged(nameof(NextButtonText)); }
        }

        public bool NextButtonEnabled
        {
            get => m_NextButtonEnabled;
            set { m_NextButtonEnabled = value; OnPropertyChanged(nameof(NextButtonEnabled)); }
        }

        /// <summary>
        /// Computed from the current page plus the checkbox state of that page. For example, on the
        /// licence page with the accept box ticked it is true, and on the install type page with
        /// none of the three profiles checked it is false.
        /// </summary>
        public bool CanNext
        {
            get
            {
                Pages curPage = m_pageManager.CurrPage;
                // The welcome page and the driver selection page always allow Next. On the feature
                // selection page the first node of ArenaFeatureTree is read, so that list must
                // have at least one entry; Next is refused only when that node's IsChecked is
                // exactly false.
                if (curPage == Pages.WelcomePage)
                    return true;
                else if (curPage == Pages.LicencePage && LicenceAcceptCheckbox)
                    return true;
                else if (curPage == Pages.InstallTypePage && InstallType_CameraUserChecked)
                    return true;
                else if (curPage == Pages.InstallTypePage && InstallType_DeveloperChecked)
                    return true;
                else if (curPage == Pages.InstallTypePage && InstallType_CustomChecked)
                    return true;
                else if (curPage == Pages.FeatureSelectionPage && m_arenaFeatureTree[0].IsChecked != false)
                    return true;
                else if (curPage == Pages.DriverSelectionPage)
                    return true;
                // Every page or state not matched above lands here, including the progress, finish
                // and modify/repair welcome pages.
                return false;
            }
            // Any assigned value is ignored by the getter above; the assignment serves only to
            // raise the notification.
            set { m_CanNext = value; OnPropertyChanged(nameof(CanNext)); }
        }

        #endregion

        #region Welcome Page Contents
        public string WelcomeText
        {
            get => m_WelcomeText;
            set { m_WelcomeText = value; OnPropertyChanged(nameof(WelcomeText)); }
        }

        public string Welcome_Install_Text
        {
            get => m_Welcome_Install_Text;
            set { m_Welcome_Install_Text = value; OnPropertyChanged(nameof(Welcome_Install_Text)); }
        }

        public string Welcome_Uninstall_Text
        {
            get => m_Welcome_Uninstall_Text;
            set { m_Welcome_Uninstall_Text = value; OnPropertyChanged(nameof(Welcome_Uninstall_Text)); }
        }

        public string Welcome_Downgrade_Text
        {
            get => m_Welcome_Downgrade_Text;
            set { m_Welcome_Downgrade_Text = value; OnPropertyChanged(nameof(Welcome_Downgrade_Text)); }
        }

        public string Welcome_Upgrade_Text
        {
            get => m_Welcome_Upgrade_Text;
            set { m_Welcome_Upgrade_Text = value; OnPropertyChanged(nameof(Welcome_Upgrade_Text)); }
        }

        #endregion

        #region License Page Contents

        public string LicenceBlurb
        {
            get => m_LicenceBlurb;
            set { m_LicenceBlurb = value; OnPropertyChanged(nameof(LicenceBlurb)); }
        }

        public bool LicenseCheckbox
        {
            get => m_LicenseCheckbox;
            set { m_LicenseCheckbox = value; OnPropertyChanged(nameof(LicenseCheckbox)); }
        }

        #endregion

        #region Install Type Page Contents
        public string InstallTypeBlurb
        {
            get => m_InstallTypeBlurb;
            set { m_InstallTypeBlurb = value; OnPropertyChanged(nameof(InstallTypeBlurb)); }
        }

        /// <summary>
        /// Checks the chosen install directory before it is used. The drive must exist, and the
        /// text must be free of invalid path characters and of '*' and '?'. On failure the method
        /// shows an error box and returns false; otherwise it returns true.
        /// </summary>
        public bool ValidateInstallPath()
        {
            // dir stays null if GetPathRoot throws. The final Directory.Exists(dir) check then
            // receives null, which Directory.Exists reports as false.
            string dir = null;
            bool error = false;
            string msg = "";

            try
            {
                // Only the root is tested for existence, not the full folder, so a folder that
                // does not exist yet is accepted. For example, C:\Program Files\Arena has the root
                // C:\, while Q:\Arena on a machine without a Q: drive fails with the drive
                // message.
                dir = Path.GetPathRoot(InstallType_InstallDirectory);
                if (!Directory.Exists(dir))
                {
                    msg = "The Install Location specifies an invalid drive!";
                    error = true;
                }

                // The character check runs even after a drive failure and overwrites msg, so when
                // both fail, the invalid-characters message is the one shown.
                char[] invalidPathChars = Path.GetInvalidPathChars();
                // The wildcards '*' and '?' are tested with this extra set on top of
                // Path.GetInvalidPathChars. For example, C:\Ar*na passes the drive test but fails
                // here.
                char[] invalidDirChars = new char[2] { '*', '?' };

                if (InstallType_InstallDirectory.IndexOfAny(invalidPathChars) >= 0 ||
                    InstallType_InstallDirectory.IndexOfAny(invalidDirChars) >= 0)
                {
                    msg = "The Install Location contains invalid characters!";
                    error = true;
                }
            }
            catch (ArgumentException)
            {
                // Bad path
                if (InstallType_InstallDirectory.IsNullOrWhiteSpace())
                    msg = "The Install Location cannot be empty!";
                else
                    msg = "The Install Location contains invalid characters!";
                // Reached when a path call throws ArgumentException. The message was chosen just
                // above: a blank path gets the empty message and anything else the characters
                // message.
                error = true;
            }

            // Check whether we have a valid drive
            if (error || !Directory.Exists(dir))
            {
                // The box is shown through the view's dispatcher, with the view as owner, so the
                // method can be called from a non-UI thread. Invoke blocks until the user
                // dismisses the box.
                ArenaBA.View.Dispatcher.Invoke(() =>
                {
                    System.Windows.MessageBox.Show(ArenaBA.View, msg, "Arena SDK",
                        MessageBoxButton.OK, MessageBoxImage.Error);
                });
                // Every failure ends here, after the user has acknowledged the message.
                return false;
            }

            return true;
        }
        #endregion

        #region Feature Selection Page Contents

        public List<List<string>> FeatureList
        {
            get => m_FeatureList;
            set { m_FeatureList = value; OnPropertyChanged(nameof(FeatureList)); }
        }

        public string Feature_blurb
        {
            get => m_Feature_blurb;
            set { m_Feature_blurb = value; OnPropertyChanged(nameof(Feature_blurb)); }
        }

        public bool LwfDriverCheckbox
        {
            get => m_LwfDriverCheckbox;
            set { m_LwfDriverCheckbox = value; OnPropertyChanged(nameof(LwfDriverCheckbox)); }
        }

        #endregion

        #region Confirm Install Page Contents
        public string ConfirmBlurb
        {
            get => m_ConfirmBlurb;
            set { m_ConfirmBlurb = value; OnPropertyChanged(nameof(ConfirmBlurb)); }
        }

        /// <summary>
        /// This class only writes the blurb when one of the three profile flags becomes true, so it
        /// stays unset until a profile is first chosen.
        /// </summary>
        public string SelectedProfileBlurb
        {
            get => m_SelectedProfileBlurb;
            set { m_SelectedProfileBlurb = value; OnPropertyChanged(nameof(SelectedProfileBlurb)); }
        }

        public string DriverWillBeInstalledBlurb
        {
            get => m_DriverWillBeInstalledBlurb;
            set { m_DriverWillBeInstalledBlurb = value; OnPropertyChanged(nameof(DriverWillBeInstalledBlurb)); }
        }

        public bool RdmaProfileBlurbVisible
        {
            get => m_RdmaProfileBlurbVisible;
            set
            {
                m_RdmaProfileBlurbVisible = value;
                OnPropertyChanged(nameof(RdmaProfileBlurbVisible));
            }
        }

        #endregion

        #region Progress Page Contents
        /// <summary>
        /// Starts at 0 from InitializeControlValues. Any int is stored and announced without
        /// clamping.
        /// </summary>
        public int ProgressStatusVal
        {
            get => m_ProgressStatusVal;
            set { m_ProgressStatusVal = value; OnPropertyChanged(nameof(ProgressStatusVal)); }
        }
        public string ProgressStatusText
        {
            get => m_ProgressStatusText;
            set { m_ProgressStatusText = value; OnPropertyChanged(nameof(ProgressStatusText)); }
        }
        public string ProgressHeaderText
        {
            get => m_ProgressHeaderText;
            set { m_ProgressHeaderText = value; OnPropertyChanged(nameof(ProgressHeaderText)); }
        }
        #endregion

        #region Finish Page Contents
        public string FinishBlurb
        {
            get => m_FinishBlurb;
            set { m_FinishBlurb = value; OnPropertyChanged(nameof(FinishBlurb)); }
        }

        public string FinalPageHeaderText
        {
            get => m_FinalPageHeaderText;
            set { m_FinalPageHeaderText = value; OnPropertyChanged(nameof(FinalPageHeaderText)); }
        }

        public string FinalPageBodyText
        {
            get => m_FinalPageBodyText;
            set { m_FinalPageBodyText = value; OnPropertyChanged(nameof(FinalPageBodyText)); }
        }

        /// <summary>
        /// Each post-install action has a Checkbox flag and an IsChecked flag. The constructor sets
        /// four of the Checkbox flags to false. The IsChecked flags and the restart pair keep the
        /// default false.
        /// </summary>
        public bool PostLaunchGSMCheckbox
        {
            get => m_postLaunchGSMCheckbox;
            set { m_postLaunchGSMCheckbox = value; OnPropertyChanged(nameof(PostLaunchGSMCheckbox)); }
        }

        public bool PostLaunchGSMIsChecked
        {
            get => m_postLaunchGSMIsChecked;
            set { m_postLaunchGSMIsChecked = value; OnPropertyChanged(nameof(PostLaunchGSMIsChecked)); }
        }

        public bool PostLaunchSDKDocCheckbox
        {
            get => m_postLaunchSDKDocCheckbox;
            set { m_postLaunchSDKDocCheckbox = value; OnPropertyChanged(nameof(PostLaunchSDKDocCheckbox)); }
        }

        public bool PostLaunchSDKDocIsChecked
        {
            get => m_postLaunchSDKDocIsChecked;
            set { m_postLaunchSDKDocIsChecked = value; OnPropertyChanged(nameof(PostLaunchSDKDocIsChecked)); }
        }

        public bool PostLaunchArenaViewCheckbox
        {
            get => m_postLaunchArenaViewCheckbox;
            set { m_postLaunchArenaViewCheckbox = value; OnPropertyChanged(nameof(PostLaunchArenaViewCheckbox)); }
        }

        public bool PostLaunchArenaViewIsChecked
        {
            get => m_postLaunchArenaViewIsChecked;
            set { m_postLaunchArenaViewIsChecked = value; OnPropertyChanged(nameof(PostLaunchArenaViewIsChecked)); }
        }

        public bool PostShortcutArenaViewCheckbox
        {
            get => m_postShortcutArenaViewCheckbox;
            set { m_postShortcutArenaViewCheckbox = value; OnPropertyChanged(nameof(PostShortcutArenaViewCheckbox)); }
        }

        public bool PostShortcutArenaViewIsChecked
        {
            get => m_postShortcutArenaViewIsChecked;
            set { m_postShortcutArenaViewIsChecked = value; OnPropertyChanged(nameof(PostShortcutArenaViewIsChecked)); }
        }

        public bool PostLaunchRestartNowCheckbox
        {
            get => m_postLaunchRestartNowCheckbox;
            set { m_postLaunchRestartNowCheckbox = value; OnPropertyChanged(nameof(PostLaunchRestartNowCheckbox)); }
        }

        public bool PostLaunchRestartNowIsChecked
        {
            get => m_postLaunchRestartNowIsChecked;
            set { m_postLaunchRestartNowIsChecked = value; OnPropertyChanged(nameof(PostLaunchRestartNowIsChecked)); }
        }

        public string FinishFailureBlurb
        {
            get => m_FinishFailureBlurb;
            set { m_FinishFailureBlurb = value; OnPropertyChanged(nameof(FinishFailureBlurb)); }
        }

        #endregion

        # region Control Initializations

        /// <summary>
        /// Gives the bound properties their starting values through the public setters, so each one
        /// raises a notification. It runs from the constructor before the page manager exists; the
        /// setters it calls only store and notify, and they do not read the page manager.
        /// </summary>
        private void InitializeControlValues()
        {
            // Clears any earlier cancel request. The setter notifies only when the value actually
            // changes.
            CancelButtonPressed = false;

            InstallButtonText = "Install";
            InstallButtonEnabled = true;
            CanInstall = true;

            InstallModifyButtonText = "Install";
            InstallModifyButtonEnabled = true;
            CanInstallModify = true;

            UninstallButtonText = "Uninstall";
            UninstallButtonEnabled = true;
            CanUninstall = true;

            ModifyButtonText = "Modify";
            RepairButtonText = "Repair";

            ExitButtonText = "Exit";
            ExitButtonEnabled = true;
            CanExit = true;

            BackButtonText = "Back";
            BackButtonEnabled = true;
            CanBack = false;

            CancelButtonText = "Cancel";
            CancelButtonEnabled = true;
            CanCancel = true;

            NextButtonText = "Next";
            NextButtonEnabled = true;
            CanNext = true;

            WelcomeText = "Welcome...";

            LicenceBlurb = "I am not a lawyer...";
            LicenseCheckbox = false;

            InstallTypeBlurb = "Choose something...";
            InstallType_CameraUserChecked = false;
            InstallType_DeveloperChecked = false;
            InstallType_CustomChecked = false;

            InitializeFeatureList();

            Feature_blurb = "Choose some features...";

            LwfDriverCheckbox = false;

            ConfirmBlurb = "Are you sure about this?";

            ProgressStatusVal = 0;
            ProgressStatusText = "Working on it...";

            FinishBlurb = "All Done!";
            FinishFailureBlurb = "There was a problem...";
        }

        private void InitializeFeatureList()
        {
        }

        /// <summary>
        /// Neither profile list raises a notification when replaced.
        /// </summary>
        public List<FeatureTreeViewWithCheckboxesModel> CameraUserProfile { get => m_CameraUserProfile; set => m_CameraUserProfile = value; }
        public List<FeatureTreeViewWithCheckboxesModel> DeveloperProfile { get => m_DeveloperProfile; set => m_DeveloperProfile = value; }

        /// <summary>
        /// Replacing the whole list notifies, but changes to the nodes inside it do not raise
        /// ArenaFeatureTree from here.
        /// </summary>
        public List<FeatureTreeViewWithCheckboxesModel> ArenaFeatureTree { get => m_arenaFeatureTree; 
            set { 
                m_arenaFeatureTree = value;OnPropertyChanged(nameof(ArenaFeatureTree)); 
            } 
        }

        #endregion
        /// <summary>
        /// Order matters here. BAModel is stored first because the install directory is copied from
        /// it. Control defaults come next, then the bundle, the Custom feature tree, the
        /// InstallationViewModel, the other two profile trees and finally the seeded directory. The
        /// page manager is not created here; InitPageManager must be called separately.
        /// </summary>
        public RootViewModel( Model.Model BAModel)
        {
            this.BAModel = BAModel;
            InitializeControlValues();

            // The bundle comes from BundleXMLLoader.Load and is stored in the backing field, so it
            // raises no notification.
            m_bundle = BundleXMLLoader.Load();

            ArenaFeatureTree = new List<FeatureTreeViewWithCheckboxesModel>();

            // The Custom tree is the one CanNext checks on the feature selection page.
            ArenaFeatureTree = FeatureTreeViewWithCheckboxesModel.InitFeatureTree(ProfileType.Custom);

            // The Install, InstallModify, Repair and Uninstall command properties read this
            // object. They cannot be used until this line has run.
            InstallationViewModel = new InstallationViewModel(this);

            // Each profile is built by its own InitFeatureTree call, so the three trees are
            // distinct lists.
            CameraUserProfile = FeatureTreeViewWithCheckboxesModel.InitFeatureTree(ProfileType.CameraUser);
            DeveloperProfile = FeatureTreeViewWithCheckboxesModel.InitFeatureTree(ProfileType.Developer);

            // Going through the property raises its notification, so the install type page shows
            // the model's directory from the start.
            InstallType_InstallDirectory = this.BAModel.InstallDirectory;

            PostLaunchGSMCheckbox = false;
            PostLaunchArenaViewCheckbox = false;
            PostShortcutArenaViewCheckbox = false;
            PostLaunchSDKDocCheckbox = false;
        }

        /// <summary>
        /// Builds the page manager with this object and picks the starting page from the bundle's
        /// display mode. Full display starts at the first page, and Passive display jumps straight
        /// to the progress page. Any other Display value leaves the new manager on whatever page it
        /// starts with.
        /// </summary>
        public void InitPageManager()
        {
            m_pageManager = new PageManager(this);

            if (ArenaBA.Model.Command.Display == Display.Full)
            {
                m_pageManager.SetFirstPage();
            }
            else if (ArenaBA.Model.Command.Display == Display.Passive)
            {
                m_pageManager.SetSpecificPage(Pages.ProgressPage);
            }
        }

        /// <summary>
        /// Set once in the constructor. The four install-related commands forward to it.
        /// </summary>
        public InstallationViewModel InstallationViewModel { get; private set; }

        public IntPtr ViewWindowHandle { get; set; }

        #region Commands

        /// <summary>
        /// Opens the folder picker and, when a folder is chosen, writes it to both
        /// InstallType_InstallDirectory and BAModel.InstallDirectory.
        /// </summary>
        public ICommand ChangeInstallDirCommand
        {
            get
            {
                if (changeInstallDirCommand == null)
                {
                    // The work runs under lock(this), the same lock CancelCommand takes. An empty
                    // string from the prompt means nothing was chosen and changes neither value.
                    // The chained assignment sets BAModel.InstallDirectory first, then gives the
                    // same string to the view model property.
                    changeInstallDirCommand = new RelayCommand(
                        param => { lock (this) { string dir = PromptForInstallDirectory(); if (dir != "") InstallType_InstallDirectory = BAModel.InstallDirectory = dir; } }
                        );
                }
                return changeInstallDirCommand;
            }
        }

        /// <summary>
        /// Returns the folder the user picked, or an empty string if the dialog was not confirmed.
        /// The picker opens at My Computer.
        /// </summary>
        public string PromptForInstallDirectory()
        {
            string tmpPath = "";
            // Runs synchronously on ArenaBA.Dispatcher, so a call from a worker thread still shows
            // the dialog on the UI thread and waits for it. tmpPath is captured by the lambda and
            // read after Invoke returns.
            ArenaBA.Dispatcher.Invoke(() =>
            {
                // The using declaration disposes the dialog when the lambda exits.
                using var fbd = new FolderBrowserDialog();
                fbd.RootFolder = Environment.SpecialFolder.MyComputer;

                // Any result other than OK, such as Cancel, leaves tmpPath empty.
                if (fbd.ShowDialog() == DialogResult.OK)
                {
                    tmpPath = fbd.SelectedPath;
                }
            });
            return tmpPath;
        }

        /// <summary>
        /// Records a cancel request by setting CancelButtonPressed under the lock; it does not set
        /// Canceled itself. It can run only while InstallState is Applying and Canceled is still
        /// false.
        /// </summary>
        public ICommand CancelCommand
        {
            get
            {
                if (cancelCommand == null)
                {
                    cancelCommand = new RelayCommand(
                        param => { lock (this) { CancelButtonPressed = true; } },
                        param => InstallState == InstallationState.Applying && !Canceled
                        );
                }
                return cancelCommand;
            }
        }

        /// <summary>
        /// InvokeShutdown stops the message loop of ArenaBA.Dispatcher. The command is available
        /// while ExitButtonEnabled is true, which InitializeControlValues sets.
        /// </summary>
        public ICommand CloseCommand
        {
            get
            {
                if (closeCommand == null)
                {
                    closeCommand = new RelayCommand(
                        param => { ArenaBA.Dispatcher.InvokeShutdown(); },
                        param => ExitButtonEnabled
                        );
                }
                return closeCommand;
            }
        }

        /// <summary>
        /// Advances one page through the page manager and is gated by the computed CanNext.
        /// </summary>
        public ICommand NextCommand
        {
            get
            {
                if (nextCommand == null)
                {
                    nextCommand = new RelayCommand(
                        param => { m_pageManager.ChangePage(PageDirection.Forward); },
                        param => CanNext
                        );
                }
                return nextCommand;
            }
        }

        /// <summary>
        /// Steps back one page and is gated by the computed BackButtonEnabled, so it is only
        /// available on the five middle pages.
        /// </summary>
        public ICommand BackCommand
        {
            get
            {
                if (backCommand == null)
                {
                    backCommand = new RelayCommand(
                        param => { m_pageManager.ChangePage(PageDirection.Backward); },
                        param => BackButtonEnabled
                        );
                }
                return backCommand;
            }
        }

        /// <summary>
        /// These forwarders return whatever InstallationViewModel exposes, so execution and
        /// enablement of those actions are decided there.
        /// </summary>
        public ICommand InstallCommand => InstallationViewModel.InstallCommand;

        public ICommand InstallModifyCommand => InstallationViewModel.InstallModifyCommand;

        public ICommand RepairCommand => InstallationViewModel.RepairCommand;

        /// <summary>
        /// Moves forward exactly as Next does, but its CanExecute is CanModify, so it can only
        /// advance from the modify/repair welcome page.
        /// </summary>
        public ICommand ModifyCommand
        {
            get
            {
                if (modifyCommand == null)
                {
                    modifyCommand = new RelayCommand(
                        param => { m_pageManager.ChangePage(PageDirection.Forward); },
                        param => CanModify
                        );
                }
                return modifyCommand;
            }
        }

        public ICommand UninstallCommand => InstallationViewModel.UninstallCommand;

        #endregion

        #region Properties

        public bool CancelEnabled
        {
            // Mirrors CancelCommand.CanExecute. The notification for this property is raised
            // whenever DetectState, InstallState or Canceled changes, because each can change the
            // result.
            get { return CancelCommand.CanExecute(this); }
        }

        /// <summary>
        /// Assigning the current value does nothing. A real change notifies both Canceled and
        /// CancelEnabled, because CancelCommand refuses to run once Canceled is true.
        /// </summary>
        public bool Canceled
        {
            get => canceled;
            set
            {
                if (canceled != value)
                {
                    canceled = value;
                    OnPropertyChanged(nameof(Canceled));
                    OnPropertyChanged(nameof(CancelEnabled));
                }
            }
        }

        /// <summary>
        /// Set true by CancelCommand and reset to false by InitializeControlValues. It notifies
        /// only on a change and does not feed into CancelEnabled.
        /// </summary>
        public bool CancelButtonPressed
        {
            get => cancelButtonPressed;
            set
            {
                if (cancelButtonPressed != value)
                {
                    cancelButtonPressed = value;
                    OnPropertyChanged(nameof(CancelButtonPressed));
                }
            }
        }

        public DetectionState DetectState
        {
            get => detectState;
            set
            {
                if (detectState != value)
                {
                    detectState = value;
                    OnPropertyChanged(nameof(DetectState));
                    OnPropertyChanged(nameof(CancelEnabled));
                }
            }
        }
        /// <summary>
        /// CancelCommand is available only while this equals Applying. For example, moving from
        /// Applying to any other state turns CancelEnabled false, and the notification raised here
        /// lets bindings see that.
        /// </summary>
        public InstallationState InstallState
        {
            get => installState;
            set
            {
                if (installState != value)
                {
                    installState = value;
                    OnPropertyChanged(nameof(InstallState));
                    OnPropertyChanged(nameof(CancelEnabled));
                }
            }
        }
        public InstallationState PreApplyState { get; set; }
        #endregion
    }
}
