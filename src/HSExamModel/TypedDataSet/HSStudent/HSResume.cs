/*
 * Defines a DataSet with one table of resume entries for a student, keyed by an auto-increment
 * ResumeId. Rows are made with NewStudentResumeRow, filled, then appended with
 * AddStudentResumeRow. Reading any column whose value is DBNull throws StrongTypingException from
 * RowValue.Get.
 */
using System;
using System.Data;

namespace HSExamModel.TypedDataSet.HSStudent
{
    /// <summary>
    /// 学员简历：StudentResume
    /// </summary>
    public class HSResume : DataSet
    {
        public HSResume()
        {
            DataSetName = "HSResume";
            Tables.Add(new StudentResumeDataTable());
        }

        public StudentResumeDataTable StudentResume
        {
            get { return (StudentResumeDataTable)Tables["StudentResume"]; }
        }

        #region StudentResume
        public class StudentResumeDataTable : TypedTableBase<StudentResumeRow>
        {
            public StudentResumeDataTable()
            {
                TableName = "StudentResume";
                // RowValue.Identity makes local keys run -1, -2, -3, so new entries can be added
                // without choosing an id.
                PrimaryKey = new[] { RowValue.Identity(Columns.Add("ResumeId", typeof(int))) };
                Columns.Add("StudentId", typeof(string));
                // StartDate has no default value, so a new row holds DBNull here until a date is
                // set.
                Columns.Add("StartDate", typeof(DateTime));
            }

            public DataColumn ResumeIdColumn { get { return Columns["ResumeId"]; } }
            public DataColumn StudentIdColumn { get { return Columns["StudentId"]; } }
            public DataColumn StartDateColumn { get { return Columns["StartDate"]; } }

            public int Count
            {
                get { return Rows.Count; }
            }

            public StudentResumeRow this[int index]
            {
                get { return (StudentResumeRow)Rows[index]; }
            }

            public StudentResumeRow NewStudentResumeRow()
            {
                // The row comes from NewRowFromBuilder and is detached, so it is not counted until
                // AddStudentResumeRow adds it.
                return (StudentResumeRow)NewRow();
            }

            public void AddStudentResumeRow(StudentResumeRow row)
            {
                Rows.Add(row);
            }

            protected override Type GetRowType()
            {
                return typeof(StudentResumeRow);
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                // Creating the typed row here is what lets the indexer cast Rows entries to
                // StudentResumeRow.
                return new StudentResumeRow(builder);
            }
        }

        public class StudentResumeRow : DataRow
        {
            internal StudentResumeRow(DataRowBuilder builder) : base(builder)
            {
            }

            public int ResumeId
            {
                get { return RowValue.Get<int>(this, "ResumeId"); }
                set { this["ResumeId"] = value; }
            }

            public string StudentId
            {
                get { return RowValue.Get<string>(this, "StudentId"); }
                set { this["StudentId"] = value; }
            }

            public DateTime StartDate
            {
                // Throws StrongTypingException when StartDate is DBNull instead of returning
                // DateTime.MinValue.
                get { return RowValue.Get<DateTime>(this, "StartDate"); }
                set { this["StartDate"] = value; }
            }
        }
        #endregion
    }
}
