/*
 * Tab panel control that holds its tab items and a wiki link. NavigateToUrl opens a given location
 * through the IProcessService resolved from ResourceLocator.
 */
using System.Collections.ObjectModel;
using Configuration.Generator.Conventions;
using UI.Core.Localization;
using UI.Core.Services;

namespace UI.Core.Factory.Controls
{
    public class TabControl : ControlBase
    {
        private ObservableCollection<TabItem> _tabItems;

        public ObservableCollection<TabItem> TabItems
        {
            get => _tabItems;
            set
            {
                _tabItems = value;
                // A single tab is padded with an empty-header tab, so the panel never holds
                // exactly one. Assigning null throws here.
                if (_tabItems.Count == 1)
                {
                    _tabItems.Add(new TabItem { Header = string.Empty });
                }
            }
        }

        public TabControl(string wikiUrl)
        {
            WikiUrl = wikiUrl;
            NavigateToUrl = new(OnNavigateToUrl);
        }

        public override ControlType ControlType => ControlType.TabPanel;
        public WPF.Base.RelayCommand<string> NavigateToUrl { get; }
        public string WikiUrl { get; }

        private void OnNavigateToUrl(string url)
        {
            ResourceLocator.GetInstance<IProcessService>().OpenLocation(url);
        }
    }
}
