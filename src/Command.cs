using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using System.Windows.Media.Imaging;
using System.IO;
using System.Reflection;
using System;
using System.Windows.Forms;

namespace DrateNor
{
  [Transaction(TransactionMode.Manual)]
  public class Command : IExternalApplication
  {
    #region Ribbon panels

    private const string PanelLabel = "BS to QUAVOVEX";
    public const string tabName = "QUAVOVEX Nordic";
    public const string ImagePrefix = "DrateNor.Resources.";

    /// <summary>
    /// The button commands load from DrateNor.dll sitting next to the path returned by
    /// GetAppPath, so both files must share a folder.
    /// </summary>
    private readonly string commandsAssemblyLocation = Path.GetDirectoryName(Utilities.GetAppPath()) + "\\DrateNor.dll";

    public Result OnStartup(UIControlledApplication application)
    {
      // Get or create current ribbon panel
      RibbonPanel currentPanel = GetOrCreateRibbonPanel(application);
      // Button: Prepare to QUAVOVEX
      PushButtonData data = new PushButtonData("ButtonNameDrateNor", "DrateNor", commandsAssemblyLocation, $"DrateNor.{typeof(CommandApplicationDrateNor).Name}")
      {
        ToolTip = "BS To QUAVOVEX Nordic",
        LongDescription = "Prepare the model to switch from BIM Shark to QUAVOVEX Nordic",
        Image = GetEmbeddedImage("DraveRio_logo_16x16.png"),
        LargeImage = GetEmbeddedImage("DraveRio_logo_32x32.png")
      };
      // Add context help
      data.SetContextualHelp(new ContextualHelp(ContextualHelpType.Url, "https://support.example/article/164-migration-guide"));
      // Disable Button for Linked Documents
      data.AvailabilityClassName = "DrateNor.DrateNorAccessibilityCheck";
      // Both buttons land on the same panel, so the button names passed to PushButtonData must
      // stay distinct.
      currentPanel.AddItem(data);

      // Button: Clean Model
      PushButtonData dataButtonClean = new PushButtonData("ButtonNameDrateNorClean", "Clean", commandsAssemblyLocation, $"DrateNor.{typeof(CommandApplicationDrateNorClean).Name}")
      {
        ToolTip = "Clean Shared parameters",
        LongDescription = "Clean Model for BIM Shark shared parameters",
        Image = GetEmbeddedImage("DraveRio_logo_white_16x16.png"),
        LargeImage = GetEmbeddedImage("DraveRio_logo_white_32x32.png")
      };
      dataButtonClean.SetContextualHelp(new ContextualHelp(ContextualHelpType.Url, "https://support.example/article/164-migration-guide"));
      // Disable Button for Linked Documents
      dataButtonClean.AvailabilityClassName = "DrateNor.DrateNorAccessibilityCheck";
      currentPanel.AddItem(dataButtonClean);

      return Result.Succeeded;
    }

    // Get decoded the embedded image from the assembly resource
    public static BitmapSource GetEmbeddedImage(string name)
    {
      // Resource names are the assembly's default namespace plus folder, e.g.
      // "DrateNor.Resources.DraveRio_logo_16x16.png"; renaming the folder breaks every icon.
      var path = ImagePrefix + name;
      try
      {
        Assembly assm = Assembly.GetExecutingAssembly();
        Stream stream = assm.GetManifestResourceStream(path);
        return BitmapFrame.Create(stream);
      }
      catch (Exception ex)
      {
        // A missing resource shows a message box and returns null, so startup continues with a
        // button lacking its icon.
        MessageBox.Show("Name=" + name + "\n" + ex.Message);
        return null;
      }
    }

    public Result OnShutdown(UIControlledApplication application)
    {
      return Result.Succeeded;
    }

    private RibbonPanel GetOrCreateRibbonPanel(UIControlledApplication application)
    {
      // CreateRibbonTab throws when the tab already exists, for instance when another add-in made
      // it, so the exception is swallowed and the existing tab is reused.
      try
      {
        // Create tab if it won't exist
        application.CreateRibbonTab(tabName);
      }
      catch (Exception)
      {
      }

      // Getting ribbon panels
      RibbonPanel ribbonPanel = application.GetRibbonPanels(tabName).Find(x => x.Name == PanelLabel)
          ?? application.CreateRibbonPanel (tabName, PanelLabel);

      // Reusing a panel found by its label keeps a second load from adding a duplicate panel.
      return ribbonPanel;
    }

    #endregion
  }
}
