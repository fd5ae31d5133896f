// Stand-in for the maker's library Teltonika.Wpf.Localization (not to be had here): the LanguageDictionary base
// that XmlLanguageDictionary overrides. Until a dictionary is made current, Current hands back the fallback values.
using System;

namespace Teltonika.Wpf.Localization
{
    public abstract class LanguageDictionary
    {
        private static LanguageDictionary current = new FallbackDictionary();

        public static LanguageDictionary Current
        {
            get => current;
            set => current = value ?? new FallbackDictionary();
        }

        public abstract string CultureName { get; }

        public abstract string EnglishName { get; }

        public void Load() => OnLoad();

        public string Translate(string uid, string vid = null, string defaultValue = null, params object[] parameters) =>
            Translate<string>(uid, vid, defaultValue, parameters);

        public T Translate<T>(string uid, string vid = null, T defaultValue = default(T), params object[] parameters) =>
            OnTranslate(uid, vid, defaultValue, typeof(T), parameters) is T translated ? translated : defaultValue;

        protected abstract void OnLoad();

        protected abstract void OnUnload();

        protected abstract object OnTranslate(string uid, string vid, object fallbackValue, Type type, params object[] parameters);

        private sealed class FallbackDictionary : LanguageDictionary
        {
            public override string CultureName => string.Empty;

            public override string EnglishName => string.Empty;

            protected override void OnLoad()
            {
            }

            protected override void OnUnload()
            {
            }

            protected override object OnTranslate(string uid, string vid, object fallbackValue, Type type, params object[] parameters) =>
                fallbackValue;
        }
    }
}
