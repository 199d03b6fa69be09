/*
 * Provides a typed DataSet with one FunctionLimitControl table that pairs a LimitFuncID key with a
 * StatusID, plus its typed row class. Besides the create, add and index members, the table offers
 * FindByLimitFuncID for lookup by key.
 */
using System;
using System.Data;

namespace HSExamModel.TypedDataSet
{
    /// <summary>
    /// 功能权限：FunctionLimitControl
    /// </summary>
    public class FunctionLimit : DataSet
    {
        public FunctionLimit()
        {
            DataSetName = "FunctionLimit";
            Tables.Add(new FunctionLimitControlDataTable());
        }

        public FunctionLimitControlDataTable FunctionLimitControl
        {
            get { return (FunctionLimitControlDataTable)Tables["FunctionLimitControl"]; }
        }

        #region FunctionLimitControl
        public class FunctionLimitControlDataTable : TypedTableBase<FunctionLimitControlRow>
        {
            public FunctionLimitControlDataTable()
            {
                TableName = "FunctionLimitControl";
                // The key column is the one Columns.Add returns, so LimitFuncID is unique and
                // non-null and is the value Rows.Find searches.
                PrimaryKey = new[] { Columns.Add("LimitFuncID", typeof(int)) };
                Columns.Add("StatusID", typeof(int));
            }

            public DataColumn LimitFuncIDColumn { get { return Columns["LimitFuncID"]; } }
            public DataColumn StatusIDColumn { get { return Columns["StatusID"]; } }

            public int Count
            {
                get { return Rows.Count; }
            }

            /// <summary>
            /// Casts the row at that position; an index outside 0 to Count - 1 throws.
            /// </summary>
            public FunctionLimitControlRow this[int index]
            {
                get { return (FunctionLimitControlRow)Rows[index]; }
            }

            public FunctionLimitControlRow NewFunctionLimitControlRow()
            {
                return (FunctionLimitControlRow)NewRow();
            }

            public void AddFunctionLimitControlRow(FunctionLimitControlRow row)
            {
                Rows.Add(row);
            }

            /// <summary>
            /// Returns null when no row has the id, e.g. FindByLimitFuncID(7) on a table without
            /// LimitFuncID 7; the int argument matches the int key column.
            /// </summary>
            public FunctionLimitControlRow FindByLimitFuncID(int limitFuncID)
            {
                return (FunctionLimitControlRow)Rows.Find(limitFuncID);
            }

            protected override Type GetRowType()
            {
                return typeof(FunctionLimitControlRow);
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new FunctionLimitControlRow(builder);
            }
        }

        public class FunctionLimitControlRow : DataRow
        {
            internal FunctionLimitControlRow(DataRowBuilder builder) : base(builder)
            {
            }

            public int LimitFuncID
            {
                get { return RowValue.Get<int>(this, "LimitFuncID"); }
                set { this["LimitFuncID"] = value; }
            }

            /// <summary>
            /// StatusID has no constraint here, so any int is accepted.
            /// </summary>
            public int StatusID
            {
                get { return RowValue.Get<int>(this, "StatusID"); }
                set { this["StatusID"] = value; }
            }
        }
        #endregion
    }
}
