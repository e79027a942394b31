/*
 * Enables the ribbon buttons only when there is an active document and it is not a family
 * document.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace DrateNor
{
  [Transaction(TransactionMode.Manual)]
  [Regeneration(RegenerationOption.Manual)]
  [Journaling(JournalingMode.NoCommandData)]
  public class DrateNorAccessibilityCheck : IExternalCommandAvailability
  {
    public bool IsCommandAvailable(UIApplication applicationData, CategorySet selectedCategories)
    {
      try
      {
        if (applicationData?.ActiveUIDocument == null)
          return false;
        var doc = applicationData.ActiveUIDocument.Document;
        return !doc.IsFamilyDocument;
      }
      catch
      {
        // Any exception while reading the document disables the button instead of propagating.
        return false;
      }
    }
  }
}
