/*
 * Saves, restores and resets the docking layout. A snapshot taken at Init is kept in memory as the
 * default layout. User layouts are stored as XML files in the layout directory, one for normal
 * mode and one for device interface mode. Each load detaches the live document group first and
 * puts it back into the restored layout in place of the restored one, so open documents survive a
 * restore. A failed user load falls back to the in-memory default. Init must run first, or a reset
 * does nothing.
 */
using DevExpress.Xpf.Core.Serialization;
using DevExpress.Xpf.Docking;
using DevExpress.Xpf.Ribbon;
using SafePLC;
using System;
using System.IO;
using System.Linq;
using System.Windows;

namespace SafePLCApp.Core
{
    public static class LayoutHandler
    {
        /// <summary>
        /// Null until SaveDefaultLayout runs. Each save replaces it with a new stream, and every
        /// restore rewinds it first so it can be read again.
        /// </summary>
        static Stream _currentDefaultLayoutStream;

        /// <summary>
        /// Read from the API on every access, so the file chosen by the mode-dependent methods
        /// follows the current mode.
        /// </summary>
        private static bool IsDevIntMode
        {
            get
            {
                return SafePlcApi.Current.Main.IsDeviceInterfaceMode;
            }
        }

        private static string UserNormalLayoutName
        {
            get
            {
                return "normal_layout_1.xml";
            }
        }

        private static string UserDevIntLayoutName
        {
            get
            {
                return "dev_int_layout_1.xml";
            }
        }

        private static string UserExportLayoutName
        {
            get
            {
                return "export_layout_1.xml";
            }
        }

        public static void Init(DockLayoutManager dockMgr)
        {
            // Excludes captions from saving and restoring, so restored panels keep the captions
            // currently in effect instead of those stored in the layout.
            dockMgr.AddHandler(DXSerializer.AllowPropertyEvent, new AllowPropertyEventHandler((sender, args) =>
            {
                if (args.DependencyProperty == BaseLayoutItem.CaptionProperty) args.Allow = false;
            }));

            // The snapshot is taken after the handler is attached, so it also omits captions.
            SaveDefaultLayout(dockMgr);
        }

        public static void SaveDefaultLayout(DockLayoutManager dockMgr)
        {
            _currentDefaultLayoutStream = new MemoryStream();
            dockMgr.SaveLayoutToStream(_currentDefaultLayoutStream);
            // Rewound after writing so a later restore can read from the start.
            _currentDefaultLayoutStream.Seek(0, SeekOrigin.Begin);
        }

        public static void ResetLayout(DockLayoutManager dockMgr, RibbonControl rc)
        {
            // Passes no file name and never changes the ribbon page. The in-memory snapshot is the
            // only source.
            LoadLayout(dockMgr, rc, true, false, null);
        }

        public static void LoadUserLayout(DockLayoutManager dockMgr, RibbonControl rc, bool selectRibbonPage)
        {
            LoadLayout(dockMgr, rc, false, selectRibbonPage, IsDevIntMode ? UserDevIntLayoutName : UserNormalLayoutName);
        }

        public static void LoadUserNormalLayout(DockLayoutManager dockMgr, RibbonControl rc, bool selectRibbonPage)
        {
            LoadLayout(dockMgr, rc, false, selectRibbonPage, UserNormalLayoutName);
        }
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

