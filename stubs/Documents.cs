// Stand-in for the platform framework that the editor runs in, written from the editor's calls alone:
// documents and their tabs, projects, transactions and targets. A document keeps its file's bytes as
// they are; the state machine format is the framework's and is not parsed here.
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Controls;
using NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.Editor;
using NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.SourceModel;
using NationalInstruments.Compiler;
using NationalInstruments.Composition;
using NationalInstruments.Core.IO;
using NationalInstruments.LabVIEW.Core.DataManagement.Design;
using NationalInstruments.LabVIEW.Tools.StateMachineLibrary;
using NationalInstruments.Shell;
using NationalInstruments.SourceModel;
using NationalInstruments.SourceModel.Envoys;
using NationalInstruments.SourceModel.Refactoring.Impl;

namespace NationalInstruments.SourceModel
{
    /// <summary>A document read from a file, or a new untitled one.</summary>
    public class Document
    {
        internal Document(string filePath, byte[] content)
        {
            FilePath = filePath;
            Content = content;
            Name = Path.GetFileName(filePath);
        }

        public bool IsOpen { get; internal set; }

        public Control ActiveEditControl { get; internal set; }

        /// <summary>The file's name, or the untitled document's.</summary>
        public string Name { get; internal set; }

        internal string FilePath { get; private set; }

        internal byte[] Content { get; }

        internal TabItem Tab { get; set; }

        /// <summary>Writes the document to the file, which it stands for from then on.</summary>
        public void SaveAs(string filePath)
        {
            File.WriteAllBytes(filePath, Content);
            FilePath = filePath;
            Name = Path.GetFileName(filePath);
            if (Tab != null)
            {
                Tab.Header = Name;
            }
        }

        internal void Save()
        {
            File.WriteAllBytes(FilePath, Content);
        }
    }

    public class Project
    {
        internal Project(bool isDefault)
        {
            IsDefault = isDefault;
            TransactionManager = new TransactionManager(CommittedSteps);
        }

        public bool IsDefault { get; }

        public IApplicationFeatureSet FeatureSet => ShellApplication.Current.FeatureSet;

        public TransactionManager TransactionManager { get; }

        internal string StoragePath { get; set; }

        internal ITargetScopeService DevSystem { get; set; }

        internal List<string> Targets { get; } = new List<string>();

        internal List<string> CommittedSteps { get; } = new List<string>();
    }

    public class ProjectCreateInfo
    {
    }

    /// <summary>Records each committed transaction as a step of its project.</summary>
    public class TransactionManager
    {
        private readonly List<string> _committedSteps;

        internal TransactionManager(List<string> committedSteps)
        {
            _committedSteps = committedSteps;
        }

        public IActiveTransaction BeginTransaction(string name, TransactionPurpose purpose)
        {
            return new ActiveTransaction(_committedSteps, name);
        }

        private sealed class ActiveTransaction : IActiveTransaction
        {
            private readonly List<string> _committedSteps;
            private readonly string _name;

            internal ActiveTransaction(List<string> committedSteps, string name)
            {
                _committedSteps = committedSteps;
                _name = name;
            }

            public void Commit()
            {
                _committedSteps.Add(_name);
            }

            public void Dispose()
            {
            }
        }
    }

    public interface IActiveTransaction : IDisposable
    {
        void Commit();
    }
}

namespace NationalInstruments.SourceModel.Refactoring.Impl
{
    public enum TransactionPurpose
    {
        UserAction
    }
}

namespace NationalInstruments.SourceModel.Envoys
{
    /// <summary>Stands for a document that was added.</summary>
    public sealed class Envoy
    {
        internal Envoy(Document document)
        {
            Document = document;
        }

        internal Document Document { get; }
    }
}

namespace NationalInstruments.ProjectExplorer.Design
{
    public static class TargetManager
    {
        public static void OnProjectCreation(Project project, string targetName, object targetSettings)
        {
            project.Targets.Add(targetName);
        }
    }
}

namespace NationalInstruments.LabVIEW.Core.DataManagement.Design
{
    public class CreateNewDocumentOptions
    {
    }
}

namespace NationalInstruments.LabVIEW.Tools.StateMachineLibrary
{
    /// <summary>The editor of a document, blank in the stand-in: the document is its data context.</summary>
    public class SplitEditControl : Control
    {
    }
}

namespace NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.SourceModel
{
    public static class FiniteStateMachineDefinition
    {
        public const string TypeIdentifier = "FiniteStateMachineDefinition";
    }
}

namespace NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.Editor
{
    /// <summary>A functional safety program (.fsp).</summary>
    public class FiniteStateMachineDocument : Document
    {
        internal FiniteStateMachineDocument(string filePath, byte[] content)
            : base(filePath, content)
        {
        }
    }

