using System;
using System.IO;
using System.Linq;
using UserManagementAPI;
using UserManagementService;
using Xunit;

namespace UserManagementService.Tests
{
    public class SampleUserManagementServiceTests : IDisposable
    {
        /// <summary>
        /// The database file next to the test assembly is shared by all tests. Its original bytes
        /// are saved here and written back in Dispose.
        /// </summary>
        readonly string _database = Path.Combine(Path.GetDirectoryName(typeof(SampleUserManagementService).Assembly.Location), "userdatabase.xml");
        readonly byte[] _original;

        public SampleUserManagementServiceTests()
        {
            _original = File.ReadAllBytes(_database);
        }

        public void Dispose() => File.WriteAllBytes(_database, _original);

        [Fact]
        public void UsersAndTheirGroupRightsAreRead()
        {
            var service = new SampleUserManagementService();
            // A freshly built service already has "engineer" as current user.
            Assert.Equal("engineer", service.CurrentUser.Name);
            var engineer = service.GetUserList().Single(u => u.Name == "engineer");
            var group = service.GetGroupList().Single(g => g.Name == engineer.GroupName);
            Assert.True(group.CanRead);
            Assert.True(group.CanWrite);
            Assert.False(group.CanLink);
        }

        [Fact]
        public void AnUnreadableDatabaseLeavesTheServiceWithoutAUser()
        {
            // Unreadable content leaves no current user and an empty list instead of throwing.
            File.WriteAllText(_database, "not a user database");
            var service = new SampleUserManagementService();
            Assert.Null(service.CurrentUser);
            Assert.Empty(service.GetUserList());
        }

        [Fact]
        public void PasswordChangesOnlyWithTheRightOldPasswordAndTheUserIsLoggedInAgain()
        {
            var service = new SampleUserManagementService();
            UserDefinition changed = null;
            service.UserChanged += (s, e) => changed = e.NewUser;

            // A wrong old password raises no UserChanged event and leaves the file byte-for-byte
            // unchanged.
            service.ChangePassword("engineer", "wrong", "secret9");
            Assert.Null(changed);
            Assert.Equal(_original, File.ReadAllBytes(_database));

            service.ChangePassword("engineer", "engineer", "secret9");
            Assert.Equal("secret9", changed.Password);
            // After a change the new user object becomes the current user.
            Assert.Same(changed, service.CurrentUser);
            // The rewritten file no longer starts with '<', so it is not stored as plain XML, yet
            // a new service still reads it.
            Assert.NotEqual((byte)'<', File.ReadAllBytes(_database)[0]);

            var reopened = new SampleUserManagementService();
            Assert.Equal(new[] { "engineer", "secret9" },
                reopened.GetUserList().Where(u => u.Name == "engineer").Select(u => new[] { u.Name, u.Password }).Single());
            // The user last logged in on this PC is logged in again at start.
            reopened.LoadLastLoggedInUser();
            Assert.Equal("engineer", reopened.CurrentUser.Name);
        }
    }
}
