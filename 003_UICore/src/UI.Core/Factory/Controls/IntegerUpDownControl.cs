using Configuration.Generator.Conventions;
using Configuration.Generator.Enums;
using WPF.Base;

namespace UI.Core.Factory.Controls
{
    /// <summary>
    /// Builds a labeled integer editor from a UI description, copying its validation, disabled and
    /// read-only flags and attaching a generated property and label.
    /// </summary>
    public class IntegerUpDownControl : LabeledControlBase
    {
        public override ControlType ControlType => ControlType.Double;

        /// <summary>
        /// The property is generated from the description alone with an empty group, while the
        /// label gets the given group name.
        /// </summary>
        public static IntegerUpDownControl Create(Configuration.Generator.Shared.XmlModels.UiControl uiControl, string groupName)
        {
            return new IntegerUpDownControl
            {
                ValidationRule = uiControl.Validate,
                Disabled = uiControl.Disabled,
                ReadOnly = uiControl.ReadOnly,
                Property = PropertyVault.Default.GenerateProperty(uiControl, string.Empty),
                LabelControl = LabelControl.Create(uiControl, groupName)
            };
        }

        /// <summary>
        /// The property is generated from the explicit parameter id, default value and group name
        /// instead of from the description alone.
        /// </summary>
        public static IntegerUpDownControl Create(int parameterId, Configuration.Generator.Shared.XmlModels.UiControl uiControl, object defaultValue, string groupName)
        {
            return new IntegerUpDownControl
            {
                ValidationRule = uiControl.Validate,
                Disabled = uiControl.Disabled,
                ReadOnly = uiControl.ReadOnly,
                Property = PropertyVault.Default.GenerateProperty(parameterId, uiControl, defaultValue, groupName),
                LabelControl = LabelControl.Create(uiControl, groupName)
            };
        }
    }
}
