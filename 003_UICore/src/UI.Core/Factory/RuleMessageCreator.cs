/*
 * Builds a rule message from the translated tooltip for the message key. The {name} placeholder in
 * the header is replaced with the translated rule property text, or with empty text when that is
 * null. Any exception during lookup or formatting is logged, and a pair of empty strings is
 * returned instead.
 */
using System;
using NLog;
using Teltonika.Wpf.Localization;
using UI.Core.Localization;

namespace UI.Core.Factory
{
    public class RuleMessageCreator : IRuleMessageCreator
    {
        private static readonly Logger Log = LogManager.GetCurrentClassLogger();

        public (string actionMessage, string errorMessage) Create(string messageLocalizationKey,
            string rulePropertyLocalizationKey)
        {
            try
            {
                var toolTipObject =
                    LanguageDictionary.Current.Translate<ToolTipObject>($"RulesMessages.{messageLocalizationKey}.Tooltip");
                var rulePropertyText = LanguageDictionary.Current.Translate(rulePropertyLocalizationKey, null, string.Empty);

                var text = toolTipObject?.ToolTipBody;
                // If no tooltip is found, both results are null. A null header on a found tooltip
                // throws, and the catch below turns that into empty strings.
                var title = toolTipObject?.ToolTipHeader.Replace("{name}", rulePropertyText ?? "");
                return (text, title);
            }
            catch (Exception e)
            {
                Log.Error(e);
                return (string.Empty, string.Empty);
            }
        }
    }
}
