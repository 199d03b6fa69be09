/*
 * Provides a typed DataSet with one code table, C_StudentType, pairing a StudentTypeCode key with
 * a CodeName, plus its typed row class. Rows are made with NewC_StudentTypeRow and are in the
 * table only once AddC_StudentTypeRow has run.
 */
using System;
using System.Data;

namespace HSExamModel.TypedDataSet.BaseData
{
    /// <summary>
    /// 高中学员通用代码：C_StudentType
    /// </summary>
    public class HSCommonStudentData : DataSet
    {
        public HSCommonStudentData()
        {
            DataSetName = "HSCommonStudentData";
            Tables.Add(new C_StudentTypeDataTable());
        }

        /// <summary>
        /// The table is found by the name C_StudentType; if the table constructor used another
        /// name, this property would return null.
        /// </summary>
        public C_StudentTypeDataTable C_StudentType
        {
            get { return (C_StudentTypeDataTable)Tables["C_StudentType"]; }
        }

        #region C_StudentType
        public class C_StudentTypeDataTable : TypedTableBase<C_StudentTypeRow>
        {
            public C_StudentTypeDataTable()
            {
                TableName = "C_StudentType";
                // The key is the StudentTypeCode column just added, so its values must be unique
                // and non-null; adding a second row with code 2 when one already exists throws a
                // ConstraintException.
                PrimaryKey = new[] { Columns.Add("StudentTypeCode", typeof(int)) };
                Columns.Add("CodeName", typeof(string));
            }

            public DataColumn StudentTypeCodeColumn { get { return Columns["StudentTypeCode"]; } }
            public DataColumn CodeNameColumn { get { return Columns["CodeName"]; } }

            public int Count
            {
                get { return Rows.Count; }
            }

            public C_StudentTypeRow this[int index]
            {
                get { return (C_StudentTypeRow)Rows[index]; }
            }

            public C_StudentTypeRow NewC_StudentTypeRow()
            {
                return (C_StudentTypeRow)NewRow();
            }

            public void AddC_StudentTypeRow(C_StudentTypeRow row)
            {
                // Rows.Add checks the key, so a row with a duplicate StudentTypeCode throws and
                // stays out of the table.
                Rows.Add(row);
            }

            protected override Type GetRowType()
            {
                return typeof(C_StudentTypeRow);
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new C_StudentTypeRow(builder);
            }
        }

        public class C_StudentTypeRow : DataRow
        {
            internal C_StudentTypeRow(DataRowBuilder builder) : base(builder)
            {
            }

            public int StudentTypeCode
            {
                get { return RowValue.Get<int>(this, "StudentTypeCode"); }
                set { this["StudentTypeCode"] = value; }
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
