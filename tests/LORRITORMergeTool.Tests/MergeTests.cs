using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.Linq;
using Xunit;

namespace LORRITORMergeTool.Tests
{
    public class MergeTests
    {
        const BindingFlags Any = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;

        // One device whose slot names the class, one module without and one with a Crc32.
        static string Esi(string device, string cls, string crc)
        {
            return "<?xml version=\"1.0\"?>\n<EtherCATInfo>\n\t<Descriptions>\n\t\t<Devices>\n\t\t\t<Device>\n\t\t\t\t<Name>" + device
                + "</Name>\n\t\t\t\t<Slots>\n\t\t\t\t\t<Slot>\n\t\t\t\t\t\t<ModuleClass>\n\t\t\t\t\t\t\t<Class>" + cls + "</Class>\n\t\t\t\t\t\t</ModuleClass>\n\t\t\t\t\t</Slot>\n\t\t\t\t</Slots>\n\t\t\t</Device>\n\t\t</Devices>\n\t\t<Modules>\n"
                + "\t\t\t<Module>\n\t\t\t\t<Type ModuleIdent=\"#x0001\" ModuleClass=\"" + cls + "\">Plain</Type>\n\t\t\t\t<Name>Plain " + cls + "</Name>\n\t\t\t</Module>\n"
                + "\t\t\t<Module Crc32=\"" + crc + "\">\n\t\t\t\t<Type ModuleIdent=\"#x6202\" ModuleClass=\"" + cls + "\">Safe</Type>\n\t\t\t\t<Name>Safe " + cls + "</Name>\n\t\t\t</Module>\n"
                + "\t\t</Modules>\n\t</Descriptions>\n</EtherCATInfo>\n";
        }

