using NationalInstruments.Composition;
using NationalInstruments.FunctionalSafetyEditor.Resources;
using NationalInstruments.Shell;
using NationalInstruments.SourceModel;

namespace NationalInstruments.PlatformFramework.FunctionalSafetyStateMachineEditor
{
    /// <summary>
    /// The editor specific commands: Save As.
    /// </summary>
    public static partial class StateMachineEditorCommands
    {
        /// <summary>
        /// Writes the active state machine document to a file picked in a save dialog, which the
        /// document stands for from then on. CanSaveAs makes sure that there is such a document.
        /// </summary>
        private static void HandleSaveFileAs(
            ICommandParameter parameter,
            ICompositionHost compositionHost,
            DocumentEditSite site)
        {
            IDocumentManager documentManager = compositionHost.GetSharedExportedValue<IDocumentManager>();
            Document document = site.ActiveDocument;

            Microsoft.Win32.SaveFileDialog saveDialog = new Microsoft.Win32.SaveFileDialog();
            // Fills both "{0}" slots of the filter with ".fsp", as the open dialog does.
            saveDialog.Filter = string.Format(
                System.Globalization.CultureInfo.CurrentCulture,
                LocalizedStrings.SaveAsDialogFilter,
                ".fsp");
            saveDialog.DefaultExt = ".fsp";
            saveDialog.InitialDirectory = documentManager.ActiveProject.FeatureSet.DefaultProjectSaveDirectory;
            saveDialog.FileName = document.Name;

            var dlgResult = saveDialog.ShowDialog();
            // ShowDialog returns a nullable bool. Cancel and null both end the command here.
            if (dlgResult != true)
            {
                return;
            }

            document.SaveAs(saveDialog.FileName);
        }
    }
}
