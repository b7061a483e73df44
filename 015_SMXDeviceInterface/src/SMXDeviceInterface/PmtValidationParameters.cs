namespace SMXDeviceInterface
{
    /// <summary>
    /// Parameters associated with PMT validation testing
    /// </summary>
    public class PmtValidationParameters
    {
        /// <summary>
        /// When set to true, this parameter suppresses the PMT output file save dialog and just 
        /// saves the output file to the file system with an auto-generated name. This property is used in testing scenarios and when used in 
        /// these cases the value of this property should be set to true indicating that the save dialog should not be
        /// shown during testing and the output file should be saved to the file system.
        /// </summary>
        public bool SuppressOutputFileSaveDialog { get; }

        /// <summary>
        /// Directory where the Report files will be saved. No files will be saved if this value is set to null.
        /// </summary>
        public string ReportDirectoryPath { get; }

        /// <summary>
        /// Initializes the PmtValidationParameters
        /// </summary>
        /// <param name="suppressOutputFileSaveDialog">When set to true, this parameter suppresses the PMT output file save dialog 
        /// and just saves the output file to the file system with an auto-generated name.</param>
        /// <param name="reportDirectoryPath"> Directory where the Report files will be saved. No files will be saved if this value is set to null.
        /// </param>
        public PmtValidationParameters(bool suppressOutputFileSaveDialog, string reportDirectoryPath)
        {
            // Stored as given; a true value only has effect where a caller reads this property,
            // and no check is made here.
            this.SuppressOutputFileSaveDialog = suppressOutputFileSaveDialog;
            // Null is kept as is, and per the property contract it means no report files are
            // saved; no path validation is done here.
            this.ReportDirectoryPath = reportDirectoryPath;
        }
    }
}
