// Stand-in for the platform framework that the editor runs in, written from the editor's calls alone:
// commands, their routing through the feature set, the menus' command context and the host's own commands.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using NationalInstruments.Composition;
using NationalInstruments.Controls.Shell;
using NationalInstruments.Shell;
using NationalInstruments.SourceModel;

namespace NationalInstruments.Shell
{
    /// <summary>A command of the shell, shown under its menu parent.</summary>
    public interface ICommandEx : ICommand
    {
        string LabelTitle { get; }

        ICommandEx MenuParent { get; }
    }

    /// <summary>What a command is run with.</summary>
    public interface ICommandParameter
    {
        string LabelTitle { get; }

        bool Visible { get; set; }
    }

    /// <summary>The command parameter of a menu item, or of a key binding when item is null.</summary>
    internal sealed class CommandParameter : ICommandParameter
    {
        private readonly MenuItem _item;

        internal CommandParameter(string labelTitle, MenuItem item)
        {
            LabelTitle = labelTitle;
            _item = item;
        }

        public string LabelTitle { get; }

        public bool Visible
        {
            get
            {
                return _item == null || _item.Visibility == Visibility.Visible;
            }
            set
            {
                if (_item != null)
                {
                    _item.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
                }
            }
        }
    }

    /// <summary>
    /// A command whose can-execute and execute go through the running feature set first, then to its
    /// own delegates, for menu items and key bindings alike.
    /// </summary>
    public class ShellRelayCommand : ICommandEx
    {
        private readonly Action<ICommandParameter, ICompositionHost, DocumentEditSite> _handler;
        private readonly Func<ICommandParameter, ICompositionHost, DocumentEditSite, bool> _canExecute;

        public ShellRelayCommand()
        {
        }

        public ShellRelayCommand(Action<ICommandParameter, ICompositionHost, DocumentEditSite> handler)
        {
            _handler = handler;
        }

        public ShellRelayCommand(
            Action<ICommandParameter, ICompositionHost, DocumentEditSite> handler,
            Func<ICommandParameter, ICompositionHost, DocumentEditSite, bool> canExecute)
        {
            _handler = handler;
            _canExecute = canExecute;
        }

        /// <summary>A command of the host's own.</summary>
        internal ShellRelayCommand(
            string labelTitle,
            ICommandEx menuParent,
            double weight = 0,
            Action<ICommandParameter, ICompositionHost, DocumentEditSite> handler = null,
            Func<ICommandParameter, ICompositionHost, DocumentEditSite, bool> canExecute = null)
            : this(handler, canExecute)
        {
            LabelTitle = labelTitle;
            MenuParent = menuParent;
            Weight = weight;
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public string UniqueId { get; set; }

        public string LabelTitle { get; set; }

        public ICommandEx MenuParent { get; set; }

        public ShellKeyGesture Shortcut { get; set; }

        public double Weight { get; set; }

        public bool CanExecute(object parameter)
        {
            ShellApplication shell = ShellApplication.Current;
            ICommandParameter commandParameter = ToCommandParameter(parameter);
            commandParameter.Visible = true;
            bool handled = false;
            return shell.FeatureSet.CanExecuteCommand(this, null, commandParameter, shell.EditSite, ref handled)
                && (_canExecute == null || _canExecute(commandParameter, shell, shell.EditSite));
        }

        public void Execute(object parameter)
        {
            ShellApplication shell = ShellApplication.Current;
            ICommandParameter commandParameter = ToCommandParameter(parameter);
            bool handled = false;
            shell.FeatureSet.ExecuteCommand(this, null, commandParameter, shell.EditSite, ref handled);
            if (!handled)
            {
                _handler?.Invoke(commandParameter, shell, shell.EditSite);
            }
        }

        private ICommandParameter ToCommandParameter(object parameter)
        {
            return parameter as ICommandParameter ?? new CommandParameter(LabelTitle, null);
        }
    }

    /// <summary>The commands that the shell shows, which a feature set adds to and removes from.</summary>
    public interface ICommandPresentationContext
    {
        void Add(ICommandEx command);

        void Remove(ICommandEx command);
    }

