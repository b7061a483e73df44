/*
 * Saves and restores the docking layout of the main window, either from a default snapshot held in
 * memory or from per-mode XML files in the layout directory. Init must run first: it excludes
 * panel captions from serialization and takes the snapshot that resets fall back to. Every load
 * goes through LoadLayout, which keeps the live document group across the restore, applies device
 * interface tweaks and, when the user file is missing or unreadable, resets to the snapshot. Saves
 * pick the normal or device interface file by the current mode unless a specific variant is
 * called.
 */
using DevExpress.Xpf.Core.Serialization;
using DevExpress.Xpf.Docking;
using DevExpress.Xpf.Ribbon;
using SafePLC;
using SafePLC.AppInfo;
using System;
using System.IO;
using System.Linq;

namespace SafePLCApp.Core
{
    public static class LayoutHandler
    {
        #region Private Members

        /// <summary>
        /// Snapshot of the layout taken by SaveDefaultLayout; it is null until Init or
        /// SaveDefaultLayout runs, and until then ResetLayout does nothing.
        /// </summary>
        private static Stream _currentDefaultLayoutStream;

        private static bool IsDevIntMode
        {
            get { return SafePlcApi.Current.Main.IsDeviceInterfaceMode; }
        }

        private static string UserNormalLayoutName
        {
            get { return "normal_layout_1.xml"; }
        }

        private static string UserDevIntLayoutName
        {
            get { return "dev_int_layout_1.xml"; }
        }

        private static string UserExportLayoutName
        {
            get { return "export_layout_1.xml"; }
        }
        #endregion Private Members

        #region Public Methods

        /// <summary>
        /// Init layout settings
        /// </summary>
        public static void Init(DockLayoutManager dockMgr)
        {
            // Captions are left out of saved and restored layouts, so restoring a file never
            // overwrites panel titles set by the application; because this runs before the
            // snapshot is taken, the default layout omits them too.
            dockMgr.AddHandler(DXSerializer.AllowPropertyEvent,
                               new AllowPropertyEventHandler((sender, args) =>
                               {
                                   if (args.DependencyProperty == BaseLayoutItem.CaptionProperty)
                                   {
                                       args.Allow = false;
                                   }
                               }));
            SaveDefaultLayout(dockMgr);
        }

        /// <summary>
        /// Save current layout as the default layout
        /// </summary>
        public static void SaveDefaultLayout(DockLayoutManager dockMgr)
        {
            // Each call replaces the snapshot with a fresh stream, and the previous stream is no
            // longer referenced here.
            _currentDefaultLayoutStream = new MemoryStream();
            dockMgr.SaveLayoutToStream(_currentDefaultLayoutStream);
            // Rewound so the snapshot reads from its start; LoadLayoutFromStream rewinds again
            // before each restore, so repeated resets reuse the same stream.
            _currentDefaultLayoutStream.Seek(0, SeekOrigin.Begin);
        }

        /// <summary>
        /// Reset our docking layout to the default layout kept in memory.
        /// </summary>
        public static void ResetLayout(DockLayoutManager dockMgr, RibbonControl rc)
        {
            LoadLayout(dockMgr, rc, defaultLayout: true, selectRibbonPage: false, filename: null);
        }

        /// <summary>
        /// Loads the appropriate user layout based by current app mode.
        /// </summary>
        public static void LoadUserLayout(DockLayoutManager dockMgr, RibbonControl rc, bool selectRibbonPage)
        {
            LoadLayout(dockMgr, rc, false, selectRibbonPage,
                IsDevIntMode ? UserDevIntLayoutName : UserNormalLayoutName);
        }

        /// <summary>
        /// Loads the normal app mode user layout.
        /// </summary>
        public static void LoadUserNormalLayout(DockLayoutManager dockMgr, RibbonControl rc, bool selectRibbonPage)
        {
            LoadLayout(dockMgr, rc, false, selectRibbonPage, UserNormalLayoutName);
        }

        /// <summary>
        /// Loads the device interface app mode user layout.
        /// </summary>
        public static void LoadUserDevIntLayout(DockLayoutManager dockMgr, RibbonControl rc, bool selectRibbonPage)
        {
            LoadLayout(dockMgr, rc, false, selectRibbonPage, UserDevIntLayoutName);
        }

        public static void SaveUserLayoutToFile(DockLayoutManager dockMgr)
        {
            SaveLayoutToFile(dockMgr, IsDevIntMode ? UserDevIntLayoutName : UserNormalLayoutName);
        }

        public static void SaveUserNormalLayoutToFile(DockLayoutManager dockMgr)
        {
            SaveLayoutToFile(dockMgr, UserNormalLayoutName);
        }

