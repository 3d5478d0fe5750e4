// Stands in for WMI's System.Management: the instances that a query found.
using System.Collections.Generic;

namespace System.Management
{
    /// <summary>
    /// Unlike the real collection, this is a writable List.
    /// </summary>
    public class ManagementObjectCollection : List<ManagementObject>
    {
    }
}
