/*
 * Code-behind for the welcome page, which uses the shared root view model as its data context.
 */
using System.Windows.Controls;
using ArenaInstaller.ViewModel;


namespace ArenaInstaller.View
{
    public partial class WelcomePage : UserControl
    {
        public WelcomePage(RootViewModel viewModel)
        {
	        DataContext = viewModel;
            InitializeComponent();
        }
    }
}
