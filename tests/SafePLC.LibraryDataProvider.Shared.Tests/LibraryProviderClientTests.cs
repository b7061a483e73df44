using System.IO;
using System.Linq;
using System.Text;
using LibraryProviderAccessInterface;
using SafePLC.LibraryDataProvider.Shared.Client;
using SafePLC.LibraryDataProvider.Shared.Connection;
using SafePLC.LibraryDataProvider.Tests;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SafePLC.LibraryDataProvider.Shared.Tests
{
    public class LibraryProviderClientTests
    {
        [Fact]
        public void Client_lists_reads_creates_saves_and_updates_the_revision_over_the_server()
        {
            string folder = TestLibrary.Create();
            using (new ServerProcess())
            {
                var client = new LibraryProviderClient();

                Assert.True(client.Register("test", folder));
                Assert.Contains("Main/Devices/DEV1/def_dev1.xml", client.GetLibraryStructure());
                Assert.Contains("Encoder pair 1", client.GetStringData("Combinations/EC1/def_ec1.xml"));
                Assert.Equal(File.ReadAllBytes(Path.Combine(folder, "library_structure.xml")), client.GetBinaryData("library_structure.xml"));
                Assert.Equal(File.GetLastWriteTime(Path.Combine(folder, "library_structure.xml")),
                    client.GetFileLastModifiedTime("library_structure.xml"));

                Assert.True(client.CreateFile("Devices/DEV1/text.xml", "<text/>"));
                Assert.True(client.CreateFile("Devices/DEV1/bytes.xml", Encoding.UTF8.GetBytes("<bytes/>")));
                Assert.True(client.CopyFile("Combinations/EC1/def_ec1.xml", "Devices/DEV1/copy.xml"));
                Assert.True(client.CreateDirectory("Devices/DEV2/"));
                Assert.True(client.SaveLibrary());
                Assert.True(client.UpdateLibraryRevision());

                Assert.Equal("<text/>", File.ReadAllText(Path.Combine(folder, "Devices", "DEV1", "text.xml")));
                Assert.Equal("<bytes/>", client.GetStringData("Main/Devices/DEV1/bytes.xml"));
                Assert.Contains("Main/Devices/DEV1/copy.xml", client.GetLibraryStructure());
                Assert.Contains("Main/Devices/DEV2/", client.GetLibraryStructure());
                Assert.Single(File.ReadAllLines(Path.Combine(folder, "library.splib.rev")));
            }
        }

        [Fact]
        public void Failed_request_gives_an_error_code_and_the_server_goes_on_serving()
        {
            using (var server = new ServerProcess())
            {
                var client = new LibraryProviderClient();

                var error = Assert.Throws<HttpException>(() => client.Register("", "/no/such/library"));
                Assert.Equal(500, error.StatusCode);
                Assert.EndsWith("ErrorUnknown", error.Error);

                Assert.True(client.Register("", TestLibrary.Create()));
                Assert.Throws<HttpException>(() => client.GetStringData("Devices/missing.xml"));
                Assert.Equal(8, client.GetLibraryStructure().Length);
                Assert.False(server.HasExited);
            }
        }

        [Fact]
        public void Request_without_a_type_gets_the_unexpected_message_code_and_the_server_goes_on()
        {
            using (new ServerProcess())
            {
                var communication = new Communication(new ZmqConnection(new ZmqSettings()));

                var error = Assert.Throws<HttpException>(() => communication.SendAndReceive(new Request()));
                Assert.EndsWith("ErrorUnexpectedMessage", error.Error);
                Assert.True(new LibraryProviderClient().Register("", TestLibrary.Create()));
            }
        }
    }
}
