using System.Collections.Generic;
using System.IO;
using System.Linq;
using SafePLC.Common.Modularity;
using SafePLC.Common.ServiceFactory;
using SafePLC.LibraryDataProvider.Tests;
using SafePLC.LibraryProvider;
using SafePLC.LibraryProvider.LibraryObjects.Interfaces;
using SafePLC.LibraryProvider.Services;
using SafePLC.LibrarySlaveDeviceEditor.View;
using Xunit;

namespace SafePLC.LibrarySlaveDeviceEditor.Tests
{
    /// <summary>
    /// The collection the editor's tree is made of, over a small library folder loaded by 031:
    /// deleting a node deletes its library object. (The node view models themselves carry WPF
    /// images and cannot be loaded under Mono, so a plain node stands in for them.)
    /// </summary>
    public class LibraryViewModelCollectionTests
    {
        private class Node
        {
            public string Name;
            public ICollection<Node> ParentCollection;
        }

        [Fact]
        public void Removing_a_device_node_removes_the_device_from_the_saved_library()
        {
            string folder = TestLibrary.Create();
            var serviceFactory = new ServiceFactory();
            var moduleHandler = new ModuleHandler();
            foreach (string module in new[] { "SafePLC.Common", "SafePLC.LibraryDataProvider", "SafePLC.LibraryProvider" })
                moduleHandler.RegisterModule(serviceFactory, module);
            serviceFactory.GetService<ILibraryServiceFactory>().DisposeService();
            var provider = serviceFactory.GetService<ILibraryProvider>();
            provider.LoadLibrary(folder);

            ILibraryObject vendor = provider.GetSlaveDevicesRootObject().Children.Single();
            var collection = new LibraryViewModelCollection<ILibraryObject, Node>(
                () => vendor.Children,
                (model, parent) => new Node { Name = model.DisplayName, ParentCollection = parent });
            var device = Assert.Single(collection);
            Assert.Equal("Device 1", device.Name);

            // A node that was added by hand has no model; removing it leaves the library alone.
            var loose = new Node { Name = "Loose" };
            collection.Add(loose);
            Assert.True(collection.Remove(loose));
            Assert.Single(vendor.Children);

            Assert.True(device.ParentCollection.Remove(device));
            Assert.Empty(vendor.Children);
            provider.SaveLibrary();
            Assert.False(Directory.Exists(Path.Combine(folder, "Devices", "DEV1")));
            Assert.DoesNotContain("DEV1", File.ReadAllText(Path.Combine(folder, "library_structure.xml")));

            // A rebuild reads the models again, here from the library loaded anew.
            provider.LoadLibrary(TestLibrary.Create());
            vendor = provider.GetSlaveDevicesRootObject().Children.Single();
            collection.Reinitialize();
            Assert.Equal("Device 1", collection.Single().Name);
        }
    }
}
