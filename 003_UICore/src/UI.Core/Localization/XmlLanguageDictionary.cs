/*
 * Translates UI keys from a localization XML, read either from an embedded resource in the
 * assembly named Brand or from a file path. OnLoad fills two case-insensitive tables, parameters
 * by Id and controls by Uid. OnTranslate parses each uid with SearchKey and routes it to
 * TranslateControl, a direct label, TranslateLabel or TranslateToolTip. Every text lookup goes
 * through GetText, which passes the candidate variants and the current device's hardware version,
 * configuration version and spec id to LocalizationTextPicker. Until OnLoad runs, the tables are
 * empty and lookups return their fallback.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using FMB.Portation;
using Teltonika.Functional;
using Teltonika.Wpf.Localization;
using UI.Core.Device;
using UI.Core.Helpers.Extensions;

namespace UI.Core.Localization
{
    public sealed class XmlLanguageDictionary : LanguageDictionary
    {
        private readonly CultureInfo _culture;
        /// <summary>
        /// Resolved once at construction; GetText reads its values on every call, so device changes
        /// show up in later translations.
        /// </summary>
        private readonly CurrentDevice _currentDevice = ResourceLocator.GetInstance<CurrentDevice>();
        private readonly bool _loadedFromAssembly;
        private readonly string _path;
        private readonly Dictionary<string, Parameter> _parametersHashtable;
        private readonly Dictionary<string, Control> _controlsHashtable;
        private readonly LocalizationTextPicker _textPicker;

        public XmlLanguageDictionary(CultureInfo culture, string localizationDir, bool loadedFromAssembly)
        {
            // With an empty directory or culture name, the constructor returns early and every
            // field, including both tables, stays null.
            if (string.IsNullOrEmpty(localizationDir) || string.IsNullOrEmpty(culture.Name))
                return;

            _loadedFromAssembly = loadedFromAssembly;
            _culture = culture;
            _path = localizationDir;
            _parametersHashtable = new Dictionary<string, Parameter>(StringComparer.OrdinalIgnoreCase);
            _controlsHashtable = new Dictionary<string, Control>(StringComparer.OrdinalIgnoreCase);
            _textPicker = new LocalizationTextPicker();
        }

        public override string CultureName => _culture.NativeName;

        public override string EnglishName => _culture.EnglishName;

        protected override void OnLoad()
        {
            Result<LocalizationRoot> result;
            if (_loadedFromAssembly)
            {
                // In this mode _path is a manifest resource name, not a file path.
                var asm = Assembly.Load("Brand");
                using (var stream = asm.GetManifestResourceStream(_path))
                {
                    result = FileStore.Instance.XmlDeserialize<LocalizationRoot>(stream);
                }
            }
            else
            {
                result = FileStore.Instance.XmlDeserialize<LocalizationRoot>(_path, false);
            }

            result.OnSuccess(localizationRoot =>
            {
                // The first entry for a repeated Id or Uid is kept and later ones are skipped, so
                // Add never throws on duplicates.
                foreach (var parameter in localizationRoot.Parameters)
                    if (!_parametersHashtable.ContainsKey(parameter.Id))
                        _parametersHashtable.Add(parameter.Id, parameter);

                // Controls are later looked up by the whole uid, so an XML Uid must include its
                // "Control" segment.
                foreach (var control in localizationRoot.Controls)
                    if (!_controlsHashtable.ContainsKey(control.Uid))
                        _controlsHashtable.Add(control.Uid, control);
            });
        }

        protected override void OnUnload()
        {
            // Only the parameter table is cleared here; the control table keeps its entries.
            _parametersHashtable.Clear();
        }

        protected override object OnTranslate(string uid, string vid, object fallbackValue, Type type,
            params object[] parameters)
        {
            if (string.IsNullOrEmpty(uid))
                return fallbackValue;

            // E.g. "Control.Grid" goes to TranslateControl, "105" to a direct label lookup, and
            // "105.2" to the label of option "2".
            var searchKey = new SearchKey(uid);
            if (searchKey.ParameterType == ParameterType.Control)
                return TranslateControl(uid, vid, fallbackValue, type);

            _parametersHashtable.TryGetValue(searchKey.PrimaryKey, out var parameter);

            // When the primary key is unknown, a collection key's parameter lends its texts and
            // options to a copy whose Id is the primary key, so tooltip ids still carry the
            // requested key; e.g. "105.2.7" with no "105" entry borrows entry "7".
            if (parameter == null)
            {
                if (searchKey.CollectionKey != null)
                    _parametersHashtable.TryGetValue(searchKey.CollectionKey, out parameter);

                if (parameter == null)
                    return fallbackValue;

                parameter = new Parameter { Id = searchKey.PrimaryKey, Labels = parameter.Labels, Tooltips = parameter.Tooltips,
                    Description = parameter.Description, Options = parameter.Options };
            }

            // A single-segment key returns its label directly; with no labels it continues to the
            // label or tooltip path with a null SecondaryKey.
            if (!searchKey.HaveParams)
            {
                if (parameter.Labels.Count > 0)
                    return GetText(parameter.Labels, fallbackValue);
            }

            if (searchKey.ContentType == ContentType.Label)
                return TranslateLabel(searchKey, parameter, fallbackValue, parameters);

            // The tooltip path receives vid, not fallbackValue, as its default text.
            return TranslateToolTip(searchKey, parameter, vid, parameters);
        }

        private object TranslateToolTip(SearchKey searchKey, Parameter parameter, object defaultValue,
            object[] parameters)
        {
            // Lookup order: an option of this parameter matching the second segment, then the
            // parameter's own texts unless the key is a collection, then a matching option of the
            // collection key's parameter, and finally a label-only tooltip built from
            // defaultValue.
            var option =
                parameter.Options.FirstOrDefault(x =>
                    string.Equals(x.Value, searchKey.SecondaryKey, StringComparison.OrdinalIgnoreCase));

            if (option != null)
            {
                var tooltip = ReplaceTooltip(GetText(option.Tooltips, defaultValue), parameters);

                // The header falls back to an empty string when GetText yields null, and an empty
                // description leaves the tooltip without help.
                return new ToolTipObject(parameter.Id, GetText(option.Labels, defaultValue) ?? "", tooltip,
                    GetText(option.Description, ""));
            }

            if (searchKey.ParameterType != ParameterType.Collection)
            {
                var tooltip = ReplaceTooltip(GetText(parameter.Tooltips, defaultValue), parameters);

                return new ToolTipObject(parameter.Id, GetText(parameter.Labels, defaultValue) ?? "", tooltip,
                    GetText(parameter.Description, ""));
            }

            if (searchKey.CollectionKey != null &&
                _parametersHashtable.TryGetValue(searchKey.CollectionKey, out var collectionOptionParameter) &&
                collectionOptionParameter != null)
            {
                var collectionOption =
                    collectionOptionParameter.Options.FirstOrDefault(x => string.Equals(x.Value,
                        searchKey.SecondaryKey,
                        StringComparison.OrdinalIgnoreCase));

                if (collectionOption != null)
                {
                    var tooltip = ReplaceTooltip(GetText(collectionOption.Tooltips, defaultValue), parameters);

                    return new ToolTipObject(parameter.Id, GetText(collectionOption.Labels, defaultValue) ?? "", tooltip,
                        GetText(collectionOption.Description, ""));
                }
            }

            return new ToolTipObject(parameter.Id, (string) defaultValue);
        }

        private string ReplaceTooltip(string tooltip, object[] parameters)
        {
            // Positional parameters fill placeholders matched case-insensitively: 0 {Min}, 1
            // {Max}, 2 {Default}, 3 {StartId}, 4 {EndId}, and a position that TryGetValue yields
            // null for becomes "Unknown". E.g. [0, 100, null, null, null] turns "From {min} to
            // {Max}, default {Default}" into "From 0 to 100, default Unknown".
            if (parameters != null && parameters.Length > 0 && tooltip != null)
            {
                var min = parameters.TryGetValue(0) != null ? parameters.TryGetValue(0).ToString() : "Unknown";
                var max = parameters.TryGetValue(1) != null ? parameters.TryGetValue(1).ToString() : "Unknown";
                var defaultValue =
                    parameters.TryGetValue(2) != null ? parameters.TryGetValue(2).ToString() : "Unknown";
                var startId = parameters.TryGetValue(3) != null ? parameters.TryGetValue(3).ToString() : "Unknown";
                var endId = parameters.TryGetValue(4) != null ? parameters.TryGetValue(4).ToString() : "Unknown";

                tooltip = Regex.Replace(tooltip, "{Min}", min, RegexOptions.IgnoreCase);
                tooltip = Regex.Replace(tooltip, "{Max}", max, RegexOptions.IgnoreCase);
                tooltip = Regex.Replace(tooltip, "{Default}", defaultValue, RegexOptions.IgnoreCase);
                tooltip = Regex.Replace(tooltip, "{StartId}", startId, RegexOptions.IgnoreCase);
                tooltip = Regex.Replace(tooltip, "{EndId}", endId, RegexOptions.IgnoreCase);
            }

            return tooltip;
        }

        private object TranslateLabel(SearchKey searchKey, Parameter parameter, object defaultValue, object[] parameters)
        {
            object result;

            var matchedOption =
                parameter.Options.FirstOrDefault(x =>
                    string.Equals(x.Value, searchKey.SecondaryKey, StringComparison.OrdinalIgnoreCase));

            // Without a direct option match, only collection keys get a second chance through the
            // collection key's parameter; every other case returns defaultValue.
            if (matchedOption == null)
            {
                if (searchKey.ParameterType == ParameterType.Collection)
                {
                    Parameter collectionParameter = null;
                    if (!string.IsNullOrEmpty(searchKey.CollectionKey))
                        _parametersHashtable.TryGetValue(searchKey.CollectionKey, out collectionParameter);

                    if (collectionParameter != null)
                    {
                        var collectionOption =
                            collectionParameter.Options.FirstOrDefault(x => string.Equals(x.Value,
                                searchKey.SecondaryKey,
                                StringComparison.OrdinalIgnoreCase));

                        result = collectionOption != null ? GetText(collectionOption.Labels, defaultValue) : defaultValue;
                    }
                    else
                    {
                        result = defaultValue;
                    }
                }
                else
                {
                    result = defaultValue;
                }
            }
            else
            {
                result = GetText(matchedOption.Labels, defaultValue);
            }

            // Placeholder substitution runs only when parameters were passed, and then yields the
            // result's text with placeholders filled.
            if (parameters == null || parameters.Length == 0)
                return result;

            return AssignParameters(result, parameters);
        }

        /// <summary>
        /// A null target stays null, and if ToString or the replacement throws, the untouched
        /// target is returned.
        /// </summary>
        private object AssignParameters(object target, object[] parameters)
        {
            if (target == null)
                return null;

            try
            {
                return ReplaceTooltip(target.ToString(), parameters);
            }
            catch (Exception)
            {
                return target;
            }
        }

        private object TranslateControl(string uid, string vid, object defaultValue, Type type)
        {

            if (!_controlsHashtable.TryGetValue(uid, out var matchedControl))
                return defaultValue;

            if(matchedControl == null)
                return defaultValue;

            object result;

            // vid, compared case-insensitively, picks the value, and any other vid returns
            // defaultValue; only Width can be null, since the other two are ints.
            if (string.Equals(vid, "minwidth", StringComparison.OrdinalIgnoreCase))
                result = matchedControl.MinWidth;
            else if (string.Equals(vid, "maxwidth", StringComparison.OrdinalIgnoreCase))
                result = matchedControl.MaxWidth;
            else if (string.Equals(vid, "width", StringComparison.OrdinalIgnoreCase))
                result = matchedControl.Width;
            else
                return defaultValue;

            if (result == null)
                return defaultValue;

            try
            {
                // Values are converted from their string form to the requested type, e.g. MinWidth
                // 120 with type double gives 120.0; type object gets the raw value, and a failed
                // conversion returns defaultValue.
                if (type == typeof(object))
                    return result;

                return TypeDescriptor.GetConverter(type).ConvertFromString(result.ToString());
            }
            catch (Exception)
            {
                return defaultValue;
            }
        }

        /// <summary>
        /// HardwareVersion may be null, in which case null is passed as the device hardware
        /// version.
        /// </summary>
        private string GetText(IEnumerable<Text> texts, object defaultValue) =>
            _textPicker.GetLocalizedText(texts, defaultValue, _currentDevice.HardwareVersion?.Header,
                _currentDevice.ConfigurationVersion, _currentDevice.SpecId);
    }
}
