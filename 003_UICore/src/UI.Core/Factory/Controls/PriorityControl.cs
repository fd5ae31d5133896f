/*
 * Priority switch control: the constructor copies the given items into an observable collection,
 * sets the dynamic property it edits and fixes its orientation. PrioritySwitchItem is a
 * string-valued selectable option created from its unlocalized text.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Configuration.Generator.Conventions;
using Configuration.Generator.Enums;
using UI.Core.Factory.DynamicProperties;

namespace UI.Core.Factory.Controls
{
    public class PriorityControl : ControlBase
    {
        public PriorityControl(List<PrioritySwitchItem> items, DynamicPropertyBase property, Orientation orientation)
        {
            Items = new ObservableCollection<PrioritySwitchItem>(items);
            Property = property;
            Orientation = orientation;
        }

        public override ControlType ControlType => ControlType.PrioritySwitch;

        public ObservableCollection<PrioritySwitchItem> Items { get; }

        public Orientation Orientation { get; }
    }

    public class PrioritySwitchItem : SelectableDynamicPropertyBase<string>
    {
        public PrioritySwitchItem(string unlocalizedText) : base(unlocalizedText)
        {
        }
    }
}
