/*
 * Exercises the add-in's commands end to end against models opened through Models. Each test opens
 * a text model and runs a command, either through its Execute entry point or a static helper. It
 * then checks parameter bindings, parameter values, element names, the progress form's labels or
 * the add-in's log. The DrateNor tests share RunDrateNor, which requires exactly one
 * DrateNorProgressForm to be open after the command returns and disposes it after the checks.
 * Tests that read the log call EmptyLog first, so they only see text written by the command under
 * test.
 */
using System;
using System.IO;
using System.Linq;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Xunit;

namespace DrateNor.Tests
{
    public class CommandTests
    {
        /// <summary>
        /// Wraps Execute with a new ExternalCommandData and an empty ElementSet; message starts
        /// empty so a command can hand back error text through it, though every caller here
        /// discards it.
        /// </summary>
        private static Result Run(IExternalCommand command, UIApplication uiApp, out string message)
        {
            message = string.Empty;
            return command.Execute(new ExternalCommandData(uiApp), ref message, new ElementSet());
        }

        /// <summary>Deletes the add-in's log (Utilities.SaveToLog) and gives its path.</summary>
        private static string EmptyLog()
        {
            // The log sits in Resources beside the add-in assembly and is named after the current
            // user; deleting it first means a later File.ReadAllText sees only lines written
            // during the test.
            string log = Path.Combine(Path.GetDirectoryName(Utilities.AppPath), "Resources", Environment.UserName + ".log");
            File.Delete(log);
            return log;
        }

        [Fact]
        public void RibbonIconsAreEmbeddedWhereGetEmbeddedImageLooks()
        {
            // GetManifestResourceStream returns null for an unknown name instead of throwing, so
            // NotNull catches a prefix that no longer matches the embedded names; both logos are
            // required in both sizes.
            var assembly = typeof(Command).Assembly;
            foreach (string name in new[] { "DraveRio_logo_16x16.png", "DraveRio_logo_32x32.png", "DraveRio_logo_white_16x16.png", "DraveRio_logo_white_32x32.png" })
                Assert.NotNull(assembly.GetManifestResourceStream(Command.ImagePrefix + name));
        }

        [Fact]
        public void ButtonsAreAvailableOnlyInAnOpenProjectDocument()
        {
            var check = new DrateNorAccessibilityCheck();
            // Covers no open document, a family document and a project document, each with an
            // empty CategorySet; only the project document makes the command available.
            Assert.False(check.IsCommandAvailable(new UIApplication(new Application()), new CategorySet()));
            Assert.False(check.IsCommandAvailable(Models.Open("document|family"), new CategorySet()));
            Assert.True(check.IsCommandAvailable(Models.Open(Models.Project), new CategorySet()));
        }

        private static void RunDrateNor(string model, Action<Result, Document, DrateNorProgressForm> check)
        {
            UIApplication uiApp = Models.Open(model);
            Result result = Run(new CommandApplicationDrateNor(), uiApp, out _);
            // Single() fails if the command closed its form or opened a second one, so leaving the
            // form open after Execute returns is part of what is checked.
            var form = System.Windows.Forms.Application.OpenForms.OfType<DrateNorProgressForm>().Single();
            try
            {
                check(result, uiApp.Doc(), form);
            }
            finally
            {
                // Disposing in finally keeps a failed assertion from leaving the form in
                // OpenForms, where the next test's Single() would find two.
                form.Dispose();
            }
        }

        [Fact]
        public void DrateNorCopiesOldValuesToNewParametersAndRenamesViewsAndSchedules()
        {
            // Each old UAVOVEX value must reappear under the matching QUAVOVEX name on the same
            // element, for type elements (Basic Wall, Single Door) and instance elements (Wall 1,
            // Door 1) alike.
            RunDrateNor(Models.Project, (result, doc, form) =>
            {
                Assert.Equal(Result.Succeeded, result);
                Assert.Equal("WT-1", doc.Named("Basic Wall").Value("QUAVOVEX Component Type Id"));
                Assert.Equal("21.1", doc.Named("Basic Wall").Value("QUAVOVEX Classificationcode"));
                Assert.Equal("DT-1", doc.Named("Single Door").Value("QUAVOVEX Component Type Id"));
                Assert.Equal("W-1", doc.Named("Wall 1").Value("QUAVOVEX Component Instance Id"));
                Assert.Equal("D-1", doc.Named("Door 1").Value("QUAVOVEX Component Instance Id"));
                // Only old shared parameters get a new one; the project parameter "UAVOVEX Tag" does not.
                Assert.DoesNotContain("QUAVOVEX Tag", doc.Bound());
                Assert.Equal("P-42", doc.ProjectInformation.Value("QUAVOVEX Project Id"));
                // The override text is rebuilt, not copied. The old value was "old", yet the new
                // text starts with Override=Yes and SyncSch=No, as in the model's BS Override
                // entry, and marks the model date dirty.
                string over = doc.ProjectInformation.Value("QUAVOVEX Override");
                Assert.StartsWith("QUAVOVEXOverride=Yes,QUAVOVEXSyncSch=No,", over);
                Assert.Contains(",QUAVOVEXSyncModelDate=dirty,", over);
                // The ElreZa prefix of the plan and the schedule is replaced by DraveRio.
                Assert.NotNull(doc.Named("DraveRio Plan"));
                Assert.NotNull(doc.Named("DraveRio Doors"));
                // After success the form reads Done and its update button becomes an enabled Close
                // button.
                Assert.Equal("Steps: Done", form.Steps.Text);
                Assert.Equal("Close", form.Controls["BtUpdate"].Text);
                Assert.True(form.Controls["BtUpdate"].Enabled);
            });
        }

