// Stands in for WMI (System.Management), which only Windows serves: the instances come from an XML
// file, wmi.xml in the working folder or the file that the environment variable WMI_DATA names.
using System.Text.RegularExpressions;
using System.Xml;

namespace System.Management
{
    public class ManagementObjectSearcher
    {
        private string query;

        public ManagementObjectSearcher(string queryString)
        {
            query = queryString;
        }

        /// <summary>
        /// The instances of the class that the query selects from, matched without regard to case.
        /// </summary>
        public ManagementObjectCollection Get()
        {
            string className = Regex.Match(query, @"\sfrom\s+(\w+)", RegexOptions.IgnoreCase).Groups[1].Value;
            string fileName = Environment.GetEnvironmentVariable("WMI_DATA");
            XmlDocument doc = new XmlDocument();
            doc.Load(String.IsNullOrEmpty(fileName) ? "wmi.xml" : fileName);

            ManagementObjectCollection instances = new ManagementObjectCollection();
            foreach (XmlNode node in doc.DocumentElement.ChildNodes)
            {
                if (node is XmlElement && String.Equals(node.Name, className, StringComparison.OrdinalIgnoreCase))
                {
                    instances.Add(new ManagementObject((XmlElement)node));
                }
            }
            return instances;
        }
    }
}
