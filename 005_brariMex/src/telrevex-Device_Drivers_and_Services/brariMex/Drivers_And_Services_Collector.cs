/*
 * Gathers every kernel driver (WMI Win32_SystemDriver) and every service (Win32_Service) into an
 * XML report: Execute opens the document and one section, then each Get method writes a table and
 * each CreateRow method writes one nine-column row. All methods share the static helper, so
 * Execute must run first. While a row's file is probed, WOW64 file-system redirection is turned
 * off and then back on. This lets a 32-bit process on 64-bit Windows see the real System32 files.
 */
using System;
using System.IO;
using System.Management;
using System.Data.OleDb;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.Text.RegularExpressions;
using System.Globalization;
using System.Windows.Forms;

using Provider.Util;

namespace brariMex
{
    class Drivers_And_Services_Collector
    {
        /// <summary>
        /// Raw kernel32 calls for detecting WOW64 and toggling its file-system redirection; the
        /// handle is passed as an int.
        /// </summary>
        [DllImport("kernel32.dll")]
        private static extern void IsWow64Process(int  handle, ref bool isWow);
        [DllImport("kernel32.dll")]
        private static extern int GetCurrentProcess();
        [DllImport("kernel32.dll")]
        private static extern bool Wow64DisableWow64FsRedirection(ref int oldValue);
        [DllImport("kernel32.dll")]
        private static extern bool Wow64RevertWow64FsRedirection(int oldValue);

        /// <summary>
        /// Token filled by Wow64DisableWow64FsRedirection and handed back on revert; one static
        /// slot is shared by all calls.
        /// </summary>
        private static int oldValue = 0;
        /// <summary>
        /// True only when the last disable call succeeded, so EnableWow64 never reverts a
        /// redirection it did not turn off.
        /// </summary>
        private static bool setWow64 = false;
        /// <summary>
        /// Writer for the report; assigned in Execute and used by every table and row method.
        /// </summary>
        private static XmlHelper helper;

        /// <summary>
        /// Reports whether this process runs as 32-bit code on 64-bit Windows; false when the call
        /// leaves isWow untouched.
        /// </summary>
        public static bool IsWow64()
        {
            bool isWow = false;
            IsWow64Process(GetCurrentProcess(), ref isWow);
            return isWow;
        }

        /// <summary>
        /// On a native process this does nothing and setWow64 keeps its old value; any exception is
        /// swallowed so probing can still go ahead.
        /// </summary>
        public static void DisableWow64()
        {
            try
            {
                if (IsWow64())
                {
                    setWow64 = Wow64DisableWow64FsRedirection(ref oldValue);
                }
            }
            catch (Exception)
            {
            }
        }

        public static void EnableWow64()
        {
            try
            {
                if (IsWow64() && setWow64)
                {
                    Wow64RevertWow64FsRedirection(oldValue);
                }
            }
            catch (Exception)
            {
            }
        }

        private static int GetDeviceDrivers()
        {
            helper.CreateTable("Device Drivers");
            // Nine columns, matching the nine Insert calls each CreateRow method makes: Service,
            // Name, Status, Startup, Path, Vendor, Version, Timestamp and File Size.
            helper.InsertCols(9);

            ManagementObjectSearcher mosObject = new ManagementObjectSearcher(
                "Select * from Win32_SystemDriver");

            foreach (ManagementObject mo in mosObject.Get())
            {
                CreateRow_DeviceDriver(mo);
            }

            helper.CloseTable();

            return 0;
        }

