/*
 * Byte-valued numeric property; the typed constructor defaults to a step of 1 over the full byte
 * range.
 */
namespace UI.Core.Factory.DynamicProperties
{
    public class ByteDynamicProperty : NumericDynamicPropertyBase<byte>
    {
        public ByteDynamicProperty(object value, object increament, object minValue, object maxValue, object fontSize)
            : base(value, increament, minValue, maxValue, fontSize) {}

        /// <summary>
        /// The fontSize argument is a string, so this constructor binds to the base constructor
        /// that takes object parameters.
        /// </summary>
        public ByteDynamicProperty(byte value, byte increament = 1, byte minValue = byte.MinValue,
            byte maxValue = byte.MaxValue, string fontSize = "12") : base(value, increament, minValue, maxValue,
            fontSize) {}
    }
}
