/*
 * Builds test documents from model text. Open turns each '|' into a tab, writes the result to a
 * uniquely named temp file and opens it as the active document of a new UIApplication. The
 * extension methods then read that document. Doc gets the active document, Named finds the one
 * element with a given name and Value reads a string parameter. Bound lists bound parameter names
 * in the binding map's iteration order, which tests compare as sequences.
 */
using System;
using System.IO;
using System.Linq;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace DrateNor.Tests
{
    /// <summary>Opens models written in the stand-in's text format, with '|' standing for a tab.</summary>
    internal static class Models
    {
        /// <summary>
        /// Each line is a record whose first field gives its kind. Parameter lines give a name,
        /// shared or project, type or instance, and comma-separated category ids; name=value fields
        /// set values. Tests append lines or edit this text to vary the model.
        /// </summary>
        public const string Project = @"
document|project
category|-2000011|Walls|model|yes
category|-2000023|Doors|model|yes
category|-2003101|Project Information|model|yes
parameter|UAVOVEX Component Type Id|shared|type|-2000011,-2000023
parameter|UAVOVEX Classificationcode|shared|type|-2000011
parameter|UAVOVEX Component Instance Id|shared|instance|-2000011,-2000023
parameter|UAVOVEX Tag|project|type|-2000011
parameter|UAVOVEX Project Id|shared|instance|-2003101
parameter|UAVOVEX Override|shared|instance|-2003101
parameter|BS Override|project|instance|-2003101
type|-2000011|Basic Wall|UAVOVEX Component Type Id=WT-1|UAVOVEX Classificationcode=21.1|UAVOVEX Tag=T-1
instance|-2000011|Wall 1|UAVOVEX Component Instance Id=W-1
type|-2000023|Single Door|UAVOVEX Component Type Id=DT-1
instance|-2000023|Door 1|UAVOVEX Component Instance Id=D-1
instance|-2003101|Project Information|UAVOVEX Project Id=P-42|UAVOVEX Override=old|BS Override=BSOverride=Yes,BSSyncSch=No
view|ElreZa Plan
schedule|ElreZa Doors
";

        public static UIApplication Open(string model)
        {
            // A new Guid per call keeps each test's file apart; the files are left in the temp
            // folder.
            string path = Path.Combine(Path.GetTempPath(), "DrateNor.Tests." + Guid.NewGuid() + ".txt");
            File.WriteAllText(path, model.Replace('|', '\t'));
            var uiApp = new UIApplication(new Application());
            uiApp.OpenAndActivateDocument(path);
            return uiApp;
        }

        public static Document Doc(this UIApplication uiApp) => uiApp.ActiveUIDocument.Document;

        /// <summary>
        /// Single throws when no element, or more than one, has the name, so a missing or
        /// duplicated rename fails the test.
        /// </summary>
        public static Element Named(this Document doc, string name) =>
            new FilteredElementCollector(doc).ToElements().Single(e => e.Name == name);

        /// <summary>
        /// SingleOrDefault yields null when the parameter is absent and throws when two share the
        /// name.
        /// </summary>
        public static string Value(this Element element, string parameter) =>
            element.GetParameters(parameter).SingleOrDefault()?.AsString();

        public static string[] Bound(this Document doc)
        {
            var names = new System.Collections.Generic.List<string>();
            DefinitionBindingMapIterator it = doc.ParameterBindings.ForwardIterator();
            while (it.MoveNext())
                names.Add(it.Key.Name);
            return names.ToArray();
        }
    }
}
