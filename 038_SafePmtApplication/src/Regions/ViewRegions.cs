namespace SafePmt.Application.Regions
{
    /// <summary>
    /// Names of view regions.
    /// </summary>
    public static class ViewRegions
    {
        /// <summary>
        /// Ribbon region.
        /// </summary>
        public const string RibbonRegion = nameof(RibbonRegion);

        /// <summary>
        /// Browser region.
        /// </summary>
        public const string BrowserRegion = nameof(BrowserRegion);
        
        /// <summary>
        /// Document region.
        /// </summary>
        public const string DocumentRegion = nameof(DocumentRegion);

        /// <summary>
        /// Messages region.
        /// </summary>
        public const string MessagesRegion = nameof(MessagesRegion);
        
        /// <summary>
        /// Status bar region.
        /// </summary>
        public const string StatusBarRegion = nameof(StatusBarRegion);
    }
}
