/*
 * Shows a file path shortened to fit its container by cutting characters from the end of the
 * directory part and putting an ellipsis before the file name. On load it subscribes to the
 * parent's size changes and recomputes Text there, measuring candidates by glyph advance widths.
 * Text is recomputed only in these two handlers, so a later change of Path shows up at the next
 * resize.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace SafePLCApp.Core
{
    public class PathTrimmingTextBlock : TextBlock
    {
        public static readonly DependencyProperty PathProperty =
            DependencyProperty.Register("Path", typeof(string), typeof(PathTrimmingTextBlock), new UIPropertyMetadata(""));

        private FrameworkElement _container;

        public PathTrimmingTextBlock()
        {
            Loaded += OnLoaded;
        }

        public string Path
        {
            get { return (string)GetValue(PathProperty);}
            set { SetValue(PathProperty, value); }
        }

        private static double GetTextWidth(string text, FontFamily fontFamily, FontStyle fontStyle, FontWeight fontWeight, FontStretch fontStretch, double fontSize)
        {
            var typeface = new Typeface(fontFamily, fontStyle, fontWeight, fontStretch);
            GlyphTypeface glyphTypeface;
            // Width is the sum of glyph advance widths scaled by font size; if no glyph typeface
            // is available or any character lacks a glyph, the whole string is measured with
            // FormattedText instead.
            if (!typeface.TryGetGlyphTypeface(out glyphTypeface))
                return GetFormattedTextWidth(text, fontFamily, fontStyle, fontWeight, fontStretch, fontSize);
            double totalWidth = 0;
            double height = 0;
            foreach (var c in text)
            {
                ushort glyphIndex;
                if (!glyphTypeface.CharacterToGlyphMap.TryGetValue(c, out glyphIndex))
                    return GetFormattedTextWidth(text, fontFamily, fontStyle, fontWeight, fontStretch, fontSize);
                double width = glyphTypeface.AdvanceWidths[glyphIndex] * fontSize;
                double glyphHeight = glyphTypeface.AdvanceHeights[glyphIndex] * fontSize;
                if (glyphHeight > height)
                    height = glyphHeight;
                totalWidth += width;
            }
            return totalWidth;
        }

        private static double GetFormattedTextWidth(string text, FontFamily fontFamily, FontStyle fontStyle, FontWeight fontWeight, FontStretch fontStretch, double fontSize)
        {
            var formattedText = new FormattedText(text,
                                                  System.Globalization.CultureInfo.CurrentCulture,
                                                  FlowDirection.LeftToRight,
                                                  new Typeface(fontFamily, fontStyle, fontWeight, fontStretch),
                                                  fontSize,
                                                  Brushes.Black);
            return formattedText.Width;
        }

        private void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            // Requires the logical parent to be a FrameworkElement; the size handler stays
            // attached to it.
            _container = (FrameworkElement)Parent;
            _container.SizeChanged += ContainerOnSizeChanged;
            var containerWidth = GetContainerWidth(_container);
            Text = GetTrimmedPath(containerWidth);
        }

        private void ContainerOnSizeChanged(object sender, SizeChangedEventArgs sizeChangedEventArgs)
        {
            var containerWidth = GetContainerWidth(_container);
            Text = GetTrimmedPath(containerWidth);
        }

        private double GetContainerWidth(FrameworkElement container)
        {
            double containerWidth;
            // Inside a Grid with columns, the available width is that of the column this block is
            // placed in. Margins are then subtracted, e.g. a column 200 wide with margins 5 and 5
            // gives 190.
            if (container is Grid && (container as Grid).ColumnDefinitions.Count > 0)
            {
                var column = Grid.GetColumn(this);
                containerWidth = (container as Grid).ColumnDefinitions[column].ActualWidth;
            }
            else
            {
                containerWidth = container.ActualWidth;
            }
            return containerWidth - Margin.Left - Margin.Right;
        }

        private string GetTrimmedPath(double width)
        {
            string filename = System.IO.Path.GetFileName(Path);
            string dirname = System.IO.Path.GetDirectoryName(Path) ?? "";
            bool done = false;

            // Each pass measures dir...\file and drops one character from the directory until it
            // fits, e.g. C:\Data\proj with a.plc tries C:\Data\proj...\a.plc, then
            // C:\Data\pro...\a.plc, and so on. Once the directory is down to one character, just
            // ...\file is returned.
            while (true)
            {
                if (GetTextWidth(string.Format("{0}...\\{1}", dirname, filename), FontFamily, FontStyle, FontWeight, FontStretch, FontSize) <= width)
                    break;

                done = true;

                if (dirname.Length <= 1)
                    return "...\\" + filename;
                dirname = dirname.Substring(0, dirname.Length - 1);
            }

            // If the very first candidate fits, the untouched Path is shown without any ellipsis.
            return done ?
                       string.Format("{0}...\\{1}", dirname, filename)
                       : Path;
        }
    }
}