    public static class FiniteStateMachineDocumentType
    {
        public const string DefaultTypeDisplayName = "Functional Safety Program";

        /// <summary>File > New of this type: creates and opens a new state machine document.</summary>
        internal static readonly ShellRelayCommand NewDocumentCommand = new ShellRelayCommand(
            DefaultTypeDisplayName, MenuPathCommands.FileNewMenu, 0, (parameter, host, site) =>
            {
                IDocumentManager documentManager = host.GetSharedExportedValue<IDocumentManager>();
                Document document = documentManager.CreateNewDocumentAsync(FiniteStateMachineDefinition.TypeIdentifier, null, new CreateNewDocumentOptions()).Result;
                documentManager.EditDocument(document, typeof(SplitEditControl), true);
            });
    }
}

namespace NationalInstruments.Shell
{
    /// <summary>The document tabs; the selected tab's document is the active one.</summary>
    public class DocumentEditSite
    {
        internal DocumentEditSite()
        {
        }

        public Document ActiveDocument => (Tabs.SelectedItem as TabItem)?.DataContext as Document;

        internal TabControl Tabs { get; } = new TabControl();

        internal List<Document> OpenDocuments => Tabs.Items.Cast<TabItem>().Select(tab => (Document)tab.DataContext).ToList();

        internal void Open(Document document, Control editControl)
        {
            document.ActiveEditControl = editControl;
            document.Tab = new TabItem { Header = document.Name, Content = editControl, DataContext = document };
            Tabs.Items.Add(document.Tab);
            document.IsOpen = true;
        }

        internal void Close(Document document)
        {
            Tabs.Items.Remove(document.Tab);
            document.Tab = null;
            document.ActiveEditControl = null;
            document.IsOpen = false;
        }
    }

    public interface IDocumentManager
    {
        Project ActiveProject { get; }

        void NewProject(ProjectCreateInfo createInfo, bool option, string location, Action<bool, ICompositionHost> onCompleted);

        void AddDocument(string filePath, bool option1, object option2, bool option3, bool option4, Action<Envoy, Exception> onLoaded);

        Task<Document> CreateNewDocumentAsync(string typeIdentifier, object option, CreateNewDocumentOptions options);

        void EditDocument(Document document, Type editControlType, bool activate);
    }

    /// <summary>
    /// The active project and the documents of the running shell. The options that the editor passes
    /// as null or false are not used by the stand-in.
    /// </summary>
    [Export(typeof(IDocumentManager))]
    public class DocumentManager : IDocumentManager
    {
        private int _untitledCount;

        public Project ActiveProject { get; private set; } = new Project(true);

        /// <summary>Makes a new project the active one, has the feature set initialize it, then calls back.</summary>
        public void NewProject(ProjectCreateInfo createInfo, bool option, string location, Action<bool, ICompositionHost> onCompleted)
        {
            ActiveProject = new Project(false);
            ShellApplication.Current.FeatureSet.InitializeNewProject(ActiveProject, createInfo);
            onCompleted(true, ShellApplication.Current);
        }

        /// <summary>Reads the file into a document and opens it, or calls back with the error.</summary>
        public void AddDocument(string filePath, bool option1, object option2, bool option3, bool option4, Action<Envoy, Exception> onLoaded)
        {
            byte[] content;
            try
            {
                content = File.ReadAllBytes(filePath);
            }
            catch (Exception error)
            {
                onLoaded(null, error);
                return;
            }
            Document document = string.Equals(Path.GetExtension(filePath), ".fsp", StringComparison.OrdinalIgnoreCase)
                ? new FiniteStateMachineDocument(filePath, content)
                : new Document(filePath, content);
            EditDocument(document, typeof(SplitEditControl), true);
            onLoaded(new Envoy(document), null);
        }

        /// <summary>A new untitled state machine document, already complete.</summary>
        public Task<Document> CreateNewDocumentAsync(string typeIdentifier, object option, CreateNewDocumentOptions options)
        {
            _untitledCount++;
            return Task.FromResult<Document>(new FiniteStateMachineDocument(null, new byte[0]) { Name = "Untitled " + _untitledCount });
        }

        /// <summary>Opens the document in a tab with a new edit control of the type, unless it is open.</summary>
        public void EditDocument(Document document, Type editControlType, bool activate)
        {
            if (!document.IsOpen)
            {
                ShellApplication.Current.EditSite.Open(document, (Control)Activator.CreateInstance(editControlType));
            }
            if (activate)
            {
                document.Tab.IsSelected = true;
            }
        }

        /// <summary>The active project is stored in the folder of the file it was opened for.</summary>
        public static void UpdateProjectStoragePathForOpenLooseFile(ICompositionHost host, string filePath)
        {
            host.GetSharedExportedValue<IDocumentManager>().ActiveProject.StoragePath = LongPath.GetDirectoryName(filePath);
        }
    }
}
