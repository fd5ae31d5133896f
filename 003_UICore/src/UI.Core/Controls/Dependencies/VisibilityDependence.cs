/*
 * Wires a menu item, control or IO element to the messenger so that its Visibility or Disabled
 * state follows other configured values. The three public methods apply the same rules. First, an
 * expression in VisibilityDependOn adds one subscription per control ID found in it. Then, only
 * when VisibilityDependOnId is positive, up to four value lists each add one subscription on that
 * single ID. Each list has its own converter and target property. OnControl also subscribes the
 * options of a state switch control.
 */
using System.Collections.Generic;
using System.Windows;
using Configuration.Generator.Shared.XmlModels;
using UI.Core.Converters;
using UI.Core.EventMessenger;
using UI.Core.Factory.Controls;
using UI.Core.Factory.DynamicProperties;

namespace UI.Core.Controls.Dependencies
{
    public class VisibilityDependence : IVisibilityDependence
    {
        /// <summary>
        /// Shared converter instances, one per rule kind, reused by every subscription this class
        /// makes.
        /// </summary>
        private static readonly ValueControlVisibilityConverter _valueControlVisibilityConverter = new ValueControlVisibilityConverter();
        private static readonly ControlVisibilityConverter _controlVisibilityConverter = new ControlVisibilityConverter();
        private static readonly ControlInvisibilityConverter _controlInvisibilityConverter = new ControlInvisibilityConverter();
        private static readonly EnableControlConverter _enableControlConverter = new EnableControlConverter();
        private static readonly DisableControlConverter _disableControlConverter = new DisableControlConverter();


        public void OnMenuItem(IVisibilityConfiguration configuration, MenuItem menuItem)
        {
            // Every per-ID subscription gets the whole expression as its converter parameter. With
            // "12:1 AND 15:0", the item gets two subscriptions, one on ID 12 and one on ID 15.
            if (!string.IsNullOrEmpty(configuration.VisibilityDependOn))
            {
                IEnumerable<int> dependentIds = GetDependentIds(configuration.VisibilityDependOn);
                foreach (var dependentId in dependentIds)
                {
                    Messenger.Instance.Subscribe(menuItem, x => x.Visibility, dependentId, _valueControlVisibilityConverter,
                        configuration.VisibilityDependOn);
                }
            }

            // The expression subscriptions made above stay in place when this returns. Only the
            // four list rules below need a positive ID.
            if (configuration.VisibilityDependOnId <= 0)
            {
                return;
            }

            if (!string.IsNullOrEmpty(configuration.VisibilityDependOnValues))
            {
                Messenger.Instance.Subscribe(menuItem, x => x.Visibility, configuration.VisibilityDependOnId,
                    _controlVisibilityConverter,
                    configuration.VisibilityDependOnValues);
            }

            // The visible and invisible lists both drive Visibility from the same source ID, so if
            // both are set the item has two subscriptions on that property.
            if (!string.IsNullOrEmpty(configuration.InvisibilityDependOnValues))
            {
                Messenger.Instance.Subscribe(menuItem, x => x.Visibility, configuration.VisibilityDependOnId,
                    _controlInvisibilityConverter,
                    configuration.InvisibilityDependOnValues);
            }

            // The enable and disable lists drive the Disabled property rather than Visibility,
            // each through its own converter.
            if (!string.IsNullOrEmpty(configuration.EnableOnValues))
            {
                Messenger.Instance.Subscribe(menuItem, x => x.Disabled, configuration.VisibilityDependOnId,
                    _enableControlConverter, configuration.EnableOnValues);
            }

            if (!string.IsNullOrEmpty(configuration.DisableOnValues))
            {
                Messenger.Instance.Subscribe(menuItem, x => x.Disabled, configuration.VisibilityDependOnId,
                    _disableControlConverter, configuration.DisableOnValues);
            }
        }

