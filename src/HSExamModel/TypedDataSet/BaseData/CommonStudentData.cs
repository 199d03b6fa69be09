/*
 * Provides a typed DataSet with one lookup table, C_SexType, keyed by SexTypeCode and carrying a
 * CodeName, plus its typed row class. A row is created with NewC_SexTypeRow and becomes part of
 * the table only after AddC_SexTypeRow.
 */
using System;
using System.Data;

namespace HSExamModel.TypedDataSet.BaseData
{
    /// <summary>
    /// 学员通用代码：C_SexType
    /// </summary>
    public class CommonStudentData : DataSet
    {
        public CommonStudentData()
        {
            DataSetName = "CommonStudentData";
            Tables.Add(new C_SexTypeDataTable());
        }

        /// <summary>
        /// Looks the table up by the name C_SexType, so it returns null if that TableName changes.
        /// </summary>
        public C_SexTypeDataTable C_SexType
        {
            get { return (C_SexTypeDataTable)Tables["C_SexType"]; }
        }

        #region C_SexType
        public class C_SexTypeDataTable : TypedTableBase<C_SexTypeRow>
        {
            public C_SexTypeDataTable()
            {
                TableName = "C_SexType";
                // The column returned by Columns.Add becomes the key directly, so SexTypeCode must
                // be unique and non-null; adding a second row with code 1 when one already exists
                // throws a ConstraintException.
                PrimaryKey = new[] { Columns.Add("SexTypeCode", typeof(int)) };
                Columns.Add("CodeName", typeof(string));
            }

            public DataColumn SexTypeCodeColumn { get { return Columns["SexTypeCode"]; } }
            public DataColumn CodeNameColumn { get { return Columns["CodeName"]; } }

            public int Count
            {
                get { return Rows.Count; }
            }

            public C_SexTypeRow this[int index]
            {
                get { return (C_SexTypeRow)Rows[index]; }
            }

            public C_SexTypeRow NewC_SexTypeRow()
            {
                return (C_SexTypeRow)NewRow();
            }

            public void AddC_SexTypeRow(C_SexTypeRow row)
            {
                Rows.Add(row);
            }

            protected override Type GetRowType()
            {
                return typeof(C_SexTypeRow);
            }

            /// <summary>
            /// Makes NewRow build C_SexTypeRow objects, which is what lets NewC_SexTypeRow and the
            /// indexer cast without failing.
            /// </summary>
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new C_SexTypeRow(builder);
            }
        }

        public class C_SexTypeRow : DataRow
        {
            internal C_SexTypeRow(DataRowBuilder builder) : base(builder)
            {
            }

            public int SexTypeCode
            {
                get { return RowValue.Get<int>(this, "SexTypeCode"); }
                set { this["SexTypeCode"] = value; }
            }

            public string CodeName
            {
                get { return RowValue.Get<string>(this, "CodeName"); }
                set { this["CodeName"] = value; }
            }
        }
        #endregion
    }
}