        [Fact]
        public void DrateNorStopsBeforeTheViewsWhenAScheduleNameIsTaken()
        {
            string log = EmptyLog();
            // The appended view already holds the name DraveRio Doors, so the schedule rename
            // collides. The command then returns Cancelled, leaves both the schedule and the plan
            // under their ElreZa names and logs the failed pair.
            RunDrateNor(Models.Project + "view|DraveRio Doors\n", (result, doc, form) =>
            {
                Assert.Equal(Result.Cancelled, result);
                Assert.NotNull(doc.Named("ElreZa Doors"));
                Assert.NotNull(doc.Named("ElreZa Plan"));
                Assert.Equal("Stopped - Please close and retry", form.Steps.Text);
                Assert.Contains("Schedule DraveRio Doors/ElreZa Doors did not update", File.ReadAllText(log));
            });
        }

        [Fact]
        public void DrateNorReportsNoneFoundWithoutElreZaViewsOrSchedules()
        {
            // Replacing "|ElreZa " renames both the plan and the schedule to Other ..., so neither
            // rename step finds a match and each label reports None found; the run still succeeds.
            RunDrateNor(Models.Project.Replace("|ElreZa ", "|Other "), (result, doc, form) =>
            {
                Assert.Equal(Result.Succeeded, result);
                Assert.Equal("Rename Schedules: None found", form.RenameSchedulesLB.Text);
                Assert.Equal("Rename views: None found", form.RenameVeiwsLB.Text);
            });
        }

        [Fact]
        public void DrateNorBindsNoSecondNewParameterWhereOneIsBoundAlready()
        {
            // The appended line binds QUAVOVEX Component Type Id before the command runs. The name
            // must still appear once among the bindings and still receive the old value WT-1.
            RunDrateNor(Models.Project + "parameter|QUAVOVEX Component Type Id|shared|type|-2000011,-2000023\n", (result, doc, form) =>
            {
                Assert.Equal(Result.Succeeded, result);
                Assert.Single(doc.Bound(), "QUAVOVEX Component Type Id");
                Assert.Equal("WT-1", doc.Named("Basic Wall").Value("QUAVOVEX Component Type Id"));
            });
        }

        [Fact]
        public void CleanDeletesTheOldSharedParametersAndKeepsProjectParameters()
        {
            UIApplication uiApp = Models.Open(Models.Project);
            // The log is emptied after the model is opened, just before the command, so its one
            // expected line comes from Clean.
            string log = EmptyLog();

            Assert.Equal(Result.Succeeded, Run(new CommandApplicationDrateNorClean(), uiApp, out _));

            // "QUAVOVEX\u00A0Component\u00A0Type\u00A0Id" and "QUAVOVEX Classificationcode" are both matched.
            Document doc = uiApp.Doc();
            // Only the two project parameters stay bound, in model order, and every UAVOVEX shared
            // parameter is gone from elements. The kept project parameter still holds T-1.
            Assert.Equal(new[] { "UAVOVEX Tag", "BS Override" }, doc.Bound());
            Assert.Empty(doc.Named("Basic Wall").GetParameters("UAVOVEX Component Type Id"));
            Assert.Equal("T-1", doc.Named("Basic Wall").Value("UAVOVEX Tag"));
            Assert.Contains("Remove old parameters done", File.ReadAllText(log));
        }

