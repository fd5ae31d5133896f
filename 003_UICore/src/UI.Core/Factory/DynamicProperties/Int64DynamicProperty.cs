/*
 * Long-valued numeric property; the typed constructor defaults to a step of 1 over the full long
 * range.
 */
namespace UI.Core.Factory.DynamicProperties
{
    public class Int64DynamicProperty : NumericDynamicPropertyBase<long>
    {
        public Int64DynamicProperty(object value, object increament, object minValue, object maxValue, object fontSize)
            : base(value, increament, minValue, maxValue, fontSize) {}

        /// <summary>
        /// The string fontSize makes this call bind to the base constructor that takes object
        /// parameters.
        /// </summary>
        public Int64DynamicProperty(long value, long increament = 1, long minValue = long.MinValue,
            long maxValue = long.MaxValue, string fontSize = "12") : base(value, increament, minValue,
            maxValue, fontSize) {}
    }
}
