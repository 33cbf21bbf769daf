/*
 * Code-behind for the install type page, which uses the shared root view model as its data
 * context.
 */
using System.Windows.Controls;
using ArenaInstaller.Model;
using ArenaInstaller.ViewModel;


namespace ArenaInstaller.View
{
    public partial class InstallTypePage : UserControl
    {
        public InstallTypePage(RootViewModel viewModel)
        {
	        DataContext = viewModel;
            InitializeComponent();
        }
    }
}
