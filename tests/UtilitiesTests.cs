/*
 * Tests the Utilities helpers that read and write override settings in project information and
 * pick categories for binding. GetBSO and AddOverride work through public static m_revit_* fields,
 * which keep their values between tests, so each test sets the fields it relies on.
 * ProjectInfoWith builds a document whose only element is project information, with one project
 * parameter set to the given text.
 */
using System;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Xunit;

namespace DrateNor.Tests
{
    public class UtilitiesTests
    {
        private static Document ProjectInfoWith(string parameter, string value) => Models.Open(
            "category|-2003101|Project Information|model|yes\n" +
            "parameter|" + parameter + "|project|instance|-2003101\n" +
            "instance|-2003101|Project Information|" + parameter + "=" + value).Doc();

        [Fact]
        public void GetBSOReadsEachEntryByItsWholeKey()
        {
            // Preset values show which fields GetBSO overwrites: the empty BSIFC= entry resets
            // nbsifc, while nbssyncrooms has no entry and stays "kept".
            Utilities.m_revit_nbsifc = "old";
            Utilities.m_revit_nbssyncrooms = "kept";

            // BSRename/BSRenameFinalName and BSSyncSch/BSSyncSchDate share prefixes, so each key
            // must match whole; BSSyncSch appears twice and the later value 2 wins.
            Utilities.GetBSO(ProjectInfoWith("BS Override", "BSRenameFinalName=Final,BSRename=Short,BSSyncSch=1,BSSyncSchDate=D,BSSyncSch=2,BSIFC="));

            Assert.Equal("Short", Utilities.m_revit_nbsrename);
            Assert.Equal("Final", Utilities.m_revit_nbsrenamefinalname);
            Assert.Equal("2", Utilities.m_revit_nbssyncschedules);
            Assert.Equal("D", Utilities.m_revit_nbssyncschedulesdate);
            Assert.Equal(string.Empty, Utilities.m_revit_nbsifc);
            Assert.Equal("kept", Utilities.m_revit_nbssyncrooms);
            // With no "BSOverride=" entry the field keeps the whole text.
            Assert.StartsWith("BSRenameFinalName=Final,", Utilities.m_revit_nbsoverwrite);
        }

        [Fact]
        public void AddOverrideWritesEveryKeyInItsFixedOrder()
        {
            Document doc = ProjectInfoWith("QUAVOVEX Override", "old");
            Utilities.m_revit_nbsoverwrite = "O";
            Utilities.m_revit_nbssyncschedules = "S";
            Utilities.m_revit_nbssyncrooms = "R";
            Utilities.m_revit_nbssyncschedulesdate = "SD";
            Utilities.m_revit_nbssyncmodeldate = "MD";
            Utilities.m_revit_nbssyncareas = "A";
            Utilities.m_revit_nbsdesignoptions = "DO";
            Utilities.m_revit_quavovex3dview = "3D";
            Utilities.m_revit_nbsrename = "RN";
            Utilities.m_revit_nbsrenamefinalname = "FN";
            Utilities.m_revit_nbsifc = string.Empty;

            using (var transaction = new Transaction(doc, "Override"))
            {
                transaction.Start();
                Utilities.AddOverride(doc);
                transaction.Commit();
            }

            // The written order differs from the order the fields were set. SyncAreas,
            // DesignOptions and 3DView come before the two dates, and the last key is NBSIFC,
            // without the QUAVOVEX prefix.
            Assert.Equal("QUAVOVEXOverride=O,QUAVOVEXSyncSch=S,QUAVOVEXSyncRooms=R,QUAVOVEXSyncAreas=A,QUAVOVEXSyncDesignOptions=DO," +
                "QUAVOVEX3DView=3D,QUAVOVEXSyncSchDate=SD,QUAVOVEXSyncModelDate=MD,QUAVOVEXRename=RN,QUAVOVEXRenameFinalName=FN,NBSIFC=",
                doc.ProjectInformation.Value("QUAVOVEX Override"));
        }

        [Fact]
        public void GetBSCategorySetTakesBindableModelCategoriesAndTheNeededOnes()
        {
            UIApplication uiApp = Models.Open(@"
category|-2000011|Walls|model|yes
category|-2000150|Generic Annotations|annotation|yes
category|-2000023|Doors|model|no
category|-2003101|Project Information|model|yes
category|-2001393|Needed|model|no");

            CategorySet set = Utilities.GetBSCategorySet(uiApp.Doc(), uiApp.Application);

            // Walls passes as a bindable model category, while the annotation category, the
            // non-bindable Doors and Project Information are dropped. -2001393 is kept although
            // marked not bindable, and the result follows the collection order.
            Assert.Equal(new[] { "Walls", "Needed" }, set.Select(c => c.Name));
        }
    }
}
