// Stand-in for Autodesk.AutoCAD.ApplicationServices(.Core) and Autodesk.AutoCAD.EditorInput (AcCoreMgd/AcMgd ship with
// AutoCAD; not served): only the members the plug-in and its document extensions call. A document is a drawing file
// with a database; commands run from Editor.Command at once, or from SendStringToExecute when the host next goes idle.
// Each command line is a command name and at most one argument (the rest of the line, quotes removed). Built-in
// commands: SAVEAS [file], QSAVE, -NWCOUT [file], NETLOAD file (loads a plug-in: its IExtensionApplication.Initialize
// runs and its CommandMethod commands become known); "_" and "." before a name are ignored.
// Host side (not in AutoCAD's API): Core.Application.RaiseIdle, Editor.Messages.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.ApplicationServices.Core
{
    public static class Application
    {
        private static readonly Dictionary<string, object> Variables = new(StringComparer.OrdinalIgnoreCase)
        {
            { "COLORTHEME", (short)0 },
            { "ACADVER", "25.0s" },
            { "PRODUCT", "AutoCAD" },
            { "BACKGROUNDPLOT", (short)0 },
        };

        public static DocumentCollection DocumentManager { get; } = new DocumentCollection();

        public static event SystemVariableChangedEventHandler SystemVariableChanged;
        public static event EventHandler Idle;

        /// <summary>DWGNAME and DWGPREFIX come from the active drawing; an unknown name throws.</summary>
        public static object GetSystemVariable(string name) => name.ToUpperInvariant() switch
        {
            "DWGNAME" => Path.GetFileName(DocumentManager.MdiActiveDocument?.Name ?? string.Empty),
            "DWGPREFIX" => Path.GetDirectoryName(Path.GetFullPath(DocumentManager.MdiActiveDocument?.Name ?? ".")) + Path.DirectorySeparatorChar,
            _ => Variables.TryGetValue(name, out var value) ? value : throw new ArgumentException($"Unknown system variable {name}.", nameof(name)),
        };

        /// <summary>The value must have the variable's type (COLORTHEME is a short: 0 light, 1 dark).</summary>
        public static void SetSystemVariable(string name, object value)
        {
            if (!Variables.TryGetValue(name, out var old) || old.GetType() != value?.GetType())
                throw new ArgumentException($"Cannot set {name} to {value}.", nameof(name));
            Variables[name] = value;
            SystemVariableChanged?.Invoke(null, new SystemVariableChangedEventArgs(name.ToUpperInvariant(), true));
        }

        /// <summary>Host side: runs the command strings the drawings queued, then raises Idle.</summary>
        public static void RaiseIdle()
        {
            foreach (Document document in DocumentManager) document.RunQueuedCommands();
            Idle?.Invoke(null, EventArgs.Empty);
        }

        internal static readonly List<IExtensionApplication> Extensions = new();
        internal static readonly Dictionary<string, MethodInfo> Commands = new(StringComparer.OrdinalIgnoreCase);
    }
}

namespace Autodesk.AutoCAD.ApplicationServices
{
    public delegate void SystemVariableChangedEventHandler(object sender, SystemVariableChangedEventArgs e);
    public delegate void DocumentCollectionEventHandler(object sender, DocumentCollectionEventArgs e);

    /// <summary>The AcMgd application: what the core one has, plus the publisher, version and quit.</summary>
    public static class Application
    {
        public static DocumentCollection DocumentManager => Core.Application.DocumentManager;
        public static Publishing.Publisher Publisher { get; } = new Publishing.Publisher();
        public static Version Version { get; } = new Version(25, 0);

        public static event EventHandler Idle
        {
            add => Core.Application.Idle += value;
            remove => Core.Application.Idle -= value;
        }

        public static object GetSystemVariable(string name) => Core.Application.GetSystemVariable(name);
        public static void SetSystemVariable(string name, object value) => Core.Application.SetSystemVariable(name, value);

