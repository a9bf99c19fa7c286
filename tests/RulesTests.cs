/*
 * Tests the rules classes against a real temporary XML file. xUnit builds a new instance for each
 * test, so the constructor gives every test a fresh file holding an empty data set and Dispose
 * removes it. Each step opens its own rules object, so every assertion reads what was written back
 * to disk, not what one DataSet holds in memory.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using Garvorix.WebParts.TargetAndObjectives.Business.Objects;
using Garvorix.WebParts.TargetAndObjectives.Business.Rules;
using Xunit;

namespace Garvorix.WebParts.TargetAndObjectives.Tests
{
    public sealed class RulesTests : IDisposable
    {
        /// <summary>
        /// GetTempFileName creates the file, which the constructor then overwrites.
        /// </summary>
        private readonly string _dataPath = Path.GetTempFileName();

        public RulesTests()
        {
            // The empty data file as the user control's CreateDataFile writes it.
            File.WriteAllText(_dataPath, "<?xml version=\"1.0\" standalone=\"yes\" ?>\n" +
                                         "<TargetsAndObjectives1 xmlns=\"http://tempuri.org/TargetsAndObjectives1.xsd\">\n" +
                                         "</TargetsAndObjectives1>\n");
        }

        public void Dispose()
        {
            File.Delete(_dataPath);
        }

        private int AddObjective(string title)
        {
            // Each helper opens, uses and disposes its own rules object, so the change is on disk
            // when it returns.
            using (var objectives = new Objectives(_dataPath))
            {
                return objectives.AddObjective(new ObjectiveInfo { Title = title, StatusNotes = "notes" });
            }
        }

        private int AddTarget(int objectiveId, string title)
        {
            using (var targets = new Targets(_dataPath))
            {
                return targets.AddTarget(new TargetInfo { ObjectiveId = objectiveId, Title = title, Status = "In Progress", Deadline = "2027-01-31" });
            }
        }

        /// <summary>
        /// The returned view keeps its DataSet, so the other tables can be reached through
        /// view.Table.DataSet.
        /// </summary>
        private DataView TargetsOf(int objectiveId)
        {
            using (var targets = new Targets(_dataPath))
            {
                return targets.GetAllTargets(objectiveId);
            }
        }

        [Fact]
        public void AnEmptyDataFileLoadsWithNoRows()
        {
            using (var objectives = new Objectives(_dataPath))
            {
                // The root element alone gives the schema's tables with no rows.
                Assert.Empty(objectives.GetAllObjectives());
            }
        }

        [Fact]
        public void AddingGivesNewIdsAndStoresTheRowsInTheFile()
        {
            int first = AddObjective("First");
            int second = AddObjective("Second");
            Assert.NotEqual(first, second);

            using (var objectives = new Objectives(_dataPath))
            {
                DataView view = objectives.GetAllObjectives();
                Assert.Equal(2, view.Count);
                // The view keeps insertion order, so the second objective added is at index 1.
                Assert.Equal("Second", view[1]["Title"]);
                Assert.Equal(second, view[1]["ObjectiveID"]);
            }
        }

        [Fact]
        public void GetAllTargetsGivesOnlyThatObjectivesTargetsWithTheAchievementRecords()
        {
            int mine = AddObjective("Mine");
            int other = AddObjective("Other");
            int target = AddTarget(mine, "Run");
            AddTarget(other, "Swim");

            DataView view = TargetsOf(mine);
            // Single fails if the other objective's "Swim" target passes the filter.
            Assert.Equal(target, Assert.Single(view.Cast<DataRowView>())["TargetID"]);
            // The text "2027-01-31" is stored as a DateTime.
            Assert.Equal(new DateTime(2027, 1, 31), view[0]["Deadline"]);
            Assert.NotNull(view.Table.DataSet.Tables["AchievementRecord"]);
        }

        [Fact]
        public void UpdatingATargetOrAchievementKeepsItsParent()
        {
            int objective = AddObjective("Objective");
            int target = AddTarget(objective, "Old");

            using (var targets = new Targets(_dataPath))
            {
                // ObjectiveId is left at 0; the assertions below prove the row keeps its own
                // objective anyway.
                targets.UpdateTarget(new TargetInfo { TargetId = target, Title = "New", Status = "Done", Deadline = "2027-02-01" });
            }

            using (var achievements = new Achievements(_dataPath))
            {
                achievements.AddAchievement(new AchievementInfo { TargetId = target, AchievementValue = 10, AchievementDateStamp = "1/1/2027" });
            }

            using (var achievements = new Achievements(_dataPath))
            {
                // The first record added to a fresh file is expected to get ID 1; TargetId is left
                // at 0 and must not move the record.
                achievements.UpdateAchievement(new AchievementInfo { AchievementId = 1, AchievementValue = 60, AchievementDateStamp = "2/1/2027" });
            }

            DataView view = TargetsOf(objective);
            Assert.Equal("New", view[0]["Title"]);
            Assert.Equal(objective, view[0]["ObjectiveID"]);
            DataRow achievement = view.Table.DataSet.Tables["AchievementRecord"].Rows[0];
            Assert.Equal(target, achievement["AchTargID"]);
            // The column yields a decimal, so the expected value is written 60m.
            Assert.Equal(60m, achievement["AchievementValue"]);
        }

        [Fact]
        public void DeletingRemovesTheRowAndWhatHangsOnIt()
        {
            int deleted = AddObjective("Deleted");
            int target = AddTarget(deleted, "Gone");
            using (var achievements = new Achievements(_dataPath))
            {
                achievements.AddAchievement(new AchievementInfo { TargetId = target, AchievementValue = 5, AchievementDateStamp = "1/1/2027" });
            }

            using (var objectives = new Objectives(_dataPath))
            {
                objectives.DeleteObjective(deleted);
            }

            // The freed ID goes to the next objective, which must not inherit the deleted one's targets.
            Assert.Equal(deleted, AddObjective("Next"));
            // deleted is now the ID of "Next", so any leftover targets of the deleted objective
            // would show here.
            DataView view = TargetsOf(deleted);
            Assert.Empty(view);
            // The achievement record of the deleted objective's target must be gone too.
            Assert.Empty(view.Table.DataSet.Tables["AchievementRecord"].Rows);
        }
    }
}
