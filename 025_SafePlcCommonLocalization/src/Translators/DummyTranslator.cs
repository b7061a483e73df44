/*
 * Translator that returns the key behind a check mark without looking anything up.
 */
namespace SafePlc.Common.Localization.Translators
{
    public class DummyTranslator : ITranslator
    {
        public string Translate(string key) => "✓" + key;
    }
}
