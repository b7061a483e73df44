using System.Collections.Generic;
using System.Linq;
using SafePLC.LibrarySlaveDeviceEditor.View;
using Xunit;

namespace SafePLC.LibrarySlaveDeviceEditor.Tests
{
    /// <summary>
    /// The collection the editor's tree is made of: deleting a node deletes its library object.
    /// (The node view models themselves carry WPF images and cannot be loaded under Mono.)
    /// </summary>
    public class LibraryViewModelCollectionTests
    {
        private class Node
        {
            public string Name;
            public ICollection<Node> ParentCollection;
        }

        [Fact]
        public void Removing_a_node_removes_its_model_and_a_rebuild_reads_the_models_again()
        {
            var models = new List<string> { "Folder", "Unknown", "Device" };
            var collection = new LibraryViewModelCollection<string, Node>(
                () => models,
                (model, parent) => model == "Unknown" ? null : new Node { Name = model, ParentCollection = parent });

            // A model without a node stays in the library but is not shown.
            Assert.Equal(new[] { "Folder", "Device" }, collection.Select(x => x.Name));
            var device = collection.Last();
            Assert.Same(collection, device.ParentCollection);

            Assert.True(device.ParentCollection.Remove(device));
            Assert.Equal(new[] { "Folder", "Unknown" }, models);
            Assert.Single(collection);

            // A node that was added by hand has no model; removing it leaves the library alone.
            var loose = new Node { Name = "Loose" };
            collection.Add(loose);
            Assert.True(collection.Remove(loose));
            Assert.Equal(2, models.Count);

            models = new List<string> { "Other" };
            collection.Reinitialize();
            Assert.Equal("Other", collection.Single().Name);
        }
    }
}
