/*
 * Ushort-valued numeric property; the typed constructor defaults to a step of 1 over the full
 * ushort range.
 */
namespace UI.Core.Factory.DynamicProperties
{
    public class UInt16DynamicProperty : NumericDynamicPropertyBase<ushort>
    {
        public UInt16DynamicProperty(object value, object increament, object minValue, object maxValue, object fontSize)
            : base(value, increament, minValue, maxValue, fontSize) {}

        /// <summary>
        /// The string fontSize makes this call bind to the base constructor that takes object
        /// parameters.
        /// </summary>
        public UInt16DynamicProperty(ushort value, ushort increament = 1, ushort minValue = ushort.MinValue,
            ushort maxValue = ushort.MaxValue, string fontSize = "12") : base(value, increament, minValue, maxValue,
            fontSize) {}
    }
}
