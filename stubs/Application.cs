// Stand-in for the platform framework that the editor runs in, written from the editor's calls alone:
// the start, the feature set base, the composition host, the scheduler and small helpers.
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition.Primitives;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.Editor;
using NationalInstruments.Compiler;
using NationalInstruments.Composition;
using NationalInstruments.ContextualHelp;
using NationalInstruments.Core;
using NationalInstruments.ComponentEditor.Design;
using NationalInstruments.DataManagement.Design;
using NationalInstruments.LabVIEW.Design;
using NationalInstruments.LabVIEW.Diagram.Design;
using NationalInstruments.Licensing;
using NationalInstruments.ProjectExplorer;
using NationalInstruments.Restricted.Search.Plugins.UI.FindReplace;
using NationalInstruments.Shell;
using NationalInstruments.SourceModel;
using NationalInstruments.Tools;

namespace NationalInstruments.Licensing
{
    /// <summary>Whether the product's licence check has passed; nothing starts until it has.</summary>
    public static class LicenseActivationStatus
    {
        public static bool ProductLicenseCheckPassed { get; set; }
    }
}

namespace NationalInstruments.Composition
{
    /// <summary>Hands out the host's composed services.</summary>
    public interface ICompositionHost
    {
        T GetSharedExportedValue<T>();
    }
}

namespace NationalInstruments.Compiler
{
    /// <summary>A project's development system.</summary>
    public interface ITargetScopeService
    {
    }
}

namespace NationalInstruments.Tools
{
    /// <summary>The program's command line, the program itself first.</summary>
    public class CommandLineArguments
    {
        private readonly string[] _arguments;

        internal CommandLineArguments(string[] arguments)
        {
            _arguments = arguments;
        }

        public int Count => _arguments.Length;

        /// <summary>Reads the value that follows "-name".</summary>
        public bool TryGetArgument(string name, out string value)
        {
            int index = Array.FindIndex(_arguments, 1, argument => string.Equals(argument, "-" + name, StringComparison.OrdinalIgnoreCase));
            value = index > 0 && index + 1 < _arguments.Length ? _arguments[index + 1] : null;
            return value != null;
        }
    }
}

namespace NationalInstruments.LabVIEW.Application
{
    /// <summary>Marks a part that warms the application up.</summary>
    public interface IApplicationWarmUp
    {
    }
}

namespace NationalInstruments.LabVIEW.Diagram.Design
{
    /// <summary>Describes a tool window.</summary>
    public interface IToolWindowTypeInfo
    {
        string UniqueID { get; }
    }
}

namespace NationalInstruments.Restricted.Shell
{
    /// <summary>A client of the product's online services, which the stand-in does not run.</summary>
    public interface INiDotComProductServicesClient
    {
        string RoutingServiceClientKey { get; }
    }
}

namespace NationalInstruments.Core
{
    public enum CodeReadiness
    {
        Release
    }

    public static class CodeReadinessSupport
    {
        public static CodeReadiness ReadinessLevel => CodeReadiness.Release;
    }

    /// <summary>What a feature set answers for a composable part.</summary>
    public enum FilterResult
    {
        Include,
        Filter
    }

    /// <summary>The running application.</summary>
    public class PlatformApplication : System.Windows.Application
    {
    }

    public class PlatformImage
    {
        internal PlatformImage(ImageSource source)
        {
            Source = source;
        }

        internal ImageSource Source { get; }
    }

    public class PlatformVisual
    {
        public static readonly PlatformVisual NullVisual = new PlatformVisual(null);

        internal PlatformVisual(UIElement element)
        {
            Element = element;
        }

        internal UIElement Element { get; }
    }

    public static class ResourceHelpers
    {
        public static PlatformImage LoadBitmapImage(Type type, string path)
        {
            return new PlatformImage(new BitmapImage(new Uri("pack://application:,,," + ComponentPath(type.Assembly, path))));
        }

        public static ResourceDictionary LoadDictionary(Assembly assembly, string path)
        {
            return (ResourceDictionary)System.Windows.Application.LoadComponent(new Uri(ComponentPath(assembly, path), UriKind.Relative));
        }

        public static Assembly GetAssembly(object value)
        {
            return value.GetType().Assembly;
        }

        private static string ComponentPath(Assembly assembly, string path)
        {
            return "/" + assembly.GetName().Name + ";component/" + path;
        }
    }

    public static class LocalizationHelpers
    {
        /// <summary>Marks a string that is not to be translated.</summary>
        public static string NotLocalized(string value)
        {
            return value;
        }
    }

    public static class ActionExtensions
    {
        public static void InvokeIfNotNull(this Action action)
        {
            action?.Invoke();
        }
    }

    public static class AsyncHelpers
    {
        public static readonly Task<bool> TrueCompletedTask = Task.FromResult(true);

        public static readonly Task<bool> FalseCompletedTask = Task.FromResult(false);
    }

