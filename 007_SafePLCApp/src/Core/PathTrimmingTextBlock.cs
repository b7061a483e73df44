/*
 * A TextBlock that shows Path shortened to fit the width of its parent. On load and on every
 * parent resize, it measures candidate strings and drops characters from the end of the directory
 * part, placing "..." before the final separator. The width comes from the Grid column it sits in,
 * or from the parent's ActualWidth, minus its own horizontal margins. Text is only recomputed on
 * those events, so a Path change after load shows up at the next resize.
 */
using System.Globalization;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace SafePLCApp.Core
{
    public class PathTrimmingTextBlock : TextBlock
    {
        public PathTrimmingTextBlock()
        {
            Loaded += OnLoaded;
        }

        public string Path
        {
            get { return (string)GetValue(PathProperty); }
            set { SetValue(PathProperty, value); }
        }

        /// <summary>
        /// Sums each character's advance width times the font size. For example, ten glyphs with an
        /// advance of 0.5 at size 12 give 60. It falls back to FormattedText if the typeface has no
        /// glyph typeface or any character has no glyph.
        /// </summary>
        private static double GetTextWidth(string text, FontFamily fontFamily, FontStyle fontStyle, FontWeight fontWeight, FontStretch fontStretch, double fontSize)
        {

            var typeface = new Typeface(
               fontFamily,
               fontStyle,
               fontWeight,
               fontStretch);

            GlyphTypeface glyphTypeface;

            if (!typeface.TryGetGlyphTypeface(out glyphTypeface))
            {
                return GetFormattedTextWidth(text, fontFamily, fontStyle, fontWeight, fontStretch, fontSize);
            }

            double totalWidth = 0;
            double @where = 0;

            foreach (var c in text)
            {
                ushort glyphIndex;
                if (!glyphTypeface.CharacterToGlyphMap.TryGetValue(c, out glyphIndex))
                    return GetFormattedTextWidth(text, fontFamily, fontStyle, fontWeight, fontStretch, fontSize);
                var width = glyphTypeface.AdvanceWidths[glyphIndex] * fontSize;
                var height = glyphTypeface.AdvanceHeights[glyphIndex] * fontSize;

                if (height > @where)
                {
                    @where = height;
                }

                totalWidth += width;
            }

            return totalWidth;
        }

        private static double GetFormattedTextWidth(string text, FontFamily fontFamily, FontStyle fontStyle, FontWeight fontWeight, FontStretch fontStretch, double fontSize)
        {

            var formattedText = new FormattedText(
                text,
                CultureInfo.CurrentCulture,
                FlowDirection.LeftToRight,
                new Typeface(
                    fontFamily,
                    fontStyle,
                    fontWeight,
                    fontStretch),
                fontSize,
                        Brushes.Black);

            return formattedText.Width;
        }

        private FrameworkElement _container;

        private void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            // Parent must be a FrameworkElement, or this cast throws. The parent is kept so the
            // resize handler can measure it.
            _container = (FrameworkElement)Parent;
            _container.SizeChanged += ContainerOnSizeChanged;

            double width = GetContainerWidth(_container);

            Text = GetTrimmedPath(width);
        }

        private void ContainerOnSizeChanged(object sender, SizeChangedEventArgs sizeChangedEventArgs)
        {
            double width = GetContainerWidth(_container);

            Text = GetTrimmedPath(width);
        }

        private double GetContainerWidth(FrameworkElement container)
        {
            double width;
            // A Grid with column definitions gives the width of this element's column. A Grid
            // without columns, or any other parent, gives its ActualWidth.
            if (container is Grid && (container as Grid).ColumnDefinitions.Count > 0)
            {
                int column = Grid.GetColumn(this);
                width = (container as Grid).ColumnDefinitions[column].ActualWidth;
            }
            else
            {
                width = container.ActualWidth;
            }

            return width - Margin.Left - Margin.Right;
        }

        /// <summary>
        /// Fit is always tested with the ellipsis included. For "C:\a\bc\f.txt" it first tries
        /// "C:\a\bc...\f.txt", then removes one directory character per failed test. If nothing
        /// fits before the directory is one character or shorter, it returns "...\f.txt". If the
        /// first attempt fits, the untouched Path is returned.
        /// </summary>
        private string GetTrimmedPath(double width)
        {
            string filename = System.IO.Path.GetFileName(Path);
            // GetDirectoryName returns null for a root or empty path. The fallback keeps the loop
            // working with an empty directory part.
            string directory = System.IO.Path.GetDirectoryName(Path) ?? "";

            var trimming = false;

            while (true)
            {
                var testedPath = string.Format(@"{0}...\{1}", directory, filename);
                var testWidth = GetTextWidth(testedPath, FontFamily, FontStyle, FontWeight, FontStretch, FontSize);

                if (testWidth > width)
                {
                    trimming = true;
                    if (directory.Length <= 1)
                        return @"...\" + filename;

                    directory = directory.Substring(0, directory.Length - 1);
                }
                else
                {
                    break;
                }

            }

            if (trimming)
                return string.Format(@"{0}...\{1}", directory, filename);

            return Path;
        }

        /// <summary>
        /// Defaults to an empty string, which gives an empty file name and directory part.
        /// </summary>
        public static readonly DependencyProperty PathProperty =
            DependencyProperty.Register("Path", typeof(string), typeof(PathTrimmingTextBlock), new UIPropertyMetadata(""));
    }
}
