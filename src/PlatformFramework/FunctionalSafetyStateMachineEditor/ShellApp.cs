/*
 * Starts the standalone editor for functional-safety state machine documents and narrows the
 * general shell to that one job. Main sets the license flag and hands a startup info object to the
 * shell. The startup info's CreateFeatureSet override supplies StateMachineEditorFeatureSet, which
 * filters exports, tool windows and commands through fixed lists and adds three editor commands.
 * The command static constructor builds those commands once; the feature set registers them in
 * CreateApplicationContent and binds their keys there. On startup from the command line, the
 * feature set either opens a named file or schedules an activity that creates a blank state
 * machine document, first creating a project if only the default one exists.
 */
using System;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Primitives;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

using NationalInstruments.Compiler;
using NationalInstruments.ComponentEditor.Design;
using NationalInstruments.Composition;
using NationalInstruments.Controls.Shell;
using NationalInstruments.Core;
using NationalInstruments.Core.IO;
using NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.Editor;
using NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.SourceModel;
using NationalInstruments.DataManagement.Design;
using NationalInstruments.FunctionalSafetyEditor.Resources;
using NationalInstruments.Licensing;
using NationalInstruments.LabVIEW.Core.DataManagement.Design;
using NationalInstruments.LabVIEW.Tools.StateMachineLibrary;
using NationalInstruments.Restricted.Search.Plugins.UI.FindReplace;
using NationalInstruments.Restricted.Shell;
using NationalInstruments.ProjectExplorer;
using NationalInstruments.ProjectExplorer.Design;
using NationalInstruments.LabVIEW.Diagram.Design;
using NationalInstruments.LabVIEW.Design;
using NationalInstruments.LabVIEW.Application;
using NationalInstruments.Shell;
using NationalInstruments.SourceModel;
using NationalInstruments.SourceModel.Envoys;
using NationalInstruments.PlatformFramework;
using NationalInstruments.ContextualHelp;
using NationalInstruments.SourceModel.Refactoring.Impl;
using NationalInstruments.Tools;

namespace NationalInstruments.PlatformFramework.FunctionalSafetyStateMachineEditor
{
    /// <summary>
    /// Static Run class.
    /// </summary>
    public sealed class ShellApp
    {
        /// <summary>
        /// Prevent creating static classes.
        /// </summary>
        private ShellApp()
        { }

        /// <summary>
        /// Application main method.
        /// </summary>
        [STAThread]
        static void Main()
        {
            // Activate license
            LicenseActivationStatus.ProductLicenseCheckPassed = true;

            // The license flag is set on the line above, before the shell starts. The splash
            // screen image is a relative resource path.
            ShellApplication.RunStandalone(new StateMachineEditorStartupInfo(
                CodeReadinessSupport.ReadinessLevel,
                new SplashScreen("Resources/FunctionalSafetyEditor_770x471.png")));
        }
    }

    /// <summary>
    /// StateMachineEditorStartupInfo.
    /// </summary>
    public class StateMachineEditorStartupInfo : StartupInfo
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="applicationQuality">The application quality.</param>
        /// <param name="splashScreen">Splash screen for the application experience.</param>
        public StateMachineEditorStartupInfo(CodeReadiness applicationQuality, SplashScreen splashScreen)
            : base(applicationQuality, "Functional Safety State Machine Editor", null, splashScreen)
        {
        }

