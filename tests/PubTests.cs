/*
 * Checks helpers of Public and RegistryData: name lookups, parsing of snapshot file names, text
 * layout and registry access.
 */
using System;
using System.Text.RegularExpressions;
using Evritra.TELREVEX.IA.Pub;
using Microsoft.Win32;
using Xunit;

namespace Tests
{
    public class PubTests
    {
        [Fact]
        public void OrderByItemIsFoundInTheSecondSection()
        {
            // A table found in the section yields an item name; one not found yields an empty
            // string.
            Assert.Equal("Service", Public.GetOrderByItemNames("DEVICE DRIVERS AND SERVICES", "Services"));
            Assert.Equal("", Public.GetOrderByItemNames("PRINTERS", "Printer Drivers"));
        }

        [Fact]
        public void FileNameDateAndTime()
        {
            // The expected date goes through ToShortDateString, so the check holds under any
            // culture; the time part 070501 becomes 07:05:01.
            Assert.Equal(new DateTime(2026, 12, 11).ToShortDateString(), Public.GetDateFromPath("C:\\snap\\HOST_20261211_070501.xml"));
            Assert.Equal("07:05:01", Public.GetTimeFromPath("C:\\snap\\HOST_20261211_070501.xml"));
            Assert.Matches(new Regex("^[0-9]{12}-[0-9]{2}$"), Public.GetFileName());
        }

        [Fact]
        public void TextLayout()
        {
            // For the four letters of Name it returns 35 dots, 39 characters in all.
            Assert.Equal("Name" + new string('.', 35), "Name" + Public.GetDots("Name"));
            // Hyphen, slash, space and both parentheses each become one underscore.
            Assert.Equal("Disk_C___SSD_", Public.ReplaceName("Disk-C/ (SSD)"));
        }

        [Fact]
        public void RegistryValuesAreWrittenFoundAndDeleted()
        {
            try
            {
                // Values go into the machine's own registry under a test key, and a deleted value
                // reads back as an empty string.
                RegistryData.WriteRegistryHKCU("Port", "LPT1:", "Software\\ProgramTests");
                Assert.Equal("LPT1:", RegistryData.GetRegistryDataHKCU("Port", "Software\\ProgramTests"));
                RegistryData.DeleteRegistryHKCU("Port", "Software\\ProgramTests");
                Assert.Equal("", RegistryData.GetRegistryDataHKCU("Port", "Software\\ProgramTests"));

                RegistryData.WriteRegistryHKLM("Port", "LPT2:", "Software\\ProgramTests\\printers");
                Assert.Equal("LPT2:", RegistryData.GetRegistryDataHKLM("Port", "Software\\ProgramTests\\printers"));
                // FindRegistryKeyHKLM looks for a subkey of that name under the given path.
                Assert.True(RegistryData.FindRegistryKeyHKLM("printers", "Software\\ProgramTests"));
                Assert.False(RegistryData.FindRegistryKeyHKLM("scanners", "Software\\ProgramTests"));
                RegistryData.DeleteRegistryAllHKLM("Software\\ProgramTests\\printers");
                Assert.Equal("", RegistryData.GetRegistryDataHKLM("Port", "Software\\ProgramTests\\printers"));
            }
            finally
            {
                // With false, cleanup does not throw when a key was already removed or never made.
                Registry.CurrentUser.DeleteSubKeyTree("Software\\ProgramTests", false);
                Registry.LocalMachine.DeleteSubKeyTree("Software\\ProgramTests", false);
            }
        }
    }
}
