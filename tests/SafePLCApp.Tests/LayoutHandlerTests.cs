using System.IO;
using System.Linq;
using DevExpress.Xpf.Docking;
using SafePLC;
using SafePLCApp.Core;
using Xunit;

namespace SafePLCApp.Tests
{
    // The main window's dock layout: LayoutHandler.Init when the window is made, the user layout
    // loaded when it is shown, saved when it closes; a missing or broken file gives the default.
    public class LayoutHandlerTests
    {
        // In the user data folder, which the core session points at a temporary one.
        private static string NormalLayoutFile => Path.Combine(AppInfo.Paths.LayoutDir, "normal_layout_1.xml");

        // The window's panes and its schemes (document) group; a new window each start. Under the
        // WPF stand-in items have no names, so the layout file keys them by place: the schemes
        // group, which LayoutHandler takes out while it loads, comes last.
        private class Window
        {
            public readonly DockLayoutManager Manager = new DockLayoutManager();
            public readonly LayoutPanel Browser = new LayoutPanel();
            public readonly LayoutPanel Messages = new LayoutPanel();
            public readonly DocumentGroup Schemes = new DocumentGroup();

            public Window()
            {
                // LayoutHandler reads the core's device-interface mode and warns through its dialogs.
                AppSession.Main.ToString();
                var root = new LayoutGroup();
                root.Add(Browser);
                root.Add(Messages);
                root.Add(Schemes);
                Schemes.Add(new DocumentPanel());
                Manager.LayoutRoot = root;
                LayoutHandler.Init(Manager);
            }
        }

        [Fact]
        public void LayoutSavedOnCloseIsRestoredAtTheNextStart()
        {
            var first = new Window();
            first.Messages.Closed = true;
            LayoutHandler.SaveUserNormalLayoutToFile(first.Manager);
            Assert.True(File.Exists(NormalLayoutFile));

            var next = new Window();
            DocumentPanel openDocument = (DocumentPanel)next.Schemes.Items.Single();
            LayoutHandler.LoadUserNormalLayout(next.Manager, null, false);

            Assert.True(next.Messages.Closed);
            Assert.False(next.Browser.Closed);
            // The open documents stay: the window's own schemes group takes the restored one's place.
            Assert.Same(next.Schemes, next.Manager.LayoutRoot.Items.Last());
            Assert.Same(openDocument, next.Schemes.Items.Single());
        }

        [Fact]
        public void MissingOrBrokenLayoutFileGivesTheDefaultLayout()
        {
            var window = new Window();
            AppSession.Dialog.Messages.Clear();
            File.Delete(NormalLayoutFile);
            window.Messages.Closed = true;
            LayoutHandler.LoadUserNormalLayout(window.Manager, null, false);
            Assert.False(window.Messages.Closed);
            Assert.Empty(AppSession.Dialog.Messages);

            File.WriteAllText(NormalLayoutFile, "<DockLayout><Root>");
            window.Messages.Closed = true;
            LayoutHandler.LoadUserNormalLayout(window.Manager, null, false);
            Assert.False(window.Messages.Closed);
            Assert.Same(window.Schemes, window.Manager.LayoutRoot.Items.Last());
            Assert.Equal("IDS_Layout_Corrupted_Reset", AppSession.Dialog.Messages.Single());
        }
    }
}
