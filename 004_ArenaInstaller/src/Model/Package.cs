/*
 * Maps one WixPackageProperties element to a package id, name and description. The two state
 * properties are not read from attributes and are set later by installer code.
 */
using System.Xml.Serialization;
using System.Xml;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using ArenaInstaller.ViewModel;

namespace ArenaInstaller.Model
{
    public class Package
    {
        [XmlAttribute("Package")]
        public string Id { get; set; }
        [XmlAttribute("DisplayName")]
        public string DisplayName { get; set; }
        [XmlAttribute("Description")]
        public string Description { get; set; }

        public PackageState CurrentState { get; set; }
        public RequestState RequestedState { get; set; }
    }
}