        /// <summary>Closes every drawing, then calls Terminate on each loaded plug-in.</summary>
        public static void Quit()
        {
            foreach (Document document in DocumentManager) document.CloseAndDiscard();
            Core.Application.Extensions.ForEach(x => x.Terminate());
            Core.Application.Extensions.Clear();
        }
    }

    public class SystemVariableChangedEventArgs : EventArgs
    {
        public SystemVariableChangedEventArgs(string name, bool changed) { Name = name; Changed = changed; }
        public string Name { get; }
        public bool Changed { get; }
    }

    public class DocumentCollectionEventArgs : EventArgs
    {
        public DocumentCollectionEventArgs(Document document) => Document = document;
        public Document Document { get; }
    }

    public class DocumentCollection : IEnumerable
    {
        private readonly List<Document> _documents = new();
        private Document _active;

        internal DocumentCollection() { }

        public event DocumentCollectionEventHandler DocumentCreated;
        public event DocumentCollectionEventHandler DocumentActivated;
        public event DocumentCollectionEventHandler DocumentToBeDestroyed;

        public int Count => _documents.Count;

        public Document MdiActiveDocument
        {
            get => _active;
            set
            {
                if (value is not null && !_documents.Contains(value)) throw new ArgumentException("The drawing is not open.", nameof(value));
                _active = value;
                if (value is not null) DocumentActivated?.Invoke(this, new DocumentCollectionEventArgs(value));
            }
        }

        /// <summary>Opens a drawing file and makes it the active drawing.</summary>
        public Document Open(string fileName, bool forReadOnly)
        {
            if (!File.Exists(fileName)) throw new FileNotFoundException("The drawing does not exist.", fileName);
            return Add(new Document(Database.Read(Path.GetFullPath(fileName)), forReadOnly));
        }

        public Document Open(string fileName) => Open(fileName, false);

        /// <summary>A new, unsaved drawing named DrawingN.dwg, made active.</summary>
        public Document Add(string templateFileName) =>
            Add(new Document(new Database($"Drawing{_documents.Count + 1}.dwg"), false));

        public IEnumerator GetEnumerator() => _documents.ToList().GetEnumerator();

        private Document Add(Document document)
        {
            _documents.Add(document);
            DocumentCreated?.Invoke(this, new DocumentCollectionEventArgs(document));
            MdiActiveDocument = document;
            return document;
        }

        internal void Remove(Document document)
        {
            DocumentToBeDestroyed?.Invoke(this, new DocumentCollectionEventArgs(document));
            _documents.Remove(document);
            if (_active == document) MdiActiveDocument = _documents.LastOrDefault();
        }
    }

    public sealed class DocumentLock : IDisposable
    {
        private readonly Document _document;
        internal DocumentLock(Document document) { _document = document; document.LockCount++; }
        public void Dispose() => _document.LockCount--;
    }

    public class Document
    {
        private readonly Queue<string> _queued = new();

        internal Document(Database database, bool isReadOnly)
        {
            Database = database;
            IsReadOnly = isReadOnly;
            Editor = new Editor(this);
        }

        /// <summary>The drawing's full path once saved, else its untitled name.</summary>
        public string Name => Database.Filename;
        public Database Database { get; }
        public Editor Editor { get; }
        public bool IsReadOnly { get; }
        internal int LockCount { get; set; }

        public DocumentLock LockDocument() => new DocumentLock(this);

        /// <summary>Queues the text; it runs when the host next goes idle, as typed at the command line.</summary>
        public void SendStringToExecute(string command, bool activate, bool wrapUpInactiveDoc, bool echoCommand) => _queued.Enqueue(command);

        public void CloseAndDiscard() => Core.Application.DocumentManager.Remove(this);

        public void CloseAndSave(string fileName)
        {
            Database.SaveAs(fileName, DwgVersion.Current);
            CloseAndDiscard();
        }

        internal void RunQueuedCommands()
        {
            while (_queued.Count > 0)
            {
                foreach (var line in _queued.Dequeue().Split('\n').Select(x => x.Trim()).Where(x => x.Length > 0))
                {
                    var parts = line.Split(new[] { ' ' }, 2);
                    Editor.Command(parts.Length > 1 ? new object[] { parts[0], parts[1].Trim().Trim('"') } : new object[] { parts[0] });
                }
            }
        }

