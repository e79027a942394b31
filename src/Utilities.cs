/*
 * Shared helpers for a Revit add-in. They pick the model categories the add-in works on, list the
 * QUAVOVEX parameter names it expects, write string parameters, turn a comma-separated settings
 * string on Project Information into static fields and back, and append lines to a per-user log
 * file. GetBSO fills the static m_revit_* fields from the "BS Override" project parameter, and
 * AddOverride joins those same fields into a new string on "QUAVOVEX Override". GetBSO, or other
 * code that sets the fields, must therefore run first for AddOverride to write current values. The
 * fields are static, so every caller in the process shares them, and AppPath caches the assembly
 * location that SaveToLog uses to place its log folder.
 */
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using DrateNor.Properties;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace DrateNor
{
    public static class Utilities
    {
        /// <summary>
        /// These fields carry settings from GetBSO, which fills them from the project's stored
        /// string, to AddOverride, which writes them back. They start as empty strings and keep
        /// their last value for the rest of the session, across documents, until something
        /// reassigns them.
        /// </summary>
        internal static string m_revit_nbsoverwrite = string.Empty;
        internal static string m_revit_nbssyncschedules = string.Empty;
        internal static string m_selected_classification = string.Empty;
        internal static string m_revit_nbssyncrooms = string.Empty;
        internal static string m_revit_nbssyncschedulesdate = string.Empty;
        internal static string m_revit_nbssyncmodeldate = string.Empty;
        internal static string m_revit_nbssyncareas = string.Empty;

        internal static string m_revit_nbsdesignoptions = string.Empty;
        internal static string m_revit_quavovex3dview = string.Empty;
        internal static string m_revit_nbsifc = string.Empty;
        internal static string m_revit_nbsrename = string.Empty;
        internal static string m_revit_nbsrenamefinalname = string.Empty;
        internal static bool m_parm_exists = false;
        /// <summary>
        /// Cache behind AppPath; it stays null until AppPath is first read, and any value assigned
        /// here directly is returned as is.
        /// </summary>
        public static string appPath;

        ///<summary>
        /// Return the full path to this excutable, with escape chars appropriate for a Uri.
        /// </summary>
        public static string GetAppPath()
        {
            // CodeBase is a file URI for the assembly. UriBuilder.Path gives its path part with
            // forward slashes, and UnescapeDataString turns escapes such as %20 back into spaces.
            string codeBase = Assembly.GetExecutingAssembly().CodeBase;
            UriBuilder uri = new UriBuilder(codeBase);
            return Uri.UnescapeDataString(uri.Path);
        }

        /// <summary>
        /// Builds one ElementCategoryFilter per category from GetBSCategorySet, in the set's
        /// iteration order; an empty set gives an empty list, not null.
        /// </summary>
        internal static void SetAllowedBSCategories(Document doc, Application app, out List<ElementFilter> categoryFilters)
        {
            CategorySet categorySet = GetBSCategorySet(doc, app);
            categoryFilters = new List<ElementFilter>();
            foreach (Category cat in categorySet)
            {
                categoryFilters.Add(new ElementCategoryFilter(cat.Id));
            }
        }
        internal static CategorySet GetBSCategorySet(Document doc, Application app)
        {

            // Keeps every category that can take bound parameters and is a model category, minus
            // the listed names, which are compared exactly and case-sensitively against
            // Category.Name.
            CategorySet categorySet = app.Create.NewCategorySet();
            //Get all categories that don't have boolean parameters
            foreach (Category cat in doc.Settings.Categories)
            {
                //check for boolean parameters, category type and sort out what we know 
                //we don't want in the list
                if (cat.AllowsBoundParameters == true && cat.CategoryType == CategoryType.Model && cat.Name != "Detail Items" && cat.Name != "Project Information" && cat.Name != "Wires" && cat.Name != "Sheets" && cat.Name != "Work Plane Grid" && cat.Name != "Materials" && cat.Name != "Entourage" && cat.Name != "Structural Rebar" && cat.Name != "RVT Links")
                {
                    categorySet.Insert(cat);
                }
            }

            List<BuiltInCategory> builtc = new List<BuiltInCategory>
                {
                    //these are categories we know are needed and have booleans
                    (BuiltInCategory)(-2001393),
                    (BuiltInCategory)(-2001392),
                    (BuiltInCategory)(-2001391),
                    (BuiltInCategory)(-2001390),
                    (BuiltInCategory)(-2000181),
                    (BuiltInCategory)(-2001263)
                };

            foreach (var bis in builtc)
            {
                //so long as the category set hasn't already contained one of the objects,
                //add them to the list.
                
                Category x = doc.Settings.Categories.get_Item(bis);
                // The six listed categories are added even if the first loop excluded them.
                // Contains prevents a duplicate when the first loop already took one, and a null
                // result from get_Item is never inserted.
                if (!categorySet.Contains(x))
                {
                    if (x != null)
                    {
                        categorySet.Insert(x);
                    }
                }
            }
            return categorySet;
        }

        #region QUAVOVEX Parameters
        public static List<string> GetQUAVOVEXParametersType()
        {
            return new List<string>()
            {
                "QUAVOVEX\u00A0Component\u00A0Type\u00A0Id",
                "QUAVOVEX Classificationcode",
                "QUAVOVEX\u00A0Component\u00A0Name",
                "QUAVOVEX\u00A0Contract",
                "QUAVOVEX\u00A0Date",
                "QUAVOVEX\u00A0Discipline",
                "QUAVOVEX\u00A0Doc\u00A0Name",
                "QUAVOVEX\u00A0Doc\u00A0Link",
                "QUAVOVEX\u00A0Structure",
                "QUAVOVEX\u00A0Tag",
                "QUAVOVEX\u00A0Tender",
                "QUAVOVEX\u00A0Measurement",
                "QUAVOVEX\u00A0GWP",
            };
        }
        /// <summary>
        /// Instance counterparts of the type list, plus three custom quantity names that use
        /// ordinary spaces; each call builds a new list, so callers may modify it.
        /// </summary>
        public static List<string> GetQUAVOVEXParametersInstance()
        {
            return new List<string>()
            {
                "QUAVOVEX\u00A0Component\u00A0Instance\u00A0Id",
                "QUAVOVEX\u00A0Instance\u00A0Classificationcode",
                "QUAVOVEX\u00A0Instance\u00A0Component\u00A0Name",
                "QUAVOVEX\u00A0Instance\u00A0Contract",
                "QUAVOVEX\u00A0Instance\u00A0Date",
                "QUAVOVEX\u00A0Instance\u00A0Discipline",
                "QUAVOVEX\u00A0Instance\u00A0Doc\u00A0Name",
                "QUAVOVEX\u00A0Instance\u00A0Doc\u00A0Link",
                "QUAVOVEX\u00A0Instance\u00A0Structure",
                "QUAVOVEX\u00A0Instance\u00A0Tag",
                "QUAVOVEX\u00A0Instance\u00A0Tender",
                "QUAVOVEX\u00A0Instance\u00A0Measurement",
                "QUAVOVEX\u00A0Instance\u00A0GWP",
                "QUAVOVEX Instance Custom Length",
                "QUAVOVEX Instance Custom Area",
                "QUAVOVEX Instance Custom Volume"
            };
        }
        /// <summary>
        /// The manual, instance-manual and project lists use ordinary spaces throughout, unlike
        /// most of the type and instance names.
        /// </summary>
        public static List<string> GetQUAVOVEXParametersManual()
        {
            return new List<string>()
            {
                "QUAVOVEX Manual Doc Link",
                "QUAVOVEX Manual Tag",
            };
        }
        public static List<string> GetQUAVOVEXParametersInstanceManual()
        {
            return new List<string>()
            {
                "QUAVOVEX Instance Manual Doc Link",
                "QUAVOVEX Instance Manual Tag",
            };
        }
        public static List<string> GetQUAVOVEXParametersProject()
        {
            return new List<string>
            {
                "QUAVOVEX Override",
                "QUAVOVEX Project Id"
            };
        }

        /// <summary>
        /// Sets the first parameter named paramName on e, treating a null value as empty. It
        /// returns quietly when the element has no such parameter, and because Set changes the
        /// document the caller needs an open transaction.
        /// </summary>
        internal static void WriteOnParam(string paramName, Element e, string value)
        {
            if (value == null)
                value = string.Empty;

            var paramList = e.GetParameters(paramName);

            if (!paramList.Any())
                return;

            // When several parameters share the name, only the first one returned is written.
            Parameter param = paramList.FirstOrDefault();

            string curent_val = param.AsString();

            // Writes only when the parameter is editable and the value would change. A null
            // current value with an empty new value counts as unchanged, so clearing an unset
            // parameter does not touch the document.
            if (!param.IsReadOnly && 
                curent_val != value && 
                !(curent_val == null && (value == null || value.Length == 0)))
                param.Set(value);
        }
        #endregion

        /// <summary>
        /// Copies each recognized key=value entry of the "BS Override" project parameter into its
        /// static field. Any exception is swallowed, which leaves the fields set up to the point of
        /// failure.
        /// </summary>
        public static void GetBSO(Document doc)
        {
            try
            {
                ProjectInfo info = doc.ProjectInformation;
                IList<Parameter> paramList = info.GetParameters("BS Override");

                if (paramList.Count == 0)
                    return;

                Parameter param = paramList.FirstOrDefault();

                string value = param.AsString();
                // The raw string is stored first. If no entry starts with "BSOverride=",
                // m_revit_nbsoverwrite keeps the whole string, or null when the parameter holds no
                // string value.
                m_revit_nbsoverwrite = value;

                if (value?.Length > 0)
                {
                    // Entries are split on commas only, so a value cannot contain a comma, and a
                    // space after a comma stops the key from matching. Example:
                    // "BSSyncSch=Yes,BSRename=" sets m_revit_nbssyncschedules to "Yes" and
                    // m_revit_nbsrename to empty, while fields whose key is absent keep their
                    // earlier values.
                    var list = value.Split(new char[] { ',' }).ToList();

                    foreach (var a in list)
                    {
                        int val = a.Length;

                        // The length check tells "key=" with nothing after it, which clears the
                        // field, from "key=text", which stores text. When a key appears twice, the
                        // later entry wins.
                        if (a.StartsWith("BSOverride="))
                        {
                            if (val > "BSOverride=".Length)
                                m_revit_nbsoverwrite = a.Remove(0, "BSOverride=".Length);
                            else
                                m_revit_nbsoverwrite = string.Empty;
                        }
                        if (a.StartsWith("BSSyncSch="))
                        {
                            if (val > "BSSyncSch=".Length)
                                m_revit_nbssyncschedules = a.Remove(0, "BSSyncSch=".Length);
                            else
                                m_revit_nbssyncschedules = string.Empty;
                        }
                        if (a.StartsWith("BSSyncRooms="))
                        {
                            if (val > "BSSyncRooms=".Length)
                                m_revit_nbssyncrooms = a.Remove(0, "BSSyncRooms=".Length);
                            else
                                m_revit_nbssyncrooms = string.Empty;
                        }
                        if (a.StartsWith("BSSyncAreas="))
                        {
                            if (val > "BSSyncAreas=".Length)
                                m_revit_nbssyncareas = a.Remove(0, "BSSyncAreas=".Length);
                            else
                                m_revit_nbssyncareas = string.Empty;
                        }
                        if (a.StartsWith("BSSyncSchDate="))
                        {
                            if (val > "BSSyncSchDate=".Length)
                                m_revit_nbssyncschedulesdate = a.Remove(0, "BSSyncSchDate=".Length);
                            else
                                m_revit_nbssyncschedulesdate = string.Empty;
                        }
                        if (a.StartsWith("BSSyncModelDate="))
                        {
                            if (val > "BSSyncModelDate=".Length)
                                m_revit_nbssyncmodeldate = a.Remove(0, "BSSyncModelDate=".Length);
                            else
                                m_revit_nbssyncmodeldate = string.Empty;
                        }
                        if (a.StartsWith("BSRename="))
                        {
                            if (val > "BSRename=".Length)
                                m_revit_nbsrename = a.Remove(0, "BSRename=".Length);
                            else
                                m_revit_nbsrename = string.Empty;
                        }
                        if (a.StartsWith("BSRenameFinalName="))
                        {
                            if (val > "BSRenameFinalName=".Length)
                                m_revit_nbsrenamefinalname = a.Remove(0, "BSRenameFinalName=".Length);
                            else
                                m_revit_nbsrenamefinalname = string.Empty;
                        }
                        if (a.StartsWith("BSSyncDesignOptions="))
                        {
                            if (val > "BSSyncDesignOptions=".Length)
                                m_revit_nbsdesignoptions = a.Remove(0, "BSSyncDesignOptions=".Length);
                            else
                                m_revit_nbsdesignoptions = string.Empty;
                        }
                        if (a.StartsWith("BS3DView="))
                        {
                            if (val > "BS3DView=".Length)
                                m_revit_quavovex3dview = a.Remove(0, "BS3DView=".Length);
                            else
                                m_revit_quavovex3dview = string.Empty;
                        }
                        if (a.StartsWith("BSIFC="))
                        {
                            if (val > "BSIFC=".Length)
                                m_revit_nbsifc = a.Remove(0, "BSIFC=".Length);
                            else
                                m_revit_nbsifc = string.Empty;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Every matching parameter gets the same string built from the static fields, so their
        /// current values, usually loaded by GetBSO, decide what is written.
        /// </summary>
        public static void AddOverride(Document doc)
        {
            // Every project parameter named "QUAVOVEX Override" is set. Setting a value changes the
            // document, so the caller needs an open transaction.
            foreach (Parameter p in doc.ProjectInformation.Parameters)
            {
                if (p.Definition.Name != "QUAVOVEX Override")
                    continue;

                // A null field adds nothing after its key, since string concatenation treats null
                // as empty.
                string nbso1 = "QUAVOVEXOverride=" + m_revit_nbsoverwrite;
                string nbso2 = "QUAVOVEXSyncSch=" + m_revit_nbssyncschedules;
                string nbso3 = "QUAVOVEXSyncRooms=" + m_revit_nbssyncrooms;
                string nbso4 = "QUAVOVEXSyncSchDate=" + m_revit_nbssyncschedulesdate;
                string nbso5 = "QUAVOVEXSyncModelDate=" + m_revit_nbssyncmodeldate;
                string nbso6 = "QUAVOVEXSyncAreas=" + m_revit_nbssyncareas;
                string nbso7 = "QUAVOVEXSyncDesignOptions=" + m_revit_nbsdesignoptions;

                string nbso9 = "QUAVOVEX3DView=" + m_revit_quavovex3dview;
                string nbso10 = "QUAVOVEXRename=" + m_revit_nbsrename;
                string nbso11 = "QUAVOVEXRenameFinalName=" + m_revit_nbsrenamefinalname;
                string nbso12 = "NBSIFC=" + m_revit_nbsifc;
                // Eleven key=value entries in a fixed order that differs from the declarations
                // above: the areas, design option and 3D view entries come before the two date
                // entries. With every field empty the result begins
                // "QUAVOVEXOverride=,QUAVOVEXSyncSch=,QUAVOVEXSyncRooms=,QUAVOVEXSyncAreas=,".
                string final = nbso1 + "," + nbso2 + "," + nbso3 + "," + nbso6 + "," + nbso7 + "," + nbso9 + "," + nbso4 + "," + nbso5 + "," + nbso10 + "," + nbso11 + "," + nbso12;

                p.Set(final);
            }
        }
        /// <summary>
        /// Local path of this assembly.
        /// </summary>
        public static string AppPath
        {
            get
            {
                // Computed once and cached in appPath. Uri.LocalPath gives an operating-system
                // path with backslashes, unlike the forward-slash path from GetAppPath.
                if (appPath == null)
                {
                    var codeBase = Assembly.GetExecutingAssembly().CodeBase;
                    var uri = new Uri(codeBase);
                    appPath = Uri.UnescapeDataString(uri.LocalPath);
                }
                return appPath;
            }
        }
        /// <summary>
        /// Saves data to .log file
        /// </summary>
        /// <param name="text">Text wanted to save</param>
        internal static void SaveToLog(string text)
        {
            // The log sits in a Resources folder next to the assembly and is named after the
            // Windows user. For example, a user name of builder writes to <assembly
            // folder>\Resources\builder.log.
            string userName = System.Environment.UserName;
            string path = Utilities.AppPath;
            string resourcesPath = Path.GetDirectoryName(path) + @"\Resources\";
            string fileName = userName + ".log";
            try
            {
                // The folder is created on first use. Errors inside the try, such as a folder
                // without write access, are swallowed, so a failed write just drops the line.
                if (!Directory.Exists(resourcesPath))
                    Directory.CreateDirectory(resourcesPath);

                using (StreamWriter sw = File.AppendText(resourcesPath + fileName))
                {
                    // Each call appends one line, "[time] text", with the local time in the
                    // current culture's format; the file is opened and closed on every call.
                    sw.WriteLine(string.Format("[{0}] {1}", DateTime.Now.ToString(), text));
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
