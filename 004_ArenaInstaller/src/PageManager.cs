using System;
using System.Linq;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using ArenaInstaller.ViewModel;
using ArenaInstaller.View;

namespace ArenaInstaller
{
    /// <summary>
    /// Runs the wizard as a state machine over Pages. ChangePage picks the next page from currPage
    /// and the direction. UpdateViewControls then switches on only that page's controls in the view
    /// model.
    /// </summary>
    public class PageManager
    {
        #region Instance Variables
        /// <summary>
        /// Windows Installer result codes that the finish page compares against
        /// ArenaBA.Model.Result.
        /// </summary>
        private const long MSI_ERROR_SUCCESS = 0L;
        /// <summary>
        /// 1602 is the user-cancel result. The finish page compares it with only the low 16 bits of
        /// the result.
        /// </summary>
        private const long MSI_ERROR_INSTALL_USEREXIT = 1602L;

        // The view model that requires page management.
        private RootViewModel m_rootViewModel;

        // Represents the current page displayed by the UI.
        private Pages currPage;

        // The RootView that hosts the pages in the bootstrapper application.
        private RootView m_rv;

        /// <summary>
        /// The setter is private so the page changes only through UpdateViewControls, which keeps
        /// this value in step with the page that is enabled.
        /// </summary>
        public Pages CurrPage { get { return currPage; } private set { currPage = value; } }
        #endregion

        #region Constructor
        public PageManager(RootViewModel rootViewModel)
        {
            // Reads the view from the static ArenaBA, so the view has to exist before this manager
            // is built. UpdateViewControls reads it again on every call.
            m_rv           = ArenaBA.View;
            m_rootViewModel = rootViewModel;

            // Set the current page to the welcome page by default.
            currPage = Pages.WelcomePage;
        }
        #endregion
        #region Commandless Methods

        /// <summary>
        /// Sets the first page shown to the user, which is the welcome page.
        /// </summary>
        public void SetFirstPage()
        {
            // Goes through UpdateViewControls so the flags are reset. Setting currPage alone would
            // not change what the view shows.
            SetSpecificPage(Pages.WelcomePage);
        }

        /// <summary>
        /// Sets the current page to a specific one.
        /// </summary>
        /// <param name="page">Page to set</param>
        public void SetSpecificPage(Pages page)
        {
            UpdateViewControls(page);
        }
        #endregion

