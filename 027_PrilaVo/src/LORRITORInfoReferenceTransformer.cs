/*
 * Reads the path held in the root's InfoReference child, resolves it against the main document and
 * loads that file. Each Module under the file's root-level Modules element is moved into the main
 * root's Descriptions/Modules, and that Modules element is created if it is missing. Before a
 * module is added, the DictionaryFile inside its first Profile is replaced with dictionary
 * content. A missing reference file, an empty document, or a missing Descriptions or reference
 * Modules element makes the transformer do nothing.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace PrilaVo
{
    internal class LORRITORInfoReferenceTransformer : LORRITORTransformer
    {
        public LORRITORInfoReferenceTransformer(string documentPath) : base(documentPath)
        {
        }

        public override void Transform(XElement root)
        {
            if (TryGetInfoReferencePath(root, out var relativeReferencePath))
            {
                InsertInfoReferenceContent(root, ProvideAbsoluteFilePath(relativeReferencePath));
            }
        }

        /// <summary>
        /// Uses the same resolution as the DictionaryFile transformer: relative to DocumentPath,
        /// taking the unescaped AbsolutePath.
        /// </summary>
        public override string ProvideAbsoluteFilePath(string lorritorFilePath)
        {
            var documentUri = new Uri(DocumentPath);
            var uri = new Uri(documentUri, lorritorFilePath);
            return Uri.UnescapeDataString(uri.AbsolutePath);
        }

        private static bool TryGetInfoReferencePath(XContainer root, out string relativeReferencePath)
        {
            // Casting a missing element to string gives null, so IsNullOrEmpty covers both a
            // missing InfoReference and an empty one.
            relativeReferencePath = (string)root.Element(Const.InfoReferenceElement);
            return !string.IsNullOrEmpty(relativeReferencePath);
        }

        private void InsertInfoReferenceContent(XContainer root, string referencePath)
        {
            // A missing reference file is skipped quietly, unlike a missing dictionary file, which
            // throws.
            if (!File.Exists(referencePath))
            {
                return;
            }

            var referenceRoot = XDocument.Load(referencePath).Root;

            if (referenceRoot == null)
            {
                return;
            }

            InsertInfoReferenceContent(root, referenceRoot);
        }

        private void InsertInfoReferenceContent(XContainer root, XContainer referenceRoot)
        {
            var descriptions = root.Element(Const.DescriptionsElement);
            var referenceModules = referenceRoot.Element(Const.ModulesElement)?.Elements(Const.ModuleElement);

            if (descriptions == null || referenceModules == null)
            {
                return;
            }

            var modules = descriptions.Element(Const.ModulesElement);
            if (modules == null)
            {
                modules = new XElement(Const.ModulesElement);
                descriptions.Add(modules);
            }

            // The dictionary is inlined in the reference tree before Add, so the module added to
            // Descriptions already carries the Dictionary element.
            foreach (var referenceModule in referenceModules.ToList())
            {
                InsertReferencedDictionary(referenceModule);
                modules.Add(referenceModule);
            }
        }

        /// <summary>
        /// Element returns the first match only, so only the first Profile and its first
        /// DictionaryFile are handled.
        /// </summary>
        private void InsertReferencedDictionary(XContainer referenceModule)
        {
            var profile = referenceModule.Element(Const.ProfileElement);
            if (profile == null)
            {
                return;
            }

            var dictionaryFile = profile.Element(Const.DictionaryFileElement);
            if (dictionaryFile == null)
            {
                return;
            }

            ReplaceDictionaryFileElementWithDictionaryContent(dictionaryFile);
        }
    }
}
