/*
 * Calls Drivers_And_Services_Collector.Execute with the fixed name test.xml, ignoring arguments.
 */
namespace brariMex
{
    class Program
    {
        static void Main(string[] args)
        {
            Drivers_And_Services_Collector.Execute("test.xml");
        }
    }
}