        #region Commanded Navigations
        /// <summary>
        /// Navigates to a new page based on the current page and the requested direction.
        /// </summary>
        /// <param name="direction">Requested change direction</param>
        public void ChangePage(PageDirection direction)
        {
            // Each case handles only the directions its page supports. An unhandled page or
            // direction leaves currPage and the view unchanged.
            switch(currPage)
            {
                #region WelcomePage Next/Back
                case Pages.WelcomePage:
                    // Back is ignored because no page comes before the welcome page.
                    if (direction == PageDirection.Forward)
                    {
                        // After the welcome page, go to the licence page if fresh install, upgrade or downgrade.
                        if (m_rootViewModel.DialogMode == DialogMode.FreshInstall || m_rootViewModel.DialogMode == DialogMode.Upgrade || m_rootViewModel.DialogMode == DialogMode.Downgrade)
                        {
                            UpdateViewControls(Pages.LicencePage);
                        }
                        // If uninstalling, go to the progress page.
                        else if (ArenaBA.Model.Command.Action == LaunchAction.Uninstall)
                        {
                            // If the mode is not install, upgrade or downgrade and the launch
                            // action is not Uninstall, Next does nothing and the welcome page
                            // stays.
                            UpdateViewControls(Pages.ProgressPage);
                        }
                    }
                    break;
                #endregion
                #region WelcomePageModifyRepair Next/Back
                case Pages.WelcomePageModifyRepair:
                    if (direction == PageDirection.Forward)
                    {
                        // User wants to repair the install.
                        if (ArenaBA.Model.PlannedAction == LaunchAction.Repair)
                        {
                            // Repair skips install type and feature choice. PlannedAction has to
                            // be set before Next is pressed.
                            UpdateViewControls(Pages.ProgressPage);
                        }
                        // Otherwise, user wants to modify.
                        else
                        {
                            UpdateViewControls(Pages.InstallTypePage);
                        }
                    }
                    break;
                #endregion
                #region LicencePage Next/Back
                case Pages.LicencePage:
                    if (direction == PageDirection.Forward)
                    {
                        UpdateViewControls(Pages.InstallTypePage);
                    }
                    else
                    {
                        UpdateViewControls(Pages.WelcomePage);
                    }
                    break;
                #endregion
                #region InstallTypePage Next/Back
                case Pages.InstallTypePage:
                    // An invalid path keeps the user on the install type page. Nothing else on
                    // this page changes.
                    if (direction == PageDirection.Forward)
                    {
                        // Check path before continuing.
                        if (!m_rootViewModel.ValidateInstallPath())
                            return;

                        // See which installation type radio button is checked and display the relevant page, or continue to install confirmation.
                        if (m_rootViewModel.InstallType_CameraUserChecked)
                        {
                            // The preset profiles replace the whole feature tree. Custom keeps the
                            // current tree, so an earlier preset choice becomes the starting state
                            // of the feature selection page.
                            m_rootViewModel.ArenaFeatureTree = m_rootViewModel.CameraUserProfile;
                        }
                        else if (m_rootViewModel.InstallType_DeveloperChecked)
                        {
                            m_rootViewModel.ArenaFeatureTree = m_rootViewModel.DeveloperProfile;
                        }

                        if (m_rootViewModel.InstallType_CustomChecked)
                        {
                            UpdateViewControls(Pages.FeatureSelectionPage);
                        }
                        else
                        {
                            UpdateViewControls(Pages.ConfirmInstallPage);
                        }
                    }
                    else
                    {
                        // If its a modify/repair for some reason, return to welcome page.
                        if (m_rootViewModel.DialogMode == DialogMode.ModifyRepair)
                        {
                            UpdateViewControls(Pages.WelcomePageModifyRepair);
                        }
                        // Otherwise, return to licence page.
                        else
                        {
                            UpdateViewControls(Pages.LicencePage);
                        }
                    }
                    break;
                #endregion
                #region FeatureSelectionPage Next/Back
                case Pages.FeatureSelectionPage:
                    if (direction == PageDirection.Forward)
                    {
                        // Go to install confirmation page.
                        UpdateViewControls(Pages.ConfirmInstallPage);
                    }
                    else
                    {
                        // Back to install type page.
                        UpdateViewControls(Pages.InstallTypePage);
                    }
                    break;
                #endregion
                #region DriverSelectionPage Next/Back
                // No other case in ChangePage leads here. This page is entered only by a direct
                // SetSpecificPage or UpdateViewControls call.
                case Pages.DriverSelectionPage:
                    if (direction == PageDirection.Forward)
                    {
                        // Go to install confirmation page.
                        UpdateViewControls(Pages.ConfirmInstallPage);
                    }
                    else
                    {
                        // Back to feature selection page if user selected a custom installation type, else install type page..
                        if (m_rootViewModel.InstallType_CustomChecked)
                        {
                            UpdateViewControls(Pages.FeatureSelectionPage);
                        }
                        else
                        {
                            UpdateViewControls(Pages.InstallTypePage);
                        }
                    }
                    break;
                #endregion
                #region ConfirmInstallPage Next/Back
                case Pages.ConfirmInstallPage:
                    if (direction == PageDirection.Forward)
                    {
                        // Do install.
                        UpdateViewControls(Pages.ProgressPage);
                    }
                    else
                    {
                        // Back to either install type page or feature selection page, depending on user's installation type selection.
                        if (m_rootViewModel.InstallType_CustomChecked)
                        {
                            UpdateViewControls(Pages.FeatureSelectionPage);
                        }
                        else
                        {
                            UpdateViewControls(Pages.InstallTypePage);
                        }
                    }
                    break;
                #endregion
                #region ProgressPage Next/Back
                case Pages.ProgressPage:
                    // Back is not handled, so the user cannot leave the progress page backwards.
                    if (direction == PageDirection.Forward)
                    {
                        // Go to install final page.
                        UpdateViewControls(Pages.FinishPage);
                    }
                    break;
                #endregion
                default:
                    break;
            }
        }

