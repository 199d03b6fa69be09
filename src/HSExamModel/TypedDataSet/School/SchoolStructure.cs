/*
 * Defines a DataSet of organisation data in three tables: CityOrg, OrgFramework and School. The
 * constructor adds the tables first and then a relation from CityOrg.OrgId to OrgFramework.OrgId,
 * which OrgFrameworkRow.CityOrgRow follows to reach a framework's organisation. The relation is
 * created without constraints, so a framework can name an OrgId that has no CityOrg row, and its
 * CityOrgRow is then null. The School table is not linked to the others; callers find rows there
 * by key with FindByOrgId. Getters throw StrongTypingException on DBNull, through RowValue.Get.
 */
using System;
using System.Data;

namespace HSExamModel.TypedDataSet.School
{
    /// <summary>
    /// 学校组织结构：CityOrg、OrgFramework、School
    /// </summary>
    public class SchoolStructure : DataSet
    {
        public SchoolStructure()
        {
            DataSetName = "SchoolStructure";
            Tables.Add(new CityOrgDataTable());
            Tables.Add(new OrgFrameworkDataTable());
            Tables.Add(new SchoolDataTable());
            // Must follow the Tables.Add calls, because CityOrg and OrgFramework find their tables
            // by name and would be null before that. Passing false creates no unique or
            // foreign-key constraint, so orphan OrgFramework rows are allowed and deleting a
            // CityOrg row does not cascade to its frameworks.
            Relations.Add(new DataRelation("FK_CityOrg_OrgFramework", CityOrg.OrgIdColumn, OrgFramework.OrgIdColumn, false));
        }

        public CityOrgDataTable CityOrg
        {
            // Found by name; gives null if the CityOrg table is missing.
            get { return (CityOrgDataTable)Tables["CityOrg"]; }
        }

        public OrgFrameworkDataTable OrgFramework
        {
            get { return (OrgFrameworkDataTable)Tables["OrgFramework"]; }
        }

        public SchoolDataTable School
        {
            get { return (SchoolDataTable)Tables["School"]; }
        }

        #region CityOrg
        public class CityOrgDataTable : TypedTableBase<CityOrgRow>
        {
            public CityOrgDataTable()
            {
                TableName = "CityOrg";
                // OrgId auto-increments from -1 by -1, so new organisations get -1, -2 and so on,
                // and any OrgFramework row meant to point at one must carry that same negative
                // OrgId.
                PrimaryKey = new[] { RowValue.Identity(Columns.Add("OrgId", typeof(int))) };
                // ParentOrgId is a plain int; no relation ties it to OrgId.
                Columns.Add("ParentOrgId", typeof(int));
                Columns.Add("OrgName", typeof(string));
                // OrgType and Status are byte columns, so values must be read as byte;
                // RowValue.Get<int> on them would throw InvalidCastException.
                Columns.Add("OrgType", typeof(byte));
                Columns.Add("Status", typeof(byte));
                Columns.Add("RegionId", typeof(int));
                Columns.Add("SchoolingGradeId", typeof(int));
                Columns.Add("Comment", typeof(string));
            }

            public DataColumn OrgIdColumn { get { return Columns["OrgId"]; } }
            public DataColumn ParentOrgIdColumn { get { return Columns["ParentOrgId"]; } }
            public DataColumn OrgNameColumn { get { return Columns["OrgName"]; } }
            public DataColumn OrgTypeColumn { get { return Columns["OrgType"]; } }
            public DataColumn StatusColumn { get { return Columns["Status"]; } }
            public DataColumn RegionIdColumn { get { return Columns["RegionId"]; } }
            public DataColumn SchoolingGradeIdColumn { get { return Columns["SchoolingGradeId"]; } }
            public DataColumn CommentColumn { get { return Columns["Comment"]; } }

            public int Count
            {
                get { return Rows.Count; }
            }

            public CityOrgRow this[int index]
            {
                get { return (CityOrgRow)Rows[index]; }
            }

            public CityOrgRow NewCityOrgRow()
            {
                return (CityOrgRow)NewRow();
            }

            public void AddCityOrgRow(CityOrgRow row)
            {
                Rows.Add(row);
            }

            protected override Type GetRowType()
            {
                return typeof(CityOrgRow);
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new CityOrgRow(builder);
            }
        }

        public class CityOrgRow : DataRow
        {
            internal CityOrgRow(DataRowBuilder builder) : base(builder)
            {
            }

            public int OrgId
            {
                get { return RowValue.Get<int>(this, "OrgId"); }
                set { this["OrgId"] = value; }
            }

            public int ParentOrgId
            {
                get { return RowValue.Get<int>(this, "ParentOrgId"); }
                set { this["ParentOrgId"] = value; }
            }

            public string OrgName
            {
                get { return RowValue.Get<string>(this, "OrgName"); }
                set { this["OrgName"] = value; }
            }

            public byte OrgType
            {
                get { return RowValue.Get<byte>(this, "OrgType"); }
                // The setter takes a byte, so stored values always match the column's byte type.
                set { this["OrgType"] = value; }
            }

