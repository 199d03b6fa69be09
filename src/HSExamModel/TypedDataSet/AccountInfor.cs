/*
 * Provides a typed DataSet holding one Account table of eleven columns, with AccountRow giving
 * typed access to each field. A caller creates a row with NewAccountRow, fills its properties and
 * then adds it with AddAccountRow. The table's overrides make every row it builds an AccountRow,
 * and that is what lets the casts in the indexer and in NewAccountRow succeed. Reads go through
 * RowValue.Get and writes go through the DataRow indexer.
 */
using System;
using System.Data;

namespace HSExamModel.TypedDataSet
{
    /// <summary>
    /// 账户信息：Account
    /// </summary>
    public class AccountInfor : DataSet
    {
        public AccountInfor()
        {
            DataSetName = "AccountInfor";
            // The Account property finds this table by the name Account, so the TableName set in
            // the table constructor must stay in step; on a mismatch that property returns null.
            Tables.Add(new AccountDataTable());
        }

        public AccountDataTable Account
        {
            get { return (AccountDataTable)Tables["Account"]; }
        }

        #region Account
        public class AccountDataTable : TypedTableBase<AccountRow>
        {
            public AccountDataTable()
            {
                TableName = "Account";
                // The column that Columns.Add creates is passed to RowValue.Identity, and the
                // result becomes the single key column, whose values must be unique and non-null
                // when rows are added.
                PrimaryKey = new[] { RowValue.Identity(Columns.Add("AccountId", typeof(int))) };
                Columns.Add("FrameworkId", typeof(int));
                Columns.Add("UserName", typeof(string));
                Columns.Add("Password", typeof(string));
                Columns.Add("Name", typeof(string));
                Columns.Add("MobilePhone", typeof(string));
                Columns.Add("Status", typeof(byte));
                Columns.Add("IdentifyCode", typeof(string));
                Columns.Add("OrgTypeCode", typeof(short));
                Columns.Add("AccountType", typeof(byte));
                // WinNo exists only in this table; the Account entity class has no matching
                // property.
                Columns.Add("WinNo", typeof(string));
            }

            public DataColumn AccountIdColumn { get { return Columns["AccountId"]; } }
            public DataColumn FrameworkIdColumn { get { return Columns["FrameworkId"]; } }
            public DataColumn UserNameColumn { get { return Columns["UserName"]; } }
            public DataColumn PasswordColumn { get { return Columns["Password"]; } }
            public DataColumn NameColumn { get { return Columns["Name"]; } }
            public DataColumn MobilePhoneColumn { get { return Columns["MobilePhone"]; } }
            public DataColumn StatusColumn { get { return Columns["Status"]; } }
            public DataColumn IdentifyCodeColumn { get { return Columns["IdentifyCode"]; } }
            public DataColumn OrgTypeCodeColumn { get { return Columns["OrgTypeCode"]; } }
            public DataColumn AccountTypeColumn { get { return Columns["AccountType"]; } }
            public DataColumn WinNoColumn { get { return Columns["WinNo"]; } }

            /// <summary>
            /// Mirrors Rows.Count, which still includes rows marked Deleted until AcceptChanges
            /// removes them.
            /// </summary>
            public int Count
            {
                get { return Rows.Count; }
            }

            public AccountRow this[int index]
            {
                get { return (AccountRow)Rows[index]; }
            }

            /// <summary>
            /// The row comes back detached: it has this table's columns but is not in Rows until
            /// AddAccountRow is called.
            /// </summary>
            public AccountRow NewAccountRow()
            {
                return (AccountRow)NewRow();
            }

            public void AddAccountRow(AccountRow row)
            {
                Rows.Add(row);
            }

            protected override Type GetRowType()
            {
                return typeof(AccountRow);
            }

            /// <summary>
            /// Together with GetRowType, this override makes NewRow and row arrays use AccountRow,
            /// so the casts in NewAccountRow and the indexer succeed.
            /// </summary>
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new AccountRow(builder);
            }
        }

        public class AccountRow : DataRow
        {
            /// <summary>
            /// Internal, so outside code gets rows only through NewAccountRow.
            /// </summary>
            internal AccountRow(DataRowBuilder builder) : base(builder)
            {
            }

            public int AccountId
            {
                get { return RowValue.Get<int>(this, "AccountId"); }
                // Writing through the indexer converts the value to the column type and turns an
                // attached Unchanged row into Modified.
                set { this["AccountId"] = value; }
            }

            public int FrameworkId
            {
                get { return RowValue.Get<int>(this, "FrameworkId"); }
                set { this["FrameworkId"] = value; }
            }

            public string UserName
            {
                get { return RowValue.Get<string>(this, "UserName"); }
                set { this["UserName"] = value; }
            }

            public string Password
            {
                get { return RowValue.Get<string>(this, "Password"); }
                set { this["Password"] = value; }
            }

            public string Name
            {
                get { return RowValue.Get<string>(this, "Name"); }
                set { this["Name"] = value; }
            }

            public string MobilePhone
            {
                get { return RowValue.Get<string>(this, "MobilePhone"); }
                set { this["MobilePhone"] = value; }
            }

            public byte Status
            {
                get { return RowValue.Get<byte>(this, "Status"); }
                set { this["Status"] = value; }
            }

            public string IdentifyCode
            {
                get { return RowValue.Get<string>(this, "IdentifyCode"); }
                set { this["IdentifyCode"] = value; }
            }

            public short OrgTypeCode
            {
                get { return RowValue.Get<short>(this, "OrgTypeCode"); }
                set { this["OrgTypeCode"] = value; }
            }

            public byte AccountType
            {
                get { return RowValue.Get<byte>(this, "AccountType"); }
                set { this["AccountType"] = value; }
            }

            public string WinNo
            {
                get { return RowValue.Get<string>(this, "WinNo"); }
                set { this["WinNo"] = value; }
            }
        }
        #endregion
    }
}