        internal void Run(string command, string argument)
        {
            var name = command.TrimStart('_', '.').ToUpperInvariant();
            var drawing = string.IsNullOrEmpty(argument) ? null : argument;
            switch (name)
            {
                case "SAVEAS":
                case "QSAVE":
                    Database.SaveAs(drawing ?? DefaultPath(".dwg"), DwgVersion.Current);
                    break;
                case "-NWCOUT":
                case "NWCOUT":
                    Database.WriteNwc(drawing ?? DefaultPath(".nwc"));
                    break;
                case "NETLOAD":
                    NetLoad(drawing ?? throw new ArgumentException("NETLOAD needs a file."));
                    break;
                default:
                    if (!Core.Application.Commands.TryGetValue(name, out var method)) throw new InvalidOperationException($"Unknown command {name}.");
                    method.Invoke(method.IsStatic ? null : Activator.CreateInstance(method.DeclaringType), null);
                    break;
            }
        }

        /// <summary>Where a drawing saved without a file name goes: its own path, or the temp folder when untitled.</summary>
        private string DefaultPath(string extension) =>
            Path.ChangeExtension(Path.IsPathRooted(Name) ? Name : Path.Combine(Path.GetTempPath(), Name), extension);

        private static void NetLoad(string path)
        {
            var assembly = Assembly.LoadFrom(path);
            var declared = assembly.GetCustomAttributes<ExtensionApplicationAttribute>().Select(x => x.Type).ToList();
            // Types that cannot load here (a base class from a framework this machine lacks, e.g. WPF) are skipped.
            Type[] loadable;
            try { loadable = assembly.GetTypes(); }
            catch (ReflectionTypeLoadException e) { loadable = e.Types.Where(t => t != null).ToArray(); }
            var types = declared.Count > 0 ? declared : loadable.Where(t => typeof(IExtensionApplication).IsAssignableFrom(t) && !t.IsAbstract).ToList();
            foreach (var method in loadable.SelectMany(t => t.GetMethods()))
            {
                // A method whose signature names a type this machine lacks can't be read here (under Mono): skipped.
                CommandMethodAttribute attribute;
                try { attribute = method.GetCustomAttribute<CommandMethodAttribute>(); }
                catch (FileNotFoundException) { continue; }
                if (attribute is not null) Core.Application.Commands[attribute.GlobalName] = method;
            }
            foreach (var type in types)
            {
                var extension = (IExtensionApplication)Activator.CreateInstance(type);
                Core.Application.Extensions.Add(extension);
                extension.Initialize();
            }
        }
    }
}

namespace Autodesk.AutoCAD.EditorInput
{
    public class Editor
    {
        private readonly ApplicationServices.Document _document;
        internal Editor(ApplicationServices.Document document) => _document = document;

        /// <summary>Host side: what the command line showed.</summary>
        public List<string> Messages { get; } = new();

        public void WriteMessage(string message, params object[] parameter) => Messages.Add(string.Format(message, parameter));

        /// <summary>Runs a command at once: the command name, then at most one argument.</summary>
        public void Command(params object[] parameter) =>
            _document.Run(Convert.ToString(parameter[0]), parameter.Length > 1 ? Convert.ToString(parameter[1]) : null);
    }
}

namespace Autodesk.AutoCAD.Runtime
{
    public interface IExtensionApplication
    {
        void Initialize();
        void Terminate();
    }

    [AttributeUsage(AttributeTargets.Assembly)]
    public sealed class ExtensionApplicationAttribute : Attribute
    {
        public ExtensionApplicationAttribute(Type type) => Type = type;
        public Type Type { get; }
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class CommandClassAttribute : Attribute
    {
        public CommandClassAttribute(Type type) => Type = type;
        public Type Type { get; }
    }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class CommandMethodAttribute : Attribute
    {
        public CommandMethodAttribute(string globalName) => GlobalName = globalName;
        public string GlobalName { get; }
    }
}
