/*
 * Holds helpers around exporting configuration to an IDE. They cover a save dialog for choosing an
 * XML target, finding running Visual Studio automation (DTE) objects through the COM Running
 * Object Table, recursive directory removal, and conversion between XmlNode and XElement. The
 * command is enabled only while the library provider has a library system. GetRunningObjectTable
 * feeds GetIDEInstances, which filters by ProgID prefix, and attachToExistingDte picks one of the
 * results.
 */
using System.IO;
using SafePLC.MVVM.ViewModel;
using System;
using System.Runtime.InteropServices;
using EnvDTE;
using System.Collections;
using System.Xml;
using SafePLC.MVVM.ViewModel.Document;
using System.Xml.Linq;

namespace SafePLC.Core.Commands
{
    class ExportTwinCATCommand : BaseCommand
    {
        /// <summary>
        /// The bind context from ole32 is needed to ask a moniker for its display name.
        /// </summary>
        [DllImport("ole32.dll")]
        private static extern int CreateBindCtx(int reserved, out UCOMIBindCtx ppbc);

        /// <summary>
        /// The Running Object Table is where running COM servers register their monikers.
        /// </summary>
        [DllImport("ole32.dll")]
        private static extern int GetRunningObjectTable(int reserved, out UCOMIRunningObjectTable prot);

        /// <summary>
        /// Describes a name of slave devices and XML type created by SMXT.dll library
        /// </summary>
        public struct LORRITOR_Import
        {
            public string id;
            public string VendorId;
            public string ProductCode;
            public string RevisionNo;
            public bool Master;
            public XmlNode Module;

            /// <summary>
            /// Copies each argument into the matching field: device identity strings, a master flag
            /// and the module's XML node.
            /// </summary>
            public LORRITOR_Import(string _id, string _VendorId, string _ProductCode, string _RevisionNo, bool _Master, XmlNode _Module)
            {
                id = _id;
                VendorId = _VendorId;
                ProductCode = _ProductCode;
                RevisionNo = _RevisionNo;
                Master = _Master;
                Module = _Module;
            }
        };

        public override bool CanExecute(object parameter)
        {
            if (!base.CanExecute(parameter))
                return false;

            // The command stays disabled until a library system is loaded.
            if (SafePlcApi.Current.LibraryProvider.LibrarySystem == null)
                return false;

            return true;
        }

        protected override bool OnExecute(object parameter)
        {

            return ExportTwinCAT();
        }

        /// <summary>
        /// Creates dialog window and gets path to file, where user wants to save current configuration XML file
        /// </summary>
        protected string ShowFileDialog()
        {
            string defaultPath = "";
            string proposedName = "";

            // Starts in the recent-files default document folder. A folder that no longer exists
            // falls back to an empty initial directory, leaving the choice to the dialog.
            defaultPath = AppInfo.SettingFile.RecentFilesSettings.DefaultDocumentPath;
            if (!Directory.Exists(defaultPath))
                defaultPath = "";

            string filter = "XML Files|*.xml";

            var saveDialog = new Microsoft.Win32.SaveFileDialog()
            {
                Title = LocalizationMgr.GetString("IDS_Export_Patch"),
                Filter = filter,
                InitialDirectory = defaultPath,
                FileName = proposedName,                    //proposed name
            };

            // A false result means the user cancelled, and null tells the caller that no target
            // file was chosen.
            if (!saveDialog.ShowDialog().Value)
                return null;
            return saveDialog.FileName;
        }

        public static Hashtable GetRunningObjectTable()
        {
            // Maps each moniker's display name to its running object. A later entry with the same
            // name overwrites the earlier one.
            Hashtable result = new Hashtable();

            int numFetched;

            UCOMIRunningObjectTable runningObjectTable;
            UCOMIEnumMoniker monikerEnumerator;
            UCOMIMoniker[] monikers = new UCOMIMoniker[1];

            GetRunningObjectTable(0, out runningObjectTable);
            runningObjectTable.EnumRunning(out monikerEnumerator);
            monikerEnumerator.Reset();

            // Next returns 0 (S_OK) while it fetches a moniker into the single-slot array. Any
            // other result ends the enumeration.
            while (monikerEnumerator.Next(1, monikers, out numFetched) == 0)
            {
                UCOMIBindCtx ctx;
                // A fresh bind context is created for each moniker and is used only to read its
                // display name.
                CreateBindCtx(0, out ctx);

                string runningObjectName;
                monikers[0].GetDisplayName(ctx, null, out runningObjectName);

                object runningObjectVal;
                runningObjectTable.GetObject(monikers[0], out runningObjectVal);
                result[runningObjectName] = runningObjectVal;
            }

            return result;
        }

