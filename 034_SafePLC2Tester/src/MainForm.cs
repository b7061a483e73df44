/*
 * Runs batch regression tests of layout files through the SafePLC library from a WinForms window.
 * A project XML lists layout files in the grid. A template run copies each file into a folder
 * named after it beside the project and compiles it there. A compare run does the same into a
 * timestamped folder, then checks the new outputs against the template folder: byte by byte for
 * listed binaries, and as parsed TOC trees for listed TOC files. Every batch calls app.Init before
 * any Open or Compile, and the grid row index keys TestResults, which a double-click reads back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using System.Windows.Forms;
using System.IO;
using System.Reflection;
using System.Xml;
using SafePLC.Core.Commands;
using SafePLCBase.Interfaces;
using SafePLC.Core.Interfaces;
using TocExtractor;

namespace SafePLC2_Tester
    {
    public partial class MainForm : Form
        {
        /// <summary>
        /// Wraps the WPF Application that hosts the library; Open and Compile send library commands
        /// through ICommand.Execute, so they act on the document the library has open and need Init
        /// to have run first.
        /// </summary>
        public class App : System.Windows.Application
        {
            /// <summary>
            /// Set after the first Initialize; it lives as long as the static app instance, so it
            /// spans batches.
            /// </summary>
            private bool initialized;

            public void Init()
                {
                // Starts the vendor library with this WPF Application as host on the first batch
                // only (a second Initialize would merge its dictionaries again), then waits for it
                // to finish rendering. Commands sent before that may not be handled.
                if (!initialized)
                    {
                    SafePLC.SafePlcApi.Current.Initialize(this, null, null);
                    initialized = true;
                    }
                SafePLC.SafePlcApi.Current.WaitForRender();
                System.Windows.Forms.Application.DoEvents();
                }
            /// <summary>
            /// Shows a message and returns for a path that is not an existing file; otherwise the
            /// path is passed as the open command's parameter.
            /// </summary>
            public void Open (string filename)
                {
                if (!File.Exists(filename))
                    {
                    MessageBox.Show("Invalid SafePLC layout file!");
                    return;
                    }
                ((ICommand)Commands.OpenDocumentCommand).Execute(filename);
                }

            /// <summary>
            /// Runs the compile command with an empty argument array on the document opened last.
            /// </summary>
            public void Compile ()
                {
                ((ICommand)Commands.CompileCommand).Execute(new object[] { });
                }

            public void Terminate ()
                {
                }
            }

        /// <summary>
        /// One static App instance serves every run. Init is called at the start of each batch and
        /// starts the library on the first.
        /// </summary>
        private static App app = new App();
        /// <summary>
        /// Parsed project file; loadProject replaces it, and Compare reads its TestProject children
        /// to find which binaries and TOC files belong to each layout.
        /// </summary>
        public XmlDocument Project = new XmlDocument();
        /// <summary>
        /// Per-row compare log keyed by grid row index; Compare resets the entry for its row and
        /// appends lines, and a double-click shows it. Rows.Clear in loadProject does not touch it,
        /// so after a reload, old entries sit under the new rows' indexes.
        /// </summary>
        public Dictionary<int, string> TestResults = new Dictionary<int, string>();

        /// <summary>
        /// Device interface XML that Compare loads from the template folder just before each TOC
        /// comparison; TOCCompare feeds its root element to the class-id map, so it must be loaded
        /// first.
        /// </summary>
        private static XmlDocument SMXDeviceInterface_pmt_xml_org = new XmlDocument();

        public MainForm()
            {
            InitializeComponent();

            // Restores the last project path; MainForm_Load, not the constructor, loads it into
            // the grid.
            SampletextBox.Text = Properties.Settings.Default.SamplePath;
            }

        /// <summary>
        /// Picks a project XML. Whether or not a new file was chosen, the grid is reloaded from the
        /// text box path when that file exists, so cancelling still refreshes the list from disk.
        /// </summary>
        private void SafePLCbutton_Click(object sender, EventArgs e)
            {
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.DefaultExt = "*.xml";
            dlg.Filter = "test Project|*.xml";
            DialogResult result = dlg.ShowDialog();
            if (result == DialogResult.OK && !string.IsNullOrWhiteSpace(dlg.FileName))
                {
                if (File.Exists(dlg.FileName))
                    SampletextBox.Text = dlg.FileName;
                else
                    MessageBox.Show("Invalid File");
                }

            if (File.Exists(SampletextBox.Text))
               loadProject();
            }

        private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
            {
            // Saves the project path so the next start reopens the same project.
            Properties.Settings.Default.SamplePath = SampletextBox.Text;
            Properties.Settings.Default.Save();
            }

        /// <summary>
        /// Fills the grid from the project: only TestProject children named PATH (any case) that
        /// have a File element give a row, and only the file name is kept, so each layout is later
        /// looked up in the project's own folder. An unknown root stops before the grid is cleared,
        /// keeping the old rows while Project already holds the new document.
        /// </summary>
        void loadProject ()
            {
            if (!File.Exists(SampletextBox.Text))
                {
                MessageBox.Show("Project File not found!");
                return;
                }
            Project = new XmlDocument();
            Project.Load(SampletextBox.Text);
            if (Project["TestProject"] == null)
                {
                MessageBox.Show("Invalid Project File!");
                return;
                }
            FilesdataGridView.Rows.Clear();
            foreach (XmlNode item in Project["TestProject"].ChildNodes)
                {
                if (item.Name.ToUpper() != "PATH")
                    continue;
                if (item["File"] == null)
                    continue;
                object[] row = new object[] { Path.GetFileName(item["File"].InnerText) };
                FilesdataGridView.Rows.Add(row);
                }
            }


        /// <summary>
        /// Loads the saved project at startup when the file still exists; a missing file leaves the
        /// grid empty without a message.
        /// </summary>
        private void MainForm_Load(object sender, EventArgs e)
            {
            if (File.Exists(SampletextBox.Text))
                loadProject();
            }


    private Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
        {
        return null;
        }


        private void button1_Click(object sender, EventArgs e)
            {
            // Application.Exit raises FormClosing, which saves the project path before the process
            // ends.
            app.Terminate();
            Application.Exit();
            }

        /// <summary>
        /// Compiles every row into a new timestamped folder and compares each result with its
        /// template, writing Pass or Fail into the Result column.
        /// </summary>
        private void Initbutton_Click(object sender, EventArgs e)
            {
            Initbutton.Enabled = false;

            foreach (DataGridViewRow item in FilesdataGridView.Rows)
                item.Selected = false;
            // Lets the grid repaint the cleared selection before Init, which waits for the library
            // to render.
            Application.DoEvents();
            app.Init();
            // One stamp per batch: the current time in the current culture's format, with slashes
            // and colons turned into dashes so it can be a folder name. Every row of the batch
            // shares it.
            string Datestr = DateTime.Now.ToString().Replace("/", "-").Replace(":", "-");
            foreach (DataGridViewRow item in FilesdataGridView.Rows)
                {
                item.Selected = true;
                Application.DoEvents();
                // With the project at P\proj.xml and row A.x: DocName is P\A.x, filename is A, and
                // path is P\<stamp>\A\A.x.
                string DocName = Path.Combine(Path.GetDirectoryName(SampletextBox.Text), (string)item.Cells[0].Value);
                string filename = Path.GetFileNameWithoutExtension(DocName);
                string path = Path.Combine(Path.GetDirectoryName(SampletextBox.Text), Datestr, filename, Path.GetFileName(DocName));
                if (!File.Exists(DocName))
                    {
                    MessageBox.Show("Invalid SafePLC layout file!");
                    continue;
                    }
                // The copy is what gets opened and compiled, and Compare looks for the outputs in
                // P\<stamp>\A\ rather than next to the source.
                Directory.CreateDirectory(Path.Combine(Path.GetDirectoryName(SampletextBox.Text), Datestr, filename));
                File.Copy(DocName, path, true);

                // Records the library versions used for this run beside the copy.
                string info = "docLibVersion:" + SafePLC.SafePlcApi.Current.docLibVersion + Environment.NewLine +
                              "LibraryVersion:" + SafePLC.SafePlcApi.Current.LibraryVersion + Environment.NewLine;
                File.WriteAllText(Path.Combine(Path.GetDirectoryName(SampletextBox.Text), Datestr, filename, "info.txt"), info);

                app.Open(path);
                app.Compile();
                // Pumps pending messages after the compile command, before Compare reads output
                // files.
                Application.DoEvents();

                if (Compare(DocName, Datestr, item.Index))
                    item.Cells[1].Value = "Pass";
                else
                    item.Cells[1].Value = "Fail";
                item.Selected = false;
                }
            Initbutton.Enabled = true;
            }

    /// <summary>
    /// Compares two streams in 2048-byte chunks: differing read counts or differing bytes within a
    /// chunk give false, and both reads returning zero together give true. Two 3000-byte files read
    /// 2048 and then 952 bytes each before the zero reads end it; a 3000-byte file against a
    /// 2500-byte one fails at the second read, 952 against 452.
    /// </summary>
    static bool FileStreamEquals(Stream stream1, Stream stream2)
        {
        const int bufferSize = 2048;
        byte[] buffer1 = new byte[bufferSize];
        byte[] buffer2 = new byte[bufferSize];
        while (true)
            {
            int count1 = stream1.Read(buffer1, 0, bufferSize);
            int count2 = stream2.Read(buffer2, 0, bufferSize);

            if (count1 != count2)
                return false;

            if (count1 == 0)
                return true;

            if (!Enumerable.SequenceEqual(buffer1.Take(count1), buffer2.Take(count2)))
                return false;
            }
        }

        /// <summary>
        /// Recursive comparison of two TOC trees, returning one message per difference. It reports
        /// entry counts and header counts; when header counts match, each header pair is compared
        /// recursively. A struct count mismatch skips the value check for that entry. Value
        /// mismatches give one Classid message per entry, however many values differ.
        /// </summary>
        private static List<string> TOCHeadCompare (TocHead TOC1, TocHead TOC2)
            {
            List<string> Result = new List<string>();
            // Walks only the entries present on both sides. A count mismatch is reported at
            // every level, the root included.
            if (TOC1.Get_entries.Count != TOC2.Get_entries.Count)
                Result.Add("Different entry count!");
            for (int i = 0; i < TOC1.Get_entries.Count && i < TOC2.Get_entries.Count; i++)
                {
                if (TOC1.Get_entries[i].Get_headers.Count != TOC2.Get_entries[i].Get_headers.Count)
                    Result.Add("Different Header count! at " + TOC1.Get_entries[i].ClassId.ToString());

                else
                    {
                    for (int j = 0; j < TOC1.Get_entries[i].Get_headers.Count; j++)
                        Result.AddRange(TOCHeadCompare(TOC1.Get_entries[i].Get_headers[j], TOC2.Get_entries[i].Get_headers[j]));
                    }

                if (TOC1.Get_entries[i].Get_cstruct.Count != TOC2.Get_entries[i].Get_cstruct.Count)
                    {
                    Result.Add("Different Struct count! at " + TOC1.Get_entries[i].ClassId.ToString());
                    continue;
                    }

                // Collects value mismatches over all structs of this entry, so at most one Classid
                // line is added for it.
                bool pass = true;
                for (int j = 0; j < TOC1.Get_entries[i].Get_cstruct.Count; j++)
                    {
                    // A DataList length mismatch is reported, and the value loop below runs only
                    // over the values present in both lists.
                    if (TOC1.Get_entries[i].Get_cstruct[j].DataList.Count != TOC2.Get_entries[i].Get_cstruct[j].DataList.Count)
                        Result.Add("Different Struct count! at " + TOC1.Get_entries[i].Get_cstruct[j].Name);

                    for (int k = 0; k < TOC1.Get_entries[i].Get_cstruct[j].DataList.Count && k < TOC2.Get_entries[i].Get_cstruct[j].DataList.Count; k++)
                        if (TOC1.Get_entries[i].Get_cstruct[j].DataList[k].Value != TOC2.Get_entries[i].Get_cstruct[j].DataList[k].Value)
                            pass = false;
                    }

                if (!pass)
                    Result.Add("Classid " + string.Format("0x{0:X}", TOC1.Get_entries[i].ClassId) + " not match!");
                }

            return Result;
            }

        /// <summary>
        /// Builds both TOC trees from position 0 of their streams and compares them; pass is false
        /// when any difference message was produced, and an empty list becomes the single line TOC
        /// Identical. The class-id map is rebuilt from the static device interface document on each
        /// call, so Compare must load that document first.
        /// </summary>
        private static List<string> TOCCompare (Stream stream1, Stream stream2, out bool pass)
            {
            pass = true;
            List<string> Result = new List<string>();

            BinaryReader reader1 = new BinaryReader(stream1);
            BinaryReader reader2 = new BinaryReader(stream2);
            ClassIdToClassName.InitializeClassIdToClassNameMap(SMXDeviceInterface_pmt_xml_org.DocumentElement);
            ClassIdToClassName.InitializecHeaderParser();

            TocHead TOCRoot = new TocHead();
            TocHead TOCRoot2 = new TocHead();

            TOCRoot.ReadRecurently(reader1, 0L);
            TOCRoot2.ReadRecurently(reader2, 0L);

            Result.AddRange(TOCHeadCompare(TOCRoot, TOCRoot2));

            if (Result.Count == 0)
                Result.Add("TOC Identical");
            else pass = false;
            return Result;
            }


        /// <summary>
        /// Checks one compiled layout against its template: outputs are read from
        /// P\&lt;stamp&gt;\A\ and templates from P\A\, and the result is false if any listed file
        /// is missing or differs. Messages go to TestResults under the row index and to Result.txt
        /// in the run folder.
        /// </summary>
        private bool Compare(string file, string Datestr, int index)
            {
            string Result = "";
            bool pass = true;
            string filename = Path.GetFileNameWithoutExtension(file);
            string Docname = Path.Combine(Path.GetDirectoryName(SampletextBox.Text), Datestr, filename, Path.GetFileName(file));
            string DocPath = Path.Combine(Path.GetDirectoryName(SampletextBox.Text), Datestr, filename) + Path.DirectorySeparatorChar;
            string SrcDocname = Path.Combine(Path.GetDirectoryName(SampletextBox.Text), filename, Path.GetFileName(file));
            string SrcDocPath = Path.Combine(Path.GetDirectoryName(SampletextBox.Text), filename) + Path.DirectorySeparatorChar;
            // Resetting the row's entry means a second compare of the same row does not keep the
            // previous run's lines.
            if(TestResults.ContainsKey(index))
                TestResults[index] = "";
            else TestResults.Add(index, "");
            // Returns false without writing a log when the project has no TestProject root.
            if (Project["TestProject"] == null)
                {
                Result = "Invalid Project File!";
                MessageBox.Show(Result);
                return false;
                }

            if (!File.Exists(Docname))
                {
                Result = "Compile result is not created to compare!";
                TestResults[index] = Result;
                // These early messages are appended to Result.txt without a line break.
                File.AppendAllText(Path.Combine(Path.GetDirectoryName(SampletextBox.Text), Datestr, filename, "Result.txt"), Result);
                return false;
                }

            if (!File.Exists(SrcDocname))
                {
                Result = "Source Template is not created to compare!";
                TestResults[index] = Result;
                File.AppendAllText(Path.Combine(Path.GetDirectoryName(SampletextBox.Text), Datestr, filename, "Result.txt"), Result);
                return false;
                }

            // Every TestProject child with a File element is checked, not only PATH nodes, and
            // matching is on the file name ignoring case, so several entries naming the same file
            // all run.
            foreach (XmlNode item in Project["TestProject"].ChildNodes)
                {
                if (item["File"] == null)
                    continue;
                if (Path.GetFileName(item["File"].InnerText).ToUpper() != Path.GetFileName(file).ToUpper())
                    continue;
                if(item["Binary"] != null)
                    {
                    // Each child of Binary names a file relative to both the run folder and the
                    // template folder.
                    foreach (XmlNode bin in item["Binary"].ChildNodes)
                        {
                        if (File.Exists(DocPath + bin.InnerText) && File.Exists(SrcDocPath + bin.InnerText))
                            {
                            using (var srcStream1 = new FileStream(DocPath + bin.InnerText, FileMode.Open))
                            using (var srcStream2 = new FileStream(SrcDocPath + bin.InnerText, FileMode.Open))
                                {
                                if (FileStreamEquals(srcStream1, srcStream2))
                                    Result = "Identical : " + bin.InnerText;
                                else
                                    {
                                    Result = "Different : " + bin.InnerText;
                                    pass = false;
                                    }
                                }
                            }
                        else
                            {
                            // When both copies are missing, the template path message is the one
                            // kept, since it is assigned last.
                            pass = false;
                            if (!File.Exists(DocPath + bin.InnerText))
                                Result = "Not Found : " + DocPath + bin.InnerText;
                            if (!File.Exists(SrcDocPath + bin.InnerText))
                                Result = "Not Found : " + SrcDocPath + bin.InnerText;
                            }

                        // Each binary result becomes one line in TestResults and in Result.txt.
                        TestResults[index] = TestResults[index] + Environment.NewLine + Result;
                        File.AppendAllText(DocPath + "Result.txt", Result + Environment.NewLine);
                        }

                    }

                if(item["TOC"] != null)
                    {

                    foreach (XmlNode bin in item["TOC"].ChildNodes)
                        {
                        if (File.Exists(DocPath + bin.InnerText) && File.Exists(SrcDocPath + bin.InnerText))
                            {
                            // The device interface XML comes from the template folder and is named
                            // after the layout (A.xml for A.x); it must load before TOCCompare
                            // builds the class-id map.
                            SMXDeviceInterface_pmt_xml_org.Load(SrcDocPath + filename + ".xml");
                            List<string> TOCResult = new List<string>();

                            byte[] streambyte = File.ReadAllBytes(DocPath + bin.InnerText);
                            byte[] srcstreambyte = File.ReadAllBytes(SrcDocPath + bin.InnerText);
                            // Shifts each buffer left by 500 bytes so the TOC reader, which starts
                            // at position 0, begins at what was byte 500; the last 500 bytes keep
                            // their old contents and the buffer length is unchanged. Each file
                            // must be at least 500 bytes long, or the negative length makes
                            // Array.Copy throw.
                            Array.Copy(streambyte, 500, streambyte, 0, streambyte.Length - 500);
                            Array.Copy(srcstreambyte, 500, srcstreambyte, 0, srcstreambyte.Length - 500);

                            Stream TOC1 = new MemoryStream(streambyte);
                            Stream TOC2 = new MemoryStream(srcstreambyte);

                            bool compResult = true;
                            TOCResult = TOCCompare(TOC1, TOC2, out compResult);

                            if (!compResult)
                                pass = false;

                            // TOC messages go only to Result.txt; TestResults gets TOC lines only
                            // for missing files, so a double-click does not show TOC differences.
                            foreach (string s in TOCResult)
                                File.AppendAllText(DocPath + "Result.txt", s + Environment.NewLine);
                            }
                        else
                            {
                            pass = false;
                            if (!File.Exists(DocPath + bin.InnerText))
                                Result = "Not Found : " + DocPath + bin.InnerText;
                            if (!File.Exists(SrcDocPath + bin.InnerText))
                                Result = "Not Found : " + SrcDocPath + bin.InnerText;

                            TestResults[index] = TestResults[index] + Environment.NewLine + Result;
                            File.AppendAllText(DocPath + "Result.txt", Result + Environment.NewLine);
                            }
                        }
                    }
                }

            return pass;
            }

        /// <summary>
        /// Creates templates for every row after the password dialog: each layout is copied to
        /// P\A\A.x, compiled there and given an info.txt, overwriting any earlier template. A
        /// Cancel result, or an OK with text other than the fixed string, stops before any work.
        /// </summary>
        private void CTbutton_Click(object sender, EventArgs e)
            {
            PassForm pass = new PassForm();
            pass.ShowDialog(this);
            if (pass.DialogResult == DialogResult.Cancel)
                return;
            if (pass.DialogResult == DialogResult.OK)
                if (pass.PasstextBox.Text != "PASSWORD_PLACEHOLDER")
                    {
                    MessageBox.Show("Invalid Password!");
                    return;
                    }
            CTbutton.Enabled = false;
            foreach (DataGridViewRow item in FilesdataGridView.Rows)
                item.Selected = false;
            Application.DoEvents();
            app.Init();

            foreach (DataGridViewRow item in FilesdataGridView.Rows)
                {
                item.Selected = true;
                Application.DoEvents();
                string DocName = Path.Combine(Path.GetDirectoryName(SampletextBox.Text), (string)item.Cells[0].Value);
                string filename = Path.GetFileNameWithoutExtension(DocName);
                string path = Path.Combine(Path.GetDirectoryName(SampletextBox.Text), filename, Path.GetFileName(DocName));
                if (!File.Exists(DocName))
                    {
                    MessageBox.Show("Invalid SafePLC layout file!");
                    continue;
                    }
                Directory.CreateDirectory(Path.Combine(Path.GetDirectoryName(SampletextBox.Text), filename));
                File.Copy(DocName, path, true);

                string info = "docLibVersion:" + SafePLC.SafePlcApi.Current.docLibVersion + Environment.NewLine +
                              "LibraryVersion:" + SafePLC.SafePlcApi.Current.LibraryVersion + Environment.NewLine;
                File.WriteAllText(Path.Combine(Path.GetDirectoryName(SampletextBox.Text), filename, "info.txt"), info);

                app.Open(path);
                app.Compile();
                item.Selected = false;
                Application.DoEvents();
                }
            CTbutton.Enabled = true;
            MessageBox.Show("Create Template Done!");
            }

        /// <summary>
        /// Same as the Create Template button but only for the rows selected in the grid, without
        /// clearing the selection first.
        /// </summary>
        private void CreateTemplatetoolStripMenuItem_Click(object sender, EventArgs e)
            {
            PassForm pass = new PassForm();
            pass.ShowDialog(this);
            if (pass.DialogResult == DialogResult.Cancel)
                return;
            if (pass.DialogResult == DialogResult.OK)
                if (pass.PasstextBox.Text != "PASSWORD_PLACEHOLDER")
                    {
                    MessageBox.Show("Invalid Password!");
                    return;
                    }

            CTbutton.Enabled = false;
            app.Init();
            foreach (DataGridViewRow item in FilesdataGridView.SelectedRows)
                {
                Application.DoEvents();
                string DocName = Path.Combine(Path.GetDirectoryName(SampletextBox.Text), (string)item.Cells[0].Value);
                string filename = Path.GetFileNameWithoutExtension(DocName);
                string path = Path.Combine(Path.GetDirectoryName(SampletextBox.Text), filename, Path.GetFileName(DocName));
                if (!File.Exists(DocName))
                    {
                    MessageBox.Show("Invalid SafePLC layout file!");
                    continue;
                    }
                Directory.CreateDirectory(Path.Combine(Path.GetDirectoryName(SampletextBox.Text), filename));
                File.Copy(DocName, path, true);

                string info = "docLibVersion:" + SafePLC.SafePlcApi.Current.docLibVersion + Environment.NewLine +
                              "LibraryVersion:" + SafePLC.SafePlcApi.Current.LibraryVersion + Environment.NewLine;
                File.WriteAllText(Path.Combine(Path.GetDirectoryName(SampletextBox.Text), filename, "info.txt"), info);

                app.Open(path);
                app.Compile();
                item.Selected = false;
                Application.DoEvents();
                }
            CTbutton.Enabled = true;
            MessageBox.Show("Create Template Done!");
            }

        /// <summary>
        /// Compile/Compare for the selected rows only, sharing one timestamp folder for the batch;
        /// unlike the button, it reports completion with a message.
        /// </summary>
        private void CompiletoolStripMenuItem_Click(object sender, EventArgs e)
            {
            Initbutton.Enabled = false;

            app.Init();
            string Datestr = DateTime.Now.ToString().Replace("/", "-").Replace(":", "-");
            foreach (DataGridViewRow item in FilesdataGridView.SelectedRows)
                {
                string DocName = Path.Combine(Path.GetDirectoryName(SampletextBox.Text), (string)item.Cells[0].Value);
                string filename = Path.GetFileNameWithoutExtension(DocName);
                string path = Path.Combine(Path.GetDirectoryName(SampletextBox.Text), Datestr, filename, Path.GetFileName(DocName));
                if (!File.Exists(DocName))
                    {
                    MessageBox.Show("Invalid SafePLC layout file!");
                    continue;
                    }
                Directory.CreateDirectory(Path.Combine(Path.GetDirectoryName(SampletextBox.Text), Datestr, filename));
                File.Copy(DocName, path, true);

                string info = "docLibVersion:" + SafePLC.SafePlcApi.Current.docLibVersion + Environment.NewLine +
                              "LibraryVersion:" + SafePLC.SafePlcApi.Current.LibraryVersion + Environment.NewLine;
                File.WriteAllText(Path.Combine(Path.GetDirectoryName(SampletextBox.Text), Datestr, filename, "info.txt"), info);

                app.Open(path);
                app.Compile();
                Application.DoEvents();

                if (Compare(DocName, Datestr, item.Index))
                    item.Cells[1].Value = "Pass";
                else
                    item.Cells[1].Value = "Fail";
                item.Selected = false;
                }
            Initbutton.Enabled = true;

            
            MessageBox.Show("Compile/Compare Done!");
            }

        /// <summary>
        /// Shows the compare log of the double-clicked row when one with text exists; header clicks
        /// give row index -1, which is never a key.
        /// </summary>
        private void FilesdataGridView_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
            {
            if (TestResults.ContainsKey(e.RowIndex) && !string.IsNullOrWhiteSpace(TestResults[e.RowIndex]))
                MessageBox.Show(TestResults[e.RowIndex]);
            }
        }
    }
