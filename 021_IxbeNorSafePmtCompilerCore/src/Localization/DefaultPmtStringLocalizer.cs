/*
 * Loads one of two embedded XAML resource files into a key-to-text dictionary at construction and
 * answers IStringLocalizer lookups from it. The file is chosen by culture name, with en-US as the
 * fallback. The constructor gets the chosen stream from GetLocalizationStream, which closes the
 * other one, parses it in LoadResource and disposes it. Single-key lookups return the key itself
 * when it is missing, and record each string they hand out.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Xml;
using Microsoft.Extensions.Localization;

namespace IxbeNor.SafePmt.Compiler.Core.Localization
{
    public class DefaultPmtStringLocalizer : IStringLocalizer
    {
        /// <summary>
        /// Appended to by the single-key indexer only.
        /// </summary>
        public IList<LocalizedString> CollectedLocalizedStrings { get; }

        private Dictionary<string, string> _localizationDictionary = new Dictionary<string, string>();
        private readonly List<string> _locResourcePaths = new List<string>()
        {
            "IxbeNor.SafePmt.Compiler.Localization.Localization_de-DE.xaml",
            "IxbeNor.SafePmt.Compiler.Localization.Localization_en-US.xaml",
        };

        public DefaultPmtStringLocalizer(CultureInfo ci = null)
        {
            using (var localizationStream = GetLocalizationStream(ci))
            {
                LoadResource(localizationStream);
            }

            CollectedLocalizedStrings = new List<LocalizedString>();
        }

        /// <summary>
        /// Get localization stream.
        /// </summary>
        /// <param name="ci">Culture info which represent current language.</param>
        /// <returns>System.IO.Stream</returns>
        private Stream GetLocalizationStream(CultureInfo ci)
        {
            Stream localizationStream;

            // Manifest names are matched against both paths case-insensitively by upper-casing
            // both sides. A stream is opened for each match, and names whose stream comes back
            // null are dropped.
            var allResources = Assembly.GetExecutingAssembly().GetManifestResourceNames().Where(x =>_locResourcePaths.Any(j => j.ToUpper() == x.ToUpper())).Select(d => new {Name = d, Stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(d)}).Where(c => c.Stream != null).ToList();

            // Both files must be embedded. If either is missing, construction fails here before
            // any culture is considered.
            if (allResources.Count() != _locResourcePaths.Count())
            {
                throw new MissingManifestResourceException("Unable to find localization resources");
            }

            var defaultCultureInfo = new CultureInfo("en-US");

            if (ci != null)
            {
                // Matching uses the culture name as the file suffix, so "de-DE" selects the German file
                // while a neutral "de" or any other culture falls back to en-US.
                var l = allResources.SingleOrDefault(s => s.Name.ToUpper().EndsWith("_" + ci.Name.ToUpper() + ".XAML"));
                localizationStream = l == null ? allResources.SingleOrDefault(s => s.Name.ToUpper().Contains(defaultCultureInfo.Name.ToUpper())).Stream : l.Stream;
            }
            else
            {
                 // With no culture given, the en-US file is found by the substring "EN-US" in the
                 // upper-cased resource name.
                 localizationStream = allResources.SingleOrDefault(s => s.Name.ToUpper().Contains(defaultCultureInfo.Name.ToUpper()))?.Stream;
            }

            // Every opened stream except the chosen one is closed here. The chosen one stays open
            // and is disposed by the constructor's using block after loading.
            foreach (var source in allResources.Where(c => c.Stream != localizationStream).Select(x => x.Stream))
            {
                source.Close();
            }

            return localizationStream;
        }

        public IEnumerable<LocalizedString> GetAllStrings(bool includeParentCultures)
        {
            return _localizationDictionary.Select(x => new LocalizedString(x.Key, x.Value));
        }

        public LocalizedString this[string name]
        {
            get
            {
                // An unknown key becomes its own text, so a missing "IDS_X" yields "IDS_X".
                var value =_localizationDictionary.TryGetValue(name, out var val) ? val : name;
                var localizedString = new LocalizedString(name, value);
                // Hits and misses are both recorded, so looking up the same key twice adds it
                // twice.
                CollectedLocalizedStrings.Add(localizedString);
                return localizedString;
            }
        }

        public LocalizedString this[string name, params object[] arguments]
        {
            get { return new LocalizedString(name, name); }
        }

        private void LoadResource(Stream localizationFile)
        {
            const string err = "Invalid localization file.";
            // Matched as a substring of attribute names, so a XAML "x:Key" attribute qualifies.
            const string keyAttrSign = ":Key";

            var xDocument = new XmlDocument();
            xDocument.Load(localizationFile);
            var cn = xDocument.DocumentElement?.ChildNodes.Cast<XmlNode>();

            // Reached only when the document has no root element, since malformed XML already
            // makes Load throw.
            if (cn == null)
            {
                throw new Exception(err);
            }

            // Each child node of the root becomes one entry: its ":Key" attribute is the key and
            // its inner text the value. Nodes without a key or with empty text are dropped. Two
            // matching attributes on one node make SingleOrDefault throw, and a repeated key makes
            // ToDictionary throw.
            _localizationDictionary = cn.Select(c => new
                    {Key = c?.Attributes?.Cast<XmlAttribute>()?.SingleOrDefault(x => x.Name.Contains(keyAttrSign))?.Value, Value = c?.InnerText})
                .Where(f => !string.IsNullOrEmpty(f.Value) && !string.IsNullOrEmpty(f.Key)).ToDictionary(d => d.Key, v => v.Value);
        }
    }
}
