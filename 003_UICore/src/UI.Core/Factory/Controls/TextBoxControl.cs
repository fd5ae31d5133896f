/*
 * Labeled text-box control. Both factories copy the wrap mode, validation rule, disabled state and
 * read-only state from the UiControl, generate the backing property from PropertyVault and create
 * the label.
 */
using Configuration.Generator.Conventions;
using Configuration.Generator.Enums;
using Configuration.Generator.Shared.XmlModels;

#nullable disable warnings
namespace UI.Core.Factory.Controls
{
    public class TextBoxControl : LabeledControlBase
    {
        private TextWrapping _wrap;

        public TextBoxControl()
        {
            // Applies only when the constructor is used directly; both factories overwrite it with
            // uiControl.TextWrap.
            Wrap = TextWrapping.Wrap;
        }

        public override ControlType ControlType => ControlType.TextBox;
        public TextWrapping Wrap { get => _wrap; set => SetProperty(ref _wrap, value); }

        public static TextBoxControl Create(UiControl uiControl)
        {
            return new TextBoxControl
            {
                Wrap = uiControl.TextWrap,
                ValidationRule = uiControl.Validate,
                Disabled = uiControl.Disabled,
                ReadOnly = uiControl.ReadOnly,
                Property = PropertyVault.Default.GenerateProperty(uiControl),
                LabelControl = LabelControl.Create(uiControl)
            };
        }

        /// <summary>
        /// Overload for an explicit parameter id and default value, which are passed on to the
        /// three-argument GenerateProperty.
        /// </summary>
        public static TextBoxControl Create(int parameterId, UiControl uiControl, object defaultValue)
        {
            return new TextBoxControl
            {
                Wrap = uiControl.TextWrap,
                ValidationRule = uiControl.Validate,
                Disabled = uiControl.Disabled,
                ReadOnly = uiControl.ReadOnly,
                Property = PropertyVault.Default.GenerateProperty(parameterId, uiControl, defaultValue),
                LabelControl = LabelControl.Create(uiControl)
            };


        }
    }
}
