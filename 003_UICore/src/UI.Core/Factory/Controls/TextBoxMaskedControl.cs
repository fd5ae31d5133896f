/*
 * Labeled text box with an input mask. Create copies TextMask, the validation rule and the
 * disabled and read-only flags from the UiControl, generates the property from PropertyVault and
 * builds the label.
 */
using Configuration.Generator.Conventions;
using Configuration.Generator.Shared.XmlModels;

#nullable disable warnings
namespace UI.Core.Factory.Controls
{
    public class TextBoxMaskedControl : LabeledControlBase
    {
        private string _mask;

        public override ControlType ControlType => ControlType.TextBoxMask;
        /// <summary>
        /// The mask is stored as given; nothing in this class applies or checks it.
        /// </summary>
        public string Mask { get => _mask; set => SetProperty(ref _mask, value); }

        public static TextBoxMaskedControl Create(UiControl uiControl)
        {
            return new TextBoxMaskedControl
            {
                Mask = uiControl.TextMask,
                ValidationRule = uiControl.Validate,
                Disabled = uiControl.Disabled,
                ReadOnly = uiControl.ReadOnly,
                Property = PropertyVault.Default.GenerateProperty(uiControl),
                LabelControl = LabelControl.Create(uiControl)
            };
        }
    }
}
