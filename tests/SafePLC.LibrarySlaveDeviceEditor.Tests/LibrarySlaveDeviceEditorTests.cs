using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Prism.Events;
using SafePlc.Common.Localization.Manager;
using SafePLC.Common.Gui.Interactions;
using SafePLC.Common.Modularity;
using SafePLC.Common.ServiceFactory;
using SafePLC.Common.ServiceProvider.Interfaces;
using SafePLC.LORRITOR.Import;
using SafePLC.LORRITOR.Import.Result;
using SafePLC.LibraryDataProvider.Tests;
using SafePLC.LibraryProvider;
using SafePLC.LibraryProvider.Services;
using SafePLC.LibrarySlaveDeviceEditor.View;
using SafePLC.LibrarySlaveDeviceEditor.View.SlaveDevices;
using Xunit;

namespace SafePLC.LibrarySlaveDeviceEditor.Tests
{
    /// <summary>
    /// The slave device editor's view models (032) over a small library folder loaded by 031,
    /// created by the service factory as the editor's dialog (033) has them created. The dialog
    /// itself, a UserControl, cannot load under Mono even with the WPF stand-in (its base Visual
    /// needs parts of WindowsBase that Mono's lacks), so a test saves where the dialog's OK would.
    /// </summary>
    public class LibrarySlaveDeviceEditorTests
    {
        /// <summary>
        /// What the plug-ins take from their host: the shell's texts and interaction handler, and
        /// the core's import services (not used here).
        /// </summary>
        private class Host : IInteractionHandler, ILocalizationManager, ISafePlcPrilaVoService, IESILibraryDataProvider
        {
            public bool ShowDialog(DialogWindowDescriptor dialogWindowDescriptor, IDialogControl content) => throw new NotSupportedException();
            public void ShowMessage(string title, string message) => throw new NotSupportedException();
            public ResultOptions ShowWarningConfirmationMessage(string title, string message) => throw new NotSupportedException();
            public bool ShowEnquiry(string title, string question) => throw new NotSupportedException();
            public string GetFilePath(GetFilePathReason reason) => throw new NotSupportedException();
            public string GetFilePath(GetFilePathReason reason, IEnumerable<FileFilter> filters, string fileName) => throw new NotSupportedException();
            public ResultOptions PerformRequest(IRequestData data) => throw new NotSupportedException();

            public string Translate(string key) => key;
            public void RegisterDefaultLocalizationGroup(string localizationFolderPath) => throw new NotSupportedException();
            public void RegisterLocalizationGroup(string groupKey, string localizationFolderPath) => throw new NotSupportedException();
            public void RegisterLocalizationGroup(string groupKey, IEnumerable<ResourceDictionary> resourceDictionaries) => throw new NotSupportedException();
            public void UnregisterLocalizationGroup(string groupKey) => throw new NotSupportedException();
            public void SwitchLanguage(CultureInfo culture) => throw new NotSupportedException();
            public IEnumerable<CultureInfo> GetAvailableCultures() => throw new NotSupportedException();
            public CultureInfo GetCurrentCulture() => throw new NotSupportedException();

            public IEnumerable<ILibrarySlaveDeviceInfo> GetSlaveDevices() => Enumerable.Empty<ILibrarySlaveDeviceInfo>();
            public void Import(IPrilaVoData prilaVoData) => throw new NotSupportedException();
        }

        /// <summary>
        /// The plug-ins as the shell loads them, with the library loaded from the folder. The host
        /// stands in for what the shell and the core (014) register, for the interaction handler of
        /// SafePLC.Common.Gui and for the localization module, whose dictionaries are WPF
        /// resources that the stand-in cannot hold.
        /// </summary>
        private static ServiceFactory StartProgram(string folder)
        {
            var host = new Host();
            var serviceFactory = new ServiceFactory();
            serviceFactory.RegisterSingletonService<IEventAggregator, EventAggregator>();
            foreach (Type service in new[] { typeof(IInteractionHandler), typeof(ILocalizationManager), typeof(ISafePlcPrilaVoService), typeof(IESILibraryDataProvider) })
                serviceFactory.RegisterSingleton(service, () => host);
            var moduleHandler = new ModuleHandler();
            foreach (string module in new[] { "SafePLC.Common", "SafePLC.LibraryDataProvider", "SafePLC.LibraryProvider", "SafePLC.LORRITOR.Import", "SafePLC.LibrarySlaveDeviceEditor" })
                moduleHandler.RegisterModule(serviceFactory, module);
            // The factory keeps its service in a static field: the one of the test before is let go.
            serviceFactory.GetService<ILibraryServiceFactory>().DisposeService();
            serviceFactory.GetService<ILibraryProvider>().LoadLibrary(folder);
            return serviceFactory;
        }

        /// <summary>The one device of the library, as the editor's tree shows it.</summary>
        private static SlaveDeviceItemViewModel GetDevice(LibrarySlaveDeviceEditorViewModel editor)
        {
            var vendor = Assert.Single(editor.SlaveDevices.Folders);
            return (SlaveDeviceItemViewModel)Assert.Single(vendor.Children);
        }

        private static ICommand GetCommand(SlaveDeviceItemViewModel device, Key key) => device.Commands.Single(x => x.Key == key).Command;

        [Fact]
        public void A_device_renamed_in_the_editor_keeps_the_name_in_the_saved_library()
        {
            string folder = TestLibrary.Create();
            ServiceFactory program = StartProgram(folder);
            var library = program.GetService<ILibraryProvider>();
            var editor = program.CreateInstance<LibrarySlaveDeviceEditorViewModel>();
            SlaveDeviceItemViewModel device = GetDevice(editor);

            // A device that was not imported can be renamed, but not deleted.
            Assert.False(GetCommand(device, Key.Delete).CanExecute(null));
            GetCommand(device, Key.F2).Execute(null);
            Assert.True(device.IsInEditMode);
            // The name box hands its text through the node's handler, as the tree does.
            device.NameChangingHandler.Handle(device.Name, "Drive 7", name => device.Name = name);
            Assert.True(editor.HasUnsavedChanges);
            library.SaveLibrary();
            Assert.Contains("\"Drive 7\"", File.ReadAllText(Path.Combine(folder, "Devices", "DEV1", "def_dev1.xml")));

            // The editor rebuilds its tree when the library is loaded anew.
            library.LoadLibrary(folder);
            Assert.NotSame(device, GetDevice(editor));
            Assert.Equal("Drive 7", GetDevice(editor).Name);
        }

        [Fact]
        public void An_imported_device_deleted_in_the_editor_leaves_the_saved_library()
        {
            string folder = TestLibrary.Create();
            string structure = Path.Combine(folder, "library_structure.xml");
            File.WriteAllText(structure, File.ReadAllText(structure).Replace("<Item>DEV1", "<Item Import=\"true\">DEV1"));
            ServiceFactory program = StartProgram(folder);
            var library = program.GetService<ILibraryProvider>();
            var editor = program.CreateInstance<LibrarySlaveDeviceEditorViewModel>();

            GetCommand(GetDevice(editor), Key.Delete).Execute(null);
            Assert.Empty(editor.SlaveDevices.Folders.Single().Children);
            Assert.True(editor.HasUnsavedChanges);
            library.SaveLibrary();
            Assert.False(Directory.Exists(Path.Combine(folder, "Devices", "DEV1")));
            Assert.DoesNotContain("DEV1", File.ReadAllText(structure));
        }
    }
}
