/*
 * Code-behind for the ConfirmInstallPage user control. Its constructor only calls
 * InitializeComponent to load the controls declared in its XAML.
 */
using System.Windows;
using System.Windows.Controls;
using ArenaInstaller.ViewModel;


namespace ArenaInstaller.View
{
    /// <summary>
    /// Interaction logic for ConfirmInstallPage.xaml
    /// </summary>
    public partial class ConfirmInstallPage : UserControl
    {
        public ConfirmInstallPage()
        {
            InitializeComponent();
        }
    }
}
