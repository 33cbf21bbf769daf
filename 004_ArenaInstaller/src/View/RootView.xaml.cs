/*
 * Builds the installer's main window, which creates each wizard page once, hands one view model to
 * most of them, and places them all on a single canvas. The visibility of the feature list control
 * and the three install-folder controls is bound in code to boolean view-model properties through
 * a visibility converter. The user can drag the window with the left mouse button, and closing it
 * shuts down its dispatcher.
 */
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows;
using System.Windows.Media.Animation;
using System;

using ArenaInstaller.Model;
using ArenaInstaller.ViewModel;
using System.Windows.Markup;
using System.Windows.Navigation;
using System.Windows.Data;
using System.Xml.Serialization;

namespace ArenaInstaller.View
{
    public partial class RootView : Window
    {
        public WelcomePage m_WelcomePage;
        public WelcomePageModifyRepair m_WelcomePageModifyRepair;
        public LicencePage m_LicencePage;
        public InstallTypePage m_InstallTypePage;
        public FeatureListPage m_FeatureListPage;
        public DriverSelectionPage m_DriverSelectionPage;
        public ConfirmInstallPage m_ConfirmInstallPage;
        public ProgressPage m_ProgressPage;
        public FinishPage m_FinishPage;

        public string[] BackgroundImagesStrings = { "Blue.jpg", "Green.jpg", "Red.jpg", "Dark-Grey.jpg" };

        public RootView(RootViewModel viewModel)
        {
            // Ending the dispatcher stops the message loop of the thread that runs this window.
            Closed += (sender, e) => Dispatcher.InvokeShutdown();

            InitializeComponent();
	        // The bindings below use DataContext as their Source, so it must be set before they
	        // are built.
	        DataContext = viewModel;

            m_WelcomePage = new WelcomePage(viewModel);
            m_WelcomePageModifyRepair = new WelcomePageModifyRepair(viewModel);
            m_LicencePage = new LicencePage(viewModel);
            m_InstallTypePage = new InstallTypePage(viewModel);
            m_FeatureListPage = new FeatureListPage(viewModel);
            // These three pages get no view model through their constructors, unlike the others.
            m_DriverSelectionPage = new DriverSelectionPage();
            m_ConfirmInstallPage = new ConfirmInstallPage();
            m_ProgressPage = new ProgressPage(viewModel);
            m_FinishPage = new FinishPage();

            // Setting Source makes the binding read the view model directly, whatever DataContext
            // the page has; the converter turns true into Visible and false into Collapsed.
            var featureListBinding = new Binding("FeatureSelectionPageEnabled");
            featureListBinding.Source = this.DataContext;
            featureListBinding.Converter = new System.Windows.Controls.BooleanToVisibilityConverter();
            this.m_FeatureListPage.FeatureListPageControl.SetBinding(TextBlock.VisibilityProperty, featureListBinding);
            
            Binding folderLabelBinding = new Binding("InstallType_ChangeInstallDirControlsEnabled");
            folderLabelBinding.Source = this.DataContext;
            folderLabelBinding.Converter = new System.Windows.Controls.BooleanToVisibilityConverter();
            this.m_InstallTypePage.InstallFolderLabel.SetBinding(Label.VisibilityProperty, folderLabelBinding);
            
            Binding folderTextBoxBinding = new Binding("InstallType_ChangeInstallDirControlsEnabled");
            folderTextBoxBinding.Source = this.DataContext;
            folderTextBoxBinding.Converter = new System.Windows.Controls.BooleanToVisibilityConverter();
            // TwoWay pushes any change to the text box's Visibility back through the converter's
            // ConvertBack, so Visible becomes true in the view-model property.
            folderTextBoxBinding.Mode = BindingMode.TwoWay;
            this.m_InstallTypePage.InstallFolderTextBox.SetBinding(TextBox.VisibilityProperty, folderTextBoxBinding);

            Binding folderButtonBinding = new Binding("InstallType_ChangeInstallDirControlsEnabled");
            folderButtonBinding.Source = this.DataContext;
            folderButtonBinding.Converter = new System.Windows.Controls.BooleanToVisibilityConverter();
            this.m_InstallTypePage.InstallFolderButton.SetBinding(Button.VisibilityProperty, folderButtonBinding);
             
            // Children added later are drawn above earlier ones unless a z-index says otherwise,
            // so this order decides stacking when pages overlap.
            this.contentCanvas.Children.Add(m_WelcomePage);
            this.contentCanvas.Children.Add(m_WelcomePageModifyRepair);
            this.contentCanvas.Children.Add(m_LicencePage);
            this.contentCanvas.Children.Add(m_InstallTypePage);
            this.contentCanvas.Children.Add(m_FeatureListPage);
            this.contentCanvas.Children.Add(m_DriverSelectionPage);
            this.contentCanvas.Children.Add(m_ConfirmInstallPage);
            this.contentCanvas.Children.Add(m_ProgressPage);
            this.contentCanvas.Children.Add(m_FinishPage);
        }

        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove works only while the left button is held down, which this check ensures.
            if (e.ChangedButton == MouseButton.Left)
                this.DragMove();
        }

        
    }
}
