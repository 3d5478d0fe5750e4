// Stands in for WMI's System.Management: one instance, an element of the WMI data file.
using System.Xml;

namespace System.Management
{
    /// <summary>
    /// The real ManagementObject has no XmlElement constructor.
    /// </summary>
    public class ManagementObject
    {
        private PropertyDataCollection properties;

        public ManagementObject(XmlElement instance)
        {
            properties = new PropertyDataCollection(instance);
        }

        public PropertyDataCollection Properties
        {
            get { return properties; }
        }
    }
}
