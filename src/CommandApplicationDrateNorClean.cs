/*
 * Removes a fixed set of shared parameters from the active model. It gathers names from five
 * Utilities lists, normalises each one, and walks the document's parameter bindings inside a
 * single transaction, deleting matching shared-parameter definitions. Failed deletes are logged
 * and skipped, and the elapsed time is logged at the end.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;

// -------------------------------
// Using Revit Core Objects
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.Text.RegularExpressions;

namespace DrateNor
{
  [Transaction(TransactionMode.Manual)]
  internal class CommandApplicationDrateNorClean : IExternalCommand
  {
    public Result Execute(
      ExternalCommandData commandData,
      ref string message,
      ElementSet elements)
    {
      // Make objects
      UIApplication uiApp = commandData.Application;
      UIDocument uiDoc = uiApp.ActiveUIDocument;
      Document doc = uiDoc.Document;

      Stopwatch timerMainProgram = new Stopwatch();
      timerMainProgram.Start();

      Utilities.SaveToLog("Start Remove old parameters");

      using (Transaction transaction = new Transaction(doc, 
        "Remove old parameters"))
      {
        // Perform change
        transaction.Start();

        // Make list
        List<string> names = Utilities.GetQUAVOVEXParametersType();
        // Names are concatenated without deduplication, so a repeated name finds no match on its
        // second pass because it was already deleted.
        names.AddRange(Utilities.GetQUAVOVEXParametersManual());
        names.AddRange(Utilities.GetQUAVOVEXParametersInstance());
        names.AddRange(Utilities.GetQUAVOVEXParametersInstanceManual());
        names.AddRange(Utilities.GetQUAVOVEXParametersProject());

        // Each name is compared with its first character removed and non-breaking spaces turned
        // into plain spaces; the match is exact and case-sensitive.
        foreach(var name in names)
        {
          // Clean up possible hexadecimal symbol from QUAVOVEX Parameters (A0)
          var shortName = Regex.Replace(name.Remove(0,1), @"\u00A0", " ");

          BindingMap map = doc.ParameterBindings;
          DefinitionBindingMapIterator iterator = 
            map.ForwardIterator();

          // Deleting a definition changes the binding map, so each name walks a fresh iterator
          // rather than one shared across names, and a delete starts the walk anew.
          iterator.Reset();
          while (iterator.MoveNext())
          {
            InternalDefinition definition = (InternalDefinition)iterator.Key;
            SharedParameterElement sharedParameterElement =
              doc.GetElement(definition.Id) as SharedParameterElement;

            // Only definitions backed by a SharedParameterElement are deleted, so a non-shared
            // parameter with the same name stays.
            if (sharedParameterElement != null && definition.Name == shortName)
            {
              try
              {
                doc.Delete(definition.Id);
                iterator = map.ForwardIterator();
              }
              catch(Exception)
              {
                // After a failed delete the walk continues on the same iterator, and the parameter
                // stays in the model.
                Utilities.SaveToLog(string.Format("Parameter:{0} did not be deleted",
                  shortName));
              }
            }
          }
        }

        transaction.Commit();

        Utilities.SaveToLog("Remove old parameters done");
      }
           
      timerMainProgram.Stop();

      // The format shows minutes, seconds and hundredths, so 83.456 s logs as "01:23.45"; whole
      // hours are not shown.
      Utilities.SaveToLog(string.Format("Remove old parameters time: {0}", 
        timerMainProgram.Elapsed.ToString("mm\\:ss\\.ff")));
      return Result.Succeeded;
    }
  }
}
