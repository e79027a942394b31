// Stand-in for the Revit API (Autodesk.Revit.UI): the application and its
// active document as a command sees them, the add-in interfaces, and the ribbon that an add-in fills.
using System;
using System.Collections.Generic;
using System.Windows.Media;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;

namespace Autodesk.Revit.UI
{
    public enum Result { Failed = -1, Succeeded = 0, Cancelled = 1 }

    public interface IExternalCommand
    {
        Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements);
    }

    public interface IExternalApplication
    {
        Result OnStartup(UIControlledApplication application);
        Result OnShutdown(UIControlledApplication application);
    }

    public interface IExternalCommandAvailability
    {
        bool IsCommandAvailable(UIApplication applicationData, CategorySet selectedCategories);
    }

    public class ExternalCommandData
    {
        public ExternalCommandData(UIApplication application) { Application = application; }

        public UIApplication Application { get; }
    }

    public class UIApplication
    {
        public UIApplication(Application application) { Application = application; }

        public Application Application { get; }
        public UIDocument ActiveUIDocument { get; private set; }

        public UIDocument OpenAndActivateDocument(string path)
        {
            ActiveUIDocument = new UIDocument(Application.OpenDocumentFile(path));
            return ActiveUIDocument;
        }
    }

    public class UIDocument
    {
        public UIDocument(Document document) { Document = document; }

        public Document Document { get; }
    }

    public class UIControlledApplication
    {
        private readonly Dictionary<string, List<RibbonPanel>> tabs = new Dictionary<string, List<RibbonPanel>>();

        /// <summary>Throws when the tab exists.</summary>
        public void CreateRibbonTab(string tabName)
        {
            if (tabs.ContainsKey(tabName))
                throw new ArgumentException("The tab \"" + tabName + "\" already exists.");
            tabs.Add(tabName, new List<RibbonPanel>());
        }

        public List<RibbonPanel> GetRibbonPanels(string tabName) => tabs[tabName];

        public RibbonPanel CreateRibbonPanel(string tabName, string panelName)
        {
            var panel = new RibbonPanel(panelName);
            tabs[tabName].Add(panel);
            return panel;
        }
    }

    public class RibbonPanel
    {
        internal RibbonPanel(string name) { Name = name; }

        public string Name { get; }

        /// <summary>
        /// In this stub the button is neither built from the data nor kept on the panel; Revit
        /// creates it on the panel and returns it.
        /// </summary>
        public PushButton AddItem(PushButtonData data) => new PushButton();
    }

    public class PushButton
    {
    }

    public class PushButtonData
    {
        /// <summary>
        /// The arguments are dropped here, so the assembly and class are never checked; Revit keeps
        /// them to run the command when the button is pressed.
        /// </summary>
        public PushButtonData(string name, string text, string assemblyName, string className)
        {
        }

        public string ToolTip { get; set; }
        public string LongDescription { get; set; }
        public ImageSource Image { get; set; }
        public ImageSource LargeImage { get; set; }
        public string AvailabilityClassName { get; set; }

        public void SetContextualHelp(ContextualHelp help)
        {
        }
    }

    public enum ContextualHelpType { Url }

    public class ContextualHelp
    {
        public ContextualHelp(ContextualHelpType type, string helpPath)
        {
        }
    }
}
