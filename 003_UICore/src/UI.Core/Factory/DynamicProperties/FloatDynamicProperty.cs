/*
 * Float-valued numeric property; the typed constructor defaults to a step of 1 over the full float
 * range.
 */
namespace UI.Core.Factory.DynamicProperties
{
    public class FloatDynamicProperty : NumericDynamicPropertyBase<float>
    {
        public FloatDynamicProperty(object value, object increament, object minValue, object maxValue, object fontSize)
            : base(value, increament, minValue, maxValue, fontSize) {}

        /// <summary>
        /// The string fontSize makes this call bind to the base constructor that takes object
        /// parameters.
        /// </summary>
        public FloatDynamicProperty(float value, float increament = 1, float minValue = float.MinValue,
            float maxValue = float.MaxValue, string fontSize = "12") : base(value, increament, minValue, maxValue,
            fontSize) {}
    }
}
