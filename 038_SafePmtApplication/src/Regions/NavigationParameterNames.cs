namespace SafePmt.Application.Regions
{
    /// <summary>
    /// Names of navigation parameters.
    /// </summary>
    public static class NavigationParameterNames
    {
        /// <summary>
        /// Document filter data.
        /// </summary>
        public const string DocumentFilterData = nameof(DocumentFilterData);
        
        /// <summary>
        /// Identifier of associated PMT model object.
        /// </summary>
        public const string AssociatedObjectId = nameof(AssociatedObjectId);
        
        /// <summary>
        /// Identifier of selected tree node.
        /// </summary>
        public const string SelectedNodeId = nameof(SelectedNodeId);

        /// <summary>
        /// Force filter data update.
        /// </summary>
        public const string ForceFilterDataUpdate = nameof(ForceFilterDataUpdate);
        
        /// <summary>
        /// List of report output file paths.
        /// </summary>
        public const string ReportOutputFilesPaths = nameof(ReportOutputFilesPaths);
        
        /// <summary>
        /// Flag of initial document opening vis toolbox.
        /// </summary>
        public const string InitialOpen = nameof(InitialOpen);
    }
}
