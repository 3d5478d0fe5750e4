/*
 * Collects a hardware and operating-system inventory through WMI and writes it as two tables
 * inside one section of an XML file. Execute creates the shared static XmlHelper, opens the file
 * and section, then calls GetSystemSummary and GetOperatingSystem in that order, so both write
 * through the same helper. Each of those methods opens a table and a row, runs WMI queries,
 * inserts named values, and closes the row and table. GetOperatingSystem turns the WMI version, OS
 * type, product type, suite mask and service pack, plus the result of GetProductInfo, into a short
 * edition code.
 */
using System;
using System.Management;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using Provider.Util;

namespace taltaVel
{
    /// <summary>
    /// All state lives in static members, so Execute must run before either Get method uses the
    /// helper.
    /// </summary>
    class Program
    {
        /// <summary>
        /// Shared by GetSystemSummary and GetOperatingSystem. It is only assigned in Execute, and
        /// each call to Execute replaces it.
        /// </summary>
        private static XmlHelper helper;

        /// <summary>
        /// Native entry point that reports the installed product edition for a given OS and
        /// service-pack version. It returns a BOOL as Int32 and writes the edition number into
        /// ProductType. Callers below test either for exactly 1 or for any nonzero value as
        /// success, and they catch exceptions around every call.
        /// </summary>
        [DllImport("kernel32.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern Int32 GetProductInfo(
            UInt32 osmaj,
            UInt32 osmin,
            UInt32 spmaj,
            UInt32 spmin,
            ref UInt32 ProductType);

        /// <summary>
        /// Fills one row of the "GaltaNo" table. The values come from Win32_ComputerSystem, then
        /// Win32_BIOS, then Win32_ComputerSystemProduct, and each value is inserted as soon as it
        /// is read. "Current User" is the exception: it is held back until after the BIOS values.
        /// The method always returns 0, and WMI errors propagate to Execute.
        /// </summary>
        private static Int32 GetSystemSummary()
        {
            // Stays null if Win32_ComputerSystem yields no objects, and that null is then passed
            // to InsertSTR as "Current User".
            String user = null;
            // The table, column count and row are opened before any query runs, so every insert in
            // this method lands inside this one row.
            helper.CreateTable("GaltaNo");
            helper.InsertCols(7);
            helper.CreateRow();

            ManagementObjectSearcher srch = new ManagementObjectSearcher("select * from Win32_ComputerSystem");
            // If the query yields more than one object, each one inserts its own values into the
            // same row, and user keeps the last one's value.
            foreach (ManagementObject mngobj in srch.Get())
            {
                var obj = mngobj.Properties["Name"].Value;
                // Both a null property and an empty string become "Unknown". The same two-step
                // fallback is repeated for each property below.
                String val = (obj == null) ? "Unknown" : obj.ToString();
                if (val.Length == 0) val = "Unknown";
                helper.InsertSTR("Computer Name", val);

                obj = mngobj.Properties["Manufacturer"].Value;
                val = (obj == null) ? "Unknown" : obj.ToString();
                if (val.Length == 0) val = "Unknown";
                helper.InsertASC("System Vendor", val);

                obj = mngobj.Properties["Model"].Value;
                val = (obj == null) ? "Unknown" : obj.ToString();
                if (val.Length == 0) val = "Unknown";
                helper.InsertASC("System Model", val);

                obj = mngobj.Properties["UserName"].Value;
                val = (obj == null) ? "Unknown" : obj.ToString();
                if (val.Length == 0) val = "Unknown";
                // Keeps only the text after the last backslash, because the first group is greedy.
                // "DOM\alice" becomes "alice" and "A\B\C" becomes "C". A value with no backslash,
                // including "Unknown", is left unchanged.
                user = Regex.Replace(val, @"(.+)(\\)(.+)", "$3");
            }

            srch = new ManagementObjectSearcher("select * from Win32_BIOS");
            foreach (ManagementObject mngobj in srch.Get())
            {
                var obj = mngobj.Properties["SerialNumber"].Value;
                String val = (obj == null) ? "Unknown" : obj.ToString();
                // The space-stripped copy is used only as a test, so the inserted serial keeps its
                // spaces. A value of "   " strips to "" and becomes "Unknown".
                String tmp = val.Replace(" ", "");
                if (tmp.Length == 0) val = "Unknown";
                if (val.Length == 0) val = "Unknown";
                helper.InsertASC("System Serial Number", val);

                obj = mngobj.Properties["Caption"].Value;
                val = (obj == null) ? "Unknown" : obj.ToString();
                if (val.Length == 0) val = "Unknown";
                obj = mngobj.Properties["Version"].Value;
                tmp = (obj == null) ? "Unknown" : obj.ToString();
                if (tmp.Length == 0) tmp = "Unknown";
                // A BIOS whose Caption is exactly "Default System BIOS" is reported by its Version
                // instead. That Version already had its own null/empty fallback, so the result is
                // never empty.
                if (val.Equals("Default System BIOS")) val = tmp;
                helper.InsertASC("BIOS Version", val);
            }

            // Inserted here, after the BIOS values, so in the row "Current User" sits between
            // "BIOS Version" and "UUID".
            helper.InsertSTR("Current User", user);

            srch = new ManagementObjectSearcher("select * from Win32_ComputerSystemProduct");
            foreach (ManagementObject mngobj in srch.Get())
            {
                var obj = mngobj.Properties["UUID"].Value;
                String val = (obj == null) ? "Unknown" : obj.ToString();
                // Hyphens are removed before the blank check, so "AB-CD" is stored as "ABCD". A
                // value made only of hyphens and spaces ends up as "Unknown".
                val = val.Replace("-", "");
                String tmp = val.Replace(" ", "");
                if (tmp.Length == 0) val = "Unknown";
                if (val.Length == 0) val = "Unknown";
                helper.InsertASC("UUID", val);
            }

            helper.CloseRow();
            helper.CloseTable();

            // Always returns 0; failures surface only as exceptions.
            return 0;
        }

        /// <summary>
        /// Fills one row of the "Operating System" table. Processor values are gathered first and
        /// kept in locals. Then, for each Win32_OperatingSystem object, it inserts vendor, name,
        /// version, build and service level, works out osCode, and finally appends the processor
        /// values. The service-pack numbers read here are also passed to GetProductInfo.
        /// </summary>
        private static Int32 GetOperatingSystem()
        {
            helper.CreateTable("Operating System");
            helper.InsertCols(8);

            helper.CreateRow();

            // Zero defaults. major and minor are overwritten twice before use: first from
            // Environment.OSVersion, then from the WMI Version string.
            UInt32 major = 0;
            UInt32 minor = 0;
            UInt32 spMajor = 0;
            UInt32 spMinor = 0;
            UInt16 architecture = 0;
            UInt16 addressWidth = 0;

            ManagementObjectSearcher srch = new ManagementObjectSearcher("select * from Win32_Processor");
            String cpuFamily = "Unknown";
            // If there are several processors, each pass overwrites the locals, so the last
            // processor returned supplies architecture, width and family.
            foreach (ManagementObject mngobj in srch.Get())
            {
                var obj = mngobj.Properties["Architecture"].Value;
                // A missing value becomes "0", which the switch below reports as "x86".
                // UInt16.Parse throws on a non-numeric string, and the exception reaches Execute.
                String val = (obj == null) ? "0" : obj.ToString();
                architecture = UInt16.Parse(val);

                obj = mngobj.Properties["AddressWidth"].Value;
                val = (obj == null) ? "0" : obj.ToString();
                addressWidth = UInt16.Parse(val);

                obj = mngobj.Properties["Description"].Value;
                cpuFamily = (obj == null) ? "Unknown" : obj.ToString();
            }

            String arch;
            // Turns the numeric Architecture value into a label. Numbers without a case, such as 4
            // or 5, give "Unknown".
            switch (architecture)
            {
                case 0:
                    arch = "x86";
                    break;
                case 1:
                    arch = "MIPS";
                    break;
                case 2:
                    arch = "Alpha";
                    break;
                case 3:
                    arch = "PowerPC";
                    break;
                case 6:
                    arch = "IPF";
                    break;
                case 9:
                    arch = "x64";
                    break;
                case 10:
                    arch = "WOW64";
                    break;
                default:
                    arch = "Unknown";
                    break;
            }

            // This is only a starting value. The WMI Version parsed inside the loop replaces both
            // major and minor before any osCode decision is made.
            OperatingSystem os = System.Environment.OSVersion;
            major = (UInt32)os.Version.Major;
            minor = (UInt32)os.Version.Minor;

            srch = new ManagementObjectSearcher("select * from Win32_OperatingSystem");
            foreach (ManagementObject mngobj in srch.Get())
            {
                var obj = mngobj.Properties["Manufacturer"].Value;
                String manufacturer = (obj == null) ? null : obj.ToString();
                helper.InsertASC("Vendor", manufacturer);

                obj = mngobj.Properties["Caption"].Value;
                String caption = (obj == null) ? null : obj.ToString();
                helper.InsertASC("Name", caption);

                // Only the first two dot-separated parts are used: "6.1.7601" gives major 6 and
                // minor 1, stored as "6.1". If a part does not parse, TryParse sets that number to
                // 0.
                String version = mngobj.Properties["Version"].Value.ToString();
                UInt32.TryParse(version.Split('.')[0], out major);
                UInt32.TryParse(version.Split('.')[1], out minor);
                version = major + "." + minor;
                helper.InsertASC("Version", version);

                obj = mngobj.Properties["BuildNumber"].Value;
                String build = (obj == null) ? null : obj.ToString();
                helper.InsertASC("Build", build);

                obj = mngobj.Properties["CSDVersion"].Value;
                String servicePack = (obj == null) ? null : obj.ToString();
                String servicePackFull = servicePack;
                helper.InsertASC("Service Level", servicePack);

                obj = mngobj.Properties["OSType"].Value;
                // A missing OSType falls back to 18, so such machines go through the NT branch
                // below.
                String osType = (obj == null) ? "18" : obj.ToString();
                UInt16 osTypeNumber = UInt16.Parse(osType);
                // Starts at 1, and stays 1 if ProductType is missing or reading/parsing it throws.
                // A value of 1 selects "-PRO" in the 5.0 branch.
                UInt32 productType = 1;
                try
                {
                    obj = mngobj.Properties["ProductType"].Value;
                    String productTemp = (obj == null) ? "1" : obj.ToString();
                    productType = UInt32.Parse(productTemp);
                }
                catch (Exception) { }
                // Starts at 512 and is kept only if reading SuiteMask throws. 512 has the 0x200
                // bit set, so a 5.1 machine then gets "-HOME". A null SuiteMask instead becomes 0,
                // which gives "-PRO".
                UInt32 productSuite = 512;
                try
                {
                    obj = mngobj.Properties["SuiteMask"].Value;
                    String suiteTemp = (obj == null) ? "0" : obj.ToString();
                    productSuite = UInt32.Parse(suiteTemp);
                }
                catch (Exception) { }

                obj = mngobj.Properties["ServicePackMajorVersion"].Value;
                servicePack = (obj == null) ? null : obj.ToString();
                UInt32 sp = 0;
                if (servicePack != null) sp = UInt32.Parse(servicePack);
                String servicePackSuffix = null;
                // The suffix is built only when CSDVersion is present and ServicePackMajorVersion
                // is present and nonzero. Major 1 gives ".SP1", while major 0 gives no suffix.
                if (servicePackFull != null && sp != 0 && servicePack != null)
                {
                    servicePackSuffix = ".SP";
                    servicePackSuffix += servicePack;
                }

                // Both service-pack numbers default to 0 and are passed to every GetProductInfo
                // call below.
                if (servicePack != null) spMajor = UInt16.Parse(servicePack);

                obj = mngobj.Properties["ServicePackMinorVersion"].Value;
                servicePack = (obj == null) ? null : obj.ToString();
                if (servicePack != null) spMinor = UInt16.Parse(servicePack);

                // Remains null when OSType is neither 17 nor 18, or when the 17 branch matches no
                // version. That null is inserted as "OS".
                String osCode = null;
                // In the OSType 17 branch, version 4.10 becomes "98" and version 4.90 becomes
                // "ME".
                if (osTypeNumber == 17)
                {
                    if (major == 4 && minor == 10)
                    {
                        osCode = "98";
                        // Only the second character of CSDVersion is checked. " A" or " B" gives
                        // "98SE", and a string shorter than two characters leaves plain "98".
                        if (servicePackFull.Length >= 2)
                        {
                            if (servicePackFull[1] == 'A' || servicePackFull[1] == 'B')
                                osCode += "SE";
                        }
                    }

                    if (major == 4 && minor == 90)
                    {
                        osCode = "ME";
                    }
                }
                // "NT" is the fallback for any version not matched below, for example 6.4 or 10.1.
                // The version checks are separate ifs; since each one tests a different
                // major/minor pair, at most one of them overrides "NT".
                if (osTypeNumber == 18)
                {
                    osCode = "NT";

                    if (major == 5 && minor == 0)
                    {
                        osCode = "W2K";
                        // For version 5.0, a productType of 1 gives "W2K-PRO". Otherwise the 0x2
                        // bit of productSuite picks "-ADVSRV" over "-SRV".
                        if (productType == 1)
                        {
                            osCode += "-PRO";
                        }
                        else if ((productSuite & 0x00000002) != 0)
                        {
                            osCode += "-ADVSRV";
                        }
                        else
                        {
                            osCode += "-SRV";
                        }
                    }

                    if (major == 5 && minor == 1)
                    {
                        osCode = "WXP";
                        // For version 5.1, only the 0x200 bit of productSuite is checked: set
                        // gives "WXP-HOME", clear gives "WXP-PRO".
                        if ((productSuite & 0x00000200) != 0)
                        {
                            osCode += "-HOME";
                        }
                        else
                        {
                            osCode += "-PRO";
                        }
                    }

                    // Every 5.2 machine is reported as "W2K3-STD", whatever its product type or
                    // suite.
                    if (major == 5 && minor == 2)
                    {
                        osCode = "W2K3-STD";
                    }

                    // Major 6 is split by minor 0 to 3, and each minor maps the GetProductInfo
                    // edition number to its own code family. Any other minor, such as 4, keeps
                    // "NT".
                    if (major == 6)
                    {
                        if (minor == 0)
                        {
                            try
                            {
                                UInt32 pType = 0;
                                // This branch treats only a return of exactly 1 as success. Any
                                // other return, or an exception from the native call, gives
                                // "VS-BUS".
                                Int32 success = GetProductInfo(major, minor, spMajor, spMinor, ref pType);
                                if (success == 1)
                                {
                                    switch (pType)
                                    {
                                        case 0x00000001: // ProductUltimate
                                            osCode = "VS-HOMEULT";
                                            break;

                                        case 0x00000002: // ProductHomeBasic
                                        case 0x00000005: // ProductHomeBasicN
                                            osCode = "VS-HOMEBASIC";
                                            break;

                                        case 0x00000003: // ProductHomePremium
                                            osCode = "VS-HOMEPREM";
                                            break;

                                        case 0x00000006: // ProductBusiness
                                        case 0x00000010: // ProductBusinessN
                                            osCode = "VS-BUS";
                                            break;

                                        case 0x00000004: // ProductEnterprise
                                            osCode = "VS-ENT";
                                            break;

                                        case 0x0000000B: // ProductStarter
                                            osCode = "VS-STARTER";
                                            break;

                                        case 0x00000007: // server editions
                                        case 0x00000008:
                                        case 0x00000009:
                                        case 0x0000000A:
                                        case 0x0000000C:
                                        case 0x0000000D:
                                        case 0x0000000E:
                                        case 0x0000000F:
                                        case 0x00000011:
                                        case 0x00000012:
                                        case 0x00000013:
                                        case 0x00000014:
                                        case 0x00000015:
                                        case 0x00000016:
                                        case 0x00000017:
                                        case 0x00000018:
                                        case 0x00000019:
                                            osCode = "WINSRV2K8";
                                            break;

                                        // An edition number with no case above also becomes
                                        // "VS-BUS", the same result as a failed call.
                                        default:
                                            osCode = "VS-BUS";
                                            break;
                                    }
                                }
                                else
                                {
                                    osCode = "VS-BUS";
                                }
                            }
                            catch (Exception)
                            {
                                osCode = "VS-BUS";
                            }
                        }

                        if (minor == 1)
                        {
                            try
                            {
                                UInt32 pType = 0;
                                // For minor 1 the fallback for a failed call, an exception or an
                                // unlisted edition is "WIN7-PRO". Edition 0x30 maps there
                                // explicitly too.
                                Int32 success = GetProductInfo(major, minor, spMajor, spMinor, ref pType);
                                if (success == 1)
                                {
                                    switch (pType)
                                    {
                                        case 0x00000001: // ProductUltimate
                                        case 0x0000001c: // ProductUltimateN
                                            osCode = "WIN7-ULT";
                                            break;

                                        case 0x00000006: // ProductBusiness
                                        case 0x00000010: // ProductBusinessN
                                            osCode = "WIN7-BUS";
                                            break;

                                        case 0x00000004: // ProductEnterprise
                                        case 0x0000001B: // ProductEnterpriseN
                                            osCode = "WIN7-ENT";
                                            break;

                                        case 0x00000002: // ProductHomeBasic
                                        case 0x00000005: // ProductHomeBasicN
                                            osCode = "WIN7-HOMEBASIC";
                                            break;

                                        case 0x00000003: // ProductHomePremium
                                        case 0x0000001A: // ProductHomePremiumN
                                            osCode = "WIN7-HOMEPREM";
                                            break;

                                        case 0x0000000B: // ProductStarter
                                            osCode = "WIN7-STARTER";
                                            break;

                                        case 0x00000030: // ProductProfessional
                                        case 0x00000031: // ProductProfessionalN
                                            osCode = "WIN7-PRO";
                                            break;

                                        case 0x00000007: // server editions
                                        case 0x00000008:
                                        case 0x00000009:
                                        case 0x0000000A:
                                        case 0x0000000C:
                                        case 0x0000000D:
                                        case 0x0000000E:
                                        case 0x0000000F:
                                        case 0x00000011:
                                        case 0x00000012:
                                        case 0x00000013:
                                        case 0x00000014:
                                        case 0x00000015:
                                        case 0x00000016:
                                        case 0x00000017:
                                        case 0x00000018:
                                        case 0x00000019:
                                        case 0x0000001D:
                                        case 0x0000001E:
                                        case 0x0000001F:
                                        case 0x00000020:
                                        case 0x00000021:
                                        case 0x00000022:
                                        case 0x00000023:
                                        case 0x00000024:
                                        case 0x00000025:
                                        case 0x00000026:
                                        case 0x00000027:
                                        case 0x00000028:
                                        case 0x00000029:
                                        case 0x0000002A:
                                        case 0x0000002B:
                                        case 0x0000002C:
                                        case 0x0000002D:
                                        case 0x0000002E:
                                            osCode = "WINSRV2K8-R2";
                                            break;

                                        default:
                                            osCode = "WIN7-PRO";
                                            break;
                                    }
                                }
                                else
                                {
                                    osCode = "WIN7-PRO";
                                }
                            }
                            catch (Exception)
                            {
                                osCode = "WIN7-PRO";
                            }
                        }

                        if (minor == 2)
                        {
                            try
                            {
                                UInt32 pType = 0;
                                Int32 success = GetProductInfo(major, minor, spMajor, spMinor, ref pType);
                                // From minor 2 on, any nonzero return counts as success. Only
                                // enterprise and professional edition numbers get a suffix;
                                // everything else becomes "WIN8".
                                if (success != 0)
                                {
                                    switch (pType)
                                    {
                                        case 0x00000004: // ProductEnterprise
                                        case 0x0000001B: // ProductEnterpriseN
                                        case 0x00000046: // ProductEnterpriseE
                                            osCode = "WIN8-ENT";
                                            break;

                                        case 0x00000030: // ProductProfessional
                                        case 0x00000031: // ProductProfessionalN
                                        case 0x00000045: // ProductProfessionalE
                                        case 0x00000067: // ProductProfessionalWMC
                                            osCode = "WIN8-PRO";
                                            break;

                                        default:
                                            osCode = "WIN8";
                                            break;
                                    }
                                }
                                else
                                {
                                    osCode = "WIN8";
                                }
                            }
                            catch (Exception)
                            {
                                osCode = "WIN8";
                            }
                        }

                        if (minor == 3)
                        {
                            try
                            {
                                UInt32 pType = 0;
                                Int32 success = GetProductInfo(major, minor, spMajor, spMinor, ref pType);
                                // Same scheme as minor 2, using the "WIN81" codes.
                                if (success != 0)
                                {
                                    switch (pType)
                                    {
                                        case 0x00000004: // ProductEnterprise
                                        case 0x0000001B: // ProductEnterpriseN
                                        case 0x00000046: // ProductEnterpriseE
                                            osCode = "WIN81-ENT";
                                            break;

                                        case 0x00000030: // ProductProfessional
                                        case 0x00000031: // ProductProfessionalN
                                        case 0x00000045: // ProductProfessionalE
                                        case 0x00000067: // ProductProfessionalWMC
                                            osCode = "WIN81-PRO";
                                            break;

                                        default:
                                            osCode = "WIN81";
                                            break;
                                    }
                                }
                                else
                                {
                                    osCode = "WIN81";
                                }
                            }
                            catch (Exception)
                            {
                                osCode = "WIN81";
                            }
                        }
                    }

                    // Same scheme again for version 10.0, giving "WIN10-ENT", "WIN10-PRO" or plain
                    // "WIN10".
                    if (major == 10 && minor == 0)
                    {
                        try
                        {
                            UInt32 pType = 0;
                            Int32 success = GetProductInfo(major, minor, spMajor, spMinor, ref pType);
                            if (success != 0)
                            {
                                switch (pType)
                                {
                                    case 0x00000004: // ProductEnterprise
                                    case 0x0000001B: // ProductEnterpriseN
                                    case 0x00000046: // ProductEnterpriseE
                                        osCode = "WIN10-ENT";
                                        break;

                                    case 0x00000030: // ProductProfessional
                                    case 0x00000031: // ProductProfessionalN
                                    case 0x00000045: // ProductProfessionalE
                                    case 0x00000067: // ProductProfessionalWMC
                                        osCode = "WIN10-PRO";
                                        break;

                                    default:
                                        osCode = "WIN10";
                                        break;
                                }
                            }
                            else
                            {
                                osCode = "WIN10";
                            }
                        }
                        catch (Exception)
                        {
                            osCode = "WIN10";
                        }
                    }

                    // Applied only in the NT branch, after the edition is chosen. For example,
                    // "WIN7-PRO" with service pack 1 becomes "WIN7-PRO.SP1", while "98" never gets
                    // a suffix.
                    if (servicePackSuffix != null) osCode += servicePackSuffix;
                }

                // The CPU values gathered before this loop are written once for each OS object,
                // after that object's OS code.
                helper.InsertASC("OS", osCode);
                helper.InsertASC("CPU Architecture", arch);
                helper.InsertASC("CPU Address Width", addressWidth.ToString());
                helper.InsertSTR("CPU Family", cpuFamily);
            }

            // The row and table close after the loop, so an empty WMI result still produces an
            // empty row.
            helper.CloseRow();
            helper.CloseTable();

            return 0;
        }

        /// <summary>
        /// Returns 0 when both tables were written, and 1 when any step throws; the exception
        /// itself is discarded. CloseXml runs in the finally block on both paths, so the file is
        /// closed even after a failure part-way through.
        /// </summary>
        public static Int32 Execute(String path)
        {
            try
            {
                // A new helper is created on every call, so output from an earlier Execute is not
                // carried over.
                helper = new XmlHelper();
                helper.CreateXml(path);
                // Both tables are written inside this one section, in the order summary first,
                // then operating system.
                helper.CreateSection("GALTANO");
                GetSystemSummary();
                GetOperatingSystem();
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

        /// <summary>
        /// Writes the report to "test.xml" relative to the working directory. The status code from
        /// Execute is not used.
        /// </summary>
        static void Main(string[] args)
        {
            Execute("test.xml");
        }
    }
}
