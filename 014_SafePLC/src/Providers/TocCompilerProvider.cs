/*
 * Prepares a compilation environment and compiles a project file into TOC output. The constructor
 * finds the Release output directory of a SafePLC2\SafePLC.csproj located above the executing
 * assembly, copies its Library and Resources folders next to the assembly, creates a CompilerApp,
 * initializes SafePlcApi with it and keeps the library branding. Compile then reads the project
 * document, rejects a branding mismatch, saves the embedded TOC under TestData\Reference, deletes
 * stale TOC outputs, opens and compiles the project through the command objects, and checks that
 * TOC and structures files exist. Exceptions inside Compile come back in a TocCompilationResult,
 * while a branding mismatch returns null.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Xml;
using SafePLC.Core.Commands;
using SafePLC.Core.Library;
using SafePLC.MVVM.Model;
using SafePLC.Providers.Model;
using ZipLib;

namespace SafePLC.Providers
{
    /// <summary>
    /// Провайдер SafePLC
    /// </summary>
    public class TocCompilerProvider : ITocCompilerProvider
    {
        /// <summary>
        /// The directory name that SearchDownSafePlcProject looks for as a direct child of each
        /// ancestor of the assembly folder.
        /// </summary>
        private const string _safePlcDirName = "SafePLC2";

        private const string _safePlcProjectFileName = "SafePLC.csproj";

        private const string _appConfigFileName = "Application.config";

        private const string _toCompareDirName = "ToCompare";

        /// <summary>
        /// This starts and ends with a backslash because SaveTocFileToOrigin appends it to the
        /// assembly directory by string concatenation, not with Path.Combine.
        /// </summary>
        private const string _originDirName = @"\TestData\Reference\";

        private const string _libraryDirName = "Library";

        private const string _resourcesDirName = "Resources";

        private const string _tocFileExtension = ".toc";

        private const string _tocStructureFileExtension = ".xml";

        /// <summary>
        /// Compile accepts this shared structures file in the project directory when no structures
        /// file named after the project exists there.
        /// </summary>
        private const string _defaultTocStructureFileName = "include_toc_structures.xml";

        private readonly string _appBranding;

        /// <summary>
        /// The constructor sets this from the initialized library system. It stays null if the
        /// constructor failed earlier, and Compile compares it with each project's branding.
        /// </summary>
        private readonly string _libraryBranding;

        /// <summary>
        /// Used twice: to pick the PropertyGroup whose Condition contains it, and to replace
        /// $(Configuration) in that group's OutputPath.
        /// </summary>
        private const string _appProjConfigType = "Release";

        /// <summary>
        /// A trace listener that forwards whole written lines to a status callback and collects
        /// failure messages with an ERROR: prefix.
        /// </summary>
        private class CompileTraceListener : TraceListener
        {
            private readonly Action<string> _messageCallBack;

            public List<string> ErrorMessages { get; }

            /// <summary>
            /// Partial writes are dropped; only WriteLine reaches the callback.
            /// </summary>
            public override void Write(string message) { }

            public override void WriteLine(string message)
            {
                if (_messageCallBack == null)
                    return;

                _messageCallBack.Invoke(message);
            }

            /// <summary>
            /// Records the prefixed message and notifies the callback before the base listener
            /// handles the failure.
            /// </summary>
            public override void Fail(string message, string detailMessage)
            {
                message = "ERROR:" + message;

                ErrorMessages.Add(message);

                if (_messageCallBack != null)
                    _messageCallBack.Invoke(message);

                base.Fail(message, detailMessage);
            }

            public CompileTraceListener(Action<string> messageCallBack)
            {
                ErrorMessages = new List<string>();

                _messageCallBack = messageCallBack;
            }
        }

        /// <summary>
        /// Library and Resources are copied before the API is initialized. The calling thread's UI
        /// culture is set to en-US before Initialize runs. Any exception is only reported through
        /// operStatus, so a failed construction still yields an object whose _libraryBranding is
        /// null.
        /// </summary>
        public TocCompilerProvider(Action<string> operStatus)
        {
            try
            {
                operStatus?.Invoke("Copying libs and resources ...");
                string safePlcOutputPath = GetSafePlcOutputPath();
                CopyLibsAndResources(safePlcOutputPath);

                #region Инициализируем API

                operStatus?.Invoke("Initializeng Safe Plc Api...");

                // Creating this Application subclass makes it Application.Current, so
                // ProviderHelper.IsGuiApplication reports false afterwards. WPF allows one
                // Application per AppDomain, so if one already exists this throws and lands in the
                // catch below.
                CompilerApp _compilerApp = new CompilerApp();

                Thread.CurrentThread.CurrentUICulture = System.Globalization.CultureInfo.GetCultureInfo("en-US");
                SafePlcApi.Current.Initialize(_compilerApp, null, null);

                ILibrarySystem library = SafePlcApi.Current?.LibraryHandler?.LibrarySystem;
                // A null handler or library system anywhere in the chain ends up here and is
                // reported by the catch.
                if (library == null)
                    throw new InvalidOperationException("Failed to initialize LibrarySystem");

                _libraryBranding = library.Branding;

                #endregion
            }
            catch (Exception ex)
            {
                operStatus?.Invoke(ex.Message);
            }
        }

        /// <summary>
        /// Example: for a project at C:\p\Demo.ext, the embedded TOC content goes to &lt;assembly
        /// dir&gt;\TestData\Reference\Demo.toc. Outputs are Demo.toc or
        /// Demo_&lt;x&gt;_&lt;n&gt;.toc in C:\p, the log is C:\p\Demo.log, and the structures file
        /// is C:\p\Demo.xml or C:\p\include_toc_structures.xml.
        /// </summary>
        public TocCompilationResult Compile(Action<string> operStatus, string projectFileSourcePath)
        {
            var openCommand = new OpenDocumentCommand(false);
            var compileCommand = new CompileCommand();
            // This stays empty until the log is read, so an exception thrown earlier yields a
            // result with empty text.
            string compileResults = string.Empty;

            try
            {
                #region Копирование файла проекта и открытие его через SafePlcApi

                if (!File.Exists(projectFileSourcePath))
                    throw new FileNotFoundException("Project file not exists at " + projectFileSourcePath + ".");

                var projectDoc = GetDocumentFromProjectFile(openCommand, projectFileSourcePath);

                // A non-empty library branding must equal the project's. When the constructor
                // failed, _libraryBranding is null, which also fails this test for any project
                // with a non-null branding. A mismatch returns null rather than a result, and no
                // exception is raised for it.
                if (projectDoc.LibraryBranding != _libraryBranding && _libraryBranding != "")
                {
                    operStatus?.Invoke("Project file branding \"" + projectDoc.LibraryBranding + "\" differs from SafePLC library branding \"" + _libraryBranding + "\".");
                    return null;
                }

                // This is null when the document holds no TOC content, and then nothing is written
                // to the reference folder.
                byte[] tocFileBinary = GetTocFileBinary(projectDoc);

                if (tocFileBinary != null)
                {
                    SaveTocFileToOrigin(tocFileBinary, Path.GetFileNameWithoutExtension(projectFileSourcePath) + _tocFileExtension);
                }

                #endregion

                #region Компиляция и получение файлов Toc

                // Earlier outputs are removed first, so the existence check after compiling can
                // only pass for files this compilation wrote that match the TOC naming rule.
                DeleteOutputTocFile(projectFileSourcePath);

                operStatus?.Invoke("Project opening...");
                using (new CompileTraceListener(operStatus))
                {
                    // The document was deserialized above only to read its branding and TOC
                    // content; here the open command opens the project file for compilation.
                    if (!openCommand.TryExecute(projectFileSourcePath))
                        throw new Exception("Can't open project for compilation.");
                }

                //Настраиваем события перехвата отчета компиляции
                using (new CompileTraceListener(operStatus))
                {
                    operStatus?.Invoke("Project compiling...");
                    if (!compileCommand.TryExecute(null))
                        throw new Exception("Can't compile project.");
                }

                var tocFiles = projectFileSourcePath.GetTocFilesPaths();
                // An empty list means the compiler produced no file that matches the project name
                // under ProviderHelper's underscore rule.
                if (!tocFiles.Any() || tocFiles.Any(f => !File.Exists(f)))
                    throw new Exception("Output TOC file(s) does not create on compilation.");

                #endregion

                compileResults = GetCompileLogText(projectFileSourcePath);

                string tocStructuresPath = Path.Combine(Path.GetDirectoryName(projectFileSourcePath), Path.GetFileNameWithoutExtension(projectFileSourcePath) + _tocStructureFileExtension);
                string defaultTocStructuresPath = Path.Combine(Path.GetDirectoryName(projectFileSourcePath), _defaultTocStructureFileName);

                // Either the project-named structures file or the shared default satisfies this
                // check; only their existence is tested.
                if (!File.Exists(tocStructuresPath) && !File.Exists(defaultTocStructuresPath))
                    throw new FileNotFoundException("Can't find TOC structures data file. Ensure what compiler generates it file.");

                return new TocCompilationResult(compileResults);
            }
            catch (Exception ex)
            {
                // Every exception thrown above is returned together with whatever log text was
                // read before it.
                return new TocCompilationResult(compileResults, ex);
            }
        }

        private void WriteToLogPath(List<string> errorMessages, string projectFileSourcePath)
        {
            string logFilePath = GetLogFilePath(projectFileSourcePath);
            if (File.Exists(logFilePath))
                File.WriteAllLines(logFilePath, errorMessages);
        }

        /// <summary>
        /// Replaces the Library and Resources folders next to the executing assembly with copies
        /// from the SafePLC output directory.
        /// </summary>
        private void CopyLibsAndResources(string safePlcOutputPath)
        {
            // Recreates the directory tree first, so every File.Copy has an existing target
            // folder. Paths are mapped by replacing the source prefix, e.g. <out>\Library\a\b.dll
            // becomes <exe>\Library\a\b.dll, and existing files are overwritten.
            void CopyFilesRecursively(string sourcePath, string targetPath)
            {
                foreach (string dirPath in Directory.GetDirectories(sourcePath, "*",
                    SearchOption.AllDirectories))
                    Directory.CreateDirectory(dirPath.Replace(sourcePath, targetPath));

                foreach (string newPath in Directory.GetFiles(sourcePath, "*.*",
                    SearchOption.AllDirectories))
                    File.Copy(newPath, newPath.Replace(sourcePath, targetPath), true);
            }

            string executingPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            // Old copies are deleted before the sources are checked, so a missing source leaves
            // the assembly folder without either folder.
            CleanUpLibsAndResources(executingPath);

            var pathGroups = new List<(string source, string destination)>
            {
                (Path.Combine(safePlcOutputPath, _libraryDirName), Path.Combine(executingPath, _libraryDirName)),
                (Path.Combine(safePlcOutputPath, _resourcesDirName), Path.Combine(executingPath, _resourcesDirName))
            };

            // Both sources are checked before any copying, so a missing Resources folder stops the
            // method before Library is copied.
            foreach (var g in pathGroups)
                if (!Directory.Exists(g.source))
                    throw new DirectoryNotFoundException("\"" + g.source + "\" directory does not exist in SafePLC application directory.");

            foreach (var g in pathGroups)
                CopyFilesRecursively(g.source, g.destination);
        }

        /// <summary>
        /// Deletes each folder recursively when it exists; absent folders are skipped.
        /// </summary>
        private void CleanUpLibsAndResources(string assemblyFolder)
        {
            var directoryPaths = new List<string>()
            {
                Path.Combine(assemblyFolder, _libraryDirName),
                Path.Combine(assemblyFolder, _resourcesDirName),
            };

            foreach (var dirPath in directoryPaths)
                if (Directory.Exists(dirPath))
                    Directory.Delete(dirPath, true);
        }

        /// <summary>
        /// Сохраняет файл toc в Origin, возвращает путь к сохраненному файлу
        /// </summary>
        private string SaveTocFileToOrigin(byte[] tocFileBinaryContent, string tocFileName)
        {
            // Example: an assembly in D:\bin gives D:\bin\TestData\Reference\Demo.toc. The folder
            // is created if needed, and an existing file of that name is overwritten.
            string originFilePath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + _originDirName, tocFileName);

            if (!Directory.Exists(Path.GetDirectoryName(originFilePath)))
                Directory.CreateDirectory(Path.GetDirectoryName(originFilePath));

            File.WriteAllBytes(originFilePath, tocFileBinaryContent);
            return originFilePath;
        }

        /// <summary>
        /// Asks the document for the content stored under the .toc extension key; a null result
        /// makes Compile skip saving.
        /// </summary>
        private byte[] GetTocFileBinary(DocumentM projectDocument) => projectDocument.GetDocumentContent(_tocFileExtension);

        /// <summary>
        /// Opens the project file as a zip archive through ZipMgr and deserializes the document
        /// stream with the open command. Any error text from either step becomes an exception. A
        /// null stream with no error text returns null.
        /// </summary>
        private DocumentM GetDocumentFromProjectFile(OpenDocumentCommand openDocCommand, string projectDstFilePath)
        {
            DocumentM document = null;

            string errorText = string.Empty;
            // The stream is disposed once deserialization has finished, before the error text is
            // checked.
            using (var tocFileStream = ZipMgr.GetDocumentFromZip(projectDstFilePath, ref errorText))
            {
                if (tocFileStream != null)
                    document = openDocCommand.DeserializeDocument(tocFileStream, ref errorText, new Version(0, 0, 0, 1));
            }

            if (!string.IsNullOrEmpty(errorText))
                throw new Exception("Can't open document from " + Path.GetExtension(projectDstFilePath) + " file. Error: " + errorText + ".");

            return document;
        }

        private string CopyProjectFile(string projectFileSourcePath, string dstDir)
        {
            string dirPath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location),
                dstDir, Path.GetFileName(projectFileSourcePath));

            if (!Directory.Exists(Path.GetDirectoryName(dirPath)))
                Directory.CreateDirectory(Path.GetDirectoryName(dirPath));

            File.Copy(projectFileSourcePath, dirPath, true);
            return dirPath;
        }

        private string GetApplicationBranding()
        {
            string appConfigDirPath = GetSafePlcOutputPath();
            return ReadBrandingFromAppConfig(Path.Combine(appConfigDirPath, _appConfigFileName));
        }

        private string ReadBrandingFromAppConfig(string appConfigFilePath)
        {
            if (!File.Exists(appConfigFilePath))
                throw new FileNotFoundException("Can't find SafePLC application config file at path " + appConfigFilePath + ".");

            XmlDocument doc = new XmlDocument();
            doc.Load(appConfigFilePath);

            var brandingNode = doc.DocumentElement.ChildNodes.Cast<XmlNode>().SingleOrDefault(n => n.Name == "_branding");
            if (brandingNode == null || brandingNode.FirstChild == null)
                throw new Exception("Can't find branding node in SafePLC application config file.");

            return brandingNode.FirstChild.Value;
        }

        /// <summary>
        /// Resolves the Release output directory from the SafePLC project file. It keeps top-level
        /// PropertyGroup elements whose Condition attribute contains Release, requires exactly one,
        /// and reads its OutputPath. Example: OutputPath bin\$(Configuration)\ in
        /// D:\src\SafePLC2\SafePLC.csproj gives D:\src\SafePLC2\bin\Release\.
        /// </summary>
        private string GetSafePlcOutputPath()
        {
            string compilerPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

            string pathToProject = SearchDownSafePlcProject(compilerPath);
            if (pathToProject == null || !File.Exists(pathToProject))
                throw new FileNotFoundException("SafePLC application project file not found at path " + pathToProject + ".");

            var safePlcProjectDoc = new XmlDocument();
            safePlcProjectDoc.Load(pathToProject);

            var conditionalPropertyGroups = safePlcProjectDoc.DocumentElement.ChildNodes.Cast<XmlNode>()
                .Where(n => n.Name == "PropertyGroup"
                   && n.Attributes.Cast<XmlAttribute>().Any(a => a.Name == "Condition" && a.Value.Contains(_appProjConfigType)));

            // Two matching Release groups, such as one per platform, fail here just as a missing
            // one does.
            if (conditionalPropertyGroups.Count() != 1)
                throw new Exception("Cant't determine conditional property group in SafePlc application project.");

            var outPathNode = conditionalPropertyGroups.ElementAt(0).ChildNodes.Cast<XmlNode>().SingleOrDefault(n => n.Name == "OutputPath");
            if (outPathNode == null)
                throw new Exception("Cant't determine conditional property group in SafePlc application project.");

            // Only the $(Configuration) macro is expanded, and the result is resolved relative to
            // the project file's directory.
            string relativeOutPath = outPathNode.InnerText.Replace("$(Configuration)", _appProjConfigType);
            string safePlcOutputDir = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(pathToProject), relativeOutPath));

            if (!Directory.Exists(safePlcOutputDir))
                throw new DirectoryNotFoundException("SafePLC output directory not found at " + safePlcOutputDir + ".");

            return safePlcOutputDir;
        }

        /// <summary>
        /// Walks upward from the parent of the assembly folder to the drive root. At each level it
        /// looks for a child directory named SafePLC2 that contains SafePLC.csproj, and returns the
        /// first full path found, or null. A SafePLC2 folder without the project file does not stop
        /// the search.
        /// </summary>
        private string SearchDownSafePlcProject(string assemblyFolder)
        {
            var parentDir = new DirectoryInfo(assemblyFolder).Parent;
            while (parentDir != null)
            {
                var safePlcDir = Directory.EnumerateDirectories(parentDir.FullName)
                    .SingleOrDefault(d => new DirectoryInfo(d).Name == _safePlcDirName);

                if (safePlcDir != null)
                {
                    var projFile = new DirectoryInfo(safePlcDir).GetFiles().SingleOrDefault(fi => fi.Name == _safePlcProjectFileName);
                    if (projFile != null)
                        return projFile.FullName;
                }

                parentDir = new DirectoryInfo(parentDir.FullName).Parent;
            }

            return null;
        }
        /// <summary>
        /// Returns the compiler log written next to the project, or an empty string when there is
        /// none.
        /// </summary>
        public string GetCompileLogText(string projectFilePath)
        {
            string logFilePath = GetLogFilePath(projectFilePath);
            if (File.Exists(logFilePath))
                return File.ReadAllText(logFilePath);

            return string.Empty;
        }

        /// <summary>
        /// Example: C:\p\Demo.ext maps to C:\p\Demo.log.
        /// </summary>
        private static string GetLogFilePath(string projectFilePath)
            => Path.Combine(Path.GetDirectoryName(projectFilePath), Path.GetFileNameWithoutExtension(projectFilePath) + ".log");

        /// <summary>
        /// Uses the same naming rule as the check after compiling, so only files that check would
        /// count are deleted.
        /// </summary>
        private static void DeleteOutputTocFile(string projectFilePath)
        {
            foreach (var tocF in projectFilePath.GetTocFilesPaths())
                if (File.Exists(tocF))
                    File.Delete(tocF);
        }

    }
}