        /// <summary>
        /// Determines what group of views to hide or display, depending on which page is being requested.
        /// </summary>
        /// <param name="page">The requested page to show or hide</param>
        public void UpdateViewControls(Pages page)
        {
            // get the view every time just to be safe.
            m_rv = ArenaBA.View;
            // Every page case starts with DisableAllPages and then enables only its own controls.
            // A new page must follow the same order, or controls from the previous page stay live.
            switch (page)
            {
                #region WelcomePage
                case Pages.WelcomePage:
                    DisableAllPages();

                    // Hide all the controls on the welcome page by default.
                    m_rootViewModel.Welcome_Install_Text_Enabled   = false;
                    m_rootViewModel.Welcome_Uninstall_Text_Enabled = false;
                    m_rootViewModel.Welcome_Downgrade_Text_Enabled = false;
                    m_rootViewModel.Welcome_Upgrade_Text_Enabled   = false;

                    // Enable the welcome page and required buttons/controls.
                    currPage = Pages.WelcomePage;
                    // In Downgrade mode neither Next nor Uninstall is enabled, so Exit is the only
                    // way out.
                    m_rootViewModel.WelcomePageEnabled = true;
                    m_rootViewModel.ExitButtonEnabled  = true;

                    // If its a fresh install.
                    if (m_rootViewModel.DialogMode == DialogMode.FreshInstall)
                    {
                        m_rootViewModel.NextButtonEnabled          = true;
                        m_rootViewModel.Welcome_Install_Text_Enabled = true;
                        m_rootViewModel.Welcome_Install_Text       = "Welcome To The Arena SDK Installer. \n\nClick `Next` to configure the installation.";
                    }
                    // If its an uninstall.
                    else if (m_rootViewModel.DialogMode == DialogMode.Uninstall)
                    {
                        m_rootViewModel.UninstallButtonEnabled             = true;
                        m_rootViewModel.Welcome_Uninstall_Text_Enabled = true;
                        m_rootViewModel.Welcome_Uninstall_Text         = "Click `Uninstall` to remove the Arena SDK Suite.";
                    }
                    // If downgrading.
                    else if (m_rootViewModel.DialogMode == DialogMode.Downgrade)
                    {
                        m_rootViewModel.Welcome_Downgrade_Text_Enabled = true;
                        m_rootViewModel.Welcome_Downgrade_Text         = "A newer version (v." + m_rootViewModel.InstallationViewModel.InstalledNewerVersion.ToString() + ") of Arena SDK is already installed.\n" +
                                                                         "Please uninstall the previous version through Add/Remove Programs and then re-run this installer.";
                    }
                    // If upgrading.
                    else if (m_rootViewModel.DialogMode == DialogMode.Upgrade)
                    {
                        m_rootViewModel.NextButtonEnabled                = true;
                        m_rootViewModel.Welcome_Upgrade_Text_Enabled = true;
                        m_rootViewModel.Welcome_Upgrade_Text         = "An older version (v." + m_rootViewModel.InstallationViewModel.InstalledOlderVersion.ToString() + ") of Arena SDK is already installed. Click `Upgrade` to continue.";
                        // Only Upgrade renames the Next button. The licence page sets it back to
                        // "Next" so the label does not carry over.
                        m_rootViewModel.NextButtonText                  = "Upgrade";
                    }
                    break;
                #endregion
                #region WelcomePageModifyRepair
                case Pages.WelcomePageModifyRepair:
                    DisableAllPages();

                    // Enable the welcome page for modify/repair and any required buttons/controls.
                    currPage = Pages.WelcomePageModifyRepair;
                    m_rootViewModel.WelcomePageModifyRepairEnabled = true;
                    m_rootViewModel.ExitButtonEnabled          = true;
                    m_rootViewModel.RepairButtonEnabled        = true;
                    m_rootViewModel.ModifyButtonEnabled        = true;
                    break;
                #endregion
                #region LicencePage
                case Pages.LicencePage:
                    DisableAllPages();

                    // Enable the licence page and any required buttons/controls.
                    currPage = Pages.LicencePage;
                    m_rootViewModel.LicencePageEnabled = true;
                    m_rootViewModel.BackButtonEnabled  = true;
                    m_rootViewModel.ExitButtonEnabled  = true;
                    m_rootViewModel.NextButtonEnabled  = true;
                    m_rootViewModel.NextButtonText        = "Next";
                    break;
                #endregion
                #region InstallTypePage
                case Pages.InstallTypePage:
                    DisableAllPages();

                    // Enable the installation type page and any required buttons/controls.
                    currPage = Pages.InstallTypePage;
                    // The RDMA profile blurb is shown only on a 64-bit operating system.
                    m_rootViewModel.RdmaProfileBlurbVisible           = ArenaInstaller.Wow.Is64BitOperatingSystem;
                    m_rootViewModel.InstallTypePageEnabled            = true;
                    m_rootViewModel.ExitButtonEnabled                 = true;
                    m_rootViewModel.NextButtonEnabled                 = true;
                    m_rootViewModel.BackButtonEnabled                 = true;

                    // If its not a modify
                    if (m_rootViewModel.DialogMode != DialogMode.ModifyRepair)
                    {
                        // In modify/repair the install folder controls stay disabled, as
                        // DisableAllPages left them.
                        m_rootViewModel.InstallType_ChangeInstallDirControlsEnabled = true;
                    }
                    break;
                #endregion
                #region FeatureSelectionPage
                case Pages.FeatureSelectionPage:
                    DisableAllPages();

                    // Enable the feature selection page and any required buttons/controls.
                    currPage = Pages.FeatureSelectionPage;
                    m_rootViewModel.FeatureSelectionPageEnabled = true;
                    m_rootViewModel.ExitButtonEnabled           = true;
                    m_rootViewModel.NextButtonEnabled           = true;
                    m_rootViewModel.BackButtonEnabled           = true;
                    break;
                #endregion
                #region DriverSelectionPage
                case Pages.DriverSelectionPage:
                    DisableAllPages();

                    // Enable the driver selection page and any required buttons/controls.
                    currPage = Pages.DriverSelectionPage;
                    m_rootViewModel.DriverSelectionPageEnabled  = true;
                    m_rootViewModel.ExitButtonEnabled           = true;
                    m_rootViewModel.NextButtonEnabled           = true;
                    m_rootViewModel.BackButtonEnabled           = true;
                    break;
                #endregion
                #region ConfirmInstallPage
                case Pages.ConfirmInstallPage:
                    DisableAllPages();

                    // Enable the install confirmation page and any required buttons/controls.
                    currPage = Pages.ConfirmInstallPage;

                    // Determine which copy of the driver is to be installed.
                    String driverId = "feat.lucid.driver" + (ArenaInstaller.Wow.Is64BitOperatingSystem ? ".x64" : ".x86");

                    // If the driver is marked for installation on this machine, update text.
                    if (FeatureTreeViewWithCheckboxesModel.IsItemChecked(m_rootViewModel.ArenaFeatureTree, driverId))
                    {
                        m_rootViewModel.DriverWillBeInstalledBlurb = "The Norvale Light Weight GigE Filter (Lwf) driver is selected for installation.\n\n"
                                                                   + "Network connections will temporarily become unavailable during the installation and uninstallation of the Lwf driver.";
                    }
                    else
                    {
                        // Clears the blurb so text from an earlier visit does not remain after the
                        // driver is deselected.
                        m_rootViewModel.DriverWillBeInstalledBlurb = "";
                    }

                    m_rootViewModel.ConfirmInstallPageEnabled = true;
                    m_rootViewModel.BackButtonEnabled         = true;
                    m_rootViewModel.ExitButtonEnabled         = true;

                    // If its a fresh install, enable the Install button.
                    if (m_rootViewModel.DialogMode == DialogMode.FreshInstall)
                    {
                        m_rootViewModel.InstallButtonEnabled = true;
                    }

                    // If its an upgrade
                    else if (m_rootViewModel.DialogMode == DialogMode.Upgrade)
                    {
                        m_rootViewModel.InstallButtonEnabled = true;
                    }

                    // If its a downgrade
                    else if (m_rootViewModel.DialogMode == DialogMode.Downgrade)
                    {
                        m_rootViewModel.InstallButtonEnabled = true;
                    }

                    // If its a modify
                    else if (m_rootViewModel.DialogMode == DialogMode.ModifyRepair)
                    {
                        m_rootViewModel.InstallModifyButtonEnabled = true;
                    }
                    break;
                #endregion
                #region ProgressPage
                case Pages.ProgressPage:
                    DisableAllPages();

                    // Enable the progress page and any required buttons/controls.
                    currPage = Pages.ProgressPage;
                    m_rootViewModel.ProgressPageEnabled = true;
                    // Only Cancel is enabled. Back, Next and Exit stay disabled while the
                    // operation runs.
                    m_rootViewModel.CancelButtonEnabled = true;

                    // if uninstall
                    if (m_rootViewModel.DialogMode == DialogMode.Uninstall)
                    {
                        m_rootViewModel.ProgressHeaderText = "Uninstall Progress";
                    }

                    // if install or modify/repair
                    else
                    {
                        m_rootViewModel.ProgressHeaderText = "Installation Progress";
                    }

                    break;
                #endregion
                #region FinishPage
                case Pages.FinishPage:
                    DisableAllPages();

                    // Enable the finish page and any required buttons/controls.
                    currPage = Pages.FinishPage;
                    m_rootViewModel.FinishPageEnabled = true;
                    m_rootViewModel.ExitButtonEnabled = true;

                    // if the installation was NOT applied, disable all the post launch options
                    if (m_rootViewModel.InstallState != Enums.InstallationState.Applied && m_rootViewModel.InstallState != Enums.InstallationState.Applying
                        || ArenaBA.Model.Result != MSI_ERROR_SUCCESS)
                    {
                        m_rootViewModel.PostLaunchGSMCheckbox			 = false;
                        m_rootViewModel.PostLaunchGSMIsChecked			 = false;
                        m_rootViewModel.PostLaunchArenaViewCheckbox	     = false;
                        m_rootViewModel.PostLaunchArenaViewIsChecked     = false;
                        m_rootViewModel.PostShortcutArenaViewCheckbox  = false;
                        m_rootViewModel.PostShortcutArenaViewIsChecked = false;
                        m_rootViewModel.PostLaunchSDKDocCheckbox		 = false;
                        m_rootViewModel.PostLaunchSDKDocIsChecked		 = false;
                    }

                    // Details the installation result.
                    if (m_rootViewModel.DialogMode == DialogMode.FreshInstall)
                    {
                        if (ArenaBA.Model.Result != MSI_ERROR_SUCCESS)
                        {
                            // Provides custom messaging for cancels
                            if ((ArenaBA.Model.Result & 0xFFFF) == MSI_ERROR_INSTALL_USEREXIT)
                            {
                                m_rootViewModel.FinalPageHeaderText = "Installation Was Canceled";
                                m_rootViewModel.FinalPageBodyText   = "Arena SDK was not installed.";

                                // Needed if the cancel interrupted a driver install - can't trigger a reboot now if the user wants to cancel.
                                m_rootViewModel.PostLaunchRestartNowCheckbox = false;
                                m_rootViewModel.PostLaunchRestartNowIsChecked = false;
                            }
                            else
                            {
                                m_rootViewModel.FinalPageHeaderText = "Installation Was Not Successful";
                                m_rootViewModel.FinalPageBodyText   = "There was an error during the installation. " +
                                                                         "Please try again or contact Norvale Technical Support.";

                                // Needed if the installation failed - can't trigger a reboot now if the user wants to close due to failure.
                                m_rootViewModel.PostLaunchRestartNowCheckbox = false;
                                m_rootViewModel.PostLaunchRestartNowIsChecked = false;
                            }
                        }
                        else
                        {
                            // The restart option is left as it is on success, so a pending reboot
                            // can still be requested.
                            m_rootViewModel.FinalPageHeaderText = "Installation Complete";
                            m_rootViewModel.FinalPageBodyText   = "Thank you for installing the Arena SDK.";
                        }
                    }
                    else if (m_rootViewModel.DialogMode == DialogMode.Uninstall)
                    {
                        if (ArenaBA.Model.Result != MSI_ERROR_SUCCESS)
                        {
                            // Provides custom messaging for cancels
                            if ((ArenaBA.Model.Result & 0xFFFF) == MSI_ERROR_INSTALL_USEREXIT)
                            {
                                m_rootViewModel.FinalPageHeaderText = "Uninstallation Was Canceled";
                                m_rootViewModel.FinalPageBodyText   = "Arena SDK was not uninstalled.";

                                // Needed if the cancel interrupted a driver uninstall - can't trigger a reboot now if the user wants to cancel.
                                m_rootViewModel.PostLaunchRestartNowCheckbox = false;
                                m_rootViewModel.PostLaunchRestartNowIsChecked = false;
                            }
                            else
                            {
                                m_rootViewModel.FinalPageHeaderText = "Uninstallation Was Not Successful";
                                m_rootViewModel.FinalPageBodyText   = "There was an error during the uninstallation. " +
                                                                      "Please try again or contact Norvale Technical Support.";

                                // Needed if the uninstall failed - can't trigger a reboot now if the user wants to close due to failure.
                                m_rootViewModel.PostLaunchRestartNowCheckbox = false;
                                m_rootViewModel.PostLaunchRestartNowIsChecked = false;
                            }
                        }
                        else
                        {
                            m_rootViewModel.FinalPageHeaderText = "Uninstallation Complete";
                            m_rootViewModel.FinalPageBodyText   = "Arena SDK has been removed from the system.";

                            // Needed if the uninstall completed - can't trigger a reboot now if the user wants to close since the uninstall is complete.
                            m_rootViewModel.PostLaunchRestartNowCheckbox = false;
                            m_rootViewModel.PostLaunchRestartNowIsChecked = false;
                        }
                    }
                    else if (m_rootViewModel.DialogMode == DialogMode.ModifyRepair)
                    {
                        if (ArenaBA.Model.Result != MSI_ERROR_SUCCESS)
                        {
                            // Provides custom messaging for cancels
                            if ((ArenaBA.Model.Result & 0xFFFF) == MSI_ERROR_INSTALL_USEREXIT)
                            {
                                m_rootViewModel.FinalPageHeaderText = "Modify/Repair Was Canceled";
                                m_rootViewModel.FinalPageBodyText   = "No changes were made to Arena SDK.";

                                // Needed if the cancel interrupted a driver install/uninstall - can't trigger a reboot now if the user wants to cancel.
                                m_rootViewModel.PostLaunchRestartNowCheckbox = false;
                                m_rootViewModel.PostLaunchRestartNowIsChecked = false;
                            }
                            else
                            {
                                m_rootViewModel.FinalPageHeaderText = "Modify/Repair Was Not Successful";
                                m_rootViewModel.FinalPageBodyText   = "There was an error during the Modify/Repair. " +
                                                                      "Please try again or contact Norvale Technical Support.";

                                // Needed if the uninstall failed - can't trigger a reboot now if the user wants to close due to failure.
                                m_rootViewModel.PostLaunchRestartNowCheckbox = false;
                                m_rootViewModel.PostLaunchRestartNowIsChecked = false;
                            }
                        }
                        else
                        {
                            m_rootViewModel.FinalPageHeaderText = "Operation Complete";
                            m_rootViewModel.FinalPageBodyText   = "Changes have been successfully applied to Arena SDK.";
                        }
                    }
                    else
                    {
                        // Every other mode, including Upgrade and Downgrade, lands here and gets
                        // generic result text.
                        if (ArenaBA.Model.Result != MSI_ERROR_SUCCESS)
                        {
                            // Provides custom messaging for cancels
                            if ((ArenaBA.Model.Result & 0xFFFF) == MSI_ERROR_INSTALL_USEREXIT)
                            {
                                m_rootViewModel.FinalPageHeaderText = "Selected Action was Canceled";
                                m_rootViewModel.FinalPageBodyText   = "No changes were made to the system.";

                                // Needed if the cancel interrupted a driver install/uninstall - can't trigger a reboot now if the user wants to cancel.
                                m_rootViewModel.PostLaunchRestartNowCheckbox = false;
                                m_rootViewModel.PostLaunchRestartNowIsChecked = false;
                            }
                            else
                            {
                                m_rootViewModel.FinalPageHeaderText = "Selected Action was Not Successful";
                                m_rootViewModel.FinalPageBodyText   = "The operation was not successful. " +
                                                                      "Please try again or contact Norvale Technical Support.";

                                // Needed if the uninstall failed - can't trigger a reboot now if the user wants to close due to failure.
                                m_rootViewModel.PostLaunchRestartNowCheckbox = false;
                                m_rootViewModel.PostLaunchRestartNowIsChecked = false;
                            }
                        }
                        else
                        {
                            m_rootViewModel.FinalPageHeaderText = "Selected Action was Successful";
                            m_rootViewModel.FinalPageBodyText   = "Complete.";
                        }
                    }
                    break;
                #endregion
                default:
                    break;
            }
        }

