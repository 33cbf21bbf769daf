/*
 * Code-behind for the progress page, which uses the shared root view model as its data context.
 */
using System.Windows.Controls;
using ArenaInstaller.ViewModel;
using System.Windows;

namespace ArenaInstaller.View
{
    public partial class ProgressPage : UserControl
    {
        public ProgressPage(RootViewModel viewModel)
        {
	        DataContext = viewModel;
            InitializeComponent();
        }
    }
}
