using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Serialization;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Docking;
using DevExpress.Xpf.Ribbon;
using Ionic.Zip;
using Prism.Events;
using Prism.Ioc;
using Prism.Regions;
using SafePLC.Common.Gui.Interactions;
using SafePLC.Common.Logger.Interfaces;
using SafePLCApp.Tests;
using SafePmt.Application;
using SafePmt.Application.Application;
using SafePmt.Application.SafePlcAdapter.PubSubEvents;
using SafePmt.Application.Views.Ribbon;
using SafePmt.Model;
using SafePmt.Model.Helpers;

/// <summary>
/// SafePMT2 started once per test run as a user starts it, "SafePmt.Application.exe test.pmt2": its Main
/// (so the program is the process's entry assembly, which the core's settings read), then its App with the
/// module catalog, on one thread that stands for the program's UI thread. The test-time WPF stand-in loads
/// no XAML, so what the shell's XAML does is done here: the ribbon's page category and the main window's
/// regions. The user's side: the file dialogs and questions (the queued answers of <see cref="User"/>), and
/// the connection setup that a device's first activation shows, which the user closes. The messages view's errors are kept in <see cref="Errors"/>.
/// </summary>
internal class ShellSession : App
{
    [DllImport("__Internal")]
    private static extern int mono_runtime_set_main_args(int argc, string[] argv);

    /// <summary>
    /// The folder of the test's projects, named relative to the working folder (the test's output folder) as a
    /// user types it; emptied when the program starts.
    /// </summary>
    public static readonly string Dir = "shell-projects";

    public static readonly User User = new User();

    public static readonly List<string> Errors = new List<string>();

    private static readonly BlockingCollection<Action> UiWork = new BlockingCollection<Action>();

    private static readonly Lazy<ShellSession> Session = new Lazy<ShellSession>(Start);

    static ShellSession()
    {
        new Thread(() => { foreach (var work in UiWork.GetConsumingEnumerable()) work(); }) { IsBackground = true }.Start();
    }

    public static ShellSession Current => Session.Value;

    public IContainerProvider Services => Container;

    /// <summary>The window's title when the started program shows its window.</summary>
    public string TitleAtStart { get; private set; }

    /// <summary>A project of one PSC element (see PmtPackage) under a master element, its field shown in a folder "Safety".</summary>
    public static string WriteProject(string name, ushort entryClassId = 0x7020)
    {
        string dir = Path.Combine(Dir, name);
        Directory.CreateDirectory(dir);
        string path = PmtPackage.Write(dir, entryClassId);
        var serializer = new XmlSerializer(typeof(PmtData));
        using (var zip = ZipFile.Read(path))
        {
            PmtData data;
            using (var meta = zip["PMTMetaDataView.xml"].OpenReader())
                data = (PmtData)serializer.Deserialize(meta);
            PmtExportableSheet sheet = data.ExportableSheets[0];
            sheet.LogicalElements[0].Id = Guid.NewGuid().ToString();
            sheet.LogicalElements[0].ExportableProperties[0].PMTOffsetTable.Name = "Limit";
            sheet.LogicalElements.Add(new PmtExportableLogicalElement(sheet.NodeId, Guid.NewGuid().ToString(), "Master", new List<PmtExportableProperty>()));
            zip.UpdateEntry("PMTMetaDataView.xml", Encoding.Unicode.GetBytes(data.PmtToString()));
            zip.UpdateEntry("ExportTreeView.xml", "<Tree><TreeView><Code><AddNode To=\"Root\" DisplayName=\"Safety\">Safety</AddNode>"
                + "<AddParameter To=\"Safety\">Limit</AddParameter></Code></TreeView><Normalization><Variables /><Definitions /></Normalization></Tree>");
            zip.Save();
        }
        return path;
    }

    /// <summary>Runs on the program's UI thread, once the program has started; an exception there is thrown here.</summary>
    public static void Run(Action action)
    {
        ExceptionDispatchInfo error = null;
        using (var done = new ManualResetEventSlim())
        {
            UiWork.Add(() =>
            {
                try
                {
                    Session.Value.ToString();
                    action();
                }
                catch (Exception e) { error = ExceptionDispatchInfo.Capture(e); }
                finally { done.Set(); }
            });
            done.Wait();
        }
        error?.Throw();
    }