        [Fact]
        public void AddSharedParameterBindsTheMinSetFromTheBundledFile()
        {
            UIApplication uiApp = Models.Open(Models.Project);
            // A user file name is set first, so the check below can show that the command restores
            // it after using its bundled file.
            uiApp.Application.SharedParametersFilename = "user.txt";

            Assert.Equal(Result.Succeeded, Run(new CommandApplicationAddSharedParameter(), uiApp, out _));

            Document doc = uiApp.Doc();
            Assert.Equal("user.txt", uiApp.Application.SharedParametersFilename);
            // Assert.Equal compares sequences, so the ten names must be bound in exactly this
            // order and no other Q name may be bound.
            Assert.Equal(new[] { "QUAVOVEX Project Id", "QUAVOVEX Override", "QUAVOVEX Doc Link", "QUAVOVEX Component Type Id",
                "QUAVOVEX Classificationcode", "QUAVOVEX Date", "QUAVOVEX Instance Classificationcode", "QUAVOVEX Instance Doc Link",
                "QUAVOVEX Instance Date", "QUAVOVEX Component Instance Id" }, doc.Bound().Where(n => n.StartsWith("Q")));
            // Doc Link goes to the type Single Door and Instance Doc Link to the instance Door 1;
            // Override binds to project information and not to walls.
            Assert.Single(doc.Named("Single Door").GetParameters("QUAVOVEX Doc Link"));
            Assert.Empty(doc.Named("Door 1").GetParameters("QUAVOVEX Doc Link"));
            Assert.Single(doc.Named("Door 1").GetParameters("QUAVOVEX Instance Doc Link"));
            Assert.Single(doc.Named("Project Information").GetParameters("QUAVOVEX Override"));
            Assert.Empty(doc.Named("Basic Wall").GetParameters("QUAVOVEX Override"));

            // Each bound Q name containing "Instance" must vary across groups, and every other Q
            // name must not.
            DefinitionBindingMapIterator it = doc.ParameterBindings.ForwardIterator();
            while (it.MoveNext())
                if (it.Key.Name.StartsWith("Q"))
                    Assert.Equal(it.Key.Name.Contains("Instance"), ((InternalDefinition)it.Key).VariesAcrossGroups);

            // The bundled file holds more than was bound: the Nordic group and Custom Volume
            // appear in it even though no Custom name is in the list above.
            string file = File.ReadAllText(Path.Combine(Path.GetDirectoryName(Utilities.AppPath), "Resources", "DraveRioSharedParameters.txt"));
            Assert.Contains("\tQUAVOVEX Nordic Parameters", file);
            Assert.Contains("\tQUAVOVEX Instance Custom Volume\tVOLUME\t", file);
        }

        [Fact]
        public void AddSharedParameterGivesTheUsersFileBackWhenItFails()
        {
            UIApplication uiApp = Models.Open(Models.Project);
            uiApp.Application.SharedParametersFilename = "user.txt";
            string resources = Path.Combine(Path.GetDirectoryName(Utilities.AppPath), "Resources");
            // Deleting Resources makes the bundled file unreachable, so the command throws an
            // IOException. finally recreates the folder empty for later tests, and the user's file
            // name must survive the failure.
            Directory.Delete(resources, true);
            try
            {
                Assert.ThrowsAny<IOException>(() => Run(new CommandApplicationAddSharedParameter(), uiApp, out _));
            }
            finally
            {
                Directory.CreateDirectory(resources);
            }
            Assert.Equal("user.txt", uiApp.Application.SharedParametersFilename);
        }

        /// <summary>
        /// MANUAL matches four names and custom matches three despite differing case, a full name
        /// binds only that parameter, and the same name in lower case binds nothing; an empty
        /// expected string means no Q name was bound.
        /// </summary>
        [Theory]
        [InlineData("MANUAL", "QUAVOVEX Manual Doc Link,QUAVOVEX Manual Tag,QUAVOVEX Instance Manual Tag,QUAVOVEX Instance Manual Doc Link")]
        [InlineData("custom", "QUAVOVEX Instance Custom Length,QUAVOVEX Instance Custom Area,QUAVOVEX Instance Custom Volume")]
        [InlineData("QUAVOVEX Instance GWP", "QUAVOVEX Instance GWP")]
        [InlineData("quavovex instance gwp", "")]
        public void AddSharedParametersBindsWhatTheOptionNames(string option, string expected)
        {
            UIApplication uiApp = Models.Open(Models.Project);
            string message = null;
            Result result;

            // As the class says, the caller holds the transaction.
            using (var transaction = new Transaction(uiApp.Doc(), "Add"))
            {
                transaction.Start();
                // Called directly with a null message, inside the transaction opened above, and
                // committed only after it returns.
                result = CommandApplicationAddSharedParameter.AddSharedParameters(ref message, uiApp.Application, uiApp.Doc(), option);
                transaction.Commit();
            }

            Assert.Equal(Result.Succeeded, result);
            Assert.Equal(expected, string.Join(",", uiApp.Doc().Bound().Where(n => n.StartsWith("Q"))));
        }
    }
}
