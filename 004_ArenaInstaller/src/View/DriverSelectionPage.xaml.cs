/*
 * Code-behind for the DriverSelectionPage user control. Its constructor only calls
 * InitializeComponent to load the controls declared in its XAML.
 */
using System.Windows;
using System.Windows.Controls;
using ArenaInstaller.ViewModel;


namespace ArenaInstaller.View
{
    /// <summary>
    /// Interaction logic for DriverSelectionPage.xaml
    /// </summary>
    public partial class DriverSelectionPage : UserControl
    {
        public DriverSelectionPage()
        {
            InitializeComponent();
        }
    }
}
