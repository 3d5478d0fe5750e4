/*
 * Lets a test feed WMI instances to a program and read back the snapshot it writes. Tests run one
 * at a time because they share the WMI file, the WMI_DATA variable, test.xml and the console.
 */
using System;
using System.IO;
using System.Reflection;
using System.Xml;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Runs the programs in the working folder on WMI data of the test's own, and reads what they wrote.
    /// </summary>
    static class Snapshot
    {
        public static void UseWmi(string instances)
        {
            string path = Path.GetFullPath("test-wmi.xml");
            File.WriteAllText(path, "<WMI>" + instances + "</WMI>");
            Environment.SetEnvironmentVariable("WMI_DATA", path);
        }

        public static XmlDocument Run(Assembly program)
        {
            // Removing the old file first makes a run that writes nothing fail at Load instead of
            // reading the last run's output.
            File.Delete("test.xml");
            program.EntryPoint.Invoke(null, new object[] { new string[0] });
            XmlDocument doc = new XmlDocument();
            doc.Load("test.xml");
            return doc;
        }

        public static string Item(XmlDocument doc, string table, string row, string item)
        {
            // A null row takes the table's first ROW, the first match that SelectSingleNode
            // returns.
            string rowFilter = row == null ? "ROW" : "ROW[@ID='" + row + "']";
            return doc.SelectSingleNode("//TABLE[@ID='" + table + "']/" + rowFilter + "/ITEM[@ID='" + item + "']").InnerText;
        }

        public static string Chk(XmlDocument doc, string parent)
        {
            return doc.SelectSingleNode("//*[@ID='" + parent + "']/CHK").InnerText;
        }
    }
}