        public static void SaveUserDevIntLayoutToFile(DockLayoutManager dockMgr)
        {
            SaveLayoutToFile(dockMgr, UserDevIntLayoutName);
        }

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Load layout for startup
        /// </summary>
        private static void LoadLayout(DockLayoutManager dockMgr, RibbonControl rc, bool defaultLayout, bool selectRibbonPage, string filename)
        {
            // Without a snapshot there is nothing to reset to, so a default load is a no-op.
            if (defaultLayout && _currentDefaultLayoutStream == null)
            {
                return;
            }

            if (rc != null && selectRibbonPage)
            {
                var ribbonPageCategory = rc.Categories.FirstOrDefault();
                // A page is selected only when a first category with at least one page exists;
                // otherwise the ribbon selection is left alone.
                if (ribbonPageCategory != null && ribbonPageCategory.Pages.FirstOrDefault() != null)
                {
                    rc.SelectedPage = rc.Categories.First().Pages.First();
                    // For the normal user layout the first page whose Name contains Home is
                    // chosen; First requires such a page to exist in the first category.
                    if (filename == UserNormalLayoutName)
                    {
                        rc.SelectedPage = rc.Categories.First().Pages.First(obj => obj.Name.Contains("Home"));
                    }
                }
            }

            // The first DocumentGroup holds the open schemes; it is detached before the restore
            // and its position remembered, so the restore cannot replace or discard the live
            // group.
            var schemesGroup = GetSchemesGroup(dockMgr);
            var schemesIndex = 0;
            LayoutGroup schemesParent = null;
            if (schemesGroup != null)
            {
                schemesParent = schemesGroup.Parent;
                schemesIndex = schemesGroup.Parent.Items.IndexOf(schemesGroup);
                schemesGroup.Parent.Remove(schemesGroup);
            }

            string error;
            bool restored = defaultLayout ? LoadLayoutFromStream(dockMgr, _currentDefaultLayoutStream, out error) :
                                            LoadLayoutFromFile(dockMgr, filename, out error);

            // Device interface tweaks apply to the default layout and to a failed user load, but
            // not to a user file that restored, which keeps the user's own arrangement.
            if (IsDevIntMode && (!restored || defaultLayout))
            {
                CustomizeDevIntLayout(dockMgr);
            }

            // On failure the detached group is put back at its old index before resetting to the
            // snapshot. The warning appears only when an exception set error; a user file that
            // simply does not exist resets silently.
            if (!restored)
            {
                if (schemesGroup != null && schemesParent != null)
                {
                    schemesParent.Insert(schemesIndex, schemesGroup);
                }

                ResetLayout(dockMgr, rc);

                if (!string.IsNullOrEmpty(error))
                {
                    SafePlcApi.Current.SimpleDialogProvider.ShowWarning("IDS_Layout_Corrupted_Reset", true);
                }
                return;
            }

            // After a successful restore the layout contains its own DocumentGroup; it is swapped
            // for the detached original at the same index, e.g. if the restored group sits at
            // index 1 of its parent, the original goes to index 1.
            var newSchemesGroup = GetSchemesGroup(dockMgr);
            if (newSchemesGroup != null)
            {
                var parent = newSchemesGroup.Parent;
                var index = parent.Items.IndexOf(newSchemesGroup);

                parent.Remove(newSchemesGroup);

                if (schemesGroup != null)
                    parent.Insert(index, schemesGroup);
            }

            DockLayoutManagerExtension.Update(dockMgr);
        }

        /// <summary>
        /// Load layout from stream
        /// </summary>
        private static bool LoadLayoutFromStream(DockLayoutManager dockMgr, Stream stream, out string error)
        {
            // Returns false with an empty error when there is no snapshot, and false with the
            // exception message when restoring throws.
            error = "";
            try
            {
                if (stream == null)
                {
                    return false;
                }
                stream.Seek(0, SeekOrigin.Begin);
                dockMgr.RestoreLayoutFromStream(stream);
                return true;
            }
            catch (Exception e)
            {
                error = e.Message;
                return false;
            }
        }

        /// <summary>
        /// Returns false with an empty error when the directory or file is missing, which
        /// LoadLayout treats as a silent reset.
        /// </summary>
        private static bool LoadLayoutFromFile(DockLayoutManager dockMgr, string filename, out string error)
        {
            error = "";
            var dir = Paths.LayoutDir;
            var filepath = Path.Combine(dir, filename);
            try
            {
                if (Directory.Exists(dir) && File.Exists(filepath))
                {
                    dockMgr.RestoreLayoutFromXml(filepath);
                    return true;
                }
                return false;
            }
            catch (Exception e)
            {
                // The snapshot is restored here right away, before LoadLayout runs its own reset;
                // without a snapshot the user only gets an error box.
                error = e.Message;
                // restore default layout in memory
                if (_currentDefaultLayoutStream != null)
                {
                    _currentDefaultLayoutStream.Seek(0, SeekOrigin.Begin);
                    dockMgr.RestoreLayoutFromStream(_currentDefaultLayoutStream);
                }
                else
                {
                    SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox(
                        @"User layout is corrupted and also you don't have saved default layout in memory so it cannot be restored!",
                        @"Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                }
                return false;
            }
        }

        private static void SaveLayoutToFile(DockLayoutManager dockMgr, string filename)
        {
            var dir = Paths.LayoutDir;
            var filepath = Path.Combine(dir, filename);
            // The directory is created on demand, so saving works before it exists.
            if (!Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }
            dockMgr.SaveLayoutToXml(filepath);
        }

        /// <summary>
        /// Returns the first DocumentGroup among all items of the manager, or null when there is
        /// none.
        /// </summary>
        private static DocumentGroup GetSchemesGroup(DockLayoutManager dockMgr)
        {
            var items = dockMgr.GetItems();
            foreach (var item in items)
            {
                if (item is DocumentGroup)
                {
                    return item as DocumentGroup;
                }
            }
            return null;
        }

        /// <summary>
        /// Customize default layout to some defined layout we want
        /// </summary>
        private static void CustomizeDevIntLayout(DockLayoutManager dockMgr)
        {
            var paneLibrary = dockMgr.FindName("paneLibrary") as LayoutPanel;
            var paneProperties = dockMgr.FindName("paneProperties") as LayoutPanel;
            // Both panels are looked up by name and nothing changes if either is missing;
            // otherwise both are set to auto-hide on the right side and then hidden.
            if (paneLibrary != null && paneProperties != null)
            {
                AutoHideGroup.SetAutoHideType(paneLibrary, AutoHideType.Right);
                AutoHideGroup.SetAutoHideType(paneProperties, AutoHideType.Right);

                dockMgr.DockController.Hide(paneLibrary);
                dockMgr.DockController.Hide(paneProperties);
            }
        }
        #endregion Private Methods
    }
}
