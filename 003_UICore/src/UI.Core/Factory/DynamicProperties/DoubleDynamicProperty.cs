/*
 * Double-valued numeric property; the typed constructor defaults to a step of 1 over the full
 * double range.
 */
namespace UI.Core.Factory.DynamicProperties
{
    public class DoubleDynamicProperty : NumericDynamicPropertyBase<double>
    {
        public DoubleDynamicProperty(object value, object increament, object minValue, object maxValue, object fontSize)
            : base(value, increament, minValue, maxValue, fontSize) {}

        /// <summary>
        /// The string fontSize makes this call bind to the base constructor that takes object
        /// parameters, which runs TypeConverter.
        /// </summary>
        public DoubleDynamicProperty(double value, double increament = 1, double minValue = double.MinValue,
            double maxValue = double.MaxValue, string fontSize = "12") : base(value, increament, minValue, maxValue,
            fontSize) {}
    }
}
