/*
 * Maps one WixPackageFeatureInfo element to a feature and the id of its owning package.
 * CurrentState and RequestedState have no attribute mapping, so they keep their defaults until
 * installer code sets them.
 */
using System.Xml.Serialization;
using System.Xml;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace ArenaInstaller.Model
{
    public class Feature
    {
		[XmlAttribute("Feature")]
        public string Id { get; set; }
		[XmlAttribute("Package")]
        public string PackageId { get; set;}
		[XmlAttribute("Title")]
        public string Title { get; set; }
		[XmlAttribute("Description")]
        public string Description { get; set;}
        [XmlAttribute("Size")]
        public string Size { get; set;}

		public FeatureState CurrentState { get; set; }
		public FeatureAction RequestedState { get; set; }
    }
}
