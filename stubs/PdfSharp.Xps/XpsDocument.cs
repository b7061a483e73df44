// Stand-in for PdfSharp.Xps's XPS document model (PdfSharp.Xps is not served): holds the XPS
// package read from a stream, so that XpsConverter can render its pages.
using System;
using System.IO;
using System.IO.Packaging;

namespace PdfSharp.Xps.XpsModel
{
    public class XpsDocument : IDisposable
    {
        private readonly Package _package;
        private readonly Uri _uri;

        internal System.Windows.Xps.Packaging.XpsDocument Document { get; private set; }

        private XpsDocument(Stream stream)
        {
            stream.Position = 0;
            _package = Package.Open(stream, FileMode.Open, FileAccess.Read);
            _uri = new Uri("pack://xps" + Guid.NewGuid().ToString("N") + ".xps");
            PackageStore.AddPackage(_uri, _package);
            Document = new System.Windows.Xps.Packaging.XpsDocument(_package, CompressionOption.NotCompressed, _uri.AbsoluteUri);
        }

        /// <summary>Opens the XPS document held in the stream.</summary>
        public static XpsDocument Open(Stream stream)
        {
            return new XpsDocument(stream);
        }

        public void Dispose()
        {
            Document.Close();
            PackageStore.RemovePackage(_uri);
            _package.Close();
        }
    }
}