        public static Hashtable GetIDEInstances(bool openSolutionsOnly, string progId)
        {
            Hashtable hashtable = GetRunningObjectTable();
            Hashtable ides = new Hashtable();
            IDictionaryEnumerator enumerator = hashtable.GetEnumerator();
            while (enumerator.MoveNext())
            {
                string key = (string)enumerator.Key;

                // add matching IDE objects to Hashtable
                if (key.StartsWith("!" + progId))
                {
                    DTE dte = enumerator.Value as DTE;
                    if (dte != null)
                    {
                        // open solutions only?
                        if (openSolutionsOnly)
                        {
                            // Any exception while querying the solution leaves that instance out
                            // instead of aborting the scan.
                            try
                            {
                                // add only when the IDE has an open solution
                                if (dte.Solution.FullName != string.Empty)
                                    ides[key] = dte;
                            }

                            catch
                            {
                            }
                        }

                        // just add DTE instance
                        else
                            ides[key] = dte;
                    }
                }
            }
            return ides;
        }

        public EnvDTE.DTE attachToExistingDte()
        {
            //ten fragment kodu wyszukuje wszystkie powiązane pozycje w DTE
            EnvDTE.DTE sourceDTE = null;
            // Passing false takes every matching IDE, whether or not it has an open solution. The
            // loop keeps the last instance the enumerator yields. Hashtable order is undefined, so
            // with several IDEs running the choice is arbitrary, and the result is null when none
            // is running.
            var dtes = GetIDEInstances(false, "VisualStudio.DTE.");
            IDictionaryEnumerator enumerator = dtes.GetEnumerator();
            while (enumerator.MoveNext())
            {
                sourceDTE = enumerator.Value as EnvDTE.DTE;
            }
            return sourceDTE;
        }

        /// <summary>
        /// Works depth-first. Files are set to Normal so read-only ones can be deleted, subfolders
        /// are removed recursively, and then the now-empty folder is deleted non-recursively.
        /// </summary>
        public static void DeleteDirectory(string target_dir)
        {
            string[] files = System.IO.Directory.GetFiles(target_dir);
            string[] dirs = System.IO.Directory.GetDirectories(target_dir);

            foreach (var file in files)
            {

                File.SetAttributes(file, FileAttributes.Normal);
                File.Delete(file);
            }

            foreach (string dir in dirs)
            {
                DeleteDirectory(dir);
            }

            try
            {
                System.IO.Directory.Delete(target_dir, false);
            }
            catch (Exception)
            {
                // After a failed delete, the Windows Forms message queue is pumped once before a
                // single retry. An exception from the retry propagates to the caller.
                try
                {
                    System.Windows.Forms.Application.DoEvents();
                }
                catch (Exception)
                { }
                System.IO.Directory.Delete(target_dir, false);
            }
        }

        public XElement ToXElement(XmlNode node)
        {
            // Writes the DOM node into a new XDocument through its writer and returns the root,
            // giving the LINQ to XML form of the node.
            XDocument xDoc = new XDocument();
            using (XmlWriter xmlWriter = xDoc.CreateWriter())
                node.WriteTo(xmlWriter);
            return xDoc.Root;
        }

        public XmlNode ToXmlNode(XElement element)
        {
            using (XmlReader xmlReader = element.CreateReader())
            {
                // Loads the whole element into a new XmlDocument and returns that document, so the
                // result is a document node rather than an element node.
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.Load(xmlReader);
                return xmlDoc;
            }
        }

        private bool ExportTwinCAT()
        {
            return true;
        }
    }
}
