/*
 * Feeds WMI instances to the collector programs through Snapshot.UseWmi, runs a program and checks
 * the items it writes, looked up by table, row and item ID. Each test sets its own instances
 * first, so with tests run one at a time no result depends on an earlier test.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Xml;
using Xunit;

namespace Tests
{
    public class CollectorTests
    {
        /// <summary>
        /// Operating system attributes shared by three tests; the programs are expected to report
        /// them as version 5.1 and code WXP-PRO.SP3.
        /// </summary>
        private const string XpSp3 = "Version='5.1.2600' CSDVersion='Service Pack 3' ServicePackMajorVersion='3' ProductType='1' SuiteMask='272'";

        /// <summary>
        /// One instance each of five WMI classes, with only the operating system's attributes
        /// passed in; the fixed values hold the cases checked below: an empty Model, a user name
        /// with a domain, and a UUID with hyphens.
        /// </summary>
        private static string Machine(string computerName, string osAttributes)
        {
            return "<Win32_ComputerSystem Name='" + computerName + "' Manufacturer='Dell Inc.' Model='' UserName='CORP\\alice' />"
                + "<Win32_BIOS SerialNumber='7XK2M3J' Caption='Default System BIOS' Version='A07' />"
                + "<Win32_ComputerSystemProduct UUID='4C4C4544-0058-4B10' />"
                + "<Win32_Processor Architecture='9' AddressWidth='64' Description='Intel64 Family 6' />"
                + "<Win32_OperatingSystem Manufacturer='Microsoft Corporation' Caption='Windows' " + osAttributes + " />";
        }

        [Fact]
        public void TaltaVelWritesSystemSummaryAndOperatingSystem()
        {
            Snapshot.UseWmi(Machine("PC1", XpSp3));
            XmlDocument doc = Snapshot.Run(typeof(taltaVel.Program).Assembly);

            Assert.Equal(2, doc.SelectNodes("/META/SECTION[@ID='GALTANO']/TABLE").Count);
            Assert.Equal("PC1", Snapshot.Item(doc, "GaltaNo", null, "Computer Name"));
            // Model is empty in the data and is expected to come out as Unknown.
            Assert.Equal("Unknown", Snapshot.Item(doc, "GaltaNo", null, "System Model"));
            Assert.Equal("A07", Snapshot.Item(doc, "GaltaNo", null, "BIOS Version"));
            // The user name in the data has a domain and a backslash before it; only the part
            // after the backslash is expected.
            Assert.Equal("alice", Snapshot.Item(doc, "GaltaNo", null, "Current User"));
            // The UUID's hyphens are dropped: 4C4C4544-0058-4B10 becomes 4C4C454400584B10.
            Assert.Equal("4C4C454400584B10", Snapshot.Item(doc, "GaltaNo", null, "UUID"));
            // Only the first two parts of 5.1.2600 are kept.
            Assert.Equal("5.1", Snapshot.Item(doc, "Operating System", null, "Version"));
            Assert.Equal("WXP-PRO.SP3", Snapshot.Item(doc, "Operating System", null, "OS"));
            Assert.Equal("x64", Snapshot.Item(doc, "Operating System", null, "CPU Architecture"));
            Assert.Equal("64", Snapshot.Item(doc, "Operating System", null, "CPU Address Width"));
        }

        /// <summary>
        /// Attributes a row leaves out are missing from the instance, and the searcher then gives
        /// null for them. A .SPn suffix is expected only in rows that give both CSDVersion and
        /// ServicePackMajorVersion, so the row with a major version of 2 alone expects plain
        /// WXP-PRO.
        /// </summary>
        [Theory]
        [InlineData("OSType='17' Version='4.10.2222' CSDVersion=' A '", "98SE")]
        [InlineData("OSType='17' Version='4.90.3000' CSDVersion=''", "ME")]
        [InlineData("Version='4.0.1381'", "NT")]
        [InlineData("Version='5.0.2195' CSDVersion='Service Pack 4' ServicePackMajorVersion='4' ProductType='1'", "W2K-PRO.SP4")]
        [InlineData("Version='5.0.2195' ProductType='3' SuiteMask='2'", "W2K-ADVSRV")]
        [InlineData("Version='5.0.2195' ProductType='3' SuiteMask='0'", "W2K-SRV")]
        [InlineData("Version='5.1.2600' SuiteMask='768'", "WXP-HOME")]
        [InlineData("Version='5.1.2600' ServicePackMajorVersion='2'", "WXP-PRO")]
        [InlineData("Version='5.2.3790'", "W2K3-STD")]
        [InlineData("Version='6.0.6002'", "VS-BUS")]
        [InlineData("Version='6.1.7601' CSDVersion='Service Pack 1' ServicePackMajorVersion='1'", "WIN7-PRO.SP1")]
        [InlineData("Version='6.2.9200'", "WIN8")]
        [InlineData("Version='6.3.9600'", "WIN81")]
        [InlineData("Version='10.0.19045'", "WIN10")]
        public void OperatingSystemCodes(string osAttributes, string expected)
        {
            Snapshot.UseWmi(Machine("PC1", osAttributes));
            XmlDocument doc = Snapshot.Run(typeof(taltaVel.Program).Assembly);

            Assert.Equal(expected, Snapshot.Item(doc, "Operating System", null, "OS"));
        }

        [Fact]
        public void RunOnAPathThatCannotBeWrittenReturnsOne()
        {
            Snapshot.UseWmi(Machine("PC1", XpSp3));

            // The Guid names a folder that is never created, so the file cannot be written, and
            // Execute must return 1 instead of throwing.
            Assert.Equal(1, taltaVel.Program.Execute(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString(), "test.xml")));
        }

        [Fact]
        public void ChkIsTheSameForTheSameDataAndChangesWithAValue()
        {
            Snapshot.UseWmi(Machine("PC1", XpSp3));
            XmlDocument first = Snapshot.Run(typeof(taltaVel.Program).Assembly);
            XmlDocument again = Snapshot.Run(typeof(taltaVel.Program).Assembly);
            Snapshot.UseWmi(Machine("PC2", XpSp3));
            XmlDocument changed = Snapshot.Run(typeof(taltaVel.Program).Assembly);

            foreach (string parent in new[] { "GALTANO", "GaltaNo", "Operating System" })
            {
                Assert.Equal(Snapshot.Chk(first, parent), Snapshot.Chk(again, parent));
            }
            // A section's CHK hashes the items of all its tables, so the new name changes both the
            // GaltaNo table and the GALTANO section, while Operating System keeps its CHK.
            Assert.NotEqual(Snapshot.Chk(first, "GaltaNo"), Snapshot.Chk(changed, "GaltaNo"));
            Assert.NotEqual(Snapshot.Chk(first, "GALTANO"), Snapshot.Chk(changed, "GALTANO"));
            Assert.Equal(Snapshot.Chk(first, "Operating System"), Snapshot.Chk(changed, "Operating System"));
        }

        [Fact]
        public void PrintersAreRowsKeyedByDeviceId()
        {
            // Each doubled backslash in these literals is one backslash in the data and in the
            // XPath that Snapshot.Item builds, so the second printer's ID starts with two
            // backslashes.
            Snapshot.UseWmi("<Win32_Printer DeviceID='HP' DriverName='HP PCL6' Default='True' PortName='LPT1:' ServerName='' ShareName='HP4250' />"
                + "<Win32_Printer DeviceID='\\\\SRV\\Canon' Default='False' PortName='USB001' ServerName='\\\\SRV' ShareName='Canon' />");
            XmlDocument doc = Snapshot.Run(typeof(Printers.Program).Assembly);

            Assert.Equal(2, doc.SelectNodes("/META/SECTION[@ID='PRINTERS']/TABLE[@ID='Installed Printers']/ROW").Count);
            Assert.Equal("LPT1:", Snapshot.Item(doc, "Installed Printers", "HP", "Port name"));
            Assert.Equal("HP4250", Snapshot.Item(doc, "Installed Printers", "HP", "Share name"));
            Assert.Equal("\\\\SRV", Snapshot.Item(doc, "Installed Printers", "\\\\SRV\\Canon", "Server name"));
            // The second instance has no DriverName attribute, and its Driver Name item is
            // expected to be empty.
            Assert.Equal("", Snapshot.Item(doc, "Installed Printers", "\\\\SRV\\Canon", "Driver Name"));
        }

        [Fact]
        public void DriversAndServicesGiveTheirFiles()
        {
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            string file = Path.Combine(folder, "svc.dll");
            // Copies of an assembly from the working folder give real files with version info, a
            // size and a write time. The folder is new, so File.Copy, which throws on an existing
            // target, finds none.
            File.Copy("Pub.dll", file);
            File.Copy("Pub.dll", Path.Combine(folder, "svcexe.exe"));
            // PathName comes in the forms checked below: a path after a \??\ prefix, a quoted path
            // (&quot; escapes the quote in XML) with arguments, an unquoted path with an argument,
            // a path without .exe, and paths to no file.
            Snapshot.UseWmi("<Win32_SystemDriver Name='acpi' PathName='\\??\\" + file + "' />"
                + "<Win32_SystemDriver Name='gone' PathName='" + folder + "/gone.sys' />"
                + "<Win32_Service Name='quoted' PathName='&quot;" + file + "&quot; -k netsvcs' />"
                + "<Win32_Service Name='unquoted' PathName='" + file + " -k' />"
                + "<Win32_Service Name='exe' PathName='" + folder + "/svcexe' />"
                + "<Win32_Service Name='missing' PathName='" + folder + "/missing -k' />");
            XmlDocument doc = Snapshot.Run(typeof(brariMex.Program).Assembly);

            FileInfo info = new FileInfo(file);
            Assert.Equal(file, Snapshot.Item(doc, "Device Drivers", "acpi", "Path"));
            Assert.Equal("Pub", Snapshot.Item(doc, "Device Drivers", "acpi", "Vendor"));
            Assert.Equal(FileVersionInfo.GetVersionInfo(file).FileVersion, Snapshot.Item(doc, "Device Drivers", "acpi", "Version"));
            // The local last write time, month first and on a 24-hour clock, with invariant
            // separators.
            Assert.Equal(info.LastWriteTime.ToString("MM/dd/yyyy HH:mm:ss", DateTimeFormatInfo.InvariantInfo), Snapshot.Item(doc, "Device Drivers", "acpi", "Timestamp"));
            Assert.Equal(info.Length.ToString(), Snapshot.Item(doc, "Device Drivers", "acpi", "File Size"));
            Assert.Equal("Could Not Access File", Snapshot.Item(doc, "Device Drivers", "gone", "Path"));
            Assert.Equal(file, Snapshot.Item(doc, "Services", "quoted", "Path"));
            Assert.Equal(file, Snapshot.Item(doc, "Services", "unquoted", "Path"));
            // The path without an extension is expected to be found with .exe added.
            Assert.Equal(folder + "/svcexe.exe", Snapshot.Item(doc, "Services", "exe", "Path"));
            Assert.Equal("Could Not Access File", Snapshot.Item(doc, "Services", "missing", "Path"));
            Assert.Equal("Unknown", Snapshot.Item(doc, "Services", "missing", "Vendor"));
            Directory.Delete(folder, true);
        }
    }
}
