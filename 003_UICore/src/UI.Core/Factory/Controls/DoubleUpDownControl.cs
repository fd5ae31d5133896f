/*
 * Double-valued numeric control built from a configuration element within a parameter group. Both
 * Create overloads copy the validation rule and disabled and read-only flags and create the label
 * with the group name. The first lets PropertyVault.Default derive the property from the element,
 * and the second passes an explicit parameter id and default value.
 */
using Configuration.Generator.Conventions;
using Configuration.Generator.Shared.XmlModels;

namespace UI.Core.Factory.Controls
{
    public class DoubleUpDownControl : LabeledControlBase
    {
        public override ControlType ControlType => ControlType.Double;

        public static DoubleUpDownControl Create(UiControl uiControl, string groupName)
        {
            return new DoubleUpDownControl
            {
                ValidationRule = uiControl.Validate,
                Disabled = uiControl.Disabled,
                ReadOnly = uiControl.ReadOnly,
                Property = PropertyVault.Default.GenerateProperty(uiControl, groupName),
                LabelControl = LabelControl.Create(uiControl, groupName)
            };
        }

        public static DoubleUpDownControl Create(int parameterId, UiControl uiControl, object defaultValue, string groupName)
        {
            return new DoubleUpDownControl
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
