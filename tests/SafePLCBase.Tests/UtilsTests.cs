using System;
using System.IO;
using System.Linq;
using System.Text;
using SafePLCBase.Core.Utilities;
using Xunit;

namespace SafePLCBase.Tests
{
    public class UtilsTests
    {
        [Fact]
        public void StreamIsCopiedFromItsStartIntoANewFolder()
        {
            var dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            var target = Path.Combine(dir, "sub", "lib.splib");
            var source = new MemoryStream(Encoding.ASCII.GetBytes("library"));
            // The copy must still start at the stream's beginning, not at position 3.
            source.Position = 3;
            try
            {
                // The missing "sub" folder is created by the copy.
                Utils.CopyStreamToFile(source, target);
                Assert.Equal("library", File.ReadAllText(target));
                // Copying onto an existing file throws rather than overwriting it.
                Assert.Throws<IOException>(() => Utils.CopyStreamToFile(new MemoryStream(), target));
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void EnumValuesComeInDeclarationOrder()
        {
            Assert.Equal(new[] { LibraryFileExtension.splib, LibraryFileExtension.xml, LibraryFileExtension.zip, LibraryFileExtension.Pak,
                    LibraryFileExtension.Cfg, LibraryFileExtension.sfl, LibraryFileExtension.slp },
                Utils.GetValuesOfEnum<LibraryFileExtension>().ToArray());
            // int is no enum. ToList forces the enumeration, in case the check runs lazily.
            Assert.Throws<ArgumentException>(() => Utils.GetValuesOfEnum<int>().ToList());
        }
    }
}