        /// <summary>
        /// Sets every page, button and folder-control flag to false. Each page case then re-enables
        /// only what it needs, so any new page or button flag must also be reset here.
        /// </summary>
        private void DisableAllPages()
        {
            // Disable all the page groups.
            m_rootViewModel.WelcomePageEnabled               = false;
            m_rootViewModel.WelcomePageModifyRepairEnabled   = false;
            m_rootViewModel.LicencePageEnabled               = false;
            m_rootViewModel.InstallTypePageEnabled           = false;
            m_rootViewModel.FeatureSelectionPageEnabled      = false;
            m_rootViewModel.DriverSelectionPageEnabled       = false;
            m_rootViewModel.ConfirmInstallPageEnabled        = false;
            m_rootViewModel.ProgressPageEnabled              = false;
            m_rootViewModel.FinishPageEnabled                = false;

            // Disable the navigation buttons.
            m_rootViewModel.BackButtonEnabled                = false;
            m_rootViewModel.CancelButtonEnabled              = false;
            m_rootViewModel.ExitButtonEnabled                = false;
            m_rootViewModel.InstallButtonEnabled             = false;
            m_rootViewModel.InstallModifyButtonEnabled       = false;
            m_rootViewModel.NextButtonEnabled                = false;
            m_rootViewModel.UninstallButtonEnabled           = false;
            m_rootViewModel.RepairButtonEnabled              = false;
            m_rootViewModel.ModifyButtonEnabled              = false;

            // Disable the install folder change controls.
            m_rootViewModel.InstallType_ChangeInstallDirControlsEnabled = false;
        }
        #endregion
    }
}
