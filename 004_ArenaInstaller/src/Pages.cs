/*
 * Identifies each installer wizard page, from the welcome pages through licence and selection to
 * progress and finish.
 */
namespace ArenaInstaller
{
    public enum Pages
    {
        WelcomePage,
        WelcomePageModifyRepair,
        LicencePage,
        InstallTypePage, //Profile selection
        FeatureSelectionPage,
        DriverSelectionPage,
        ConfirmInstallPage,
        ProgressPage,
        FinishPage
    }
}
