/*
 * Calls PrinterCollector.Execute with the fixed name test.xml, ignoring arguments.
 */
namespace Printers
{
    class Program
    {
        static void Main(string[] args)
        {
            PrinterCollector.Execute("test.xml");
        }
    }
}
