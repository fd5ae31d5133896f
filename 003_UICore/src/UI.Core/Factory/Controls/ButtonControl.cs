/*
 * Button model built from a configuration element that also serves as a localizable item. Create
 * copies the label, action, action parameter and disabled flag of the button it finds. The
 * localization keys are derived from that label.
 */
using Configuration.Generator.Conventions;
using Configuration.Generator.Shared.XmlModels;
using UI.Core.Localization;

namespace UI.Core.Factory.Controls
{
    public class ButtonControl : ControlBase, ILocalizable
    {
        public override ControlType ControlType => ControlType.ButtonModel;

        public string Label { get; private set; }

        public string Action { get; private set; }

        public string ActionParameter { get; private set; }

        #region ILocalizable

        public string PropertyId { get; private set; }
        /// <summary>
        /// The label is lowercased and its slashes and spaces become underscores: "Read/Write Log"
        /// gives "button.read_write_log" and the tooltip key "button.read_write_log.tooltip".
        /// </summary>
        public string LocalizationKey => $"button.{Label.ToLowerInvariant().Replace("/", "_").Replace(" ", "_")}";
        public string TooltipLocalizationKey => $"{LocalizationKey}.tooltip";
        public string UnlocalizedValue => Label;
        public object[] Params { get; private set; }
        public string ParameterGroupName { get; set; }

        #endregion ILocalizable

        // The button is either the element itself (CustomButton) or the Button element of a plain control.
        public static ButtonControl Create(UiControl uiControl)
        {
            var button = uiControl as ButtonModel ?? uiControl.Button;
            return new ButtonControl
            {
                Label = button.Label,
                Action = button.Action,
                ActionParameter = button.ActionParameter,
                Disabled = button.Disabled
            };
        }
    }
}