    private static ShellSession Start()
    {
        // The core's user data folder is a temporary one (AppSession).
        AppSession.DataDir.ToString();
        if (Directory.Exists(Dir))
            Directory.Delete(Dir, true);
        var closeSetup = new System.Windows.Forms.Timer { Interval = 200 };
        closeSetup.Tick += (s, e) =>
        {
            foreach (var dialog in System.Windows.Forms.Application.OpenForms.Cast<System.Windows.Forms.Form>().Where(f => f.Modal).ToList())
                dialog.Close();
        };
        closeSetup.Start();

        string[] saved = Environment.GetCommandLineArgs();
        string[] args = { "SafePmt.Application.exe", WriteProject("start") };
        mono_runtime_set_main_args(args.Length, args);
        try
        {
            AppDomain.CurrentDomain.ExecuteAssembly(typeof(App).Assembly.Location);
            var app = new ShellSession();
            app.OnStartup(null);
            app.TitleAtStart = app.Container.Resolve<ApplicationInfoViewModel>().Title;
            return app;
        }
        finally
        {
            mono_runtime_set_main_args(saved.Length, saved);
        }
    }

    protected override Window CreateShell()
    {
        Window shell = base.CreateShell();
        // The ribbon's page category, as RibbonView.xaml makes it.
        Container.Resolve<RibbonView>().DefaultPageCategory = new RibbonDefaultPageCategory();
        var documents = new DocumentGroup();
        new DockLayoutManager { LayoutRoot = new LayoutGroup() }.LayoutRoot.Add(documents);
        // The regions, as the region manager makes them from the controls that the window's XAML names.
        var regions = Container.Resolve<IRegionManager>().Regions;
        var adapters = Container.Resolve<RegionAdapterMappings>();
        foreach (var region in new Dictionary<string, FrameworkElement> { { "RibbonRegion", new ContentControl() },
            { "BrowserRegion", new ContentControl() }, { "MessagesRegion", new ContentControl() }, { "DocumentRegion", documents } })
            regions.Add(adapters.GetMapping(region.Value.GetType()).Initialize(region.Value, region.Key));
        return shell;
    }

    protected override void OnInitialized()
    {
        ContainerLocator.Current.RegisterInstance(typeof(IInteractionHandler), User);
        Container.Resolve<IEventAggregator>().GetEvent<LogEvent>().Subscribe(log =>
        {
            if (log.Level == LogLevels.Error)
                Errors.Add(log.Message);
        }, true);
        base.OnInitialized();
    }

    /// <summary>
    /// The ribbon button of a command, by the title it shows first, or by the title of its group (the
    /// Compile button retitles itself).
    /// </summary>
    public BarItem Button(string title)
    {
        return Container.Resolve<RibbonView>().DefaultPageCategory.Pages.SelectMany(p => p.Groups)
            .SelectMany(g => (string)g.Caption == title ? g.Items : g.Items.Where(i => (string)i.Content == title)).Single();
    }
}

/// <summary>The user's side of the file dialogs and questions: the queued paths, the set answer.</summary>
internal class User : IInteractionHandler
{
    public readonly Queue<string> Paths = new Queue<string>();
    public ResultOptions Answer = ResultOptions.No;
    public int Asked;

    public string GetFilePath(GetFilePathReason reason, IEnumerable<FileFilter> filters, string fileName) => Paths.Dequeue();
    public ResultOptions ShowWarningConfirmationMessage(string title, string message) { Asked++; return Answer; }

    public bool ShowDialog(DialogWindowDescriptor dialogWindowDescriptor, IDialogControl content) => throw new NotSupportedException();
    public void ShowMessage(string title, string message) => throw new NotSupportedException();
    public bool ShowEnquiry(string title, string question) => throw new NotSupportedException();
    public string GetFilePath(GetFilePathReason reason) => throw new NotSupportedException();
    public ResultOptions PerformRequest(IRequestData data) => throw new NotSupportedException();
}
