/*
 * Reads BootstrapperApplicationData.xml and deserializes it into a Bundle.
 */
using System.Xml;
using System.Xml.Serialization;
using System.IO;
using System.Reflection;

namespace ArenaInstaller.Model
{
    public class BundleXMLLoader
    {
        public static Bundle Load()
        {
            string configPath = "BootstrapperApplicationData.xml";
            // The file is looked up next to the executing assembly, not in the current working
            // directory.
            string configFileNameAbsolutPath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), configPath);

            XmlSerializer serializer = new XmlSerializer(typeof(Bundle));
            // A FileStream is needed to read the XML document.
            using (FileStream fs = new FileStream(configFileNameAbsolutPath, FileMode.Open))
            {
                XmlReader reader = XmlReader.Create(fs);
                // A missing file makes FileMode.Open throw. Malformed XML or a wrong root makes
                // Deserialize throw. The loader catches neither exception.
                return (Bundle)serializer.Deserialize(reader);
            }

            
        }
    }
}