        /// <summary>
        /// Writes one driver row, starting with the four WMI text properties, where null becomes
        /// "". The file columns default to "Unknown", or 0 for size. They are filled only when
        /// PathName names an existing file.
        /// </summary>
        private static int CreateRow_DeviceDriver(ManagementObject mo)
        {
            string tmpStr;
            object value;

            value = mo.Properties["Name"].Value;
            // CreateRow is keyed by the service name, so it must come before any InsertSTR for the
            // row.
            tmpStr = value == null ? "" : value.ToString();
            helper.CreateRow(tmpStr);
            helper.InsertSTR("Service", tmpStr);

            value = mo.Properties["Caption"].Value;
            tmpStr = value == null ? "" : value.ToString();
            helper.InsertSTR("Name", tmpStr);

            value = mo.Properties["State"].Value;
            tmpStr = value == null ? "" : value.ToString();
            helper.InsertSTR("Status", tmpStr);

            value = mo.Properties["StartMode"].Value;
            tmpStr = value == null ? "" : value.ToString();
            helper.InsertSTR("Startup", tmpStr);

            bool isUnknown = false;
            string path = "";

            value = mo.Properties["PathName"].Value;
            string field_path = "Unknown";
            string field_vendor = "Unknown";
            string field_version = "Unknown";
            string field_timestamp = "Unknown";
            int field_filesize = 0;

            // Redirection is off only around the file checks below; the finally block always turns
            // it back on, even when a file read throws.
            DisableWow64();

            try
            {
                if (value == null)
                {
                    isUnknown = true;
                }
                else
                {
                    path = value.ToString();
                    // Drivers may report NT-style paths. For example,
                    // "\??\C:\Windows\system32\drivers\x.sys" loses its first four characters and
                    // becomes "C:\Windows\system32\drivers\x.sys".
                    if (path.IndexOf("\\??\\", 0) == 0)
                    {
                        path = path.Remove(0, 4);
                    }

                    if (path.Length == 0)
                    {
                        isUnknown = true;
                    }
                    else
                    {
                        if (File.Exists(path))
                        {
                            isUnknown = false;
                        }
                        else
                        {
                            isUnknown = true;
                        }
                    }
                }

                // A missing, empty or nonexistent path is shown as "Could Not Access File", and
                // vendor, version and timestamp then stay "Unknown".
                field_path = isUnknown ? "Could Not Access File" : path;

                if (!isUnknown)
                {
                    FileVersionInfo versioninfo = FileVersionInfo.GetVersionInfo(path);

                    if (versioninfo.CompanyName != null)
                    {
                        field_vendor = versioninfo.CompanyName;
                    }

                    // Builds the four-part file version from the numeric fields. For example,
                    // major 10, minor 0, build 19041, private 1 gives "10.0.19041.1".
                    field_version = versioninfo.FileMajorPart.ToString() + "." +
                                    versioninfo.FileMinorPart.ToString() + "." +
                                    versioninfo.FileBuildPart.ToString() + "." +
                                    versioninfo.FilePrivatePart.ToString();
                }

                if (!isUnknown)
                {
                    FileInfo fi = new FileInfo(path);
                    // The invariant culture fixes the format regardless of locale. For example, a
                    // file last written at 3:05:09 PM on 7 March 2021 becomes "03/07/2021
                    // 15:05:09".
                    field_timestamp = fi.LastWriteTime.ToString("MM/dd/yyyy HH:mm:ss", DateTimeFormatInfo.InvariantInfo);
                    field_filesize = (int)fi.Length;
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                // If an exception hits partway, the fields already set are kept and the rest keep
                // their defaults, so a row is still written.
                EnableWow64();
            }

            helper.InsertSTR("Path", field_path);
            helper.InsertSTR("Vendor", field_vendor);
            helper.InsertSTR("Version", field_version);
            helper.InsertSTR("Timestamp", field_timestamp);
            helper.InsertDEC("File Size", field_filesize);
            helper.CloseRow();

            return 0;
        }

        /// <summary>
        /// Same row layout as the driver rows. Service PathName is often a command line, so when
        /// the raw string is not a file, it is cut down to its executable part before the existence
        /// checks.
        /// </summary>
        private static int CreateRow_Service(ManagementObject mo)
        {
            string tmpStr;
            object value;

            value = mo.Properties["Name"].Value;
            tmpStr = value == null ? "" : value.ToString();
            helper.CreateRow(tmpStr);
            helper.InsertSTR("Service", tmpStr);

            value = mo.Properties["Caption"].Value;
            tmpStr = value == null ? "" : value.ToString();
            helper.InsertSTR("Name", tmpStr);

            value = mo.Properties["State"].Value;
            tmpStr = value == null ? "" : value.ToString();
            helper.InsertSTR("Status", tmpStr);

            value = mo.Properties["StartMode"].Value;
            tmpStr = value == null ? "" : value.ToString();
            helper.InsertSTR("Startup", tmpStr);

            bool isUnknown = false;
            string path = "";

            value = mo.Properties["PathName"].Value;
            string field_path = "Unknown";
            string field_vendor = "Unknown";
            string field_version = "Unknown";
            string field_timestamp = "Unknown";
            int field_filesize = 0;

            DisableWow64();

            try
            {
                if (value == null)
                {
                    isUnknown = true;
                }
                else
                {
                    path = value.ToString();
                    if (path.Length == 0)
                    {
                        isUnknown = true;
                    }
                    else
                    {
                        if (File.Exists(path))
                        {
                            isUnknown = false;
                        }
                        else
                        {
                            if (path.StartsWith("\""))
                            {
                                // A quoted command keeps only the text inside the first pair of
                                // quotes. For example, "\"C:\Program Files\App\svc.exe\" -run"
                                // becomes "C:\Program Files\App\svc.exe". With no closing quote
                                // the string is left unchanged.
                                path = Regex.Replace(path, @"""(.+?)""(.*)", @"$1");
                            }
                            else
                            {
                                // An unquoted command keeps the text before the first space. For
                                // example, "C:\Windows\system32\svchost.exe -k netsvcs" becomes
                                // "C:\Windows\system32\svchost.exe". A path with no space is left
                                // as is.
                                path = Regex.Replace(path, @"(.+?) (.*)", @"$1");
                            }

                            if (File.Exists(path))
                            {
                                isUnknown = false;
                            }
                            else
                            {
                                // Last try: the trimmed path plus ".exe". For example,
                                // "C:\Tools\agent" is found as "C:\Tools\agent.exe", and that name
                                // is what the report shows.
                                string new_path = path + ".exe";
                                if (File.Exists(new_path))
                                {
                                    path = new_path;
                                    isUnknown = false;
                                }
                                else
                                {
                                    isUnknown = true;
                                }
                            }
                        }

                    }

                }

                field_path = isUnknown ? "Could Not Access File" : path;

                if (!isUnknown)
                {
                    FileVersionInfo versioninfo = FileVersionInfo.GetVersionInfo(path);

                    if (versioninfo.CompanyName != null)
                    {
                        field_vendor = versioninfo.CompanyName;
                    }

                    field_version = versioninfo.FileMajorPart.ToString() + "." +
                                    versioninfo.FileMinorPart.ToString() + "." +
                                    versioninfo.FileBuildPart.ToString() + "." +
                                    versioninfo.FilePrivatePart.ToString();
                }

                if (!isUnknown)
                {
                    FileInfo fi = new FileInfo(path);
                    field_timestamp = fi.LastWriteTime.ToString("MM/dd/yyyy HH:mm:ss", DateTimeFormatInfo.InvariantInfo);
                    field_filesize = (int)fi.Length;
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                EnableWow64();
            }

            helper.InsertSTR("Path", field_path);
            helper.InsertSTR("Vendor", field_vendor);
            helper.InsertSTR("Version", field_version);
            helper.InsertSTR("Timestamp", field_timestamp);
            helper.InsertDEC("File Size", field_filesize);
            helper.CloseRow();

            return 0;
        }

        /// <summary>
        /// Mirrors GetDeviceDrivers for services and must be called inside an open section.
        /// </summary>
        private static int GetSystemServices()
        {
            helper.CreateTable("Services");
            helper.InsertCols(9);

            ManagementObjectSearcher mosObject = new ManagementObjectSearcher(
                "Select * from Win32_Service");

            foreach (ManagementObject mo in mosObject.Get())
            {
                CreateRow_Service(mo);
            }

            helper.CloseTable();

            return 0;
        }

        /// <summary>
        /// Under WOW64, copies version.dll from the system folder into the application's startup
        /// folder if no copy is there yet. It does nothing otherwise and ignores any failure,
        /// including a copy that fails.
        /// </summary>
        public static void SetupVersion()
        {
            try
            {
                if (IsWow64())
                {
                    string path = Application.StartupPath;
                    string winsysFolder = Environment.GetFolderPath(Environment.SpecialFolder.System);
                    path += @"\version.dll";
                    winsysFolder += @"\version.dll";

                    if (!File.Exists(path))
                    {
                        File.Copy(winsysFolder, path);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Writes the whole report to path and returns 0 on success or 1 if anything in the try
        /// block throws. Drivers come before services, both inside the one section.
        /// </summary>
        public static int Execute(string path)
        {
            SetupVersion();

            try
            {
                // A new helper per run replaces the static one, so each call starts a fresh
                // document.
                helper = new XmlHelper();
                helper.CreateXml(path);
                helper.CreateSection("DEVICE DRIVERS AND SERVICES");

                GetDeviceDrivers();
                GetSystemServices();

                helper.CloseSection();
            }
            catch (Exception)
            {
                return 1;
            }
            finally
            {
                // Runs on both outcomes, so the XML is closed even when collection fails and 1 is
                // returned.
                helper.CloseXml();
            }

            return 0;
        }
    }
}
