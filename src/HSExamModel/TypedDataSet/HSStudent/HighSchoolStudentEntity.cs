/*
 * Defines a DataSet with one table of high-school student records keyed by a string StudentId. The
 * constructor builds and registers the table, and the HighSchoolStudent property finds it by name.
 * Rows come from NewHighSchoolStudentRow and go into the table through AddHighSchoolStudentRow.
 * Most getters go through RowValue.Get and throw StrongTypingException on DBNull, but SignUpCode
 * and ArchiveCode return null instead, so callers can read those two without first checking them.
 */
using System;
using System.Data;

namespace HSExamModel.TypedDataSet.HSStudent
{
    /// <summary>
    /// 高中学员：HighSchoolStudent
    /// </summary>
    public class HighSchoolStudentEntity : DataSet
    {
        public HighSchoolStudentEntity()
        {
            DataSetName = "HighSchoolStudentEntity";
            Tables.Add(new HighSchoolStudentDataTable());
        }

        public HighSchoolStudentDataTable HighSchoolStudent
        {
            // Relies on the TableName set in the table constructor; a mismatch gives null here.
            get { return (HighSchoolStudentDataTable)Tables["HighSchoolStudent"]; }
        }

        #region HighSchoolStudent
        public class HighSchoolStudentDataTable : TypedTableBase<HighSchoolStudentRow>
        {
            public HighSchoolStudentDataTable()
            {
                TableName = "HighSchoolStudent";
                // StudentId is not auto-increment, and as a primary key column it does not allow
                // nulls, so it must be set before the row is added or Rows.Add throws.
                PrimaryKey = new[] { Columns.Add("StudentId", typeof(string)) };
                Columns.Add("SignUpCode", typeof(string));
                Columns.Add("ArchiveCode", typeof(string));
                Columns.Add("OrgId", typeof(int));
                Columns.Add("StudentTypeCode", typeof(int));
                Columns.Add("RemarkLevel", typeof(string));
                Columns.Add("GraduateSchoolName", typeof(string));
                // IsAreaStudent and ValidateAreaType are held as int columns, not bool.
                Columns.Add("IsAreaStudent", typeof(int));
                Columns.Add("ValidateAreaType", typeof(int));
            }

            public DataColumn StudentIdColumn { get { return Columns["StudentId"]; } }
            public DataColumn SignUpCodeColumn { get { return Columns["SignUpCode"]; } }
            public DataColumn ArchiveCodeColumn { get { return Columns["ArchiveCode"]; } }
            public DataColumn OrgIdColumn { get { return Columns["OrgId"]; } }
            public DataColumn StudentTypeCodeColumn { get { return Columns["StudentTypeCode"]; } }
            public DataColumn RemarkLevelColumn { get { return Columns["RemarkLevel"]; } }
            public DataColumn GraduateSchoolNameColumn { get { return Columns["GraduateSchoolName"]; } }
            public DataColumn IsAreaStudentColumn { get { return Columns["IsAreaStudent"]; } }
            public DataColumn ValidateAreaTypeColumn { get { return Columns["ValidateAreaType"]; } }

            public int Count
            {
                get { return Rows.Count; }
            }

            public HighSchoolStudentRow this[int index]
            {
                get { return (HighSchoolStudentRow)Rows[index]; }
            }

            /// <summary>
            /// Every column except StudentId starts out as DBNull on the new row, since none of
            /// them has a default value.
            /// </summary>
            public HighSchoolStudentRow NewHighSchoolStudentRow()
            {
                return (HighSchoolStudentRow)NewRow();
            }

            public void AddHighSchoolStudentRow(HighSchoolStudentRow row)
            {
                // Adding a second row with a StudentId already in the table throws, because
                // StudentId is the primary key.
                Rows.Add(row);
            }

            protected override Type GetRowType()
            {
                return typeof(HighSchoolStudentRow);
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                // Must build the same type that GetRowType reports, or the casts in the indexer
                // fail.
                return new HighSchoolStudentRow(builder);
            }
        }

        public class HighSchoolStudentRow : DataRow
        {
            internal HighSchoolStudentRow(DataRowBuilder builder) : base(builder)
            {
            }

            public string StudentId
            {
                get { return RowValue.Get<string>(this, "StudentId"); }
                set { this["StudentId"] = value; }
            }

            public string SignUpCode
            {
                // The as cast turns DBNull into null, so this getter never throws for a missing
                // sign-up code.
                get { return this["SignUpCode"] as string; }
                set { this["SignUpCode"] = value; }
            }

            public string ArchiveCode
            {
                // Like SignUpCode, a DBNull archive code reads as null instead of throwing.
                get { return this["ArchiveCode"] as string; }
                set { this["ArchiveCode"] = value; }
            }

            public int OrgId
            {
                // OrgId is an int column, so DBNull cannot be returned and RowValue.Get throws
                // StrongTypingException instead.
                get { return RowValue.Get<int>(this, "OrgId"); }
                set { this["OrgId"] = value; }
            }

            public int StudentTypeCode
            {
                get { return RowValue.Get<int>(this, "StudentTypeCode"); }
                set { this["StudentTypeCode"] = value; }
            }

            public string RemarkLevel
            {
                // Unlike SignUpCode, a DBNull RemarkLevel throws rather than returning null.
                get { return RowValue.Get<string>(this, "RemarkLevel"); }
                set { this["RemarkLevel"] = value; }
            }

            public string GraduateSchoolName
            {
                get { return RowValue.Get<string>(this, "GraduateSchoolName"); }
                set { this["GraduateSchoolName"] = value; }
            }

            public int IsAreaStudent
            {
                // Reading this on a row where it was never set throws StrongTypingException; there
                // is no fallback of 0.
                get { return RowValue.Get<int>(this, "IsAreaStudent"); }
                set { this["IsAreaStudent"] = value; }
            }

            public int ValidateAreaType
            {
                get { return RowValue.Get<int>(this, "ValidateAreaType"); }
                set { this["ValidateAreaType"] = value; }
            }
        }
        #endregion
    }
}
