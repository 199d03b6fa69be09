/*
 * Defines a DataSet that holds one table of a student's family members, with typed columns, typed
 * rows and typed accessors over the standard System.Data classes. The constructor builds and
 * registers the table, and the StudentFamilyMember property finds it again by name. Callers create
 * rows with NewStudentFamilyMemberRow, fill them, then append them with AddStudentFamilyMemberRow.
 * Row getters go through RowValue.Get, so reading a column that holds DBNull throws
 * StrongTypingException instead of returning a default.
 */
using System;
using System.Data;

namespace HSExamModel.TypedDataSet.HSStudent
{
    /// <summary>
    /// 学员家庭成员：StudentFamilyMember
    /// </summary>
    public class HSFamily : DataSet
    {
        public HSFamily()
        {
            DataSetName = "HSFamily";
            // The table has to be registered here, because the StudentFamilyMember property only
            // finds it by name in Tables.
            Tables.Add(new StudentFamilyMemberDataTable());
        }

        public StudentFamilyMemberDataTable StudentFamilyMember
        {
            // Looks the table up by the TableName set in its constructor; if that name changed,
            // the lookup gives null and the cast passes null on.
            get { return (StudentFamilyMemberDataTable)Tables["StudentFamilyMember"]; }
        }

        #region StudentFamilyMember
        public class StudentFamilyMemberDataTable : TypedTableBase<StudentFamilyMemberRow>
        {
            public StudentFamilyMemberDataTable()
            {
                TableName = "StudentFamilyMember";
                // Columns.Add returns the new column, which RowValue.Identity turns into an
                // auto-increment key, so successive new rows get -1, -2, -3 and never need the id
                // set by hand.
                PrimaryKey = new[] { RowValue.Identity(Columns.Add("FamilyMemberId", typeof(int))) };
                Columns.Add("StudentId", typeof(string));
                Columns.Add("MemberName", typeof(string));
                Columns.Add("ContactTel", typeof(string));
                Columns.Add("HouseholdAddress", typeof(string));
                Columns.Add("UnitName", typeof(string));
            }

            public DataColumn FamilyMemberIdColumn { get { return Columns["FamilyMemberId"]; } }
            public DataColumn StudentIdColumn { get { return Columns["StudentId"]; } }
            public DataColumn MemberNameColumn { get { return Columns["MemberName"]; } }
            public DataColumn ContactTelColumn { get { return Columns["ContactTel"]; } }
            public DataColumn HouseholdAddressColumn { get { return Columns["HouseholdAddress"]; } }

            /// <summary>
            /// Rows.Count also counts rows that were deleted but not yet removed by AcceptChanges.
            /// </summary>
            public int Count
            {
                get { return Rows.Count; }
            }

            public StudentFamilyMemberRow this[int index]
            {
                get { return (StudentFamilyMemberRow)Rows[index]; }
            }

            /// <summary>
            /// NewRow goes through NewRowFromBuilder below, so the cast always succeeds; the row
            /// stays detached until it is added.
            /// </summary>
            public StudentFamilyMemberRow NewStudentFamilyMemberRow()
            {
                return (StudentFamilyMemberRow)NewRow();
            }

            public void AddStudentFamilyMemberRow(StudentFamilyMemberRow row)
            {
                Rows.Add(row);
            }

            protected override Type GetRowType()
            {
                return typeof(StudentFamilyMemberRow);
            }

            /// <summary>
            /// Must agree with GetRowType, or the casts in the indexer and
            /// NewStudentFamilyMemberRow would fail.
            /// </summary>
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new StudentFamilyMemberRow(builder);
            }
        }

        public class StudentFamilyMemberRow : DataRow
        {
            internal StudentFamilyMemberRow(DataRowBuilder builder) : base(builder)
            {
            }

            public int FamilyMemberId
            {
                // Auto-increment fills this column on new rows, so this getter throws only if the
                // value was later set to DBNull.
                get { return RowValue.Get<int>(this, "FamilyMemberId"); }
                set { this["FamilyMemberId"] = value; }
            }

            public string StudentId
            {
                // StudentId has no default, so on a fresh row this throws until it has been
                // assigned.
                get { return RowValue.Get<string>(this, "StudentId"); }
                set { this["StudentId"] = value; }
            }

            public string MemberName
            {
                get { return RowValue.Get<string>(this, "MemberName"); }
                set { this["MemberName"] = value; }
            }

            public string ContactTel
            {
                get { return RowValue.Get<string>(this, "ContactTel"); }
                set { this["ContactTel"] = value; }
            }

            public string HouseholdAddress
            {
                get { return RowValue.Get<string>(this, "HouseholdAddress"); }
                set { this["HouseholdAddress"] = value; }
            }
        }
        #endregion
    }
}