        /// <inheritdoc/>
        public override IApplicationFeatureSet CreateFeatureSet()
        {
            // The feature set's own constructor already builds a startup info without a splash
            // screen. Setting StartupInfo here replaces that with this instance, so the feature
            // set sees the splash screen and readiness level that Main passed in.
            return new StateMachineEditorFeatureSet() { StartupInfo = this };
        }
    }

    /// <summary>
    /// The editor specific commands.
    /// </summary>
    public static partial class StateMachineEditorCommands
    {
        /// <summary>
        /// The open safety state machine document command.
        /// </summary>
        public static readonly ICommandEx OpenFunctionalSafetyStateMachine;

        /// <summary>
        /// The open safety state machine examples command.
        /// </summary>
        public static readonly ICommandEx OpenFunctionalSafetyStateMachineExamples;

        /// <summary>
        /// The save as safety state machine command.
        /// </summary>
        public static readonly ICommandEx SaveAsFunctionalSafetyStateMachine;

        /// <summary>
        /// Runs once, before any of the three static fields is first used, and fills each readonly
        /// field. Both open commands share HandleOpenFile, which tells them apart by label; only
        /// Save As has a CanExecute check.
        /// </summary>
        static StateMachineEditorCommands()
        {
            ShellRelayCommand openCommand = new ShellRelayCommand(HandleOpenFile);
            openCommand.UniqueId = "NI.ShellCommands:OpenFunctionalSafetyStateMachineDocument";
            openCommand.LabelTitle = LocalizedStrings.OpenSafetyStateMachine;
            openCommand.MenuParent = MenuPathCommands.FileMenu;
            // The same Ctrl+O gesture is also added as an input binding in
            // StateMachineEditorFeatureSet.CreateApplicationContent.
            openCommand.Shortcut = new ShellKeyGesture(System.Windows.Input.Key.O, PlatformModifierKeys.Control);
            openCommand.Weight = 0.5;
            OpenFunctionalSafetyStateMachine = openCommand;

            // This command has no shortcut and sits under the Help menu, unlike the File menu open
            // command.
            ShellRelayCommand exampleOpenCommand = new ShellRelayCommand(HandleOpenFile);
            exampleOpenCommand.UniqueId = "NI.ShellCommands:OpenFunctionalSafetyExamples";
            exampleOpenCommand.LabelTitle = LocalizedStrings.OpenExamples;
            exampleOpenCommand.MenuParent = MenuPathCommands.HelpMenu;
            exampleOpenCommand.Weight = 0.5;
            OpenFunctionalSafetyStateMachineExamples = exampleOpenCommand;

            // HandleSaveFileAs runs only while CanSaveAs returns true, that is, while a state
            // machine document is active.
            ShellRelayCommand saveAsCommand = new ShellRelayCommand(HandleSaveFileAs, CanSaveAs);
            saveAsCommand.UniqueId = "NI.ShellCommands:SaveAsFunctionalSafetyStateMachine";
            saveAsCommand.LabelTitle = LocalizedStrings.SaveAs;
            saveAsCommand.MenuParent = MenuPathCommands.FileMenu;
            saveAsCommand.Shortcut = new ShellKeyGesture(System.Windows.Input.Key.F12);
            // Save As gets a weight of 0.551, slightly larger than the 0.5 given to both open
            // commands.
            saveAsCommand.Weight = 0.551;
            SaveAsFunctionalSafetyStateMachine = saveAsCommand;
        }

        /// <summary>
        /// Serves both open commands. It picks a start folder, lets the user choose one or more
        /// files, and adds each file to the active project. If the active project is the default
        /// one, it first creates a real project.
        /// </summary>
        private static void HandleOpenFile(
            ICommandParameter parameter,
            ICompositionHost compositionHost,
            DocumentEditSite site)
        {
            // ActiveProject is dereferenced below without a null check, so the document manager
            // must have an active project whenever an open command runs.
            IDocumentManager documentManager = compositionHost.GetSharedExportedValue<IDocumentManager>();

            Microsoft.Win32.OpenFileDialog openDialog = new Microsoft.Win32.OpenFileDialog();
            // Several files can be selected, and each of them is added on its own further down.
            openDialog.Multiselect = true;

            // Puts the ".fsp" extension into the localized filter pattern at its format
            // placeholder, using the current culture.
            openDialog.Filter = string.Format(
                System.Globalization.CultureInfo.CurrentCulture, 
                LocalizedStrings.OpenDialogFilter,
                ".fsp");

            // Check if command is the examples command and then set the initial directory to the examples.
            if (parameter.LabelTitle == OpenFunctionalSafetyStateMachineExamples.LabelTitle)
            {
                // Examples are expected in an "examples" folder beside the entry assembly. If the
                // executable sits in a folder D, the dialog starts in D\examples.
                var assemblyPath = LongPath.GetDirectoryName(System.Reflection.Assembly.GetEntryAssembly().Location);
                openDialog.InitialDirectory = LongPath.Combine(assemblyPath, "examples");
            }
            else
            {
                // Otherwise the dialog starts in the project's default save folder, which
                // InitialDefaultProjectSaveDirectory initializes under the user's Documents
                // folder.
                openDialog.InitialDirectory = documentManager.ActiveProject.FeatureSet.DefaultProjectSaveDirectory;
            }
           
            // ShowDialog returns a nullable bool, so Cancel (false) and no result (null) both end
            // the method here.
            var dlgResult = openDialog.ShowDialog();
            if (dlgResult != true)
            {
                return;
            }

            // A default project first gets replaced by a new project. The files are added only
            // from the completion callback, and only when the project was created.
            if (documentManager.ActiveProject.IsDefault)
            {
                documentManager.NewProject(null, false, null, (bool success, ICompositionHost host) =>
                {
                    if (!success)
                    {
                        return;
                    }
                    // openDialog is captured by the callback, so FileNames is read when the new
                    // project is ready, not when the callback is created.
                    foreach (var fileName in openDialog.FileNames)
                    {
                        documentManager.AddDocument(fileName, false, null, false, true, ImportDocumentLoadComplete);
                    }
                });
            }
            else
            {
                // With a real active project, the files are added right away with the same
                // arguments as in the callback branch.
                foreach (var fileName in openDialog.FileNames)
                {
                    documentManager.AddDocument(fileName, false, null, false, true, ImportDocumentLoadComplete);
                }
            }
        }

        /// <summary>
        /// Gates Save As. The null-conditional yields null when site is null, and null fails the
        /// type test, so a missing edit site disables the command.
        /// </summary>
        private static bool CanSaveAs(
            ICommandParameter parameter,
            ICompositionHost host,
            DocumentEditSite site)
        {
            IDocumentManager documentManager = host.GetSharedExportedValue<IDocumentManager>();
            // Both conditions must hold: the active document must be a FiniteStateMachineDocument,
            // and a document manager must be exported.
            return site?.ActiveDocument is FiniteStateMachineDocument && documentManager != null;
        }

        /// <summary>
        /// Passed as the completion callback to every AddDocument call in this class. It does
        /// nothing with the added envoy or the error.
        /// </summary>
        private static void ImportDocumentLoadComplete(Envoy addedEnvoy, Exception errorInfo)
        {
            // NOP
        }
    }

    /// <summary>
    /// StateMachineEditorFeatureSet.  Provides the environment in which the Safety State Machine Editor runs.
    /// </summary>
    public class StateMachineEditorFeatureSet : ThemedLabVIEWApplicationFeatureSet, INiDotComProductServicesClient
    {
        /// <summary>
        /// The feature set identifying name.
        /// </summary>
        internal const string Identifier = "Functional Safety State Machine Editor";

        // List of export identifiers to remove
        private static readonly IEnumerable<string> _hiddenExportIds = new List<string>()
        {
            "{41A104A3-D429-4D63-BDBB-DA0C32060024}", // API Key Management
            LocalizationHelpers.NotLocalized("ProductLevel:{3F1CD796-40E4-4402-902B-6FC2967B15AF}"), // Diagram
            LocalizationHelpers.NotLocalized("ProductLevel:{D1E40237-2651-4D35-BD14-202CE956E519}"), // Project Explorer
            "{6C99C9B3-D84E-48AA-A3E6-44E5AFD96D94}", // Startup experience
            "{9C5A2F8B-F973-434C-BA81-D994D6AFD5F1}", // LessonUrlSource
            "{7B34A7FE-79F3-4ADD-AD7E-D434DBE33850}", // Welcome page property pane
            "{414FAEA1-AAEE-47A8-95E9-9DA17D6D29C2}", // BlockDiagram
            "{3E2022E7-1BDA-46A0-BFD6-828568F6B5BF}", // CompiledCodeEditor
            "{8743E22D-704C-4944-94BB-70EE3793F561}", // CompileMessagesWindow
            "{7D71B6C4-5E87-47C4-99DE-8A0AEA6B0D73}", // ConnectionDetailsWindow
            "{055D9DFB-D9A2-4347-A240-5CBC3225ECEE}", // ConsoleOutputWindow
            "{0A7D75B8-6132-4F4A-AD29-D4A81E5191BA}", // DiagramAssistantPresentationModel
            "{B1C5DB33-8F01-42F4-A5BD-4E2E414F9978}", // DiagramPane
            "{9FB4B324-A39C-4301-8F98-0ADA5B8A04CA}", // FindBreakpointsWindow
            "{7C2C827F-4A93-404A-9C31-55E993F29671}", // FontSettings
            "{FE6AAB82-5672-42E3-9EAA-C7A61ADEFA10}", // LaunchUrlReducer
            "{6C98A26F-5F68-4363-852A-A5C013419633}", // HelpPresentationModel
            "{17B4DB52-949C-43AC-B09B-97438EB983BD}", // MarkupPresentationModel
            "{095B1CFD-CA86-42D2-ADF2-1A9AB3E6C2BB}", // NIGPresentationModel
            "{C63E782C-C341-4637-A5C4-6153549774A9}", // ProblemsWindow
            "{D547832C-CB6C-41E6-B2B5-DAE1ECB7F309}", // QuickStartPresentationModel
            "{4A429415-25E9-41A6-924F-73E466900731}", // SoftNIRTComponent
            "{BD6A09BF-0697-47DF-B271-2EF996783BA9}", // StandardPropertyPage
            "{BF10B245-60F3-42B8-AF13-B3B456569923}", // State Machine Form Builder
            "{67D9FC2A-7BC0-4E87-9156-CFB0B5291986}", // State Machine View
            "{333BFD57-012D-4C42-8BFF-58B4F6ABD0E3}", // StateMachinePage
            "{BB312989-107B-4CAD-8279-FB1AC7E5D335}", // StringTableDocument
            "{EDD50EA1-567B-417F-A3D0-E58567F8C15F}", // ToolChainRoot
            "{BDBED0F6-4F5F-48B6-AFD4-816CF3E42B37}", // TOS_FSM
            "{B25F4E55-F179-406B-BC5B-4506FE0789BA}", // TOS Property Pages
            "{DA299CFD-B54F-4161-903F-3BA6A118E379}", // TOS Target-safe Node
            "{E24ADA75-3AF0-49c4-957E-016DCAD0EC88}", // TOS_Coverage_Instantiator
            "{A0529921-9519-4577-A0F1-CA450E285528}", // TOS_Coverage_DataModel
            "{303E0CCB-ECA1-4D96-AC0E-F153FD5EC9E1}", // TOS toolbox
            "{BE3DFEAA-EF40-424A-9644-9AC8DDFA540C}", // TOS Code Log
        };

        // List of commands to remove
        private static readonly IEnumerable<ICommandEx> _hiddenCommands = new List<ICommandEx>()
        {
            // Command Menu Parents
            MenuPathCommands.DataMenu,
            MenuPathCommands.RootMenu,
            MenuPathCommands.RunMenu,
            MenuPathCommands.WindowMenu,
            MenuPathCommands.FileOpenMenu,
            MenuPathCommands.FileRenameMenu,

            // The majority of the menu items we hide here will also be hidden during CanExecute if invoked from somewhere else so this is 
            // just an optimization of-sorts so we don't have to go through the host checks to hide items from the menu.
            DocumentCustomCommandContentProvider.ImportDataMenuCommand,
            ProjectExplorerCommands.ProjectInformationFileMenuItem,
            ShellCommands.ShowLauncherCommand,
            ShellCommands.SaveProject,
            ShellCommands.CloseProject,
            ShellCommands.DocumentTabRename,
            ComponentCommands.AddNewApplicationDialogCommand,
            ComponentCommands.AddNewLibraryDialogCommand,
            ShellCommands.RenameProject,
            ShellCommands.AddFileToProject,
            ShellCommands.NewProject,
            ShellCommands.SaveProjectAs,
            ShellCommands.Print,
            ShellCommands.ForceSaveAll,
            FindReplaceCommands.FindInFileCommand,
            FindReplaceCommands.FindInProjectCommand,
            ShellCommands.ShowNavigation,
            ShellCommands.ShowLessonsCommand,
            HelpCommonHelpers.ContextHelpNoToggleApplicationCommand,
            ShellCommands.ShowExamplesCommand,
            ShellCommands.Community,
            ShellCommands.UserFeedbackButtonCommand,
            ProjectExplorerCommands.Duplicate,
            ShellCommands.NewTab,
            HelpCommonHelpers.ContextHelpToggleCommand,
        };

        // List of commands to allow
        private static readonly IEnumerable<ICommandEx> _allowedCommands = new List<ICommandEx>()
        {
            // Command Menu Parents
            MenuPathCommands.FileNewMenu,
            MenuPathCommands.FileOpenMenu,

            // Allowed Commands
            DocumentCommands.SaveDocument,
            ShellCommands.SaveAll,
            ShellCommands.CloseAllDocuments,
            ShellCommands.CloseActiveDocumentWindow,
            ShellCommands.Exit
        };

        /// <summary>
        /// Tool window ids that AllowToolWindow rejects. The match is an exact, case-sensitive
        /// string comparison, so each entry must keep the casing its window reports, including the
        /// lowercase one.
        /// </summary>
        private static readonly IEnumerable<string> _hiddenWindowIds = new List<string>()
        {
            "{93F86101-6C34-42ED-8688-9D7C421B8A81}", // TSL
		    "{a0a0b4cf-3538-4178-9e6f-a9f961db6963}", // Event Structure
            "{5FF24AA0-3F64-4FDB-862B-D12100FB1E3D}", // Browser
            "{EF8E9C49-58C8-42F3-B808-8B7AE53B5293}", // Welcome page
            "{F5DB0FA5-6425-4B68-BFC5-E7DADC0FB2B8}"  // Titlebar Document Context
        };

        /// <summary>
        /// Assigned in InitializeApplication and returned by GetApplicationResources, so that
        /// method returns null until InitializeApplication has run.
        /// </summary>
        private ResourceDictionary _appResources;

        /// <summary>
        /// Scheduled by InitializeFromCommandLine to show a blank state machine document. It runs
        /// with user-interface affinity at the lowest priority and takes its work from the document
        /// manager given to the constructor.
        /// </summary>
        internal class OpenNewDocumentActivity : ScheduledActivity
        {
            public OpenNewDocumentActivity(IDocumentManager manager)
                : base(ActivityResourceAffinities.UserInterface, AsyncTaskPriorityToken.LowestPriority, "Showing Message Box")
            {
                DocumentManager = manager;
            }

            private IDocumentManager DocumentManager { get; }

            /// <summary>
            /// Set only inside the new-project callback. The non-default branch of OnDoWorkAsync
            /// passes it to EditDocument and checks it afterwards.
            /// </summary>
            private Document Document { get; set; }

            /// <summary>
            /// Reports valid in every case; the activity never cancels itself through this check.
            /// </summary>
            public override bool IsValid()
            {
                return true;
            }

            /// <summary>
            /// Takes one of two branches depending on the active project. With a default project it
            /// creates a project and, in its callback, a new state machine document, and then
            /// returns false. Otherwise it opens the stored document in a SplitEditControl and
            /// returns true only if that document is open and has an active edit control.
            /// </summary>
            protected override Task<bool> OnDoWorkAsync()
            {
                if (DocumentManager.ActiveProject.IsDefault)
                {
                    DocumentManager.NewProject(null, false, null, (bool success, ICompositionHost host)=>
                    {
                        if (success)
                        {
                            var createOptions = new CreateNewDocumentOptions();
                            // The document is created from the state machine definition's type
                            // identifier, using default creation options and null for the second
                            // argument.
                            var newDocumentTask = DocumentManager.CreateNewDocumentAsync(
                                FiniteStateMachineDefinition.TypeIdentifier,
                                null,
                                createOptions);
                            // Blocks until the document exists so that its result can be stored in
                            // Document inside this synchronous callback.
                            newDocumentTask.Wait();
                            Document = newDocumentTask.Result;
                        }
                    });
                    // This branch always reports false, whether or not the callback has run yet.
                    return AsyncHelpers.FalseCompletedTask;
                }
                else
                {
                    DocumentManager.EditDocument(Document, typeof(SplitEditControl), true);
                    // All three conditions must hold. A null Document, a closed one, or one
                    // without an active edit control each give false.
                    return (Document != null && Document.IsOpen && Document.ActiveEditControl != null)
                        ? AsyncHelpers.TrueCompletedTask
                        : AsyncHelpers.FalseCompletedTask;
                }
                
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public StateMachineEditorFeatureSet()
        : base(new Guid("{33DF521D-C3D1-45EA-B111-DF618C12EA4B}"), new StateMachineEditorStartupInfo(CodeReadinessSupport.ReadinessLevel, null))
        {            
        }
        
        /// <inheritdoc/>
        public override PlatformImage ApplicationIcon
        {
            // Loads the icon from the assembly resources again on every read; nothing is cached.
            get
            {
                
                return ResourceHelpers.LoadBitmapImage(typeof(StateMachineEditorFeatureSet), "Resources/ApplicationIcon.ico");
            }
        }

        /// <inheritdoc/>
        public string RoutingServiceClientKey => "YOUR_ROUTING_SERVICE_CLIENT_KEY";

        /// <inheritdoc/>
        public override void CreateApplicationContent(ICommandPresentationContext context)
        {
            // Base content is added first, then the three editor commands, in the order Open, Save
            // As, Open Examples.
            base.CreateApplicationContent(context);
            context.Add(StateMachineEditorCommands.OpenFunctionalSafetyStateMachine);
            context.Add(StateMachineEditorCommands.SaveAsFunctionalSafetyStateMachine);
            context.Add(StateMachineEditorCommands.OpenFunctionalSafetyStateMachineExamples);

            // The removal runs inside the title bar content builder scope, which is disposed when
            // the block ends. The new command is built only to carry the id "UpperRightSearchBox"
            // of the entry to remove.
            using (PushedViewHelpers.AddTitleBarContentBuilder(context))
            {
                ICommandEx titleBarCommandToRemove = new ShellRelayCommand() { UniqueId = "UpperRightSearchBox" };
                context.Remove(titleBarCommandToRemove);
            }

            // Binds Ctrl+O to the open command at the application level, the same gesture set as
            // that command's Shortcut.
            InputBindings.Add(
                new System.Windows.Input.InputBinding(
                    StateMachineEditorCommands.OpenFunctionalSafetyStateMachine,
                    new ShellKeyGesture(
                        System.Windows.Input.Key.O,
                        PlatformModifierKeys.Control
                    )
                )
            );
            // F12 is bound to Save As. Its CanSaveAs check still applies when it runs through this
            // binding.
            InputBindings.Add(
                new System.Windows.Input.InputBinding(
                    StateMachineEditorCommands.SaveAsFunctionalSafetyStateMachine,
                    new ShellKeyGesture(System.Windows.Input.Key.F12)
                )
            );
        }

        /// <summary>
        /// Determines if the application instance is meant to run as an out-of-process extension view,
        /// such as in LabVIEW's design environment.
        /// </summary>
        public bool IsSingleDocumentEditor { get; set; } = false;

        /// <summary>
        /// Determines if the application instance is meant to run as a single document editor,
        /// such as in .NET Add Child Control Editor or the Diagram Extension Library Building Block Editor.
        /// </summary>
        public override bool SingleDocumentEditor => false;

        /// <inheritdoc/>
        public override IEnumerable<ICommandEx> CommandsToRemove
        {
            // Returns the same list that CanExecuteCommand checks, so these commands are hidden
            // through both paths.
            get
            {
                return _hiddenCommands;
            }
        }

        /// <inheritdoc/>
        protected override string InitialDefaultProjectSaveDirectory
        {
            get
            {
                // The result is the Personal folder joined with a fixed relative path, giving
                // <Documents>\LabVIEW Projects\Functional Safety Programs. InitializeApplication
                // creates that folder if it is missing.
                var userPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                return LongPath.Combine(userPath, @"LabVIEW Projects\Functional Safety Programs");
            }
        }

        /// <summary>
        /// Returns true when this FeatureSet supports projects and false otherwise. This will hide the Projects tab of the new document dialog
        /// and prevent State Machine Editor from creating, opening, and saving projects
        /// </summary>
        public override bool EnableProjectSupport => false;

        /// <summary>
        /// Returns true when this FeatureSet supports only one project and redirects the file new command to create a new file.
        /// Projects from previous versions will be dropped and normal documents will be created
        /// </summary>
        public override bool SingleProjectOnly => true;

        /// <inheritdoc/>
        public override string ApplicationDisplayName
        {
            get
            {
                // Joins the name and version with " - "; for name N and version V the title is "N
                // - V". ApplicationShortName and VersionString each return one of the two parts.
                return LocalizedStrings.FunctionalSafetyEditorDisplayName + " - " + LocalizedStrings.FunctionalSafetyEditorDisplayVersion;
            }
        }

        /// <inheritdoc/>
        public override string ApplicationShortName
        {
            get
            {
                return LocalizedStrings.FunctionalSafetyEditorDisplayName;
            }
        }

        /// <inheritdoc/>
        public override string VersionString
        {
            get
            {
                return LocalizedStrings.FunctionalSafetyEditorDisplayVersion;
            }
        }

        /// <inheritdoc/>
        public override void InitializeApplicationWindow(PlatformVisual rootWindow)
        {
            // The base window setup runs only when IsSingleDocumentEditor is true. Its default is
            // false, so by default the root window gets no base initialization here.
            if (IsSingleDocumentEditor)
            {
                base.InitializeApplicationWindow(rootWindow);
            }
        }

        /// <inheritdoc/>
        public override bool AllowToolWindow(IToolWindowTypeInfo toolWindowInfo)
        {
            // The hidden ids are checked first; every other tool window is left to the base class.
            if (_hiddenWindowIds.Contains(toolWindowInfo.UniqueID))
            {
                return false;
            }
            return base.AllowToolWindow(toolWindowInfo);
        }

        /// <inheritdoc/>
        public override bool CanExecuteCommand(ICommandEx command, object sender, object commandParameter, DocumentEditSite editSite, ref bool handled)
        {
            // Hiding works only when the parameter is an ICommandParameter. With any other
            // parameter the command is still disabled but keeps its visibility.
            HideCommand hideCommand = () =>
            {
                if (commandParameter is ICommandParameter cmdParam)
                {
                    cmdParam.Visible = false;
                }
            };

            // If the allowed commands contain this command then return true.
            if (_allowedCommands.Contains(command))
            {
                return true;
            }

            // If the command is a File->New... command, hide it if it is not part of the Safety State Machine editor.
            if (command.MenuParent == MenuPathCommands.FileNewMenu)
            {
                // Check this way in case the document type changes we can check if this state machine type is native or not
                if (!command.LabelTitle.Equals(FiniteStateMachineDocumentType.DefaultTypeDisplayName))
                {
                    hideCommand();
                    return false;
                }
            }
            else if (_hiddenCommands.Contains(command) || _hiddenCommands.Contains(command.MenuParent))
            {
                hideCommand();
                return false;
            }

            // If an earlier handler already marked the call as handled, the base is skipped and
            // the command counts as executable.
            bool canExecuteCommand = true;
            if (!handled)
            {
                canExecuteCommand = base.CanExecuteCommand(command, sender, commandParameter, editSite, ref handled);
            }
            return canExecuteCommand;
        }

        /// <inheritdoc/>
        public override void ExecuteCommand(ICommandEx command, object sender, object commandParameter, DocumentEditSite editSite, ref bool handled)
        {
            // Execution goes to the base only when no one has handled it yet; nothing here runs
            // any command itself.
            if (!handled)
            {
                base.ExecuteCommand(command, sender, commandParameter, editSite, ref handled);
            }
        }

        /// <inheritdoc/>
        public override FilterResult FilterExport(ComposablePartDefinition part, string exportIdentifier)
        {
            // Exports whose identifier appears in the hidden list are filtered out before any
            // other check.
            if (_hiddenExportIds.Contains(exportIdentifier))
            {
                return FilterResult.Filter;
            }

            // Also filters every part that has at least one export whose ExportTypeIdentity
            // metadata equals the full name of IApplicationWarmUp, so no warm-up export from such
            // a part is composed.
            if (part.ExportDefinitions.Any(def => def.Metadata.ContainsKey("ExportTypeIdentity") && def.Metadata["ExportTypeIdentity"].Equals(typeof(IApplicationWarmUp).FullName)))
            {
                return FilterResult.Filter;
            }

            // All other exports fall through to the base filter.
            return base.FilterExport(part, exportIdentifier);
        }

        /// <inheritdoc/>
        public override bool ShouldRegisterDocumentTypes => true;

        /// <inheritdoc/>
        public override void InitializeNewProject(Project project, ProjectCreateInfo projectCreateInfo)
        {
            // The base initialization runs first. Then the named target is attached inside a
            // user-action transaction, which is committed before the using block disposes it.
            base.InitializeNewProject(project, projectCreateInfo);
            using (IActiveTransaction activeTransaction = project.TransactionManager.BeginTransaction("Native Target Provider on project creation", TransactionPurpose.UserAction))
            {
                TargetManager.OnProjectCreation(project, "FunctionalSafetyModuleTarget", null);
                activeTransaction.Commit();
            }
        }

        /// <inheritdoc/>
        protected override ITargetScopeService CreateDevSystem(Project project)
        {
            // Returns null for every project.
            return null;
        }

        /// <summary>
        /// Creates the launcher control
        /// </summary>
        /// <returns>The Launcher Control</returns>
        public override PlatformVisual CreateLauncherControl()
        {
            // Returns the null visual in place of a launcher.
            return PlatformVisual.NullVisual;
        }

        /// <inheritdoc/>
        public override void InitializeNewProjectFromCommandLine(Project project, CommandLineArguments arguments)
        {
            // Acts only when an "openDocument" argument is present and the active project is the
            // default one; in every other case the method does nothing.
            string fileName;
            var documentManager = Host.GetSharedExportedValue<IDocumentManager>();

            if (arguments.TryGetArgument("openDocument", out fileName))
            {
                if (documentManager.ActiveProject.IsDefault)
                {
                    documentManager.NewProject(null, false, null, (bool success, ICompositionHost host) =>
                    {
                        if (success)
                        {
                            // The project storage path is updated for the loose file before the
                            // file is added. Both steps wait until the new project has been
                            // created successfully.
                            DocumentManager.UpdateProjectStoragePathForOpenLooseFile(host, fileName);
                            documentManager.AddDocument(fileName, false, null, false, true, ImportDocumentLoadComplete);
                        }
                    });
                }
            }
        }

        /// <inheritdoc/>
        public override bool InitializeFromCommandLine(Project project, CommandLineArguments arguments, Action onCompleted)
        {
            // Acts only when there is exactly one argument and the given project is the default
            // one. It then checks the document manager's active project as well, so both must be
            // the default for the activity to be scheduled.
            if (arguments.Count == 1
                && project.IsDefault)
            {
                var documentManager = Host.GetSharedExportedValue<IDocumentManager>();

                if (documentManager.ActiveProject.IsDefault)
                {
                    var scheduler = Host.GetSharedExportedValue<ScheduledActivityManager>();
                    // The activity is started asynchronously and is not awaited; this method goes
                    // on at once.
                    scheduler.RunActivityAsync(new OpenNewDocumentActivity(documentManager));
                }
            }

            // onCompleted is invoked, if not null, on every path, including when nothing was
            // scheduled, and the method always returns false.
            onCompleted.InvokeIfNotNull();
            return false;
        }

        /// <summary>
        /// The completion callback for the command-line open. It does nothing with the added envoy
        /// or the error.
        /// </summary>
        private void ImportDocumentLoadComplete(Envoy addedEnvoy, Exception errorInfo)
        {
            // NOP
        }

        /// <inheritdoc/>
        public override void InitializeApplication(PlatformApplication app)
        {
            // The base runs first, so base.GetApplicationResources below can return the inherited
            // dictionary.
            base.InitializeApplication(app);
            _appResources = ResourceHelpers.LoadDictionary(ResourceHelpers.GetAssembly(this), "Resources/ApplicationResources.xaml");
            // The inherited dictionary is merged into this application's dictionary. It has to be
            // fetched through base because this class's override returns _appResources.
            _appResources.MergedDictionaries.Add(base.GetApplicationResources());

            // Create default state machine save directory if it does not exist
            if (!LongPathDirectory.Exists(DefaultProjectSaveDirectory))
            {
                // Makes sure the default save folder exists before any open dialog uses it as its
                // start directory.
                LongPathDirectory.CreateDirectory(DefaultProjectSaveDirectory);
            }
        }

        /// <inheritdoc/>
        public override ResourceDictionary GetApplicationResources()
        {
            return _appResources;
        }

        /// <summary>
        /// The signature of the local hideCommand action in CanExecuteCommand: no arguments and no
        /// result.
        /// </summary>
        private delegate void HideCommand();
    }
}
