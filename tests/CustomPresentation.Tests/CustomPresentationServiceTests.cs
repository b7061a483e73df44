using System;
using System.IO;
using System.Linq;
using CustomPresentation.Core.Implementations;
using Xunit;

namespace CustomPresentation.Tests
{
    public class CustomPresentationServiceTests
    {
        [Fact]
        public void ListsTheXamlFilesOfEachSubfolder()
        {
            // A unique temporary folder keeps parallel or repeated runs apart. It is deleted in
            // finally.
            var root = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(Path.Combine(root, "Axis"));
            Directory.CreateDirectory(Path.Combine(root, "Views"));
            File.WriteAllText(Path.Combine(root, "Top.xaml"), "");
            File.WriteAllText(Path.Combine(root, "Axis", "Speed.xaml"), "");
            // Only .xaml files inside subfolders are listed. Top.xaml at the root and notes.txt
            // are not.
            File.WriteAllText(Path.Combine(root, "Axis", "notes.txt"), "");
            File.WriteAllText(Path.Combine(root, "Views", "IDS_Device_Information.xaml"), "");
            var service = new CustomPresentationService();
            try
            {
                // Outside a WPF application the merge into the application resources fails, after
                // the list is filled.
                Assert.ThrowsAny<Exception>(() => service.LoadCustomPresentations(root));
                // Sorted by name, so the expected folder list follows the file order: Views for
                // IDS_Device_Information, then Axis for Speed.
                var list = service.GetCustomPresentations().OrderBy(p => p.Name).ToList();
                Assert.Equal(new[] { "IDS_Device_Information", "Speed" }, list.Select(p => p.Name));
                Assert.Equal(new[] { "Views", "Axis" }, list.Select(p => p.AssociatedObjectName));
            }
            finally
            {
                Directory.Delete(root, true);
            }
        }

        [Fact]
        public void MissingFolderIsRefused()
        {
            var service = new CustomPresentationService();
            // A missing folder throws before anything is listed.
            Assert.Throws<DirectoryNotFoundException>(() => service.LoadCustomPresentations(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())));
            Assert.Empty(service.GetCustomPresentations());
        }
    }
}
