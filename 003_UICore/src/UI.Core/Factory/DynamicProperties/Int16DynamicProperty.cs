/*
 * Short-valued numeric property; the typed constructor defaults to a step of 1 over the full short
 * range.
 */
namespace UI.Core.Factory.DynamicProperties
{
    public class Int16DynamicProperty : NumericDynamicPropertyBase<short>
    {
        public Int16DynamicProperty(object value, object increament, object minValue, object maxValue, object fontSize)
            : base(value, increament, minValue, maxValue, fontSize) {}

        /// <summary>
        /// The string fontSize makes this call bind to the base constructor that takes object
        /// parameters.
        /// </summary>
        public Int16DynamicProperty(short value, short increament = 1, short minValue = short.MinValue,
            short maxValue = short.MaxValue, string fontSize = "12") : base(value, increament, minValue,
            maxValue, fontSize) {}
    }
}
