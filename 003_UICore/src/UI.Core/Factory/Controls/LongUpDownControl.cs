/*
 * A numeric up-down control for long values, built from a UI control together with its label,
 * validation rule, disabled flag and read-only flag.
 */
namespace UI.Core.Factory.Controls
{
    using Configuration.Generator.Conventions;
    using Configuration.Generator.Shared.XmlModels;

    public class LongUpDownControl : LabeledControlBase
    {
     
        public override ControlType ControlType => ControlType.LongUpDown;

        public static LongUpDownControl Create(UiControl uiControl)
        {
            // The property is generated from the UI control with an empty string passed alongside
            // it.
            var control = new LongUpDownControl
            {
                ValidationRule = uiControl.Validate,
                Disabled = uiControl.Disabled,
                ReadOnly = uiControl.ReadOnly,

                Property = PropertyVault.Default.GenerateProperty(
                     uiControl,
                     string.Empty),

                LabelControl = LabelControl.Create(uiControl),
            };

            return control;
        }
    }
}
