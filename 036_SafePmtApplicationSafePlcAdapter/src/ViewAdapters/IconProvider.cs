/*
 * Resolves image sources by key. Static keys go to the branding icons, while current-file and
 * library keys are both looked up in the icon dictionary of the PMT file that is currently loaded.
 * The one-argument overload uses the static source.
 */
using System;
using SafePmt.Application.Core.Pmt;
using SafePmt.Application.Core.ShellInterfaces;
using SafePLC.Core;

namespace SafePmt.Application.SafePlcAdapter.ViewAdapters
{
    public class IconProvider : IIconProvider
    {
        private readonly IPmtService _pmtService;

        public IconProvider(IPmtService pmtService)
        {
            _pmtService = pmtService;
        }

        public System.Windows.Media.ImageSource GetIcon(string key)
        {
            return GetIcon(key, IconSource.Static);
        }

        /// <summary>
        /// Throws for any source other than Static, CurrentFile or Library; the images of the file
        /// are named by library id.
        /// </summary>
        public System.Windows.Media.ImageSource GetIcon(string key, IconSource source)
        {
            switch (source)
            {
                case IconSource.Static:
                    return GetIconFromStaticSource(key);
                case IconSource.CurrentFile:
                case IconSource.Library:
                    return GetIconFromCurrentFile(key);
                default:
                    throw new ArgumentOutOfRangeException(nameof(source), source, null);
            }
        }

        private static System.Windows.Media.ImageSource GetIconFromStaticSource(string key)
        {
            return Branding.GetIcon(key);
        }

        private System.Windows.Media.ImageSource GetIconFromCurrentFile(string key)
        {
            // A null or empty key yields no icon, and the dictionary is not consulted.
            if (string.IsNullOrEmpty(key))
            {
                return null;
            }

            // ReSharper disable once InvertIf
            if (_pmtService.Pmt?.Icons.TryGetValue(key, out var imageSource) ?? false)
            {
                return imageSource;
            }

            return null;
        }
    }
}
