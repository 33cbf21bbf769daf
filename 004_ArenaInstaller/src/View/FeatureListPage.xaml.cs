using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ArenaInstaller.ViewModel;

namespace ArenaInstaller.View
{
    /// <summary>
    /// Interaction logic for FeatureListPage.xaml
    /// </summary>
    public partial class FeatureListPage : UserControl
    {
        public FeatureListPage(RootViewModel viewModel)
        {
            // DataContext is set before InitializeComponent so that the tree's ItemsSource binding
            // has its source while the XAML loads.
            DataContext = viewModel;

            InitializeComponent();

            // Get the View Model for the tree view. You know its the top level guy...
            var root = this.treeView.Items[0] as FeatureTreeViewWithCheckboxesModel;

            // Add bindings for the undo all button.
            this.CommandBindings.Add(new CommandBinding(ApplicationCommands.Undo,
                              (sender, e) => 
                              {
                                  e.Handled = true;
                                  // Unchecking the root clears the whole feature tree.
                                  root.IsChecked = false;
                                  treeView.Focus();
                              },
                              (sender, e) => 
                              {
                                  e.Handled = true;
                                  // Undo is available while the root is checked or partly checked
                                  // (null), and disabled only when it is fully unchecked.
                                  e.CanExecute = root.IsChecked != false;
                              }));
            // Set focus on the control
            treeView.Focus();
        }
    }
}
