/*
 * Single-method contract that turns a localization key into display text.
 */
namespace SafePlc.Common.Localization.Translators
{
    public interface ITranslator
    {
        string Translate(string key);
    }
}
