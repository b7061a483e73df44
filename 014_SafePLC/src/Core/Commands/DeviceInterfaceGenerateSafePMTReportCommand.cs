using System;
using System.IO;
using SafePLC.MVVM.ViewModel.DeviceInterface;
using AlneZo;

namespace SafePLC.Core.Commands
{
    using MVVM.ViewModel.Document;

    /// <summary>
    /// Generates a report file for the master with all the slaves
    /// </summary>
    internal class DeviceInterfaceGenerateSafePMTReportCommand : DeviceInterfaceCommands.DeviceInterfaceBaseCommand
    {
        /// <summary>
        /// Holds the report only from a successful OnExecute until OnPostExecute hands it to
        /// AfterReportFileGeneratedEvent.
        /// </summary>
        private Stream _reportStream;

        /// <summary>
        /// Called after the report file was generated
        /// </summary>
        public event Action<Stream> AfterReportFileGeneratedEvent;

        /// <summary>
        /// Called before the report file is generated
        /// </summary>
        public event Action BeforeReportFileGeneratedEvent;

        /// <summary>
        /// Supresses the output file save dialog from opening. This is necessary
        /// for saving the reports of multiple masters at the same time
        /// </summary>
        public bool SuppressOutputFileSaveDialog { get; set; }

        /// <summary>
        /// If <see cref="SuppressOutputFileSaveDialog"/> is true, the PMT report files
        /// will be saved in the folder specified here, otherwise this is unused
        /// </summary>
        public string ReportDirectoryPath { get; set; }


        /// <summary>
        /// Can the command execute in the given context.
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        public override bool CanExecute(object parameter)
        {
            if (this.ActiveDiVM?.Device == null)
            {
                return false;
            }

            // The report directory must exist when the save dialog is suppressed.
            if (this.ActiveDiVM?.ConnectClassInstance == null || (this.SuppressOutputFileSaveDialog && !Directory.Exists(this.ReportDirectoryPath)))
            {
                return false;
            }

            // The device must be connected and in the Stop state. The stop value is resolved per
            // device id through DynEnums.
            return this.IsRealActiveDiVM && this.ActiveDiVM.IsConnected && this.IsDeviceStateStop();
        }

        private bool IsDeviceStateStop()
        {
            string id = this.ActiveDiVM.ConnectClassInstance.DeviceId;
            var state = DynEnums.ValueOf("Device_State.Stop", id);

            return this.ActiveDiVM.ConnectClassInstance.Device_State == state;
        }

        /// <summary>
        /// Refreshes availability when the device enters Stop, since CanExecute depends on that
        /// state.
        /// </summary>
        private void OnGoToStop()
        {
            this.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Executes the command in the given context.
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        protected override bool OnExecute(object parameter)
        {
            // Cleared first so that a failed or refused run never republishes a stream from an
            // earlier run.
            this._reportStream = null;
            if (!this.CanExecute(parameter))
            {
                return false;
            }

            (var message, Stream reportStream) = this.ActiveDiVM.GeneratePMT2ReportMultiple(new SMXDeviceInterface.PmtValidationParameters(this.SuppressOutputFileSaveDialog, this.ReportDirectoryPath));
            // Any non-empty message counts as failure even when a stream was returned, and the
            // stream is then discarded.
            var success = string.IsNullOrEmpty(message) && reportStream != null;
            this._reportStream = !success ? null : reportStream;

            return success;
        }

        /// <summary>
        /// PreExecute event handler.
        /// </summary>
        /// <param name="parameter">Parameter for the given context.</param>
        /// <returns></returns>
        protected override bool OnPreExecute(object parameter)
        {
            this.BeforeReportFileGeneratedEvent?.Invoke();
            return base.OnPreExecute(parameter);
        }

        /// <summary>
        /// PostExecute event handler.
        /// </summary>
        /// <param name="parameter">Parameter for the given context.</param>
        /// <param name="isAborted"></param>
        protected override void OnPostExecute(object parameter, bool isAborted)
        {
            // Subscribers are notified only on success. The event fires before the base
            // post-execute logic.
            if (this._reportStream != null)
            {
                this.AfterReportFileGeneratedEvent?.Invoke(this._reportStream);
            }

            base.OnPostExecute(parameter, isAborted);
        }
    }
}