            public byte Status
            {
                get { return RowValue.Get<byte>(this, "Status"); }
                set { this["Status"] = value; }
            }

            public int RegionId
            {
                get { return RowValue.Get<int>(this, "RegionId"); }
                set { this["RegionId"] = value; }
            }

            public int SchoolingGradeId
            {
                get { return RowValue.Get<int>(this, "SchoolingGradeId"); }
                set { this["SchoolingGradeId"] = value; }
            }

            public string Comment
            {
                get { return RowValue.Get<string>(this, "Comment"); }
                set { this["Comment"] = value; }
            }
        }
        #endregion

        #region OrgFramework
        public class OrgFrameworkDataTable : TypedTableBase<OrgFrameworkRow>
        {
            public OrgFrameworkDataTable()
            {
                TableName = "OrgFramework";
                // FrameworkId is a primary key without auto-increment, so it must be set, unique
                // and non-null, before the row is added.
                PrimaryKey = new[] { Columns.Add("FrameworkId", typeof(int)) };
                Columns.Add("FrameworkName", typeof(string));
                // ParentFrameworkId is not tied to FrameworkId by any relation; to go up a level,
                // pass it to FindByFrameworkId.
                Columns.Add("ParentFrameworkId", typeof(int));
                // Child column of FK_CityOrg_OrgFramework; its value picks which CityOrg row
                // CityOrgRow returns.
                Columns.Add("OrgId", typeof(int));
            }

            public DataColumn FrameworkIdColumn { get { return Columns["FrameworkId"]; } }
            public DataColumn FrameworkNameColumn { get { return Columns["FrameworkName"]; } }
            public DataColumn ParentFrameworkIdColumn { get { return Columns["ParentFrameworkId"]; } }
            public DataColumn OrgIdColumn { get { return Columns["OrgId"]; } }

            public int Count
            {
                get { return Rows.Count; }
            }

            public OrgFrameworkRow this[int index]
            {
                get { return (OrgFrameworkRow)Rows[index]; }
            }

            public OrgFrameworkRow NewOrgFrameworkRow()
            {
                return (OrgFrameworkRow)NewRow();
            }

            public void AddOrgFrameworkRow(OrgFrameworkRow row)
            {
                Rows.Add(row);
            }

            /// <summary>
            /// Rows.Find searches the primary key and returns null when no row matches, so a
            /// missing id gives null, not an exception.
            /// </summary>
            public OrgFrameworkRow FindByFrameworkId(int frameworkId)
            {
                return (OrgFrameworkRow)Rows.Find(frameworkId);
            }

            protected override Type GetRowType()
            {
                return typeof(OrgFrameworkRow);
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new OrgFrameworkRow(builder);
            }
        }

        public class OrgFrameworkRow : DataRow
        {
            internal OrgFrameworkRow(DataRowBuilder builder) : base(builder)
            {
            }

            public int FrameworkId
            {
                get { return RowValue.Get<int>(this, "FrameworkId"); }
                set { this["FrameworkId"] = value; }
            }

            public string FrameworkName
            {
                get { return RowValue.Get<string>(this, "FrameworkName"); }
                set { this["FrameworkName"] = value; }
            }

            public int ParentFrameworkId
            {
                // Throws StrongTypingException when the framework has no parent id stored, so
                // check IsNull first for top-level entries.
                get { return RowValue.Get<int>(this, "ParentFrameworkId"); }
                set { this["ParentFrameworkId"] = value; }
            }

            public int OrgId
            {
                get { return RowValue.Get<int>(this, "OrgId"); }
                set { this["OrgId"] = value; }
            }

            /// <summary>
            /// 所属机构
            /// </summary>
            public CityOrgRow CityOrgRow
            {
                // Follows the relation by name through ParentRelations. For example, a framework
                // with OrgId -1 returns the CityOrg row whose OrgId is -1, and it returns null
                // when no such row exists, since the relation enforces no constraint.
                get { return (CityOrgRow)GetParentRow(Table.ParentRelations["FK_CityOrg_OrgFramework"]); }
            }
        }
        #endregion

        #region School
        public class SchoolDataTable : TypedTableBase<SchoolRow>
        {
            public SchoolDataTable()
            {
                TableName = "School";
                // Same layout as the School table in SchoolInfor, but a separate nested class, so
                // rows of the two types cannot be cast to each other.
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
                return (SchoolRow)NewRow();
            }

            public void AddSchoolRow(SchoolRow row)
            {
                Rows.Add(row);
            }

            /// <summary>
            /// Returns null when no school has the given OrgId.
            /// </summary>
            public SchoolRow FindByOrgId(int orgId)
            {
                return (SchoolRow)Rows.Find(orgId);
            }

            protected override Type GetRowType()
            {
                return typeof(SchoolRow);
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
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
                // OrgId is the key, so it is set on every added row, but it is still DBNull on a
                // new row until assigned.
                get { return RowValue.Get<int>(this, "OrgId"); }
                set { this["OrgId"] = value; }
            }

            public int InnerSchoolCode
            {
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
