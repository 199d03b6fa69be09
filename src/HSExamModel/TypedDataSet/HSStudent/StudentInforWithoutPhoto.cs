/*
 * Defines a DataSet with one Student table keyed by a string StudentId, giving typed access to
 * each student's basic details. The table is built and registered in the constructor, and the
 * Student property finds it by name. Rows are created with NewStudentRow and added with
 * AddStudentRow. Every getter except StudentCode goes through RowValue.Get and throws
 * StrongTypingException on DBNull, while StudentCode yields null.
 */
using System;
using System.Data;

namespace HSExamModel.TypedDataSet.HSStudent
{
    /// <summary>
    /// 学员信息（不含照片）：Student
    /// </summary>
    public class StudentInforWithoutPhoto : DataSet
    {
        public StudentInforWithoutPhoto()
        {
            DataSetName = "StudentInforWithoutPhoto";
            Tables.Add(new StudentDataTable());
        }

        public StudentDataTable Student
        {
            // Finds the table by the TableName "Student" set in StudentDataTable; a mismatch
            // returns null.
            get { return (StudentDataTable)Tables["Student"]; }
        }

        #region Student
        public class StudentDataTable : TypedTableBase<StudentRow>
        {
            public StudentDataTable()
            {
                TableName = "Student";
                // StudentId is a primary key without auto-increment, so each row needs a unique,
                // non-null value before it is added.
                PrimaryKey = new[] { Columns.Add("StudentId", typeof(string)) };
                Columns.Add("StudentCode", typeof(string));
                Columns.Add("StudentName", typeof(string));
                Columns.Add("ClassId", typeof(int));
                Columns.Add("SexTypeCode", typeof(int));
                // Birthday is a DateTime column with no default, so unset birthdays stay DBNull.
                Columns.Add("Birthday", typeof(DateTime));
                Columns.Add("CorrespondAddress", typeof(string));
                Columns.Add("Nation", typeof(string));
            }

            public DataColumn StudentIdColumn { get { return Columns["StudentId"]; } }
            public DataColumn StudentCodeColumn { get { return Columns["StudentCode"]; } }
            public DataColumn StudentNameColumn { get { return Columns["StudentName"]; } }
            public DataColumn ClassIdColumn { get { return Columns["ClassId"]; } }
            public DataColumn SexTypeCodeColumn { get { return Columns["SexTypeCode"]; } }
            public DataColumn BirthdayColumn { get { return Columns["Birthday"]; } }
            public DataColumn CorrespondAddressColumn { get { return Columns["CorrespondAddress"]; } }

            public int Count
            {
                get { return Rows.Count; }
            }

            public StudentRow this[int index]
            {
                get { return (StudentRow)Rows[index]; }
            }

            public StudentRow NewStudentRow()
            {
                // The fresh row is detached and every column, including the key, is DBNull until
                // assigned.
                return (StudentRow)NewRow();
            }

            public void AddStudentRow(StudentRow row)
            {
                // Throws if another row already has the same StudentId.
                Rows.Add(row);
            }

            protected override Type GetRowType()
            {
                return typeof(StudentRow);
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new StudentRow(builder);
            }
        }

        public class StudentRow : DataRow
        {
            internal StudentRow(DataRowBuilder builder) : base(builder)
            {
            }

            public string StudentId
            {
                get { return RowValue.Get<string>(this, "StudentId"); }
                set { this["StudentId"] = value; }
            }

            public string StudentCode
            {
                // The as cast maps DBNull to null, so an absent student code reads as null instead
                // of throwing.
                get { return this["StudentCode"] as string; }
                set { this["StudentCode"] = value; }
            }

            public string StudentName
            {
                get { return RowValue.Get<string>(this, "StudentName"); }
                set { this["StudentName"] = value; }
            }

            public int ClassId
            {
                // ClassId is an int, so a DBNull value throws StrongTypingException rather than
                // giving 0.
                get { return RowValue.Get<int>(this, "ClassId"); }
                set { this["ClassId"] = value; }
            }

            public int SexTypeCode
            {
                get { return RowValue.Get<int>(this, "SexTypeCode"); }
                set { this["SexTypeCode"] = value; }
            }

            public DateTime Birthday
            {
                // A row with no birthday throws here, so check IsNull("Birthday") first when the
                // value may be missing.
                get { return RowValue.Get<DateTime>(this, "Birthday"); }
                set { this["Birthday"] = value; }
            }

            public string CorrespondAddress
            {
                get { return RowValue.Get<string>(this, "CorrespondAddress"); }
                set { this["CorrespondAddress"] = value; }
            }
        }
        #endregion
    }
}
