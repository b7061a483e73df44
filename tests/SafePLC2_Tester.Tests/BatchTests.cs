using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using SafePLC2_Tester;
using Xunit;

/// <summary>
/// Runs the tester's Compile/Compare batch over test projects of the test's own making: a template
/// folder per layout, and the outputs that the double compiler writes beside the run's copy.
/// </summary>
public class BatchTests : IDisposable
{
    /// <summary>
    /// The form's fields and handlers used here are private and reached by reflection.
    /// </summary>
    const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;
    /// <summary>
    /// Each test instance has its own temporary folder, which Dispose deletes.
    /// </summary>
    readonly string dir = Path.Combine(Path.GetTempPath(), "tester-" + Guid.NewGuid().ToString("N"));
    readonly Dictionary<string, byte[][]> runOutputs = new Dictionary<string, byte[][]>();
    readonly MainForm form = new MainForm();

    public BatchTests()
    {
        Directory.CreateDirectory(dir);
        // The compiler is replaced. For each layout it writes the outputs registered under the
        // layout's name, beside the layout's copy.
        SafePLC.Core.Commands.Commands.Compiler = layout => WriteOutputs(layout, runOutputs[Path.GetFileNameWithoutExtension(layout)]);
    }

    public void Dispose()
    {
        form.Dispose();
        Directory.Delete(dir, true);
    }

    /// <summary>A TOC output: the 500-byte prefix, then a head with one PSC entry (class 0x7020).</summary>
    static byte[] Toc(byte speed)
    {
        // Only the first data byte varies, so Toc(10) and Toc(11) differ in one byte of the PSC
        // entry.
        var head = new TocImage.Head { ClassId = 0x1000 };
        head.Entries.Add(new TocImage.Entry { ClassId = 0x7020, ElementSize = 4, Count = 1, Data = new byte[] { speed, 0, 20, 0 } });
        return new byte[500].Concat(TocImage.Build(head)).ToArray();
    }

    static void WriteOutputs(string layout, byte[][] outputs)
    {
        string folder = Path.GetDirectoryName(layout);
        // A null first output leaves out.bin unwritten, so the output is missing.
        if (outputs[0] != null)
            File.WriteAllBytes(Path.Combine(folder, "out.bin"), outputs[0]);
        File.WriteAllBytes(Path.Combine(folder, "out.toc"), outputs[1]);
        // Each compile also leaves a <layout>.xml beside its outputs.
        File.WriteAllText(Path.Combine(folder, Path.GetFileNameWithoutExtension(layout) + ".xml"), "<PMT />");
    }

    void Layout(string name, byte[][] template, byte[][] run)
    {
        File.WriteAllText(Path.Combine(dir, name + ".lay"), name);
        // With no template, no template folder exists, so there is nothing to compare against.
        if (template != null)
        {
            Directory.CreateDirectory(Path.Combine(dir, name));
            File.WriteAllText(Path.Combine(dir, name, name + ".lay"), name);
            WriteOutputs(Path.Combine(dir, name, name + ".lay"), template);
        }
        // The key is the file name without extension, as the compiler stub looks it up.
        runOutputs[name] = run;
    }

    string[] RunBatch(params string[] files)
    {
        string project = Path.Combine(dir, "project.xml");
        // Every file becomes one Path entry that names out.bin as binary and out.toc as TOC.
        File.WriteAllText(project, "<TestProject>" + string.Concat(files.Select(f =>
            "<Path><File>" + f + "</File><Binary><Name>out.bin</Name></Binary><TOC><Name>out.toc</Name></TOC></Path>")) + "</TestProject>");
        ((TextBox)typeof(MainForm).GetField("SampletextBox", Private).GetValue(form)).Text = project;
        typeof(MainForm).GetMethod("loadProject", Private).Invoke(form, null);
        // Loading the project and then clicking Init runs the batch.
        typeof(MainForm).GetMethod("Initbutton_Click", Private).Invoke(form, new object[] { null, EventArgs.Empty });
        var grid = (DataGridView)typeof(MainForm).GetField("FilesdataGridView", Private).GetValue(form);
        // Each row is read as "file result".
        return grid.Rows.Cast<DataGridViewRow>().Select(r => r.Cells[0].Value + " " + r.Cells[1].Value).ToArray();
    }

    string ResultTxt(string name) =>
        File.ReadAllText(Directory.GetFiles(dir, "Result.txt", SearchOption.AllDirectories).Single(f => Path.GetFileName(Path.GetDirectoryName(f)) == name));

    [Fact]
    public void BatchMarksRowsPassOrFailByTheirOutputs()
    {
        Layout("A", new[] { new byte[] { 1, 2, 3 }, Toc(10) }, new[] { new byte[] { 1, 2, 4 }, Toc(10) });
        Layout("B", new[] { new byte[] { 1, 2, 3 }, Toc(10) }, new[] { new byte[] { 1, 2, 3 }, Toc(10) });

        // The batch runs twice. The assert on InitializeCalls shows that only the first run
        // initializes the API.
        RunBatch("Layouts/A.lay", "B.lay");
        string[] rows = RunBatch("Layouts/A.lay", "B.lay");

        // The row for "Layouts/A.lay" shows only the file name.
        Assert.Equal(new[] { "A.lay Fail", "B.lay Pass" }, rows);
        Assert.Contains("Different : out.bin", form.TestResults[0]);
        Assert.Contains("Identical : out.bin", form.TestResults[1]);
        Assert.Contains("TOC Identical", ResultTxt("B"));
        Assert.Equal(1, SafePLC.SafePlcApi.Current.InitializeCalls);
    }

    [Fact]
    public void ChangedTocValueFailsTheRow()
    {
        Layout("C", new[] { new byte[] { 1 }, Toc(10) }, new[] { new byte[] { 1 }, Toc(11) });

        Assert.Equal(new[] { "C.lay Fail" }, RunBatch("C.lay"));
        Assert.Contains("Classid 0x7020 not match!", ResultTxt("C"));
    }

    [Fact]
    public void TocWithFewerEntriesFailsTheRow()
    {
        var head = new TocImage.Head { ClassId = 0x1000 };
        head.Entries.Add(new TocImage.Entry { ClassId = 0x7020, ElementSize = 4, Count = 1, Data = new byte[] { 10, 0, 20, 0 } });
        head.Entries.Add(new TocImage.Entry { ClassId = 0x7020, ElementSize = 4, Count = 1, Data = new byte[] { 30, 0, 40, 0 } });
        // The run's TOC has two entries, but the template's has one.
        Layout("F", new[] { new byte[] { 1 }, Toc(10) }, new[] { new byte[] { 1 }, new byte[500].Concat(TocImage.Build(head)).ToArray() });

        Assert.Equal(new[] { "F.lay Fail" }, RunBatch("F.lay"));
        Assert.Contains("Different entry count!", ResultTxt("F"));
    }

    [Fact]
    public void MissingTemplateOrOutputFailsTheRow()
    {
        Layout("D", null, new[] { new byte[] { 1 }, Toc(10) });
        // E's run writes no out.bin.
        Layout("E", new[] { new byte[] { 1 }, Toc(10) }, new[] { null, Toc(10) });

        Assert.Equal(new[] { "D.lay Fail", "E.lay Fail" }, RunBatch("D.lay", "E.lay"));
        Assert.Equal("Source Template is not created to compare!", form.TestResults[0]);
        Assert.Contains("Not Found : ", form.TestResults[1]);
    }
}
