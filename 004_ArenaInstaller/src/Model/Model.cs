using System;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace ArenaInstaller.Model
{
    /// <summary>
    /// The installer engine's state as the wizard sees it: the command it was started with, the
    /// action planned, the apply result and the bundle's variables.
    /// </summary>
    public class Model
    {
        // The engine's variable that holds the install folder.
        private const string InstallFolderVariable = "InstallFolder";

        public Model(BootstrapperApplication bootstrapperApplication)
        {
            BootstrapperApplication = bootstrapperApplication;
        }

        public BootstrapperApplication BootstrapperApplication { get; private set; }

        public Command Command => BootstrapperApplication.Command;

        public Engine Engine => BootstrapperApplication.Engine;

        public LaunchAction PlannedAction { get; set; }

        /// <summary>
        /// The apply status, 0 on success; the engine quits with it.
        /// </summary>
        public int Result { get; set; }

        public Version Version => Engine.VersionVariables["WixBundleVersion"];

        public string InstallDirectory
        {
            get => Engine.StringVariables[InstallFolderVariable];
            set => Engine.StringVariables[InstallFolderVariable] = value;
        }
    }
}
