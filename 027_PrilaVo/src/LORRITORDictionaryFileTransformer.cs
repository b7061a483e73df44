/*
 * Replaces every DictionaryFile element anywhere under the root with the Dictionary element taken
 * from the file it names. It uses the shared helper in the base class, so a named file that does
 * not exist throws FileNotFoundException.
 */
using System;
using System.Linq;
using System.Xml.Linq;

namespace PrilaVo
{
    class LORRITORDictionaryFileTransformer : LORRITORTransformer
    {
        public LORRITORDictionaryFileTransformer(string documentPath) : base(documentPath)
        {
        }

        public override void Transform(XElement root)
        {
            // The matches are copied to a list first, because each replacement removes an element
            // from the tree that the lazy Descendants query is walking.
            var dictionaryFileElements = root
                .Descendants()
                .Where(x => x.Name == Const.DictionaryFileElement)
                .ToList();

            foreach (var element in dictionaryFileElements)
            {
                ReplaceDictionaryFileElementWithDictionaryContent(element);
            }
        }

        /// <summary>
        /// Resolved against the main document. For example, "dict.xml" beside "C:\a\lorritor.xml" gives
        /// "C:/a/dict.xml", with escapes such as %20 decoded.
        /// </summary>
        public override string ProvideAbsoluteFilePath(string lorritorFilePath)
        {
            var documentUri = new Uri(DocumentPath);
            var uri = new Uri(documentUri, lorritorFilePath);
            return Uri.UnescapeDataString(uri.AbsolutePath);
        }
    }
}