    [Flags]
    public enum ActivityResourceAffinities
    {
        UserInterface = 1
    }

    /// <summary>Priorities of scheduled work, as dispatcher priorities.</summary>
    public enum AsyncTaskPriorityToken
    {
        LowestPriority = (int)DispatcherPriority.SystemIdle
    }

    /// <summary>Work that the scheduler runs until it answers true.</summary>
    public abstract class ScheduledActivity
    {
        protected ScheduledActivity(ActivityResourceAffinities affinity, AsyncTaskPriorityToken priority, string name)
        {
            Priority = (DispatcherPriority)priority;
        }

        internal DispatcherPriority Priority { get; }

        public abstract bool IsValid();

        protected internal abstract Task<bool> OnDoWorkAsync();
    }

    [Export]
    public class ScheduledActivityManager
    {
        /// <summary>
        /// Runs the activity on the user-interface dispatcher at the activity's priority, again each
        /// time it answers false while it is still valid.
        /// </summary>
        public async Task RunActivityAsync(ScheduledActivity activity)
        {
            Dispatcher dispatcher = System.Windows.Application.Current.Dispatcher;
            while (!await await dispatcher.InvokeAsync(activity.OnDoWorkAsync, activity.Priority) && activity.IsValid())
            {
            }
        }
    }
}

namespace NationalInstruments.Shell
{
    /// <summary>What a program hands to the shell to start.</summary>
    public abstract class StartupInfo
    {
        protected StartupInfo(CodeReadiness applicationQuality, string applicationName, object startupOptions, SplashScreen splashScreen)
        {
            SplashScreen = splashScreen;
        }

        internal SplashScreen SplashScreen { get; }

        public abstract IApplicationFeatureSet CreateFeatureSet();
    }

    /// <summary>The environment that a program runs the shell in.</summary>
    public interface IApplicationFeatureSet
    {
        string DefaultProjectSaveDirectory { get; }
    }

    /// <summary>The running shell: one main window, its menus and its composed services.</summary>
    public sealed class ShellApplication : ICompositionHost
    {
        private readonly CompositionContainer _container;

        private ShellApplication(ThemedLabVIEWApplicationFeatureSet featureSet)
        {
            Current = this;
            FeatureSet = featureSet;
            // The host's own services, less every part that the feature set filters out.
            _container = new CompositionContainer(new FilteredCatalog(
                new AssemblyCatalog(typeof(ShellApplication).Assembly),
                part => part.ExportDefinitions.All(export => featureSet.FilterExport(part, export.ContractName) != FilterResult.Filter)));
        }

        internal static ShellApplication Current { get; private set; }

        internal ThemedLabVIEWApplicationFeatureSet FeatureSet { get; }

        internal DocumentEditSite EditSite { get; } = new DocumentEditSite();

        /// <summary>Runs the program's feature set, and returns when the application exits.</summary>
        public static void RunStandalone(StartupInfo startupInfo)
        {
            if (!LicenseActivationStatus.ProductLicenseCheckPassed)
            {
                return;
            }
            startupInfo.SplashScreen?.Show(true);
            var app = new PlatformApplication();
            var shell = new ShellApplication((ThemedLabVIEWApplicationFeatureSet)startupInfo.CreateFeatureSet());
            ThemedLabVIEWApplicationFeatureSet featureSet = shell.FeatureSet;
            featureSet.Host = shell;
            featureSet.InitializeApplication(app);
            app.Resources = featureSet.GetApplicationResources();

            var window = new Window { Title = featureSet.ApplicationDisplayName, Icon = featureSet.ApplicationIcon?.Source };
            featureSet.InitializeApplicationWindow(new PlatformVisual(window));

            // The host's own commands, the File > New item of each document type, and the title bar's search box.
            var context = new CommandPresentationContext();
            context.Menus.AddRange(new[] { typeof(MenuPathCommands), typeof(ShellCommands), typeof(DocumentCommands), typeof(DocumentCustomCommandContentProvider), typeof(ProjectExplorerCommands), typeof(ComponentCommands), typeof(FindReplaceCommands), typeof(HelpCommonHelpers) }
                .SelectMany(type => type.GetFields())
                .Select(field => (ShellRelayCommand)field.GetValue(null)));
            context.Menus.Add(FiniteStateMachineDocumentType.NewDocumentCommand);
            context.TitleBar.Add(new ShellRelayCommand("Search", null) { UniqueId = "UpperRightSearchBox" });
            featureSet.CreateApplicationContent(context);
            context.Menus.RemoveAll(featureSet.CommandsToRemove.Contains);

            var menu = new Menu();
            AddMenuItems(menu.Items, context.Menus, null);
            AddMenuItems(menu.Items, context.TitleBar, null);
            window.InputBindings.AddRange(featureSet.InputBindings);
            var panel = new DockPanel();
            DockPanel.SetDock(menu, Dock.Top);
            panel.Children.Add(menu);
            PlatformVisual launcher = featureSet.CreateLauncherControl();
            if (launcher != PlatformVisual.NullVisual)
            {
                DockPanel.SetDock(launcher.Element, Dock.Top);
                panel.Children.Add(launcher.Element);
            }
            panel.Children.Add(shell.EditSite.Tabs);
            window.Content = panel;

            var arguments = new CommandLineArguments(Environment.GetCommandLineArgs());
            Project project = shell.GetSharedExportedValue<IDocumentManager>().ActiveProject;
            featureSet.InitializeNewProjectFromCommandLine(project, arguments);
            featureSet.InitializeFromCommandLine(project, arguments, null);
            app.Run(window);
        }