    /// <summary>
    /// The menus' commands and the title bar's. Add and Remove work on the current scope, the menus
    /// unless a title-bar scope is open; disposing the context closes that scope.
    /// </summary>
    internal sealed class CommandPresentationContext : ICommandPresentationContext, IDisposable
    {
        internal CommandPresentationContext()
        {
            Scope = Menus;
        }

        internal List<ShellRelayCommand> Menus { get; } = new List<ShellRelayCommand>();

        internal List<ShellRelayCommand> TitleBar { get; } = new List<ShellRelayCommand>();

        internal List<ShellRelayCommand> Scope { get; set; }

        public void Add(ICommandEx command)
        {
            Scope.Add((ShellRelayCommand)command);
        }

        /// <summary>Removes the commands with the same UniqueId.</summary>
        public void Remove(ICommandEx command)
        {
            string uniqueId = ((ShellRelayCommand)command).UniqueId;
            Scope.RemoveAll(shown => shown.UniqueId != null && shown.UniqueId == uniqueId);
        }

        public void Dispose()
        {
            Scope = Menus;
        }
    }

    /// <summary>The host's menus: File and Help are shown, the others only hold what programs hide.</summary>
    public static class MenuPathCommands
    {
        public static readonly ICommandEx FileMenu = new ShellRelayCommand("File", null, 0);
        public static readonly ICommandEx DataMenu = new ShellRelayCommand("Data", null, 0.2);
        public static readonly ICommandEx RunMenu = new ShellRelayCommand("Run", null, 0.4);
        public static readonly ICommandEx WindowMenu = new ShellRelayCommand("Window", null, 0.6);
        public static readonly ICommandEx RootMenu = new ShellRelayCommand("Tools", null, 0.8);
        public static readonly ICommandEx HelpMenu = new ShellRelayCommand("Help", null, 1);
        public static readonly ICommandEx FileNewMenu = new ShellRelayCommand("New", FileMenu, 0.1);
        public static readonly ICommandEx FileOpenMenu = new ShellRelayCommand("Open", FileMenu, 0.4);
        public static readonly ICommandEx FileRenameMenu = new ShellRelayCommand("Rename", FileMenu, 0.7);
    }

    public static class ShellCommands
    {
        public static readonly ICommandEx ShowLauncherCommand = new ShellRelayCommand("Launcher", MenuPathCommands.FileMenu);
        public static readonly ICommandEx NewProject = new ShellRelayCommand("Project", MenuPathCommands.FileNewMenu);
        public static readonly ICommandEx SaveProject = new ShellRelayCommand("Save Project", MenuPathCommands.FileMenu);
        public static readonly ICommandEx SaveProjectAs = new ShellRelayCommand("Save Project As...", MenuPathCommands.FileMenu);
        public static readonly ICommandEx CloseProject = new ShellRelayCommand("Close Project", MenuPathCommands.FileMenu);
        public static readonly ICommandEx RenameProject = new ShellRelayCommand("Project", MenuPathCommands.FileRenameMenu);
        public static readonly ICommandEx DocumentTabRename = new ShellRelayCommand("Document", MenuPathCommands.FileRenameMenu);
        public static readonly ICommandEx AddFileToProject = new ShellRelayCommand("Add File to Project...", MenuPathCommands.FileMenu);
        public static readonly ICommandEx Print = new ShellRelayCommand("Print...", MenuPathCommands.FileMenu);
        public static readonly ICommandEx ForceSaveAll = new ShellRelayCommand("Save All (Force)", MenuPathCommands.FileMenu);
        public static readonly ICommandEx ShowNavigation = new ShellRelayCommand("Navigation", MenuPathCommands.WindowMenu);
        public static readonly ICommandEx NewTab = new ShellRelayCommand("New Tab", MenuPathCommands.WindowMenu);
        public static readonly ICommandEx ShowLessonsCommand = new ShellRelayCommand("Lessons", MenuPathCommands.HelpMenu);
        public static readonly ICommandEx ShowExamplesCommand = new ShellRelayCommand("Examples", MenuPathCommands.HelpMenu);
        public static readonly ICommandEx Community = new ShellRelayCommand("Community", MenuPathCommands.HelpMenu);
        public static readonly ICommandEx UserFeedbackButtonCommand = new ShellRelayCommand("Feedback", MenuPathCommands.HelpMenu);

