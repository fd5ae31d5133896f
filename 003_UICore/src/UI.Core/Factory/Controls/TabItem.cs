/*
 * One tab's header, content and orientation, with localization keys built from Header: lowercased,
 * with "/" and spaces turned into "_". Example: Header "Main Settings/Extra" gives
 * group.main_settings_extra and group.main_settings_extra.tooltip.
 */
using System.Collections.ObjectModel;
using Configuration.Generator.Enums;
using UI.Core.Localization;

#nullable disable

namespace UI.Core.Factory.Controls
{
    public sealed class TabItem : ILocalizable
    {
        public string Header { get; set; }

        #region ILocalizable

        public string LocalizationKey => $"group.{Header.ToLowerInvariant().Replace("/", "_").Replace(" ", "_")}";
        public string TooltipLocalizationKey => $"{LocalizationKey}.tooltip";
        public string UnlocalizedValue => Header;
        public string WikiUrl { get; set; }

        public ObservableCollection<ControlBase> Content { get; set; }
        public Orientation Orientation { get; set; }
        public string PropertyId { get; private set; }
        public object[] Params { get; private set; }
        public string ParameterGroupName { get; set; }

        #endregion ILocalizable
    }
}
