/*
 * Int-valued numeric property; the typed constructor defaults to a step of 1 over the full int
 * range.
 */
namespace UI.Core.Factory.DynamicProperties
{
    public class Int32DynamicProperty : NumericDynamicPropertyBase<int>
    {
        public Int32DynamicProperty(object value, object increament, object minValue, object maxValue, object fontSize)
            : base(value, increament, minValue, maxValue, fontSize) {}

        /// <summary>
        /// The string fontSize makes this call bind to the base constructor that takes object
        /// parameters.
        /// </summary>
        public Int32DynamicProperty(int value, int increament = 1, int minValue = int.MinValue,
            int maxValue = int.MaxValue, string fontSize = "12") : base(value, increament, minValue,
            maxValue, fontSize) {}
    }
}
