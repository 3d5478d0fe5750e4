/*
 * Writes an XML report of the printers WMI lists on this machine. Execute opens the file at the
 * given path and a PRINTERS section, then calls GetInstalledPrinters, which writes one table with
 * a row per Win32_Printer instance. The file is closed whether or not a step threw. The static
 * helper is the shared writer, so GetInstalledPrinters only works after Execute has created it.
 */
using System;
using Provider.Util;

using System.Management;

namespace Printers
{
    class PrinterCollector
    {
        /// <summary>
        /// Shared XML writer, created anew on each Execute call and used by GetInstalledPrinters.
        /// </summary>
        private static XmlHelper helper;
        /// <summary>
        /// Returns 0 when the report was written and 1 if any step threw; the finally block closes
        /// the file on both paths.
        /// </summary>
        public static int Execute(string path)
        {
            try
            {
                helper = new XmlHelper();
                helper.CreateXml(path);

                helper.CreateSection("PRINTERS");

                //begin collection
               
                GetInstalledPrinters();

                helper.CloseSection();
            }
            catch (Exception)
            {
                return 1;
            }
            finally
            {
                helper.CloseXml();
            }
            return 0;
        }

        private static int GetInstalledPrinters()
        {
            helper.CreateTable("Installed Printers");
            // Eight columns, matching the eight InsertSTR calls made for each printer row.
            helper.InsertCols(8);

            ManagementObjectSearcher printers = new ManagementObjectSearcher("select DeviceID, DriverName, Default, Local, Network, PortName, ServerName, ShareName from win32_printer");

            string cVal;
            object oVal;
            foreach (ManagementObject printer in printers.Get())
            {
                oVal = printer.Properties["DeviceID"].Value;
                // A missing WMI value becomes an empty string, so every row still gets all eight
                // cells.
                cVal = oVal == null ? "" : oVal.ToString();
                // The row is labelled with the device ID before its cells are added.
                helper.CreateRow(cVal);
                helper.InsertSTR("Device ID", cVal);

                oVal = printer.Properties["DriverName"].Value;
                cVal = oVal == null ? "" : oVal.ToString();
                helper.InsertSTR("Driver Name", cVal);

                oVal = printer.Properties["Default"].Value;
                cVal = oVal == null ? "" : oVal.ToString();
                helper.InsertSTR("Default", cVal);

                oVal = printer.Properties["Local"].Value;
                cVal = oVal == null ? "" : oVal.ToString();
                helper.InsertSTR("Local", cVal);

                oVal = printer.Properties["Network"].Value;
                cVal = oVal == null ? "" : oVal.ToString();
                helper.InsertSTR("Network", cVal);

                oVal = printer.Properties["Portname"].Value;
                cVal = oVal == null ? "" : oVal.ToString();
                helper.InsertSTR("Port name", cVal);

                oVal = printer.Properties["Servername"].Value;
                cVal = oVal == null ? "" : oVal.ToString();
                helper.InsertSTR("Server name", cVal);

                oVal = printer.Properties["Sharename"].Value;
                cVal = oVal == null ? "" : oVal.ToString();
                helper.InsertSTR("Share name", cVal);

                helper.CloseRow();
            }

            helper.CloseTable();
            return 0;
        }
    }
}
