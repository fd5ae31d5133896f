using Configuration.Generator.Shared.XmlModels;
using UI.Core.Factory.DynamicProperties;

namespace UI.Core.Factory
{
    /// <summary>
    /// Makes the typed property of a parameter from its description: default value, increment, limits and font size.
    /// </summary>
    public static class PropertyObjectCreator
    {
        /// <summary>
        /// Default goes through ResetToDefault, so it is converted to the property type and passes
        /// its rules. Nothing is committed here.
        /// </summary>
        public static ObjectDynamicProperty CreateObjectDynamicProperty(UiControl uiControl)
        {
            var property = new ObjectDynamicProperty { Id = uiControl.ParameterId };
            property.ResetToDefault(uiControl.Default);
            return property;
        }

        /// <summary>
        /// Text length bounds take the place of numeric limits.
        /// </summary>
        public static StringDynamicProperty CreateStringDynamicProperty(UiControl uiControl) =>
            new StringDynamicProperty(uiControl.Default, uiControl.TextMinLength, uiControl.TextMaxLength) { Id = uiControl.ParameterId };

        /// <summary>
        /// All numeric types share the argument order default, increment, min, max, font size. Id
        /// is assigned by the initializer after the constructor has finished, so the constructor
        /// runs before Id is set.
        /// </summary>
        public static ByteDynamicProperty CreateByteDynamicProperty(UiControl uiControl) =>
            new ByteDynamicProperty(uiControl.Default, uiControl.Increment, uiControl.Min, uiControl.Max, uiControl.FontSize) { Id = uiControl.ParameterId };

        public static Int16DynamicProperty CreateInt16DynamicProperty(UiControl uiControl) =>
            new Int16DynamicProperty(uiControl.Default, uiControl.Increment, uiControl.Min, uiControl.Max, uiControl.FontSize) { Id = uiControl.ParameterId };

        public static UInt16DynamicProperty CreateUInt16DynamicProperty(UiControl uiControl) =>
            new UInt16DynamicProperty(uiControl.Default, uiControl.Increment, uiControl.Min, uiControl.Max, uiControl.FontSize) { Id = uiControl.ParameterId };

        public static Int32DynamicProperty CreateInt32DynamicProperty(UiControl uiControl) =>
            new Int32DynamicProperty(uiControl.Default, uiControl.Increment, uiControl.Min, uiControl.Max, uiControl.FontSize) { Id = uiControl.ParameterId };

        public static UInt32DynamicProperty CreateUInt32DynamicProperty(UiControl uiControl) =>
            new UInt32DynamicProperty(uiControl.Default, uiControl.Increment, uiControl.Min, uiControl.Max, uiControl.FontSize) { Id = uiControl.ParameterId };

        public static Int64DynamicProperty CreateInt64DynamicProperty(UiControl uiControl) =>
            new Int64DynamicProperty(uiControl.Default, uiControl.Increment, uiControl.Min, uiControl.Max, uiControl.FontSize) { Id = uiControl.ParameterId };

        public static UInt64DynamicProperty CreateUInt64DynamicProperty(UiControl uiControl) =>
            new UInt64DynamicProperty(uiControl.Default, uiControl.Increment, uiControl.Min, uiControl.Max, uiControl.FontSize) { Id = uiControl.ParameterId };

        public static FloatDynamicProperty CreateFloatDynamicProperty(UiControl uiControl) =>
            new FloatDynamicProperty(uiControl.Default, uiControl.Increment, uiControl.Min, uiControl.Max, uiControl.FontSize) { Id = uiControl.ParameterId };

        public static DoubleDynamicProperty CreateDoubleDynamicProperty(UiControl uiControl) =>
            new DoubleDynamicProperty(uiControl.Default, uiControl.Increment, uiControl.Min, uiControl.Max, uiControl.FontSize) { Id = uiControl.ParameterId };
    }
}
