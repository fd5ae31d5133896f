/*
 * Labeled numeric up-down control with no state of its own. Both factories set the validation
 * rule, the disabled and read-only flags, the label and the backing property from a UiControl.
 */
using Configuration.Generator.Conventions;
using Configuration.Generator.Shared.XmlModels;

#nullable disable warnings
namespace UI.Core.Factory.Controls
{
    public class UIntegerUpDownControl : LabeledControlBase
    {
        public override ControlType ControlType => ControlType.NUmericUpDown;

        public static UIntegerUpDownControl Create(UiControl uiControl)
        {
            return new UIntegerUpDownControl
            {
                ValidationRule = uiControl.Validate,
                Disabled = uiControl.Disabled,
                ReadOnly = uiControl.ReadOnly,
                Property = PropertyVault.Default.GenerateProperty(uiControl),
                LabelControl = LabelControl.Create(uiControl)
            };
        }

        /// <summary>
        /// Differs from the first overload only in building the property from an explicit parameter
        /// id and default value instead of from the UiControl alone.
        /// </summary>
        public static UIntegerUpDownControl Create(int parameterId, UiControl uiControl, object defaultValue)
        {
            return new UIntegerUpDownControl
            {
                ValidationRule = uiControl.Validate,
                Disabled = uiControl.Disabled,
                ReadOnly = uiControl.ReadOnly,
                Property = PropertyVault.Default.GenerateProperty(parameterId, uiControl, defaultValue),
                LabelControl = LabelControl.Create(uiControl)
            };


        }
    }
}
