/*
 * Runs a seven-step conversion in the active Revit document as an external command and shows each
 * step's state on a DrateNorProgressForm. It collects element types and instances in the allowed
 * categories and binds the "Q"-prefixed shared parameters whose unprefixed names are already
 * bound. It then copies values from each unprefixed parameter to its "Q" counterpart on project
 * info, types and instances, and renames schedules and views whose names begin with "ElreZa". Each
 * step runs in its own transaction and ends with an icon change, a progress increment and a check
 * of the form's static abort flag, which caught errors also set. ParmExistsCreateGetValue does the
 * per-element value copy, and SetbuttonsForCancel puts the form into its stopped state.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using DrateNor.Properties;
using Application = Autodesk.Revit.ApplicationServices.Application;

namespace DrateNor
{
    /// <summary>
    /// Manual transaction mode means Revit opens no transaction for this command, so every change
    /// below happens inside one of the transactions Execute starts itself.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    internal class CommandApplicationDrateNor : IExternalCommand
    {
        /// <summary>
        /// Static, so it is shared by every instance of the command; SetAllowedBSCategories
        /// overwrites it through its out parameter on each run before it is read.
        /// </summary>
        private static List<ElementFilter> categoryFilters;
        /// <summary>
        /// One icon for each state a step row can show on the form: awaiting, processing, error,
        /// done and not applicable.
        /// </summary>
        private readonly Image ImageAwaiting = Resources.Settings16x16;
        private readonly Image ImageProcessing = Resources.Loading_icon_16x16;
        private readonly Image ImageError = Resources.Error;
        private readonly Image ImageDone = Resources.Done_16x16;
        private readonly Image ImageNA = Resources.na16x16;
        /// <summary>
        /// Matches the seven step rows named in SetFormIconsAndSteps; it sizes the progress bar
        /// through InitializeOrReset and is the divisor shown in the "Steps" label.
        /// </summary>
        private readonly int stepstotal = 7;
        /// <summary>
        /// Incremented at the start of each step, so the "Steps" label shows how many steps have
        /// been reached, from 1 to 7.
        /// </summary>
        private int stepcurent = 0;

        /// <summary>
        /// Returns Cancelled whenever an abort check finds the flag set, Failed when the bind step
        /// or a project-parameter copy throws, and Succeeded after the view step. An error caught
        /// in the project-settings, type, instance or schedule steps sets the flag, so the check
        /// after that step returns Cancelled.
        /// </summary>
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            //Initial parts
            Stopwatch totalprocess = new Stopwatch();
            // Times the whole run; only the successful path reaches the "Total time" log at the
            // end, so early returns log no total.
            totalprocess.Start();

            UIApplication uiApp = commandData.Application;
            UIDocument uiDoc = uiApp.ActiveUIDocument;
            Document revitDoc = uiDoc.Document;
            Application app = commandData.Application.Application;
            ProjectInfo projectInfo = revitDoc.ProjectInformation;
            // Show is modeless in Windows Forms, so Execute carries on while the form stays open
            // and is updated step by step.
            DrateNorProgressForm pf = new DrateNorProgressForm(uiApp);
            SetFormIconsAndSteps(pf);
            pf.Show();

            // If the abort flag is already set when the form opens, nothing in the document is
            // touched and the form is put straight into its stopped state.
            if (DrateNorProgressForm.GetAbortFlag())
            {
                SetbuttonsForCancel(pf);
                return Result.Cancelled;
            }

            //Get data from model
            stepcurent++;
            // Each step follows the same pattern: a processing icon and label first, then the
            // work, then the done icon, Increment and the "Steps" label.
            pf.ChangeImage("GetData", ImageProcessing);
            pf.SetLabelText(pf.progressBar, "GetData", "Getting data ready: Getting data ready for conversion...");
            
            // Fills the static categoryFilters list that the OR filter on the next line combines.
            Utilities.SetAllowedBSCategories(revitDoc,app, out categoryFilters);
            // The OR filter lets an element through when it belongs to any one of the allowed
            // categories.
            ElementFilter allowedCatFilter = new LogicalOrFilter(categoryFilters);
            // Types and instances are gathered once here, before any transaction runs; the later
            // steps skip entries that are no longer valid objects.
            IList<Element> allowedTypes = new FilteredElementCollector(revitDoc).WherePasses(allowedCatFilter).WhereElementIsElementType().ToElements();
            IList<Element> allowedInstances = new FilteredElementCollector(revitDoc).WherePasses(allowedCatFilter).WhereElementIsNotElementType().ToElements();

            pf.ChangeImage("GetData", ImageDone);
            pf.SetLabelText(pf.progressBar, "GetData", "Getting data ready: Done");
            pf.Increment();
            pf.SetLabelText(pf.progressBar, "Steps", "Steps: " + stepcurent + " of " + stepstotal + " steps  processed...");

            //check for abort and cleanup
            if (DrateNorProgressForm.GetAbortFlag())
            {
                SetbuttonsForCancel(pf);
                return Result.Cancelled;
            }

            stepcurent++;
            pf.ChangeImage("BindParameters", ImageProcessing);
            pf.SetLabelText(pf.progressBar, "BindParameters", "Bind new parameters: Checcking parameters...");

            Stopwatch stopwatchParm = new Stopwatch();
            stopwatchParm.Start();
            Utilities.SaveToLog("Start bind new parameters");
            // Everything bound in this step is committed together; an abort inside the loop rolls
            // back every parameter added so far.
            using (Transaction tAddParam = new Transaction(revitDoc, "Bind new parameters"))
            {
                tAddParam.Start();

                #region Add parameters

                // Names from all five lists are considered for binding, including the project
                // list, so the project-info step later finds its "Q" parameters bound.
                List<string> allParams = Utilities.GetQUAVOVEXParametersType();
                allParams.AddRange(Utilities.GetQUAVOVEXParametersManual());
                allParams.AddRange(Utilities.GetQUAVOVEXParametersInstance());
                allParams.AddRange(Utilities.GetQUAVOVEXParametersInstanceManual());
                allParams.AddRange(Utilities.GetQUAVOVEXParametersProject());

                // bindParams collects the old names that are bound now; checkParams collects the
                // "Q" names that are already bound.
                List<string> bindParams = new List<string>();
                List<string> checkParams = new List<string>();
                try
                {
                    foreach (string parm in allParams)
                    {
                        string nbsparm = Regex.Replace(parm, @"\u00A0", " ");
                        // Each list entry is the new name with a leading "Q"; dropping the first
                        // character gives the old name. For example "QAbc" becomes "Abc". An empty
                        // entry makes Remove throw, and the catch below then fails the whole step.
                        string bsparm = Regex.Replace(parm.Remove(0, 1), @"\u00A0", " ");
                        // The full binding map is walked once for every entry, so the cost grows
                        // with entries times bindings.
                        BindingMap map = revitDoc.ParameterBindings;
                        DefinitionBindingMapIterator it = map.ForwardIterator();
                        // Reset puts the iterator before the first binding, so the first MoveNext
                        // yields the first entry.
                        it.Reset();
                        while (it.MoveNext())
                        {
                            InternalDefinition key = it.Key as InternalDefinition;
                            // Only shared parameters that are already bound in the document count.
                            // An old name found here is queued so its "Q" counterpart gets added.
                            if ((revitDoc.GetElement(key.Id) is SharedParameterElement) && (key.Name == bsparm))
                            {
                                bindParams.Add(bsparm);
                            }

                            // The "Q" name is already a bound shared parameter, so it is queued in
                            // checkParams and its old name is dropped from bindParams below.
                            if ((revitDoc.GetElement(key.Id) is SharedParameterElement) && (key.Name == nbsparm))
                            {
                                checkParams.Add(nbsparm);
                            }
                        }
                    }

                    // For example, with entries "QAbc" and "QXyz", where "Abc", "QAbc" and "Xyz"
                    // are bound, bindParams ends as ["Xyz"] and only "QXyz" is added.
                    foreach (string parm in checkParams)
                    {
                        string bsparm = Regex.Replace(parm.Remove(0, 1), @"\u00A0", " ");
                        if (bindParams.Contains(bsparm))
                        {
                            bindParams.Remove(bsparm);
                        }
                    }

                    // The count is fixed before the loop and is used only in the progress label
                    // text.
                    int arraycounttotal = bindParams.Count;
                    int arraycountcurrent = 0;
                    Stopwatch stopwatchProgressUpdate = new Stopwatch();
                    stopwatchProgressUpdate.Start();
                    foreach (string parm in bindParams)
                    {
                        // The new name is rebuilt by putting the "Q" back on the old name, which
                        // undoes the Remove(0, 1) above.
                        string nbsparm = "Q" + parm;
                        // guid starts as null and goes in by reference; its value is not read
                        // again here.
                        string guid = null;
                        CommandApplicationAddSharedParameter.AddSharedParameters(ref guid, app, revitDoc, nbsparm);

                        //Report progress
                        arraycountcurrent++;
                        // The stopwatch is stopped to read it, then restarted, so elapsed time
                        // builds up over several parameters until it reaches 500 ms. At 120 ms per
                        // parameter, the label and the abort flag are checked after the fifth one
                        // (600 ms), and then the count starts again from zero.
                        stopwatchProgressUpdate.Stop();
                        double timerProgressupdate = stopwatchProgressUpdate.ElapsedMilliseconds;
                        if (arraycountcurrent <= arraycounttotal && timerProgressupdate >= 500)
                        {
                            // The abort flag is only polled inside this throttled block, so a stop
                            // request is noticed after up to about 500 ms more work.
                            if (DrateNorProgressForm.GetAbortFlag())
                            {
                                pf.SetButtonState("BtStop", false);
                                pf.SetButtonText("BtUpdate", "Close");
                                pf.SetButtonState("BtUpdate", true);
                                tAddParam.RollBack();
                                SetbuttonsForCancel(pf);
                                return Result.Cancelled;
                            }

                            pf.SetLabelText(pf.progressBar, "BindParameters", "Bind new parameters: " + arraycountcurrent + " of " + arraycounttotal + " parameters processed...");
                            //update progress view interval
                            stopwatchProgressUpdate.Reset();
                        }
                        stopwatchProgressUpdate.Start();
                    }
                    // Commit runs only after every queued parameter has been added; an exception
                    // before it goes to the catch below instead.
                    tAddParam.Commit();
                    pf.ChangeImage("BindParameters", ImageDone);
                    pf.SetLabelText(pf.progressBar, "BindParameters", "Bind new parameters: Done");
                    pf.Increment();
                    pf.SetLabelText(pf.progressBar, "Steps", "Steps: " + stepcurent + " of " + stepstotal + " steps  processed...");
                }
                catch (Exception ex)
                {
                    // Any failure in this step ends the whole command with Failed, and the error
                    // icon stays on the row.
                    DrateNorProgressForm.AbortFlag = true;
                    Utilities.SaveToLog(string.Format("Bind new parameters did not work - Error: {0}", ex.Message));

                    pf.ChangeImage("BindParameters", ImageError);
                    return Result.Failed;
                }

                #endregion
                Utilities.SaveToLog("Bind new parameters done");
            }
            stopwatchParm.Stop();
            // TimeSpan "mm\:ss\.ff" keeps minutes, seconds and truncated hundredths, so 83.456 s
            // logs as "01:23.45"; minutes show only the part below an hour.
            Utilities.SaveToLog(string.Format("Bind new parameters time: {0}", stopwatchParm.Elapsed.ToString(@"mm\:ss\.ff")));
            if (DrateNorProgressForm.GetAbortFlag())
            {
                SetbuttonsForCancel(pf);
                return Result.Cancelled;
            }

            stepcurent++;
            pf.ChangeImage("ConvertInfo", ImageProcessing);
            pf.SetLabelText(pf.progressBar, "ConvertInfo", "Convert Project Info: Getting data ready for conversion...");
            Stopwatch stopwatchProject = new Stopwatch();
            stopwatchProject.Start();
            Utilities.SaveToLog("Start convert project");

            // Evaluates to 0 when there is no project info; it counts the element's parameters,
            // not the project list entries.
            int totalprojparms = projectInfo?.GetOrderedParameters().Count ?? 0;
            int progresscounter = 0;

            //progress report trackers
            Stopwatch stopwatchProgressUpdate1 = new Stopwatch();
            stopwatchProgressUpdate1.Start();
            using (Transaction tProjInfo = new Transaction(revitDoc, "Convert project parameters"))
            {
                tProjInfo.Start();
                // The copy loop is skipped when project info has no parameters, but the settings
                // calls after it still run.
                if (projectInfo?.GetOrderedParameters()?.Count > 0)
                {
                    // Only the project list is copied here; the other lists belong to the type and
                    // instance steps.
                    foreach (string parm in Utilities.GetQUAVOVEXParametersProject())
                    {
                        string nbsparm = Regex.Replace(parm, @"\u00A0", " ");
                        string bsparm = Regex.Replace(parm.Remove(0, 1), @"\u00A0", " ");
                        try
                        {
                            // The returned old value is not used; the call matters only for the
                            // copy it makes into the "Q" parameter.
                            ParmExistsCreateGetValue(projectInfo, bsparm, nbsparm);

                            //Report progress
                            progresscounter++;
                            stopwatchProgressUpdate1.Stop();
                            double timerProgressupdate = stopwatchProgressUpdate1.ElapsedMilliseconds;
                            // Same 500 ms throttle as the bind step, based on progresscounter.
                            if (progresscounter <= totalprojparms && timerProgressupdate >= 500)
                            {
                                if (DrateNorProgressForm.GetAbortFlag())
                                {
                                    pf.SetButtonState("BtStop", false);
                                    pf.SetButtonText("BtUpdate", "Close");
                                    pf.SetButtonState("BtUpdate", true);
                                    tProjInfo.RollBack();
                                    SetbuttonsForCancel(pf);
                                    return Result.Cancelled;
                                }

                                pf.SetLabelText(pf.progressBar, "ConvertInfo", "Convert Project Info: " + progresscounter + " of " + totalprojparms + " parameters processed...");
                                //update progress view interval
                                stopwatchProgressUpdate1.Reset();
                            }
                            stopwatchProgressUpdate1.Start();
                        }
                        catch (Exception ex)
                        {
                            DrateNorProgressForm.AbortFlag = true;
                            Utilities.SaveToLog(string.Format("Convert project info did not work - Error: {0}", ex.Message));

                            pf.ChangeImage("ConvertInfo", ImageError);
                            return Result.Failed;
                        }
                    }
                }

                try
                {
                    // These calls and the static field assignment run inside the same transaction
                    // as the copied values, so their document changes commit together with them.
                    Utilities.GetBSO(revitDoc);
                    Utilities.m_revit_nbssyncmodeldate = "dirty";
                    Utilities.AddOverride(revitDoc);
                    tProjInfo.Commit();
                    pf.ChangeImage("ConvertInfo", ImageDone);
                    pf.SetLabelText(pf.progressBar, "ConvertInfo", "Convert project parameters: Done");
                }
                catch (Exception ex)
                {
                    DrateNorProgressForm.AbortFlag = true;
                    Utilities.SaveToLog(string.Format("Project seetings did not update - Error: {0}", ex.Message));
                    pf.ChangeImage("ConvertInfo", ImageError);
                }

                Utilities.SaveToLog("Project seetings done");
            }
            stopwatchProject.Stop();
            Utilities.SaveToLog(string.Format("Project seetings time: {0}", stopwatchProject.Elapsed.ToString(@"mm\:ss\.ff")));
            // The increment and label update run even when the settings block failed.
            pf.Increment();
            pf.SetLabelText(pf.progressBar, "Steps", "Steps: " + stepcurent + " of " + stepstotal + " steps  processed...");

            if (DrateNorProgressForm.GetAbortFlag())
            {
                SetbuttonsForCancel(pf);
                return Result.Cancelled;
            }

            stepcurent++;
            pf.ChangeImage("ConvertTypes", ImageProcessing);
            pf.SetLabelText(pf.progressBar, "ConvertTypes", "Convert Types: Getting data ready for conversion...");
            Stopwatch stopwatchType = new Stopwatch();
            stopwatchType.Start();
            Utilities.SaveToLog("Start convert types");
            using (Transaction tType = new Transaction(revitDoc, "Convert types parameters"))
            {
                tType.Start();

                int alltypecount = allowedTypes.Count;
                Utilities.SaveToLog(string.Format("{0} Type parameters found", alltypecount));
                // When no types were collected, the transaction still starts and commits with no
                // changes.
                if (allowedTypes != null && allowedTypes.Count > 0)
                {
                    // Types get the type and manual lists; instances use the instance lists.
                    List<string> allParams = Utilities.GetQUAVOVEXParametersType();
                    allParams.AddRange(Utilities.GetQUAVOVEXParametersManual());
                    int total2update = allowedTypes.Count;
                    int updated = 0;

                    //progress report trackers
                    Stopwatch stopwatchProgressUpdate2 = new Stopwatch();
                    stopwatchProgressUpdate2.Start();

                    // Only valid elements are counted in updated, while total2update counts all
                    // collected types, so the label can stop short of the total.
                    foreach (Element el in allowedTypes.Where(e => e.IsValidObject))
                    {
                        updated++;
                        // Every name is tried on every type; a type without the old parameter is
                        // left alone by the helper.
                        foreach (string parm in allParams)
                        {
                            string nbsparm = Regex.Replace(parm, @"\u00A0", " ");
                            string bsparm = Regex.Replace(parm.Remove(0, 1), @"\u00A0", " ");
                            try
                            {
                                ParmExistsCreateGetValue(el, bsparm, nbsparm);
                                //Report progress
                                stopwatchProgressUpdate2.Stop();
                                double timerProgressupdate = stopwatchProgressUpdate2.ElapsedMilliseconds;
                                // The threshold here is 5000 ms, so on large models the label and
                                // the abort flag are checked at most about every five seconds of
                                // work.
                                if (updated <= total2update && timerProgressupdate >= 5000)
                                {
                                    if (DrateNorProgressForm.GetAbortFlag())
                                    {
                                        pf.SetButtonState("BtStop", false);
                                        pf.SetButtonText("BtUpdate", "Close");
                                        pf.SetButtonState("BtUpdate", true);
                                        tType.RollBack();
                                        SetbuttonsForCancel(pf);
                                        return Result.Cancelled;
                                    }
                                    pf.SetLabelText(pf.progressBar, "ConvertTypes", "Convert Types: " + updated + " of " + total2update + " elements processed...");
                                    //update progress view interval
                                    stopwatchProgressUpdate2.Reset();
                                }
                                stopwatchProgressUpdate2.Start();
                            }
                            catch
                            {
                                DrateNorProgressForm.AbortFlag = true;
                                Utilities.SaveToLog(string.Format("Type parameter {0}/{1} did not update", nbsparm, bsparm));
                                pf.ChangeImage("ConvertTypes", ImageError);
                            }
                        }
                    }
                }
                // Commits all copies made in this step in one go.
                tType.Commit();
                Utilities.SaveToLog("Types done");
            }
            stopwatchType.Stop();
            Utilities.SaveToLog(string.Format("Types time: {0}", stopwatchType.Elapsed.ToString(@"mm\:ss\.ff")));
            pf.ChangeImage("ConvertTypes", ImageDone);
            pf.SetLabelText(pf.progressBar, "ConvertTypes", "Convert Types: Done");
            pf.Increment();
            pf.SetLabelText(pf.progressBar, "Steps", "Steps: " + stepcurent + " of " + stepstotal + " steps  processed...");
            if (DrateNorProgressForm.GetAbortFlag())
            {
                SetbuttonsForCancel(pf);
                return Result.Cancelled;
            }

            stepcurent++;
            pf.ChangeImage("ConvertInstances", ImageProcessing);
            pf.SetLabelText(pf.progressBar, "ConvertInstances", "Convert Instances: Getting data ready for conversion...");
            Stopwatch stopwatchInstance = new Stopwatch();
            stopwatchInstance.Start();
            Utilities.SaveToLog("Start convert instances");
            using (Transaction tInstance = new Transaction(revitDoc, "Convert instanes parameters"))
            {
                tInstance.Start();

                int allinstancecount = allowedInstances.Count;
                Utilities.SaveToLog(string.Format("{0} Instance parameters found", allinstancecount));
                if (allowedInstances != null && allowedInstances.Count > 0)
                {
                    // The instance and instance-manual lists make up the names copied onto each
                    // instance.
                    List<string> allParams = Utilities.GetQUAVOVEXParametersInstance();
                    allParams.AddRange(Utilities.GetQUAVOVEXParametersInstanceManual());

                    int total2update = allowedInstances.Count;
                    int updated = 0;

                    //progress report trackers
                    Stopwatch stopwatchProgressUpdate2 = new Stopwatch();
                    stopwatchProgressUpdate2.Start();

                    // Same validity filter and counting as the type step; updated can end below
                    // total2update.
                    foreach (Element el in allowedInstances.Where(e => e.IsValidObject))
                    {
                        updated++;
                        foreach (string parm in allParams)
                        {
                            string nbsparm = Regex.Replace(parm, @"\u00A0", " ");
                            string bsparm = Regex.Replace(parm.Remove(0, 1), @"\u00A0", " ");
                            try
                            {
                                ParmExistsCreateGetValue(el, bsparm, nbsparm);

                                //Report progress
                                stopwatchProgressUpdate2.Stop();
                                double timerProgressupdate = stopwatchProgressUpdate2.ElapsedMilliseconds;
                                // Same 5000 ms throttle as the type step.
                                if (updated <= total2update && timerProgressupdate >= 5000)
                                {
                                    if (DrateNorProgressForm.GetAbortFlag())
                                    {
                                        pf.SetButtonState("BtStop", false);
                                        pf.SetButtonText("BtUpdate", "Close");
                                        pf.SetButtonState("BtUpdate", true);
                                        tInstance.RollBack();
                                        SetbuttonsForCancel(pf);
                                        return Result.Cancelled;
                                    }

                                    pf.SetLabelText(pf.progressBar, "ConvertInstances", "Convert Instances: " + updated + " of " + total2update + " elements processed...");
                                    //update progress view interval
                                    stopwatchProgressUpdate2.Reset();
                                }
                                stopwatchProgressUpdate2.Start();
                            }
                            catch
                            {
                                DrateNorProgressForm.AbortFlag = true;
                                Utilities.SaveToLog(string.Format("Ins parameter {0}/{1} did not update", nbsparm, bsparm));
                                pf.ChangeImage("ConvertInstances", ImageError);
                            }
                        }
                    }
                }
                tInstance.Commit();
                Utilities.SaveToLog("Instances done");
            }
            stopwatchInstance.Stop();
            Utilities.SaveToLog(string.Format("Instances time: {0}", stopwatchInstance.Elapsed.ToString(@"mm\:ss\.ff")));
            pf.ChangeImage("ConvertInstances", ImageDone);
            pf.SetLabelText(pf.progressBar, "ConvertInstances", "Convert Instances: Done");
            pf.Increment();
            pf.SetLabelText(pf.progressBar, "Steps", "Steps: " + stepcurent + " of " + stepstotal + " steps  processed...");
            if (DrateNorProgressForm.GetAbortFlag())
            {
                SetbuttonsForCancel(pf);
                return Result.Cancelled;
            }

            stepcurent++;
            pf.ChangeImage("RenameSchedules", ImageProcessing);
            pf.SetLabelText(pf.progressBar, "RenameSchedules", "Rename Schedules: Getting data ready for conversion...");
            Stopwatch stopwatchSchedules = new Stopwatch();
            stopwatchSchedules.Start();
            Utilities.SaveToLog("Start Rename ElreZa Schedules");
            using (Transaction tSchedules = new Transaction(revitDoc, "Rename ElreZa Schedules"))
            {
                tSchedules.Start();

                // StartsWith here is case-sensitive and culture-sensitive, so only names that
                // begin with exactly "ElreZa" are renamed.
                List<Element> allSchedules = new FilteredElementCollector(revitDoc).OfCategory(BuiltInCategory.OST_Schedules).ToElements().Where(x => x.Name.StartsWith("ElreZa")).ToList();
                int scheduleCount = allSchedules.Count;
                Utilities.SaveToLog(string.Format("{0} ElreZa Schedules found", scheduleCount));
                // Null-conditional checks on a list that ToList has just built; an empty result
                // marks the row as not applicable.
                if (allSchedules?.Count == 0)
                {
                    pf.ChangeImage("RenameSchedules", ImageNA);
                    pf.SetLabelText(pf.progressBar, "RenameSchedules", "Rename Schedules: None found");
                }

                if (allSchedules?.Count > 0)
                {
                    int scheduleUpdated = 0;
                    foreach (Element el in allSchedules)
                    {
                        scheduleUpdated++;
                        // Schedule elements are views, so the cast gives access to the writable
                        // Name.
                        Autodesk.Revit.DB.View schedule = el as Autodesk.Revit.DB.View;
                        string elName = schedule.Name;
                        // Only the prefix is replaced and the rest of the name is kept. For
                        // example "ElreZa Doors" becomes "DraveRio Doors".
                        string newName = "DraveRio" + elName.Remove(0, "ElreZa".Length);
                        try
                        {
                            // Setting Name throws when Revit rejects the new name, for example one
                            // already in use. The catch logs it and moves on to the next schedule.
                            schedule.Name = newName;
                            pf.SetLabelText(pf.progressBar, "RenameSchedules", "Rename Schedules: " + scheduleUpdated + " of " + allSchedules?.Count + " schedules processed...");
                        }
                        catch
                        {
                            DrateNorProgressForm.AbortFlag = true;
                            Utilities.SaveToLog(string.Format("Schedule {0}/{1} did not update", newName, elName));
                            pf.ChangeImage("RenameSchedules", ImageError);
                        }
                    }
                    pf.ChangeImage("RenameSchedules", ImageDone);
                    pf.SetLabelText(pf.progressBar, "RenameSchedules", "Rename Schedules: Done");
                }
                // Renames that succeeded are committed even if others failed, and a failure leads
                // to Cancelled at the check after this step.
                tSchedules.Commit();
                Utilities.SaveToLog("ElreZa Schedules done");
            }
            stopwatchSchedules.Stop();
            Utilities.SaveToLog(string.Format("ElreZa Schedules time: {0}", stopwatchSchedules.Elapsed.ToString(@"mm\:ss\.ff")));

            pf.Increment();
            pf.SetLabelText(pf.progressBar, "Steps", "Steps: " + stepcurent + " of " + stepstotal + " steps  processed...");
            // This is the last abort check; the view step below has no check after it.
            if (DrateNorProgressForm.GetAbortFlag())
            {
                SetbuttonsForCancel(pf);
                return Result.Cancelled;
            }

            stepcurent++;
            pf.ChangeImage("RenameVeiws", ImageProcessing);
            pf.SetLabelText(pf.progressBar, "RenameVeiws", "Rename Veiws: Getting data ready for conversion...");
            Stopwatch stopwatchView = new Stopwatch();
            stopwatchView.Start();
            Utilities.SaveToLog("Start Rename ElreZa Views");
            using (Transaction tViews = new Transaction(revitDoc, "Rename ElreZa Views"))
            {
                tViews.Start();

                // Same prefix filter as schedules, but over the view category.
                List<Element> allViews = new FilteredElementCollector(revitDoc).OfCategory(BuiltInCategory.OST_Views).ToElements().Where(x => x.Name.StartsWith("ElreZa")).ToList();
                int viewCount = allViews.Count;
                Utilities.SaveToLog(string.Format("{0} ElreZa Views found", viewCount));
                if (allViews?.Count == 0)
                {
                    pf.ChangeImage("RenameVeiws",ImageNA);
                    pf.SetLabelText( pf.progressBar, "RenameVeiws","Rename views: None found");
                }
                if (allViews?.Count > 0)
                {
                    int viewUpdated = 0;
                    foreach (Element el in allViews)
                    {
                        viewUpdated++;
                        Autodesk.Revit.DB.View view = el as Autodesk.Revit.DB.View;
                        string elName = view.Name;
                        // Same prefix swap as for schedules: "ElreZa Plan" becomes "DraveRio
                        // Plan".
                        string newName = "DraveRio" + elName.Remove(0, "ElreZa".Length);
                        try
                        {
                            view.Name = newName;
                            pf.SetLabelText(pf.progressBar, "RenameVeiws", "Rename views: " + viewUpdated + " of " + allViews?.Count + " views processed...");
                        }
                        catch
                        {
                            DrateNorProgressForm.AbortFlag = true;
                            Utilities.SaveToLog(string.Format("View {0}/{1} did not update", newName, elName));
                            pf.ChangeImage("RenameVeiws", ImageError);
                        }
                    }
                    pf.ChangeImage("RenameVeiws", ImageDone);
                    pf.SetLabelText(pf.progressBar, "RenameVeiws", "Rename Views: Done");
                }
                // Commits the view renames that succeeded.
                tViews.Commit();
                Utilities.SaveToLog("ElreZa Veiws done");
            }
            stopwatchView.Stop();
            Utilities.SaveToLog(string.Format("ElreZa Veiws time: {0}", stopwatchView.Elapsed.ToString(@"mm\:ss\.ff")));
            pf.Increment();
            pf.SetLabelText(pf.progressBar, "Steps", "Steps: " + stepcurent + " of " + stepstotal + " steps  processed...");

            totalprocess.Stop();
            Utilities.SaveToLog(string.Format("Total time: {0}", totalprocess.Elapsed.ToString(@"mm\:ss\.ff")));
            // The Stop button is disabled and the Update button becomes an enabled Close button,
            // the same end state the cancel paths set up.
            pf.SetButtonState("BtStop", false);
            pf.SetButtonText("BtUpdate", "Close");
            pf.SetButtonState("BtUpdate", true);
            pf.SetLabelText(pf.progressBar, "Steps", "Steps: Done");
            pf.Text = "QUAVOVEX Nordic - Converting Data: Done";
            // The bar is forced to its maximum in case the increments did not reach it.
            pf.progressBar.Value = pf.progressBar.Maximum;
            pf.Refresh();
            return Result.Succeeded;
        }

        /// <summary>
        /// Puts the form into its stopped state: title and step text say stopped, Stop is disabled
        /// and Update becomes an enabled Close button.
        /// </summary>
        private static void SetbuttonsForCancel(DrateNorProgressForm pf)
        {
            pf.Text = "QUAVOVEX Nordic - Converting Data: Stoped";
            pf.SetButtonState("BtStop", false);
            pf.Steps.Text = "Stopped - Please close and retry";
            pf.SetButtonText("BtUpdate", "Close");
            pf.SetButtonState("BtUpdate", true);
        }

        /// <summary>
        /// Resets all seven step rows to the awaiting icon and sets up the form with stepstotal
        /// steps. It returns the form's controls, which Execute does not use.
        /// </summary>
        private Control.ControlCollection SetFormIconsAndSteps(DrateNorProgressForm pf)
        {
            Control.ControlCollection pfctrls = pf.Controls;
            pf.ChangeImage("GetData", ImageAwaiting);
            pf.ChangeImage("BindParameters", ImageAwaiting);
            pf.ChangeImage("ConvertInfo", ImageAwaiting);
            pf.ChangeImage("ConvertTypes", ImageAwaiting);
            pf.ChangeImage("ConvertInstances", ImageAwaiting);
            pf.ChangeImage("RenameSchedules", ImageAwaiting);
            pf.ChangeImage("RenameVeiws",ImageAwaiting);
            pf.InitializeOrReset("QUAVOVEX Nordic - Converting Data Please wait..", stepstotal);
            pf.SetButtonText("BtUpdate", "Converting...");
            return pfctrls;
        }

        /// <summary>
        /// Copies the string value of the parameter named bsparm onto the parameter named nbsparm
        /// on the same element, and returns the bsparm value or empty when it is absent. Nothing is
        /// created here; if either parameter is missing, the element is left unchanged. Failures to
        /// set are logged here and not rethrown, so a caller's catch sees only exceptions from
        /// reading.
        /// </summary>
        private string ParmExistsCreateGetValue(Element el, string bsparm, string nbsparm)
        {
            string val = string.Empty;
            // The static flag is cleared on every call, so after the call it tells only whether
            // this element had the bsparm parameter.
            Utilities.m_parm_exists = false;
            IList<Parameter> bsParams = el.GetParameters(bsparm);
            if (bsParams != null && bsParams.Count > 0)
            {
                Utilities.m_parm_exists = true;
                // When several parameters share the name, the first one returned is used.
                Parameter bsParam = bsParams.FirstOrDefault();
                val = bsParam.AsString();

                IList<Parameter> quavovexParams = el.GetParameters(nbsparm);
                if (quavovexParams == null || (quavovexParams != null && quavovexParams.Count == 0))
                {
                    quavovexParams = el.GetParameters(nbsparm);
                }

                if (quavovexParams != null && quavovexParams.Count > 0)
                {
                    Parameter quavovexParam = quavovexParams.FirstOrDefault();
                    string nbsval = quavovexParam.AsString();
                    try
                    {
                        // Read-only targets and equal values are skipped, so unchanged elements
                        // cause no write.
                        if (!quavovexParam.IsReadOnly && nbsval != val)
                            if (!(nbsval == null && val.Length == 0))
                                quavovexParam.Set(val);
                    }
                    catch
                    {
                        Utilities.SaveToLog(string.Format("Parameter:{0} value:{1} did not update", quavovexParam.Definition.Name, val));
                    }
                }
            }
            return val;
        }
    }
}
