/*
 * Splits a translation uid on dots and classifies it: Control when the first segment is "Control"
 * in any case, Parameter for a single non-negative integer, Collection for an integer followed by
 * at least two more segments, and Other otherwise.
 */
using System;

namespace UI.Core.Localization
{
    public class SearchKey
    {
        private readonly string[] _keys;

        public SearchKey(string defaultKey)
        {
            if (string.IsNullOrEmpty(defaultKey))
                throw new ArgumentNullException(nameof(defaultKey));

            // E.g. "105.2.7.Tooltip" gives Collection, ContentType Tooltip, SecondaryKey "2" and
            // CollectionKey "7"; "105.2.7" gives CollectionKey "7" as the last segment.
            _keys = defaultKey.Split(new[] { '.' }, StringSplitOptions.RemoveEmptyEntries);
        }

        public string PrimaryKey => _keys[0];

        public string SecondaryKey => _keys.Length > 1 ? _keys[1] : null;

        public string CollectionKey => _keys.Length >= 3 && ParameterType == ParameterType.Collection
            ? (ContentType == ContentType.Label ? _keys[_keys.Length - 1] : _keys[_keys.Length - 2])
            : null;

        public bool HaveParams => _keys.Length > 1;

        public ContentType ContentType =>
            string.Equals(_keys[_keys.Length - 1], nameof(ContentType.Tooltip), StringComparison.OrdinalIgnoreCase)
                ? ContentType.Tooltip
                : ContentType.Label;

        public ParameterType ParameterType
        {
            get
            {
                if (string.Equals(_keys[0], nameof(ParameterType.Control), StringComparison.OrdinalIgnoreCase))
                    return ParameterType.Control;
                if (int.TryParse(_keys[0], out var id))
                {
                    // A two-segment integer key such as "105.3" falls through to Other.
                    if (id >= 0 && _keys.Length == 1)
                        return ParameterType.Parameter;
                    if (int.TryParse(_keys[0], out _))
                    {
                        if (_keys.Length >= 3)
                            return ParameterType.Collection;
                    }
                }

                return ParameterType.Other;
            }
        }
    }
}
