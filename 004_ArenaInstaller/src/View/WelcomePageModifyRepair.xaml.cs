/*
 * Code-behind for the modify/repair welcome page, which uses the shared root view model as its
 * data context.
 */
using System.Windows.Controls;
using ArenaInstaller.ViewModel;


namespace ArenaInstaller.View
{
    public partial class WelcomePageModifyRepair : UserControl
    {
        public WelcomePageModifyRepair(RootViewModel viewModel)
        {
	        DataContext = viewModel;
            InitializeComponent();
        }
    }
}
