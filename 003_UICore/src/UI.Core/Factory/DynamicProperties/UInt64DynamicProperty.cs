/*
 * Ulong-valued numeric property; the typed constructor defaults to a step of 1 over the full ulong
 * range.
 */
namespace UI.Core.Factory.DynamicProperties
{
    public class UInt64DynamicProperty : NumericDynamicPropertyBase<ulong>
    {
        public UInt64DynamicProperty(object value, object increament, object minValue, object maxValue, object fontSize)
            : base(value, increament, minValue, maxValue, fontSize) {}

        /// <summary>
        /// The string fontSize makes this call bind to the base constructor that takes object
        /// parameters.
        /// </summary>
        public UInt64DynamicProperty(ulong value, ulong increament = 1, ulong minValue = ulong.MinValue,
            ulong maxValue = ulong.MaxValue, string fontSize = "12") : base(value, increament, minValue, maxValue,
            fontSize) {}
    }
}
