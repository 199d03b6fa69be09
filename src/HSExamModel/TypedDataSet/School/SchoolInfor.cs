/*
 * Defines a DataSet with one School table keyed by OrgId, with typed columns and rows. The
 * constructor registers the table and the School property finds it by name. Rows come from
 * NewSchoolRow and are added with AddSchoolRow, and reading a DBNull column throws
 * StrongTypingException.
 */
using System;
using System.Data;

namespace HSExamModel.TypedDataSet.School
{
    /// <summary>
    /// 学校信息：School
    /// </summary>
    public class SchoolInfor : DataSet
    {
        public SchoolInfor()
        {
            DataSetName = "SchoolInfor";
            Tables.Add(new SchoolDataTable());
        }

        public SchoolDataTable School
        {
            // A null result means the table name no longer matches the one set in SchoolDataTable.
            get { return (SchoolDataTable)Tables["School"]; }
        }

        #region School
        public class SchoolDataTable : TypedTableBase<SchoolRow>
        {
            public SchoolDataTable()
            {
                TableName = "School";
                // OrgId is the primary key but not auto-increment, so each row needs its own OrgId
                // before it is added; a duplicate or null value makes Rows.Add throw.
                PrimaryKey = new[] { Columns.Add("OrgId", typeof(int)) };
                Columns.Add("InnerSchoolCode", typeof(int));
                Columns.Add("SchoolName", typeof(string));
            }

            public DataColumn OrgIdColumn { get { return Columns["OrgId"]; } }
            public DataColumn InnerSchoolCodeColumn { get { return Columns["InnerSchoolCode"]; } }
            public DataColumn SchoolNameColumn { get { return Columns["SchoolName"]; } }

            public int Count
            {
                get { return Rows.Count; }
            }

            public SchoolRow this[int index]
            {
                get { return (SchoolRow)Rows[index]; }
            }

            public SchoolRow NewSchoolRow()
            {
                // Returns a detached row whose columns are all DBNull until they are set.
                return (SchoolRow)NewRow();
            }

            public void AddSchoolRow(SchoolRow row)
            {
                Rows.Add(row);
            }

            protected override Type GetRowType()
            {
                return typeof(SchoolRow);
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                // Must match GetRowType so the casts on Rows entries succeed.
                return new SchoolRow(builder);
            }
        }

        public class SchoolRow : DataRow
        {
            internal SchoolRow(DataRowBuilder builder) : base(builder)
            {
            }

            public int OrgId
            {
                get { return RowValue.Get<int>(this, "OrgId"); }
                set { this["OrgId"] = value; }
            }

            public int InnerSchoolCode
            {
                // InnerSchoolCode is an int, so reading it while it is DBNull throws
                // StrongTypingException.
                get { return RowValue.Get<int>(this, "InnerSchoolCode"); }
                set { this["InnerSchoolCode"] = value; }
            }

            public string SchoolName
            {
                get { return RowValue.Get<string>(this, "SchoolName"); }
                set { this["SchoolName"] = value; }
            }
        }
        #endregion
    }
}
