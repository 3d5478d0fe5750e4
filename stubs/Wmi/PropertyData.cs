// Stands in for WMI's System.Management: one property's value.
namespace System.Management
{
    public class PropertyData
    {
        private object value;

        public PropertyData(object propertyValue)
        {
            value = propertyValue;
        }

        /// <summary>
        /// No setter here, unlike the real PropertyData.Value.
        /// </summary>
        public object Value
        {
            get { return value; }
        }
    }
}