        // A folder of its own keeps the file dialogs quick to list
        static readonly string Dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "merge-" + Guid.NewGuid().ToString("N"))).FullName;

        static string Write(string name, string text)
        {
            string path = Path.Combine(Dir, Guid.NewGuid().ToString("N") + "-" + name);
            File.WriteAllText(path, text);
            return path;
        }

        static object Get(object o, string name) { return o.GetType().GetProperty(name, Any).GetValue(o); }

        static object Call(object o, string name, params object[] args) { return o.GetType().GetMethod(name, Any).Invoke(o, args); }

        static object LoadModel(string template, params string[] more)
        {
            Type modelType = typeof(LORRITORForm).Assembly.GetType("LORRITORMergeTool.LORRITORModel");
            object model = Activator.CreateInstance(modelType, Any, null, new object[] { template, "a.xml", "EtherCATInfo" }, null);
            foreach (string file in more)
            {
                Call(model, "loadLORRITORTemplate", file, Path.GetFileName(file), "EtherCATInfo", false);
            }
            return model;
        }

        static System.Collections.Generic.IEnumerable<Control> All(Control c)
        {
            foreach (Control child in c.Controls)
            {
                yield return child;
                foreach (Control grandChild in All(child)) yield return grandChild;
            }
        }

        /// <summary>Clicks a button handler of the form, answers its file dialog with the file given and
        /// each message with OK; returns the number of messages shown.</summary>
        static int Click(LORRITORForm form, string handler, string file)
        {
            int messages = 0;
            bool inFolder = false;
            Timer answer = new Timer { Interval = 100 };
            answer.Tick += (s, e) =>
            {
                Form open = Application.OpenForms.Cast<Form>().LastOrDefault(f => f != form);
                if (open == null) return;
                // A file dialog has a box to type the name in; a message has none
                ComboBox name = All(open).OfType<ComboBox>().FirstOrDefault(c => c.DropDownStyle == ComboBoxStyle.DropDown);
                if (name == null)
                {
                    messages++;
                    open.DialogResult = DialogResult.OK;
                    return;
                }
                // The dialog may start in a folder that is gone: the file's folder is opened first
                // (a save dialog takes the whole path, and would take a folder as the file name)
                name.Text = inFolder || ((Button)open.AcceptButton).Text == "Save" ? file : Path.GetDirectoryName(file);
                inFolder = true;
                ((Button)open.AcceptButton).PerformClick();
            };
            answer.Start();
            try { Call(form, handler, form, EventArgs.Empty); }
            finally { answer.Dispose(); }
            return messages;
        }

        [Fact]
        public void BrokenFilesAreRefusedWithAMessageAndTheLoadedTemplateStaysInUse()
        {
            string template = Write("a.xml", Esi("Drive A", "A", "#x11111111")), good = Write("d.xml", Esi("Drive D", "D", "#x44444444"));
            using (LORRITORForm form = new LORRITORForm(null))
            {
                Assert.Equal(0, Click(form, "loadLORRITORButton_Click", template));
                Assert.Equal(1, Click(form, "loadLORRITORButton_Click", Write("b.xml", Esi("Drive B", "B", "#x22222222").Substring(0, 200))));
                Assert.Equal(1, Click(form, "loadLORRITORModules_Click", Write("c.xml", Esi("Drive C", "C", "#x33333333").Substring(0, 300))));
                Assert.Equal(0, Click(form, "loadLORRITORModules_Click", good));
                TreeView loaded = (TreeView)typeof(LORRITORForm).GetField("allModulesTreeView", Any).GetValue(form);
                Assert.Equal(new[] { Path.GetFileName(template), Path.GetFileName(good) }, loaded.Nodes.Cast<TreeNode>().Select(n => n.Text).ToArray());
            }
        }

        [Fact]
        public void AFileThatCannotBeOpenedIsRefusedWithAMessage()
        {
            string template = Write("a.xml", Esi("Drive A", "A", "#x11111111")), locked = Write("b.xml", Esi("Drive B", "B", "#x22222222"));
            using (LORRITORForm form = new LORRITORForm(null))
            using (new FileStream(locked, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
            {
                Assert.Equal(1, Click(form, "loadLORRITORButton_Click", locked));
                Assert.Equal(0, Click(form, "loadLORRITORButton_Click", template));
                Assert.Equal(1, Click(form, "loadLORRITORModules_Click", locked));
            }
        }

        [Fact]
        public void MergeRenumbersDuplicateIdentAndKeepsXmlWellFormed()
        {
            object model = LoadModel(Write("a.xml", Esi("Drive A", "A", "#x11111111")), Write("b.xml", Esi("Drive B", "B", "#x22222222")));
            using (LORRITORForm form = new LORRITORForm(null))
            {
                typeof(LORRITORForm).GetField("LORRITORModel", Any).SetValue(form, model);
                TreeView chosen = (TreeView)typeof(LORRITORForm).GetField("selectedModulesTreeView", Any).GetValue(form);
                var groups = (System.Collections.Generic.List<TreeNode>)Get(model, "ModulesGroups");
                foreach (TreeNode group in groups)
                {
                    chosen.Nodes.Add(new TreeNode(group.Nodes[0].Text) { Tag = group.Nodes[0].Tag });
                }

                Call(form, "updateModuleIdentAndCRC");
                Call(form, "updateDevices");

                XElement renumbered = XElement.Parse((string)Get(chosen.Nodes[1].Tag, "ModuleContent"));
                Assert.Equal("#x6203", renumbered.Element("Type").Attribute("ModuleIdent").Value);
                Assert.NotEqual("#x22222222", renumbered.Attribute("Crc32").Value);
                Assert.Equal("#x6202", XElement.Parse((string)Get(chosen.Nodes[0].Tag, "ModuleContent")).Element("Type").Attribute("ModuleIdent").Value);
                // The slot of the added module's class joins the template's device.
                Assert.Equal(new[] { "A", "B" }, ((XElement)Get(model, "Devices")).Descendants("Class").Select(c => c.Value).ToArray());
            }
        }

        [Fact]
        public void ATemplateModuleChosenAgainIsSavedWithANewIdent()
        {
            string template = Write("a.xml", Esi("Drive A", "A", "#x11111111")), saved = Path.Combine(Dir, Guid.NewGuid().ToString("N") + "-out.xml");
            using (LORRITORForm form = new LORRITORForm(null))
            {
                Click(form, "loadLORRITORButton_Click", template);
                TreeView loaded = (TreeView)typeof(LORRITORForm).GetField("allModulesTreeView", Any).GetValue(form);
                ((System.Collections.Generic.List<TreeNode>)typeof(LORRITORForm).GetField("selectedNodes", Any).GetValue(form)).Add(loaded.Nodes[0].Nodes[0]);
                Call(form, "addButton_Click", form, EventArgs.Empty);
                Assert.Equal(1, Click(form, "saveESIbutton_Click", saved));
            }
            Assert.Equal(new[] { "#x6202", "#x6203" }, XElement.Load(saved).Descendants("Module").Where(m => m.Attribute("Crc32") != null)
                .Select(m => m.Element("Type").Attribute("ModuleIdent").Value).ToArray());
        }

        [Fact]
        public void ModulesWithoutCrcAreKeptAsTemplateTextOnly()
        {
            object model = LoadModel(Write("a.xml", Esi("Drive A", "A", "#x11111111")));
            var groups = (System.Collections.Generic.List<TreeNode>)Get(model, "ModulesGroups");
            Assert.Equal(new[] { "Safe A" }, groups.Single().Nodes.Cast<TreeNode>().Select(n => n.Text).ToArray());
            Assert.Contains("Plain A", (string)Get(model, "BeforeModules"));
            Assert.DoesNotContain("Safe A", (string)Get(model, "BeforeModules"));
        }

        [Fact]
        public void Crc32HasNoReflectionAndNoFinalXor()
        {
            // Polynomial 0x04C11DB7 from 0 without final XOR: the complement of the POSIX check value 0x765E7680.
            Assert.Equal("#x89A1897F", typeof(LORRITORForm).Assembly.GetType("LORRITORMergeTool.Crc32").GetMethod("calculateCRC32", Any).Invoke(null, new object[] { "123456789" }));
        }
    }
}