        private static void LoadLayout(DockLayoutManager dockMgr, RibbonControl rc, bool defaultLayout, bool selectRibbonPage, string filename)
        {
            // A reset before Init has produced a snapshot returns without touching the layout.
            if (defaultLayout && _currentDefaultLayoutStream == null) return;

            string error;
            // Selects the first page of the first category, but only when both exist.
            if (rc != null && selectRibbonPage)
            {
                var rpc = rc.Categories.FirstOrDefault();
                var rp = rpc != null ? rpc.Pages.FirstOrDefault() : null;
                if (rp != null)
                {
                    rc.SelectedPage = rc.Categories.First().Pages.First();
                }
            }

            // The live document group is removed before restoring, with its parent and index
            // remembered, so the restore cannot replace it.
            var schemesGroup = GetSchemesGroup(dockMgr);
            var posInParent = 0;
            LayoutGroup parent = null;
            if (schemesGroup != null)
            {
                parent = schemesGroup.Parent;
                posInParent = schemesGroup.Parent.Items.IndexOf(schemesGroup);
                schemesGroup.Parent.Remove(schemesGroup);
            }

            var loaded = defaultLayout ? LoadLayoutFromStream(dockMgr, _currentDefaultLayoutStream, out error) : LoadLayoutFromFile(dockMgr, filename, out error);

            // Device interface tweaks are applied after a default restore or any failed load. A
            // successfully loaded user file is left as the user saved it.
            if (IsDevIntMode && (!loaded || defaultLayout))
            {
                CustomizeDevIntLayout(dockMgr);
            }


            // On failure, the detached group goes back to its old position. A failed user load
            // then resets to the default; that call re-detaches the same group and cannot recurse
            // again. The warning appears only when an exception message was recorded. A missing
            // file leaves the message empty, so it resets silently.
            if (!loaded)
            {
                if (schemesGroup != null && parent != null)
                    parent.Insert(posInParent, schemesGroup);

                if (!defaultLayout)
                    ResetLayout(dockMgr, rc);
                if (!string.IsNullOrEmpty(error))
                    SafePlcApi.Current.SimpleDialogProvider.ShowWarning("IDS_Layout_Corrupted_Reset", true);
            }
            else
            {
                // On success, the restored document group is removed and the live group is
                // inserted at its index. If the restored layout has no document group, the live
                // one is appended to the root instead.
                var newSchemesGroup = GetSchemesGroup(dockMgr);
                if (newSchemesGroup != null)
                {
                    LayoutGroup parent2 = newSchemesGroup.Parent;
                    int pos2 = parent2.Items.IndexOf(newSchemesGroup);
                    parent2.Remove(newSchemesGroup);

                    if (schemesGroup != null)
                        parent2.Insert(pos2, schemesGroup);
                }
                else if (schemesGroup != null && dockMgr.LayoutRoot != null)
                {
                    dockMgr.LayoutRoot.Add(schemesGroup);
                }

                DockLayoutManagerExtension.Update(dockMgr);
            }
        }

        /// <summary>
        /// A null stream returns false with an empty message, so callers show no warning for it.
        /// Any restore exception is reported through the message.
        /// </summary>
        static bool LoadLayoutFromStream(DockLayoutManager dockMgr, Stream stream, out string error)
        {
            error = "";
            try
            {

                if (stream == null) return false;
                stream.Seek(0, SeekOrigin.Begin);
                dockMgr.RestoreLayoutFromStream(stream);
                return true;
            }
            catch (Exception ex)
            {
                error = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Returns false with an empty message when the directory or file is missing. On an
        /// exception it restores the default snapshot directly, or shows an error box if there is
        /// none, and still returns false.
        /// </summary>
        static bool LoadLayoutFromFile(DockLayoutManager dockMgr, string filename, out string error)
        {
            error = "";
            var layoutDir = AppInfo.Paths.LayoutDir;
            var fullFilename = Path.Combine(layoutDir, filename);
            try
            {
                if (Directory.Exists(layoutDir) && File.Exists(fullFilename))
                {
                    dockMgr.RestoreLayoutFromXml(fullFilename);
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                error = ex.Message;
                if (_currentDefaultLayoutStream != null)
                {
                    _currentDefaultLayoutStream.Seek(0, SeekOrigin.Begin);
                    dockMgr.RestoreLayoutFromStream(_currentDefaultLayoutStream);
                }
                else
                    SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox("User layout is corrupted and also you don't have saved default layout in memory so it cannot be restored!",
                    "Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
                return false;
            }
        }

        /// <summary>
        /// Creates the layout directory if needed. Exceptions from writing the XML are not caught
        /// here.
        /// </summary>
        static void SaveLayoutToFile(DockLayoutManager dockMgr, string filename)
        {
            var layoutDir = AppInfo.Paths.LayoutDir;
            var fullFilename = Path.Combine(layoutDir, filename);
            if (!Directory.Exists(layoutDir))
            {
                Directory.CreateDirectory(layoutDir);
            }

            dockMgr.SaveLayoutToXml(fullFilename);
        }

        /// <summary>
        /// Returns the first DocumentGroup in the manager's item order, or null if there is none.
        /// </summary>
        static DocumentGroup GetSchemesGroup(DockLayoutManager dockMgr)
        {
            foreach (var item in dockMgr.GetItems())
            {
                if (item is DocumentGroup) return item as DocumentGroup;
            }

            return null;
        }

        /// <summary>
        /// Acts only when both named panes are found. It sets them to auto-hide at the top edge and
        /// then hides them.
        /// </summary>
        static void CustomizeDevIntLayout(DockLayoutManager dockMgr)
        {
            var paneLibrary = dockMgr.FindName("paneLibrary") as LayoutPanel;
            var paneProperties = dockMgr.FindName("paneProperties") as LayoutPanel;
            if (paneLibrary != null && paneProperties != null)
            {
                AutoHideGroup.SetAutoHideType(paneLibrary, AutoHideType.Top);
                AutoHideGroup.SetAutoHideType(paneProperties, AutoHideType.Top);

                dockMgr.DockController.Hide(paneLibrary);
                dockMgr.DockController.Hide(paneProperties);
            }
        }
    }
}
