/*
 * Base for transformers that rewrite a loaded document's root in place. It holds the main document
 * path and leaves Transform and path resolution to subclasses. Its shared helper swaps a
 * DictionaryFile element for the Dictionary element of the file that element names.
 */
using System.IO;
using System.Xml.Linq;

namespace PrilaVo
{
    abstract class LORRITORTransformer
    {
        public abstract void Transform(XElement root);

        public abstract string ProvideAbsoluteFilePath(string lorritorFilePath);

        protected LORRITORTransformer(string documentPath)
        {
            DocumentPath = documentPath;
        }

        protected string DocumentPath { get; }

        protected void ReplaceDictionaryFileElementWithDictionaryContent(XElement dictionaryFileElement)
        {
            // The string cast gives the element's text content, which is taken as a path relative
            // to the main document.
            var lorritorRelativeFileName = (string)dictionaryFileElement;
            var fileName = ProvideAbsoluteFilePath(lorritorRelativeFileName);

            if (!File.Exists(fileName))
            {
                // This propagates out of Transform; LORRITORContentProvider.TryCreateDocument
                // catches it and returns false.
                throw new FileNotFoundException("Unable to find LORRITOR dictionary file", fileName);
            }

            var referenceRoot = XDocument.Load(fileName).Root;

            if (referenceRoot == null)
            {
                return;
            }

            var parent = dictionaryFileElement.Parent;

            if (parent == null)
            {
                return;
            }

            // If the file has no Dictionary child, this is null and Add(null) adds nothing, so the
            // DictionaryFile element is only removed.
            var referenceDictionaryRoot = referenceRoot.Element(Const.DictionaryElement);

            // Remove followed by Add puts the Dictionary element as the parent's last child, not
            // where DictionaryFile stood.
            dictionaryFileElement.Remove();

            parent.Add(referenceDictionaryRoot);
        }

        /// <summary>
        /// Element local names, matched with no XML namespace.
        /// </summary>
        protected static class Const
        {
            public const string InfoReferenceElement = "InfoReference";
            public const string DescriptionsElement = "Descriptions";
            public const string ModulesElement = "Modules";
            public const string ModuleElement = "Module";
            public const string ProfileElement = "Profile";
            public const string DictionaryFileElement = "DictionaryFile";
            public const string DictionaryElement = "Dictionary";
        }
    }
}