        public void OnControl(IVisibilityConfiguration configuration, ControlBase control)
        {
            if (!string.IsNullOrEmpty(configuration.VisibilityDependOn))
            {
                IEnumerable<int> dependentIds = GetDependentIds(configuration.VisibilityDependOn);
                foreach (var dependentId in dependentIds)
                {
                    Messenger.Instance.Subscribe(control, x => x.Visibility, dependentId, _valueControlVisibilityConverter,
                        configuration.VisibilityDependOn);
                }
            }

            // Runs before the ID check, so state switch options get their own subscriptions even
            // when the control has no VisibilityDependOnId. Each option's OptionVisibility follows
            // its own VisibilityFromId and VisibilityFromValues, with no check for an empty list
            // or a non-positive ID. The foreach cast throws if an element is not a
            // SelectableDynamicPropertyBase<byte>.
            if (control is StateSwitchControl stateSwitchControl)
            {
                foreach (SelectableDynamicPropertyBase<byte> item in stateSwitchControl.Collection)
                {
                    Messenger.Instance.Subscribe(item, x => x.OptionVisibility, item.VisibilityFromId, _controlVisibilityConverter,
                        item.VisibilityFromValues);
                }
            }

            // Same early exit as in OnMenuItem.
            if (configuration.VisibilityDependOnId <= 0)
            {
                return;
            }

            if (!string.IsNullOrEmpty(configuration.VisibilityDependOnValues))
            {
                Messenger.Instance.Subscribe(control, x => x.Visibility, configuration.VisibilityDependOnId,
                    _controlVisibilityConverter,
                    configuration.VisibilityDependOnValues);
            }

            if (!string.IsNullOrEmpty(configuration.InvisibilityDependOnValues))
            {
                Messenger.Instance.Subscribe(control, x => x.Visibility, configuration.VisibilityDependOnId,
                    _controlInvisibilityConverter,
                    configuration.InvisibilityDependOnValues);
            }

            if (!string.IsNullOrEmpty(configuration.EnableOnValues))
            {
                Messenger.Instance.Subscribe(control, x => x.Disabled, configuration.VisibilityDependOnId,
                    _enableControlConverter, configuration.EnableOnValues);
            }

            if (!string.IsNullOrEmpty(configuration.DisableOnValues))
            {
                Messenger.Instance.Subscribe(control, x => x.Disabled, configuration.VisibilityDependOnId,
                    _disableControlConverter, configuration.DisableOnValues);
            }
        }

        /// <summary>
        /// Follows the same sequence as OnMenuItem, applied to an IO track item.
        /// </summary>
        public void OnIoElement(IVisibilityConfiguration configuration, IoTrackItem control)
        {
            if (!string.IsNullOrEmpty(configuration.VisibilityDependOn))
            {
                IEnumerable<int> dependentIds = GetDependentIds(configuration.VisibilityDependOn);
                foreach (var dependentId in dependentIds)
                {
                    Messenger.Instance.Subscribe(control, x => x.Visibility, dependentId, _valueControlVisibilityConverter,
                        configuration.VisibilityDependOn);
                }
            }

            if (configuration.VisibilityDependOnId <= 0)
            {
                return;
            }

            if (!string.IsNullOrEmpty(configuration.VisibilityDependOnValues))
            {
                Messenger.Instance.Subscribe(control, x => x.Visibility, configuration.VisibilityDependOnId,
                    _controlVisibilityConverter,
                    configuration.VisibilityDependOnValues);
            }

            if (!string.IsNullOrEmpty(configuration.InvisibilityDependOnValues))
            {
                Messenger.Instance.Subscribe(control, x => x.Visibility, configuration.VisibilityDependOnId,
                    _controlInvisibilityConverter,
                    configuration.InvisibilityDependOnValues);
            }

            if (!string.IsNullOrEmpty(configuration.EnableOnValues))
            {
                Messenger.Instance.Subscribe(control, x => x.Disabled, configuration.VisibilityDependOnId,
                    _enableControlConverter, configuration.EnableOnValues);
            }

            if (!string.IsNullOrEmpty(configuration.DisableOnValues))
            {
                Messenger.Instance.Subscribe(control, x => x.Disabled, configuration.VisibilityDependOnId,
                    _disableControlConverter, configuration.DisableOnValues);
            }
        }

        /// <summary>
        /// Extracts, in order, the control IDs that an expression refers to. Duplicates are kept,
        /// so a repeated ID gives repeated subscriptions.
        /// </summary>
        private List<int> GetDependentIds(string parameter)
        {
            // Spaces are removed first so that the AND/OR separators match without padding: "12:1
            // OR 15:0" becomes "12:1OR15:0" and splits into "12:1" and "15:0". The split is
            // case-sensitive, so a lowercase "and" does not split.
            string[] splitParameters = parameter.Replace(" ", "").Split(new[] { "AND", "OR" }, System.StringSplitOptions.None);

            List<int> dependentIds = new List<int>();
            foreach (var splitParameter in splitParameters)
            {
                // Only the text before the first colon is the ID. Parts whose ID is not an integer
                // are skipped, so an empty part adds nothing.
                string id = splitParameter.Split(':')[0];
                if (int.TryParse(id, out int controlId))
                {
                    dependentIds.Add(controlId);
                }
            }

            return dependentIds;
        }
    }
}
