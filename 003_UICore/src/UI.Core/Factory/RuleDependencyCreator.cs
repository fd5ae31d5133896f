/*
 * Builds dependency callbacks that react to a changed value when another property, the rule
 * property, holds a given value. A new value triggers the rule when it equals one of the
 * comma-separated entries in dependence.Value, or falls inside one of its inclusive "min-max"
 * ranges. A triggered rule with no YesAction shows an info message. Otherwise it asks a yes/no
 * question and applies the action configured for the answer.
 */
using System;
using System.Linq;
using UI.Core.EventMessenger;
using UI.Core.Factory.DynamicProperties;
using Configuration.Generator.Shared.XmlModels;
using UI.Core.Communication.Events.Notification;

namespace UI.Core.Factory
{
    public class RuleDependencyCreator : IRuleDependencyCreator
    {
        private readonly RuleMessageCreator _ruleMessageCreator;

        public RuleDependencyCreator(RuleMessageCreator ruleMessageCreator)
        {
            _ruleMessageCreator = ruleMessageCreator;
        }

        /// <summary>
        /// The returned Action&lt;object&gt; has the shape that DynamicPropertyBase.AddDependency
        /// accepts.
        /// </summary>
        public Action<object> Create(string ruleValue, RuleDependence dependence, DynamicPropertyBase ruleProperty)
        {
            return newPropertyValue =>
            {
                // Compares the string form of the rule property's ConvertBack value with ruleValue
                // exactly.
                if (ruleProperty.GetValue().ToString() != ruleValue)
                {
                    return;
                }

                var intervals = dependence.Value.Split(',');
                if (intervals == null)
                {
                    return;
                }

                // For example, with dependence.Value "1, 5-10", the value 7 matches the range and
                // "1" matches after trimming, while 4 does nothing.
                if (!ExistsIntervals(intervals, newPropertyValue.ToString()) &&
                    !intervals.ToList().Exists(v => v.Trim() == newPropertyValue.ToString()))
                {
                    return;
                }

                // The rule property's Id serves as the localization key for the {name}
                // placeholder. The first tuple item is the tooltip body and the second is the
                // header.
                var (titleLocalization, title) =
                    _ruleMessageCreator.Create(dependence.Message, ruleProperty.Id.ToString());

                if (dependence.YesAction == null)
                {
                    Messenger.Instance.Send(MessageNotificationEventArgs.Info($"{titleLocalization}\n{title}"));
                    return;
                }

                // The prompt's handlers are the local functions below, and they read dependence
                // and ruleProperty when the user answers.
                Messenger.Instance.Send(CallbackNotificationEventArgs.YesNo(title, titleLocalization,
                    null, CreateYesAction, CreateNoAction));

                void CreateYesAction(string s)
                {
                    switch (dependence.YesAction.Type)
                    {
                        case ActionType.None:
                        {
                            break;
                        }

                        // Sets Value from ruleProperty's DefaultValue.
                        case ActionType.ResetOriginalValue:
                        {
                            ruleProperty.ResetToDefault();
                            break;
                        }

                        case ActionType.SetValue:
                        {
                            ruleProperty.UpdateValue(dependence.YesAction.Value);
                            break;
                        }

                        // Targets a different parameter, identified by ParameterId, through
                        // PropertyVault.Default.
                        case ActionType.SetOtherValue:
                        {
                            PropertyVault.Default.UpdateProperty(dependence.YesAction.ParameterId,
                                dependence.YesAction.Value);
                            break;
                        }

                        case ActionType.ResetOtherValue:
                        {
                            PropertyVault.Default.ResetProperty(dependence.YesAction.ParameterId);
                            break;
                        }
                    }
                }

                void CreateNoAction()
                {
                    // A missing NoAction is treated as None.
                    switch (dependence.NoAction?.Type ?? ActionType.None)
                    {
                        case ActionType.None:
                        {
                            break;
                        }

                        case ActionType.ResetOriginalValue:
                        {
                            ruleProperty.ResetToDefault();
                            break;
                        }

                        case ActionType.SetValue:
                        {
                            ruleProperty.UpdateValue(dependence.NoAction.Value);
                            break;
                        }

                        case ActionType.SetOtherValue:
                        {
                            PropertyVault.Default.UpdateProperty(dependence.NoAction.ParameterId,
                                dependence.NoAction.Value);
                            break;
                        }

                        case ActionType.ResetOtherValue:
                        {
                            PropertyVault.Default.ResetProperty(dependence.NoAction.ParameterId);
                            break;
                        }
                    }
                }
            };
        }

        /// <summary>
        /// Checks whether the value lies inside any entry containing '-', with both ends inclusive.
        /// For example, "5-10" accepts 5 through 10. An entry with a leading minus such as "-5-3"
        /// splits to an empty first part and is skipped.
        /// </summary>
        private bool ExistsIntervals(string[] values, string value)
        {
            // A non-integer new value cannot match a range, so only the exact comparison is left.
            if (!int.TryParse(value, out var newValueInt))
            {
                return false;
            }

            foreach (var currentInterval in values.Where(v => v.Contains("-")))
            {
                if (!int.TryParse(currentInterval.Split('-')[0], out var min))
                {
                    continue;
                }

                if (!int.TryParse(currentInterval.Split('-')[1], out var max))
                {
                    continue;
                }
                
                if (newValueInt >= min && newValueInt <= max)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
