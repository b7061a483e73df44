/*
 * Relative URIs naming the views that navigation requests into the document region target.
 */
using System;

namespace SafePmt.Application.Regions;

public static class NavigationUris
{
    public static Uri Document = new Uri("DocumentView", UriKind.Relative);
    public static Uri CustomView = new Uri("CustomDataView", UriKind.Relative);
    public static Uri PdfView = new Uri("PdfView", UriKind.Relative);
}
