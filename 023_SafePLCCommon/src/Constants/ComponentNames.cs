/*
 * Shared display names for the PMT compilation and application components.
 */
namespace SafePLC.Common.Constants {
    public static class ComponentNames {
        public const string PmtCompilation  = "PMT Compilation";
        public const string PmtApplication  = "PMT Application";
    }
}
