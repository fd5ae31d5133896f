/*
 * Label cell for a table. Its text is translated once, at construction, using the key
 * label.{uiControl.Label}, and the raw label is passed as the third argument to Translate.
 */
using System;
using System.Windows;
using Configuration.Generator.Conventions;
using Configuration.Generator.Shared.XmlModels;
using UI.Core.Localization;

#nullable disable warnings
namespace UI.Core.Factory.Controls
{
    public class TableLabelControl : ControlBase, ILocalizable
    {
        private string _label;

        public TableLabelControl(UiControl uiControl)
        {
            Label = Teltonika.Wpf.Localization.LanguageDictionary.Current.Translate("label." + uiControl.Label, null, uiControl.Label);
        }

        public override ControlType ControlType => ControlType.TableLabel;
        public string Label { get => _label; set => SetProperty(ref _label, value); }

        #region ILocalizable

        public string PropertyId { get; private set; }
        /// <summary>
        /// Built from the already translated Label, lowercased, with "/" and spaces turned into
        /// "_". The key therefore follows the display text rather than uiControl.Label, and a null
        /// Label throws.
        /// </summary>
        public string LocalizationKey => $"tableLabel.{Label.ToLowerInvariant().Replace("/", "_").Replace(" ", "_")}";
        public string TooltipLocalizationKey => $"{LocalizationKey}.tooltip";
        public string UnlocalizedValue => Label;
        public object[] Params { get; private set; }
        public string ParameterGroupName { get; set; }

        #endregion ILocalizable
    }
}