        public T GetSharedExportedValue<T>()
        {
            return _container.GetExportedValueOrDefault<T>();
        }

        /// <summary>Adds the commands under the parent, ordered by weight, each with the commands under it.</summary>
        private static void AddMenuItems(ItemCollection items, List<ShellRelayCommand> commands, ICommandEx parent)
        {
            foreach (ShellRelayCommand command in commands.Where(command => command.MenuParent == parent).OrderBy(command => command.Weight))
            {
                var item = new MenuItem { Header = command.LabelTitle, InputGestureText = command.Shortcut?.GetDisplayStringForCulture(System.Globalization.CultureInfo.CurrentCulture) };
                item.CommandParameter = new CommandParameter(command.LabelTitle, item);
                item.Command = command;
                AddMenuItems(item.Items, commands, command);
                items.Add(item);
            }
        }
    }
}

namespace NationalInstruments.LabVIEW.Design
{
    /// <summary>The base of a program's feature set: what the shell asks the program while it runs.</summary>
    public abstract class ThemedLabVIEWApplicationFeatureSet : IApplicationFeatureSet
    {
        protected ThemedLabVIEWApplicationFeatureSet(Guid identifier, StartupInfo startupInfo)
        {
            StartupInfo = startupInfo;
        }

        public StartupInfo StartupInfo { get; set; }

        public ICompositionHost Host { get; internal set; }

        public System.Windows.Input.InputBindingCollection InputBindings { get; } = new System.Windows.Input.InputBindingCollection();

        public string DefaultProjectSaveDirectory => InitialDefaultProjectSaveDirectory;

        public abstract PlatformImage ApplicationIcon { get; }

        public abstract bool SingleDocumentEditor { get; }

        public abstract IEnumerable<ICommandEx> CommandsToRemove { get; }

        protected abstract string InitialDefaultProjectSaveDirectory { get; }

        public abstract bool EnableProjectSupport { get; }

        public abstract bool SingleProjectOnly { get; }

        public abstract string ApplicationDisplayName { get; }

        public abstract string ApplicationShortName { get; }

        public abstract string VersionString { get; }

        public abstract bool ShouldRegisterDocumentTypes { get; }

        public virtual void CreateApplicationContent(ICommandPresentationContext context)
        {
        }

        public virtual void InitializeApplicationWindow(PlatformVisual rootWindow)
        {
        }

        public virtual bool AllowToolWindow(IToolWindowTypeInfo toolWindowInfo)
        {
            return true;
        }

        public virtual bool CanExecuteCommand(ICommandEx command, object sender, object commandParameter, DocumentEditSite editSite, ref bool handled)
        {
            return true;
        }

        public virtual void ExecuteCommand(ICommandEx command, object sender, object commandParameter, DocumentEditSite editSite, ref bool handled)
        {
        }

        public virtual FilterResult FilterExport(ComposablePartDefinition part, string exportIdentifier)
        {
            return FilterResult.Include;
        }

        public virtual void InitializeNewProject(Project project, ProjectCreateInfo projectCreateInfo)
        {
            project.DevSystem = CreateDevSystem(project);
        }

        protected abstract ITargetScopeService CreateDevSystem(Project project);

        public abstract PlatformVisual CreateLauncherControl();

        public abstract void InitializeNewProjectFromCommandLine(Project project, CommandLineArguments arguments);

        public abstract bool InitializeFromCommandLine(Project project, CommandLineArguments arguments, Action onCompleted);

        public virtual void InitializeApplication(PlatformApplication app)
        {
        }

        public virtual ResourceDictionary GetApplicationResources()
        {
            return new ResourceDictionary();
        }
    }
}

namespace NationalInstruments.Core.IO
{
    public static class LongPath
    {
        public static string GetDirectoryName(string path)
        {
            return Path.GetDirectoryName(path);
        }

        public static string Combine(string path1, string path2)
        {
            return Path.Combine(path1, path2);
        }
    }

    public static class LongPathDirectory
    {
        public static bool Exists(string path)
        {
            return Directory.Exists(path);
        }

        public static void CreateDirectory(string path)
        {
            Directory.CreateDirectory(path);
        }
    }
}
