/*
 * Decides what to open once the application has loaded. A /opentest argument goes to
 * OpenTestCommand; otherwise the first argument is opened as a document if the file exists and is
 * accepted. While no layout is loaded yet, named arguments can supply a layout file, or turn on
 * recording, which stores schema, device, axis and path settings on SafePlcApi and opens the
 * recording file as the document. The auto-recovery list is offered only when none of this
 * applied. In recording mode, the device interface is then opened for the active master device.
 */
using SafePLC.MVVM.ViewModel;
using System;
using SafePLC.Core.Commands;
using System.IO;
using System.Linq;
using System.Windows;
using SafePLC.MVVM.ViewModel.Document;
using SafePLC.MVVM.Model;
using SafePLC.Core.Utilities;

namespace SafePLC.Core.Commands
{
    class ApplicationLoadedCommand : BaseCommand
    {

        #region Overriden Methods

        protected override bool OnExecute(object parameter)
        {
            // GetCommandLineArgs puts the executable at index 0, so a length above one means real
            // arguments were passed.
            string[] args = Environment.GetCommandLineArgs();
            bool argsLoaded = false;

            if (args.Length > 1)
            {
                // Case-insensitive match; /opentest anywhere in the list takes priority over a
                // file path in args[1].
                if (args.Any(arg => arg.ToLowerInvariant() == "/opentest"))
                {
                    Commands.OpenTestCommand.TryExecute(args);
                    argsLoaded = true;
                }
                else
                {
                    // Only args[1] is tried; a missing file, or one OpenDocumentCommand rejects,
                    // is skipped silently and leaves argsLoaded false.
                    var filePath = args[1];
                    if (File.Exists(filePath) && Commands.OpenDocumentCommand.CanExecute(filePath))
                    {
                        Commands.OpenDocumentCommand.TryExecute(filePath);
                        argsLoaded = true;
                    }
                }
            }

            // Becomes true as soon as a layout or recording argument is present, even if its file
            // cannot be opened, and that alone suppresses the auto-recovery prompt.
            var loadTopology = false;
            // isLayoutLoaded is set below whenever a layout argument is found, so after that this
            // whole block is skipped.
            if (!SafePlcApi.isLayoutLoaded)
            {
                var layoutFile = SafePlcApi.Current.getCommandLineArg(Constants.CommandLineArgSPL);
                if (layoutFile == null)
                {
                    // RPCcom and RPCaddr are stored only on this branch, that is, when no layout
                    // argument was given.
                    SafePlcApi.RPCcom = SafePlcApi.Current.getCommandLineArg(Constants.CommandLineRPCcom);
                    SafePlcApi.RPCaddr = SafePlcApi.Current.getCommandLineArg(Constants.CommandLineRPCaddr);

                    //We check record data first to determine if recording is ON or Off.
                    layoutFile = SafePlcApi.Current.getCommandLineArg(Constants.CommandLineRecording); //if argument exists then file exists.
                    if (layoutFile != null) //recording is not null then record data is ON.
                    {
                        loadTopology = true;
                        SafePlcApi.Recording = true;

                        //After this part we check for the actual data that will be recorded.
                        //records schema
                        SafePlcApi.schema = SafePlcApi.Current.getCommandLineArg(Constants.CommandLineSchema);

                        //Device name where we should capture
                        SafePlcApi.device = SafePlcApi.Current.getCommandLineArg(Constants.CommandLineDevice);

                        //Axis Recieves argument "On" or "All" corresponding to each function needed.
                        SafePlcApi.axis = SafePlcApi.Current.getCommandLineArg(Constants.CommandLineAxis);

                        //recording path - where the recorded file would be saved.
                        SafePlcApi.recordingPath = SafePlcApi.Current.getCommandLineArg(Constants.CommandLineRecordingPath);
                    }
                }

                // At this point layoutFile is either the layout argument or, in recording mode,
                // the recording argument, so a recording file is opened as the document too.
                if (layoutFile != null)
                {
                    loadTopology = true;
                    SafePlcApi.isLayoutLoaded = true;

                    if (File.Exists(layoutFile) && Commands.OpenDocumentCommand.CanExecute(layoutFile))
                    {
                        Commands.OpenDocumentCommand.TryExecute(layoutFile);
                        argsLoaded = true;

                        // Unlike isLayoutLoaded, this flag is set only when the file was actually
                        // opened.
                        SafePlcApi.isJALSANORTopologyLoaded = true;
                    }
                }
            }

            // Example: started with no arguments, both flags stay false, and any *.spl2 files in
            // the auto-recovery folder are listed by name and last write time.
            if (!loadTopology && !argsLoaded)
            {
                var autoRecoveryDir = new DirectoryInfo(AppInfo.Paths.AutoRecoveryTempDir);
                if (autoRecoveryDir.Exists)
                {
                    var autoRecovery = (from f in autoRecoveryDir.EnumerateFiles("*.spl2") select new Tuple<string, DateTime>(f.Name, f.LastWriteTime)).ToList();
                    if (autoRecovery.Any())
                        SafePlcApi.Current.SimpleDialogProvider.ShowAutoRecoveryListBox(autoRecovery);
                }
            }
            // Comes after the document handling, so ActiveMasterDevice is read from whatever state
            // opening the layout left.
            if (SafePlcApi.Recording && Commands.DeviceInterfaceOpenForDeviceCommand.CanExecute(SafePlcApi.Current.MainVM.DocVM.ActiveMasterDevice))
            {
                Commands.DeviceInterfaceOpenForDeviceCommand.Execute(SafePlcApi.Current.MainVM.DocVM.ActiveMasterDevice);
            }

            return true;
        }
        #endregion

        #region Protected Methods

        /// <summary>
        /// The empty override means nothing is written to a script for this command.
        /// </summary>
        protected override void WriteCommnadToScript(object parameter)
        {
            return;
        }

        #endregion
    }
}
