/*
 * Writes small snapshot files with XmlHelper and checks how XMLCompare and Compare judge their
 * sections and tables. The files follow SnapshotManager.GetPath's naming, test_N.xml for version
 * N. The constructor rewrites them before each test, because xUnit builds a new instance for every
 * test.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Evritra.TELREVEX.IA.XML;
using Provider.Util;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Version 1 (test_1.xml) and version 0 (test.xml): PRINTERS differs in one table, GALTANO after it is equal in both.
    /// Versions 2 and 3 hold only GALTANO, with a second table that differs.
    /// </summary>
    public class CompareTests
    {
        public CompareTests()
        {
            WriteSnapshot("test_1.xml", "LPT1:");
            WriteSnapshot("test.xml", "LPT2:");
            WriteTwoTables("test_2.xml", "XP");
            WriteTwoTables("test_3.xml", null);
        }

        /// <summary>
        /// The calls nest as XmlHelper needs. InsertCols comes right after CreateTable, because an
        /// attribute cannot follow a child element. Each Close comes in reverse order of its
        /// Create, because CloseTable and CloseSection write the CHK into whichever element is open
        /// and then end it.
        /// </summary>
        private static void WriteSnapshot(string fileName, string port)
        {
            XmlHelper helper = new XmlHelper();
            helper.CreateXml(fileName);
            helper.CreateSection("PRINTERS");
            helper.CreateTable("Installed Printers");
            helper.InsertCols(2);
            helper.CreateRow("HP");
            helper.InsertSTR("Device ID", "HP");
            // Only the port differs between versions 1 and 0, so PRINTERS differs while GALTANO
            // stays equal.
            helper.InsertSTR("Port name", port);
            helper.CloseRow();
            helper.CloseTable();
            helper.CloseSection();
            helper.CreateSection("GALTANO");
            WriteGaltaNo(helper);
            helper.CloseSection();
            helper.CloseXml();
        }

        private static void WriteGaltaNo(XmlHelper helper)
        {
            helper.CreateTable("GaltaNo");
            helper.InsertCols(1);
            helper.CreateRow();
            helper.InsertSTR("Computer Name", "PC1");
            helper.CloseRow();
            helper.CloseTable();
        }

        /// <summary>
        /// GALTANO with the tables GaltaNo (as in version 1) and Operating System, that has no row when os is null.
        /// </summary>
        private static void WriteTwoTables(string fileName, string os)
        {
            XmlHelper helper = new XmlHelper();
            helper.CreateXml(fileName);
            helper.CreateSection("GALTANO");
            WriteGaltaNo(helper);
            helper.CreateTable("Operating System");
            helper.InsertCols(1);
            // Without a row the table adds no items, so the GALTANO section hashes the same items
            // as in version 1.
            if (os != null)
            {
                helper.CreateRow();
                helper.InsertSTR("OS", os);
                helper.CloseRow();
            }
            helper.CloseTable();
            helper.CloseSection();
            helper.CloseXml();
        }

        [Fact]
        public void XmlExeWritesTheChangedAndTheEqualSections()
        {
            string[] before = Directory.GetFiles(".", "*.html");
            // Runs XML.exe's Main as from the command line, version 1 against version 0.
            typeof(XMLCompare).Assembly.EntryPoint.Invoke(null, new object[] { new[] { "1", "0" } });
            // The report's name is not fixed, so it is taken as the one new HTML file; Single
            // throws if there is none or more than one.
            string page = Directory.GetFiles(".", "*.html").Except(before).Single();
            string html = File.ReadAllText(page);
            File.Delete(page);

            // Equal sections are listed before this heading, differing ones after it.
            int differ = html.IndexOf("Sections that differ");
            Assert.Contains("Sections equal in both versions</TD></TR><tr><td>GALTANO</td><td>GALTANO</td></tr>", html.Substring(0, differ));
            Assert.Equal(2, Regex.Matches(html.Substring(differ), "<tr><td>PRINTERS</td></tr>").Count);
            Assert.DoesNotContain("GALTANO", html.Substring(differ));
        }

        [Fact]
        public void TreeViewDisplayAndCompareVersionsTellEqualFromChanged()
        {
            XMLCompare compare = new XMLCompare();
            compare.SetCHKList(1, 0);

            // Here 4 marks a table equal in both versions and 0 one that differs; an empty table
            // name compares the whole section.
            Assert.Equal(4, compare.CompareVersionsForTreeViewDisplay("GALTANO", "GaltaNo"));
            Assert.Equal(0, compare.CompareVersionsForTreeViewDisplay("PRINTERS", "Installed Printers"));
            Assert.Equal(0, compare.CompareVersionsForTreeViewDisplay("PRINTERS", ""));
            Assert.True(compare.CompareVersions("GALTANO", "GaltaNo"));
            Assert.True(XMLCompare.CompareVersions("GALTANO", "GaltaNo", 1, 0));
            Assert.False(compare.CompareVersions("PRINTERS", "Installed Printers"));
            Assert.False(XMLCompare.CompareVersions("PRINTERS", "Installed Printers", 1, 0));
        }

        [Fact]
        public void ASectionOrTableInOneVersionOnlyIsNotEqual()
        {
            XMLCompare compare = new XMLCompare();

            compare.SetCHKList(1, 2);
            // PRINTERS exists only in version 1, the base, and gives 2; the Operating System table
            // exists only in version 2 and gives 1.
            Assert.Equal(2, compare.CompareVersionsForTreeViewDisplay("PRINTERS", ""));
            Assert.Equal(1, compare.CompareVersionsForTreeViewDisplay("GALTANO", "Operating System"));

            // Version 3 adds an empty table: the section's CHK stays the same.
            compare.SetCHKList(1, 3);
            // The result is false in both orders, so it does not rest on the section CHK alone.
            Assert.False(compare.CompareVersions("GALTANO", ""));
            compare.SetCHKList(3, 1);
            Assert.False(compare.CompareVersions("GALTANO", ""));
        }

        [Fact]
        public void OlderCompareReadsTheGivenVersions()
        {
            Compare compare = new Compare();

            Assert.True(compare.CompareVersions("PRINTERS", "Installed Printers", 1, 1));
            Assert.False(compare.CompareVersions("PRINTERS", "Installed Printers", 1, 0));
            Assert.True(compare.CompareVersions("GALTANO", "", 1, 0));
            // The GaltaNo table is equal in versions 2 and 3, but their GALTANO sections differ by
            // the OS item.
            Assert.True(compare.CompareVersions("GALTANO", "GaltaNo", 2, 3));
            Assert.False(compare.CompareVersions("GALTANO", "", 2, 3));
        }

        [Fact]
        public void AVersionWithoutAFileIsReported()
        {
            TextWriter console = Console.Out;
            StringWriter output = new StringWriter();
            // The error goes to the console, so it is captured here, and the old writer is put
            // back in finally before other tests write.
            Console.SetOut(output);
            XMLCompare compare = new XMLCompare();
            try
            {
                compare.SetCHKList(1, 9);
                Assert.False(XMLCompare.CompareVersions("GALTANO", "GaltaNo", 9, 0));
            }
            finally
            {
                Console.SetOut(console);
            }

            Assert.Contains("Error: ", output.ToString());
            Assert.Contains("test_9.xml", output.ToString());
            // A version without a file gives 2, as a section missing from the other version did
            // above.
            Assert.Equal(2, compare.CompareVersionsForTreeViewDisplay("GALTANO", "GaltaNo"));
        }
    }
}
