/*
 * Code-behind for the FinishPage user control. Its constructor only calls InitializeComponent to
 * load the controls from its XAML.
 */
using System.Windows;
using System.Windows.Controls;
using ArenaInstaller.ViewModel;


namespace ArenaInstaller.View
{
    /// <summary>
    /// Interaction logic for FinishPage.xaml
    /// </summary>
    public partial class FinishPage : UserControl
    {
        public FinishPage()
        {
            InitializeComponent();
        }
    }
}