        public static readonly ICommandEx SaveAll = new ShellRelayCommand("Save All", MenuPathCommands.FileMenu, 0.56, (parameter, host, site) =>
        {
            foreach (Document document in site.OpenDocuments)
            {
                if (document.FilePath != null)
                {
                    document.Save();
                }
            }
        });

        public static readonly ICommandEx CloseActiveDocumentWindow = new ShellRelayCommand(
            "Close", MenuPathCommands.FileMenu, 0.6, (parameter, host, site) => site.Close(site.ActiveDocument), (parameter, host, site) => site.ActiveDocument != null);

        public static readonly ICommandEx CloseAllDocuments = new ShellRelayCommand("Close All", MenuPathCommands.FileMenu, 0.61, (parameter, host, site) =>
        {
            foreach (Document document in site.OpenDocuments)
            {
                site.Close(document);
            }
        });

        public static readonly ICommandEx Exit = new ShellRelayCommand(
            "Exit", MenuPathCommands.FileMenu, 0.9, (parameter, host, site) => System.Windows.Application.Current.Shutdown());
    }

    public static class DocumentCommands
    {
        /// <summary>Writes the active document to its file; a document that has none is saved with Save As.</summary>
        public static readonly ICommandEx SaveDocument = new ShellRelayCommand(
            "Save", MenuPathCommands.FileMenu, 0.55, (parameter, host, site) => site.ActiveDocument.Save(), (parameter, host, site) => site.ActiveDocument?.FilePath != null);
    }
}

namespace NationalInstruments.Controls.Shell
{
    public enum PlatformModifierKeys
    {
        Control = (int)ModifierKeys.Control
    }

    public class ShellKeyGesture : KeyGesture
    {
        public ShellKeyGesture(Key key)
            : base(key)
        {
        }

        public ShellKeyGesture(Key key, PlatformModifierKeys modifiers)
            : base(key, (ModifierKeys)modifiers)
        {
        }
    }

    public static class PushedViewHelpers
    {
        /// <summary>Opens the title-bar scope of the context until the returned scope is disposed.</summary>
        public static IDisposable AddTitleBarContentBuilder(ICommandPresentationContext context)
        {
            var commands = (CommandPresentationContext)context;
            commands.Scope = commands.TitleBar;
            return commands;
        }
    }
}

namespace NationalInstruments.DataManagement.Design
{
    public static class DocumentCustomCommandContentProvider
    {
        public static readonly ICommandEx ImportDataMenuCommand = new ShellRelayCommand("Import Data...", MenuPathCommands.DataMenu);
    }
}

namespace NationalInstruments.ProjectExplorer
{
    public static class ProjectExplorerCommands
    {
        public static readonly ICommandEx ProjectInformationFileMenuItem = new ShellRelayCommand("Project Information", MenuPathCommands.FileMenu);
        public static readonly ICommandEx Duplicate = new ShellRelayCommand("Duplicate", MenuPathCommands.FileMenu);
    }
}

namespace NationalInstruments.ComponentEditor.Design
{
    public static class ComponentCommands
    {
        public static readonly ICommandEx AddNewApplicationDialogCommand = new ShellRelayCommand("Application...", MenuPathCommands.FileNewMenu);
        public static readonly ICommandEx AddNewLibraryDialogCommand = new ShellRelayCommand("Library...", MenuPathCommands.FileNewMenu);
    }
}

namespace NationalInstruments.Restricted.Search.Plugins.UI.FindReplace
{
    public static class FindReplaceCommands
    {
        public static readonly ICommandEx FindInFileCommand = new ShellRelayCommand("Find in File...", MenuPathCommands.RootMenu);
        public static readonly ICommandEx FindInProjectCommand = new ShellRelayCommand("Find in Project...", MenuPathCommands.RootMenu);
    }
}

namespace NationalInstruments.ContextualHelp
{
    public static class HelpCommonHelpers
    {
        public static readonly ICommandEx ContextHelpNoToggleApplicationCommand = new ShellRelayCommand("Context Help", MenuPathCommands.HelpMenu);
        public static readonly ICommandEx ContextHelpToggleCommand = new ShellRelayCommand("Show Context Help", MenuPathCommands.HelpMenu);
    }
}
