using System.IO;
using System.Linq;
using Prism.Ioc;
using Prism.Unity;
using SafePLC.Common.Logger.Interfaces;
using SafePLC.Common.Modularity;
using SafePLC.Common.ServiceFactory;
using SafePLC.Common.Settings;
using SafePLC.Common.Settings.Interfaces;
using SafePLC.LibraryDataProvider.Tests;
using SafePLC.LibraryProvider.LibraryObjects.Interfaces;
using SafePLC.LibraryProvider.Services;
using ZipLib;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SafePLC.LibraryProvider.Tests
{
    /// <summary>
    /// Two things force these tests to run one after another: the library service factory keeps its
    /// service in a static field, and the remote test starts a server on a fixed port.
    /// </summary>
    public class LibraryProviderTests
    {
        /// <summary>
        /// The settings of the program with the library provider mode set to Remote.
        /// </summary>
        private class RemoteSettingsService : ISettingsService
        {
            /// <summary>
            /// Every setting except the provider mode comes from the real settings.
            /// </summary>
            private readonly SettingsService _settings = new SettingsService();
            public string GetLogDirectoryPath() => _settings.GetLogDirectoryPath();
            public string GetLogSettingsFilePath() => _settings.GetLogSettingsFilePath();
            public LogLevels GetLogLevel() => _settings.GetLogLevel();
            public LibraryProviderMode GetLibraryProviderMode() => LibraryProviderMode.Remote;
        }

        /// <summary>
        /// The modules as a host loads them: into a service factory of its own or, for the Remote
        /// mode, into the Prism container, where a later registration replaces the settings.
        /// </summary>
        private static ServiceFactory CreateHost(bool remote = false)
        {
            var container = new UnityContainerExtension();
            var serviceFactory = remote ? new ServiceFactory(container, container) : new ServiceFactory();
            var moduleHandler = new ModuleHandler();
            moduleHandler.RegisterModule(serviceFactory, "SafePLC.Common");
            moduleHandler.RegisterModule(serviceFactory, "SafePLC.LibraryDataProvider");
            moduleHandler.RegisterModule(serviceFactory, "SafePLC.LibraryProvider");
            // This is registered after the modules, so it replaces the settings service the
            // modules put into the container.
            if (remote)
                container.RegisterSingleton<ISettingsService, RemoteSettingsService>();
            // The factory keeps its service in a static field: the one of the test before is let go.
            serviceFactory.GetService<ILibraryServiceFactory>().DisposeService();
            return serviceFactory;
        }

        /// <summary>
        /// The test library holds one vendor with one device. Assert.Single fails if either count
        /// changes.
        /// </summary>
        private static ILibraryLogicalDevice GetDevice(ILibraryProvider provider)
        {
            ILibraryObject root = provider.GetSlaveDevicesRootObject();
            ILibraryObject vendor = Assert.Single(root.Children);
            Assert.Equal("Vendor A", vendor.DisplayName);
            return (ILibraryLogicalDevice)Assert.Single(vendor.Children);
        }

        [Fact]
        public void Folder_library_gives_the_slave_device_tree_and_saves_a_rename()
        {
            string folder = TestLibrary.Create();
            var provider = CreateHost().GetService<ILibraryProvider>();

            provider.LoadLibrary(folder);
            ILibraryLogicalDevice device = GetDevice(provider);
            // The EtherCAT vendor id is kept as its hex text, not as a number.
            Assert.Equal(("DEV1", "Device 1", LibraryStructureObjectType.Item, "0x11"), (device.Id, device.DisplayName, device.Type, device.ECatVendorId));
            Assert.True(device.IsDefault);
            Assert.Equal("Encoder pair 1", Assert.Single(device.EncoderCombinations).DisplayName);

            device.DisplayName = "Renamed";
            // A rename alone counts as an unsaved change.
            Assert.True(provider.HasUnsavedChanges);
            provider.SaveLibrary();
            provider.RaiseLibraryChanged();

            Assert.False(provider.HasUnsavedChanges);
            Assert.Contains("DisplayName=\"Renamed\"", File.ReadAllText(Path.Combine(folder, "Devices", "DEV1", "def_dev1.xml")));
            // The save leaves exactly one line in the revision file.
            Assert.Single(File.ReadAllLines(Path.Combine(folder, "library.splib.rev")));
            // Reloading reads the renamed file back from disk.
            provider.ReloadLibrary();
            Assert.Equal("Renamed", GetDevice(provider).DisplayName);
            // A fresh copy of the test library still has the old name, so the rename changed only
            // the first folder.
            provider.LoadLibrary(TestLibrary.Create());
            Assert.Equal("Device 1", GetDevice(provider).DisplayName);
        }

        [Fact]
        public void Removed_device_leaves_the_library_on_save()
        {
            string folder = TestLibrary.Create();
            var provider = CreateHost().GetService<ILibraryProvider>();
            provider.LoadLibrary(folder);

            var vendor = provider.GetSlaveDevicesRootObject().Children.Single();
            // Removing the device from its vendor and saving deletes the device's folder, its
            // encoder combination's folder and its entry in library_structure.xml.
            vendor.Children.Remove(GetDevice(provider));
            provider.SaveLibrary();

            Assert.False(Directory.Exists(Path.Combine(folder, "Devices", "DEV1")));
            Assert.False(Directory.Exists(Path.Combine(folder, "Combinations", "EC1")));
            Assert.DoesNotContain("DEV1", File.ReadAllText(Path.Combine(folder, "library_structure.xml")));
        }

        [Fact]
        public void Splib_library_gives_the_tree_and_saves_into_the_archive()
        {
            string splib = Path.Combine(Path.GetDirectoryName(TestLibrary.Create()), "library.splib");
            ZipMgr.LibraryToZip(Path.Combine(Path.GetDirectoryName(splib), "Main"), splib, out _);
            var provider = CreateHost().GetService<ILibraryProvider>();

            provider.LoadLibrary(splib);
            GetDevice(provider).DisplayName = "Packed";
            provider.SaveLibrary();
            provider.RaiseLibraryChanged();

            string error = null;
            // The archive is opened directly. Paths inside it carry no Library/ prefix.
            Assert.Contains("Packed", new XorZipFile(splib).GetStringData("Devices/DEV1/def_dev1.xml", ref error));
            Assert.True(File.Exists(splib + ".rev"));
        }

        [Fact]
        public void Remote_library_is_served_by_the_server_program()
        {
            string folder = TestLibrary.Create();
            using (var server = new ServerProcess())
            {
                // In Remote mode the provider reaches the library through the server program, not
                // through a data provider of its own.
                var host = CreateHost(remote: true);
                var provider = host.GetService<ILibraryProvider>();

                provider.LoadLibrary(folder);
                GetDevice(provider).DisplayName = "Remote";
                provider.SaveLibrary();
                provider.RaiseLibraryChanged();

                Assert.Contains("Remote", File.ReadAllText(Path.Combine(folder, "Devices", "DEV1", "def_dev1.xml")));
                Assert.Single(File.ReadAllLines(Path.Combine(folder, "library.splib.rev")));
                // The server logs each request it receives, which shows the revision update went
                // through it.
                Assert.Contains("'UpdateLibraryRevision' request is received", server.Output);
                // The client leaves the server before the server ends.
                host.GetService<ILibraryServiceFactory>().DisposeService();
            }
        }

        [Fact]
        public void Change_marked_as_unsaved_counts_until_cancel_and_pending_files_are_read_before_save()
        {
            string folder = TestLibrary.Create();
            var provider = CreateHost().GetService<ILibraryProvider>();
            provider.LoadLibrary(folder);

            // A change marked by hand counts as unsaved until it is cancelled.
            provider.MarkAsUnsaved();
            Assert.True(provider.HasUnsavedChanges);
            provider.CancelLibraryPendingChanges();
            Assert.False(provider.HasUnsavedChanges);

            // The service here is built directly on a data provider, without the host's modules.
            var dataProvider = new LibraryDataProvider.LibraryDataProvider(new LibraryDataProvider.LibraryDataProviderCache(),
                new SafePLC.Common.Logger.LoggerFactory(new SettingsService(), new SafePLC.Common.Logger.LoggerTransports.DummyLoggerTransport()));
            dataProvider.Register("", folder);
            var service = new LibraryService(folder, dataProvider);
            service.CreateFile("Main/Devices/DEV2/def_dev2.xml", "<Root />");
            // A file that is still pending is already found before the save.
            Assert.True(service.ContainsFile("Main/Devices/DEV2/def_dev2.xml"));
            // The pending file is found together with the saved ones. Both sides are sorted
            // because the order of the results is not compared.
            Assert.Equal(new[] { "Main/Devices/DEV1/def_dev1.xml", "Main/Combinations/EC1/def_ec1.xml", "Main/Devices/DEV2/def_dev2.xml" }.OrderBy(x => x),
                service.FindFiles("def_", "xml").OrderBy(x => x));
            Assert.Equal("<Root />", service.GetStringData("Devices/DEV2/def_dev2.xml"));
            service.CancelPendingChanges();
            // Cancelling drops the pending file from the cache, and nothing of it was ever written
            // to disk.
            Assert.False(service.ContainsFile("Main/Devices/DEV2/def_dev2.xml"));
            Assert.False(File.Exists(Path.Combine(folder, "Devices", "DEV2", "def_dev2.xml")));
        }

        [Fact]
        public void New_file_and_its_copy_are_listed_after_the_save()
        {
            string folder = TestLibrary.Create();
            var dataProvider = new LibraryDataProvider.LibraryDataProvider(new LibraryDataProvider.LibraryDataProviderCache(),
                new SafePLC.Common.Logger.LoggerFactory(new SettingsService(), new SafePLC.Common.Logger.LoggerTransports.DummyLoggerTransport()));
            dataProvider.Register("", folder);
            var service = new LibraryService(folder, dataProvider);
            // EnumerateFiles gives file names without their folder path.
            Assert.Equal(new[] { "def_dev1.xml" }, service.EnumerateFiles("Main/Devices/DEV1/", "", "*.xml"));

            service.CreateFile("Main/Devices/DEV1/def_new.xml", "<Root />");
            service.CopyFile("Main/Devices/DEV1/def_new.xml", "Main/Devices/DEV1/def_copy.xml");
            Assert.True(service.SaveLibrary());

            // The order compared is the existing file, then the new one, then its copy.
            Assert.Equal(new[] { "def_dev1.xml", "def_new.xml", "def_copy.xml" }, service.EnumerateFiles("Main/Devices/DEV1/", "", "*.xml"));
            Assert.Equal("<Root />", File.ReadAllText(Path.Combine(folder, "Devices", "DEV1", "def_copy.xml")));
        }
    }
}
