/*
 * Holds a titled, oriented group of child controls, with a link command and helpers that find
 * child controls allowed to take part in I/O scanning.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Configuration.Generator.Conventions;
using Configuration.Generator.Enums;
using Configuration.Generator.Shared.XmlModels;
using UI.Core.Localization;
using UI.Core.Services;
using WPF.Base;

namespace UI.Core.Factory.Controls
{
    public class GroupBoxControl : ControlBase, ILocalizable
    {
        private ObservableCollection<ControlBase> _controls;

        /// <summary>
        /// Header, orientation and wiki link are fixed at construction; Controls starts empty and
        /// is usually replaced right after by the generator's object initializer.
        /// </summary>
        public GroupBoxControl(UiControl uiControl, string name)
        {
            Header = name;
            Orientation = uiControl.Orientation;
            Controls = new ObservableCollection<ControlBase>();
            WikiUrl = uiControl.WikiUrl;

            NavigateToUrl = new RelayCommand<string>(OnNavigateToUrl);
        }

        public override ControlType ControlType => ControlType.GroupBox;

        public ObservableCollection<ControlBase> Controls
        {
            get => _controls;
            set => SetProperty(ref _controls, value);
        }

        public RelayCommand<string> NavigateToUrl { get; }
        public string Header { get; }
        public Orientation Orientation { get; }
        public string PropertyId { get; private set; }
        public string WikiUrl { get; }
        /// <summary>
        /// Read on demand, so Header must be non-null by then; "Digital Inputs" gives
        /// "group.digital_inputs".
        /// </summary>
        public string LocalizationKey => $@"group.{Header.ToLowerInvariant().Replace("/", "_").Replace(" ", "_")}";
        public string TooltipLocalizationKey => $@"{LocalizationKey}.tooltip";
        public string UnlocalizedValue => Header;
        public object[] Params { get; private set; }
        public string ParameterGroupName { get; set; }

        private void OnNavigateToUrl(string url)
        {
            // The URL is handed unchanged to the process service each time the command runs; the
            // service is resolved per call.
            ResourceLocator.GetInstance<IProcessService>().OpenLocation(url);
        }

        public ControlBase? GetAllowedIoScanControl()
        {
            // Returns the first direct child that allows I/O scan or is an auto-scan control, or
            // null if none does; nested controls are not searched.
            return Controls.FirstOrDefault(x => x.AllowIoScan || x.ControlType == ControlType.AutoScan);
        }

        /// <summary>
        /// Looks only inside direct TabControl children, one level into each tab's content.
        /// Scan-allowed controls placed directly in this group or deeper inside nested groups are
        /// not collected.
        /// </summary>
        public List<ControlBase> GetAllowedIoScanItems()
        {
            var allowedItems = new List<ControlBase>();
            foreach (var item in Controls.OfType<TabControl>())
            {
                foreach (var control in item.TabItems)
                {
                    foreach (var groupControl in control.Content)
                    {
                        if (groupControl.AllowIoScan)
                        {
                            allowedItems.Add(groupControl);
                        }
                    }
                }
            }
            
            return allowedItems;
        }
    }
}
