/*
 * Gives the web part's objectives, targets and achievement records read and write access over one
 * XML file. Each rules object loads the whole file into a typed DataSet in its constructor,
 * changes rows in memory, and rewrites the whole file after every add, update or delete.
 * DataFileRules holds the shared DataSet, the path and the row helpers, and the three subclasses
 * each work on one table by name. An instance doesn't see writes made after it loaded, so callers,
 * as the tests do, open a new instance for each operation and dispose it.
 */
using System;
using System.Data;
using Garvorix.WebParts.TargetAndObjectives.Business.Objects;
using Garvorix.WebParts.TargetAndObjectives.ClassResources;

namespace Garvorix.WebParts.TargetAndObjectives.Business.Rules
{
    /// <summary>
    /// Reads the XML data file at dataPath into a TargetsAndObjectives1 and writes it back after a change.
    /// </summary>
    public abstract class DataFileRules : IDisposable
    {
        private readonly string _dataPath;
        /// <summary>
        /// Created with the schema's tables before the constructor body runs, so ReadXml fills
        /// typed tables.
        /// </summary>
        protected readonly TargetsAndObjectives1 Data = new TargetsAndObjectives1();

        protected DataFileRules(string dataPath)
        {
            _dataPath = dataPath;
            // The file must already exist; the tests write it before creating the first rules
            // object.
            Data.ReadXml(dataPath);
        }

        protected DataRow FindRow(string tableName, int id)
        {
            // Find looks the ID up by the table's primary key; a missing ID becomes an
            // ArgumentException such as "There is no Target with ID 7."
            DataRow row = Data.Tables[tableName].Rows.Find(id);
            if (row == null)
            {
                throw new ArgumentException("There is no " + tableName + " with ID " + id + ".");
            }

            return row;
        }

        protected int AddRow(DataRow row)
        {
            row.Table.Rows.Add(row);
            Save();
            // None of the Add methods sets the key, so this reads the value the row holds once
            // added; only the first key column counts.
            return Convert.ToInt32(row[row.Table.PrimaryKey[0]]);
        }

        protected void Save()
        {
            Data.WriteXml(_dataPath);
        }

        /// <summary>
        /// Every public change method saves before returning, so disposing loses nothing.
        /// </summary>
        public void Dispose()
        {
            Data.Dispose();
            GC.SuppressFinalize(this);
        }
    }

    public sealed class Objectives : DataFileRules
    {
        public Objectives(string dataPath) : base(dataPath)
        {
        }

        public DataView GetAllObjectives()
        {
            return new DataView(Data.Tables["Objective"]);
        }

        public int AddObjective(ObjectiveInfo objective)
        {
            DataRow row = Data.Tables["Objective"].NewRow();
            row["Title"] = objective.Title;
            row["StatusNotes"] = objective.StatusNotes;
            return AddRow(row);
        }

        public void UpdateObjective(ObjectiveInfo objective)
        {
            DataRow row = FindRow("Objective", objective.ObjectiveId);
            row["Title"] = objective.Title;
            row["StatusNotes"] = objective.StatusNotes;
            Save();
        }

        public void DeleteObjective(int objectiveId)
        {
            // Only the objective row is deleted here; removing its targets and their records is
            // left to the DataSet's relations.
            FindRow("Objective", objectiveId).Delete();
            Save();
        }
    }

    public sealed class Targets : DataFileRules
    {
        public Targets(string dataPath) : base(dataPath)
        {
        }

        public DataView GetAllTargets(int objectiveId)
        {
            // An ID of 3 gives the filter "ObjectiveID = 3", sorted by TargetID and leaving
            // deleted rows out.
            return new DataView(Data.Tables["Target"], "ObjectiveID = " + objectiveId, "TargetID", DataViewRowState.CurrentRows);
        }

        public int AddTarget(TargetInfo target)
        {
            DataRow row = Data.Tables["Target"].NewRow();
            row["ObjectiveID"] = target.ObjectiveId;
            // ObjectiveID is written only on add; SetTargetValues leaves it alone, so an update
            // keeps the target's objective.
            SetTargetValues(row, target);
            return AddRow(row);
        }

        /// <summary>
        /// Updates the target's title, status and deadline; it stays with its objective.
        /// </summary>
        public void UpdateTarget(TargetInfo target)
        {
            SetTargetValues(FindRow("Target", target.TargetId), target);
            Save();
        }

        public void DeleteTarget(int targetId)
        {
            FindRow("Target", targetId).Delete();
            Save();
        }

        private static void SetTargetValues(DataRow row, TargetInfo target)
        {
            row["Title"] = target.Title;
            row["Status"] = target.Status;
            // Convert.ToDateTime parses the text; text such as "someday" throws here, before
            // AddRow or Save, so nothing reaches the file.
            row["Deadline"] = Convert.ToDateTime(target.Deadline);
        }
    }

    public sealed class Achievements : DataFileRules
    {
        public Achievements(string dataPath) : base(dataPath)
        {
        }

        public void AddAchievement(AchievementInfo achievement)
        {
            DataRow row = Data.Tables["AchievementRecord"].NewRow();
            row["AchTargID"] = achievement.TargetId;
            SetAchievementValues(row, achievement);
            AddRow(row);
        }

        /// <summary>
        /// Updates the achievement's value and date; it stays with its target.
        /// </summary>
        public void UpdateAchievement(AchievementInfo achievement)
        {
            SetAchievementValues(FindRow("AchievementRecord", achievement.AchievementId), achievement);
            Save();
        }

        public void DeleteAchivement(int achievementId)
        {
            FindRow("AchievementRecord", achievementId).Delete();
            Save();
        }

        private static void SetAchievementValues(DataRow row, AchievementInfo achievement)
        {
            row["AchievementValue"] = achievement.AchievementValue;
            row["AchievementDateStamp"] = achievement.AchievementDateStamp;
        }
    }
}
