/*
 * Loads the main XML document from the given path or URI and runs the InfoReference transformer
 * and then the DictionaryFile transformer over its root, in list order. The transformers change
 * the loaded tree in place. TryCreateDocument runs that work and turns any exception into false
 * with a null document, including a failed load or a missing dictionary file.
 */
using System.Collections.Generic;
using System.Xml.Linq;

namespace PrilaVo
{
    public class LORRITORContentProvider
    {
        public LORRITORContentProvider(string mainDocumentUri)
        {
            _mainDocumentUri = mainDocumentUri;

            _transformers = new List<LORRITORTransformer>
            {
                // Perform InfoReference transformation first, so that possibly, 
                // some DictionaryFiles that existed in the InfoReference
                // will be transformed into Dictionaries by the DictionaryFile transformation.
                new LORRITORInfoReferenceTransformer(_mainDocumentUri),
                new LORRITORDictionaryFileTransformer(_mainDocumentUri)
            };
        }

        public bool TryCreateDocument(out XDocument document)
        {
            try
            {
                document = CreateDocumentCore();
                return true;
            }
            catch
            {
                document = null;
                return false;
            }
        }

        private XDocument CreateDocumentCore()
        {
            var document = XDocument.Load(_mainDocumentUri);
            var root = document.Root;

            // A document with no root element is returned as loaded, and no transformer runs.
            if (root == null)
            {
                return document;
            }

            foreach (var transformer in _transformers)
            {
                transformer.Transform(root);
            }

            return document;
        }

        private readonly string _mainDocumentUri;
        private readonly IList<LORRITORTransformer> _transformers;
    }
}
