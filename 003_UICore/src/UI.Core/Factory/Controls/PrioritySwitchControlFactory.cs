/*
 * Turns a UI control's collection into a priority switch. Each visible collection item becomes a
 * switch item keyed by the parameter id and tagged with the collection name. The items are handed
 * to a PriorityControl along with the generated property and the control's orientation.
 */
using System.Linq;
using UI.Core.Controls;

namespace UI.Core.Factory.Controls
{
    using Configuration.Generator.Shared.XmlModels;
    using System.Collections.Generic;
    using System.Globalization;
    public class PrioritySwitchControlFactory
    {
        public static PriorityControl Create(UiControl uiControl)
        {
            var items = new List<PrioritySwitchItem>();


            // Hidden items are left out, so an empty or all-hidden collection gives a control with
            // no items; order follows the collection.
            foreach (var item in uiControl.CollectionConfiguration.CollectionItems.Where(x => x.Visible))
            {
                items.Add(new PrioritySwitchItem(item.Text)
                {
                    Key = uiControl.ParameterId.ToString(CultureInfo.InvariantCulture),
                    CollectionName = uiControl.CollectionConfiguration.Name,
                    Value = item.Value
                });
            }

            return new PriorityControl(items, 
                PropertyVault.Default.GenerateProperty(uiControl),
                uiControl.Orientation);
        }
    }
}
