using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Documents;

namespace SafePLC.Core.Utilities.Printing
{
    /// <summary>
    /// Hands on only the pages of a range such as "1-3,5" (page numbers from 1, in page order,
    /// each once) of another paginator; an empty range means all pages. Numbers outside the
    /// document and unreadable parts are ignored.
    /// </summary>
    internal class PageRangeDocumentPaginator : DocumentPaginator
    {
        private readonly DocumentPaginator _source;
        private readonly List<int> _pageIndexes;

        public PageRangeDocumentPaginator(DocumentPaginator source, string pageRange)
        {
            _source = source;
            // The source must be fully paginated before PageCount is read. The range is parsed
            // once against that count and never re-evaluated, so later changes to the source's
            // pages are not picked up.
            _source.ComputePageCount();
            _pageIndexes = ParseRange(pageRange, _source.PageCount);
        }

        /// <summary>
        /// pageNumber is an index into the kept pages, from 0, and maps to a 0-based source page.
        /// Example: the range "2,4" gives source pages 1 and 3.
        /// </summary>
        public override DocumentPage GetPage(int pageNumber)
        {
            return _source.GetPage(_pageIndexes[pageNumber]);
        }

        public override bool IsPageCountValid
        {
            // The page list is fixed in the constructor, so the count is always final.
            get { return true; }
        }

        public override int PageCount
        {
            get { return _pageIndexes.Count; }
        }

        public override Size PageSize
        {
            get { return _source.PageSize; }
            set { _source.PageSize = value; }
        }

        public override IDocumentPaginatorSource Source
        {
            get { return _source.Source; }
        }

        private static List<int> ParseRange(string pageRange, int pageCount)
        {
            if (string.IsNullOrWhiteSpace(pageRange))
                return Enumerable.Range(0, pageCount).ToList();

            // A sorted set drops duplicates and keeps page order. Example: "5,1-3,2" yields
            // indexes 0, 1, 2, 4.
            SortedSet<int> indexes = new SortedSet<int>();
            foreach (string part in pageRange.Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                // "-2" splits into an empty first bound and is skipped, not read as a range.
                // "1-2-3" has three parts and is skipped too.
                string[] bounds = part.Split('-');
                int first, last;
                if (bounds.Length == 1 && TryParsePage(bounds[0], out first))
                    last = first;
                else if (bounds.Length != 2 || !TryParsePage(bounds[0], out first) || !TryParsePage(bounds[1], out last))
                    continue;

                // Bounds are clipped to 1..pageCount. A reversed range such as "5-3" adds nothing.
                for (int page = Math.Max(first, 1); page <= Math.Min(last, pageCount); page++)
                    indexes.Add(page - 1);
            }
            return indexes.ToList();
        }

        private static bool TryParsePage(string text, out int page)
        {
            return int.TryParse(text.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out page);
        }
    }
}
