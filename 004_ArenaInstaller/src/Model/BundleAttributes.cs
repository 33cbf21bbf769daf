/*
 * Holds the bundle's display name and id, read from attributes of WixBundleProperties.
 */
using System.Xml.Serialization;

namespace ArenaInstaller.Model
{
    public class BundleAttributes
    {
        [XmlAttribute("DisplayName")]
        public string DisplayName { get; set;}
        [XmlAttribute("Id")]
        public string Id { get; set; }
    }
}
