using System.Windows.Interop;
using System.Windows.Threading;
using ArenaInstaller.View;
using ArenaInstaller.ViewModel;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

[assembly: BootstrapperApplication(typeof(ArenaInstaller.ArenaBA))]

namespace ArenaInstaller
{
    /// <summary>
    /// The bootstrapper application the installer engine loads. Run builds the wizard, starts
    /// detection and keeps the dispatcher running until the wizard ends.
    /// </summary>
    public class ArenaBA : BootstrapperApplication
    {
        public static RootView View { get; private set; }

        public static ArenaInstaller.Model.Model Model { get; private set; }

        public static Dispatcher Dispatcher { get; private set; }

        protected override void Run()
        {
            Dispatcher = Dispatcher.CurrentDispatcher;
            Model = new ArenaInstaller.Model.Model(this);

            // The page manager exists before the view binds CanNext, CanModify and
            // BackButtonEnabled, which read it.
            RootViewModel viewModel = new RootViewModel(Model);
            viewModel.InitPageManager();
            View = new RootView(viewModel);

            if (Command.Display == Display.Full || Command.Display == Display.Passive)
            {
                View.Show();
                viewModel.ViewWindowHandle = new WindowInteropHelper(View).EnsureHandle();
            }

            Engine.Detect();
            Dispatcher.Run();
            Engine.Quit(Model.Result);
        }
    }
}
