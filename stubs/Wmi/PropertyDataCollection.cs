// Stands in for WMI's System.Management: the properties of an instance, its element's attributes.
using System.Xml;

namespace System.Management
{
    public class PropertyDataCollection
    {
        private XmlElement instance;

        public PropertyDataCollection(XmlElement element)
        {
            instance = element;
        }

        /// <summary>
        /// The property of that name, matched without regard to case; its Value is null when the instance lacks it.
        /// </summary>
        public PropertyData this[string propertyName]
        {
            get
            {
                foreach (XmlAttribute attribute in instance.Attributes)
                {
                    if (String.Equals(attribute.Name, propertyName, StringComparison.OrdinalIgnoreCase))
                    {
                        return new PropertyData(attribute.Value);
                    }
                }
                return new PropertyData(null);
            }
        }
    }
}
