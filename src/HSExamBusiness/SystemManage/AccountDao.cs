/*
 * Data access for accounts. Save, Delete, GetModel and the two paged searches call stored
 * procedures through the DaoBase helpers, and read result codes and page counts from output
 * parameters after execution. The remaining lookups run plain SQL through DataExchangeBridge and
 * return the filled table. The two constructors differ only in the connection name passed to the
 * base class.
 */
using System;
using System.Resources;
using System.Data;
using System.Data.Common;

using DxbClient;
using HSExamModel.SystemManage;

namespace HSExamBusiness.SystemManage
{
    /// <summary>
    ///账户
    /// </summary>
    [Serializable]
    public class AccountDao : DaoBase
    {
        public AccountDao()
        { }
        public AccountDao(string connName)
            : base(connName)
        { }


        /// <summary>
        /// 保存账户
        /// 0 保存成功
        /// 1 当前用户已存在
        /// </summary>
        /// <param name="model">保存模式,为Save时更新模式,保存方式当密码为空时,不更改密码
        /// 为Add时为增加模式</param>
        /// <returns>保存是否成功</returns>
        public int Save(Account model, int roleID, int scopeID, int orgID)
        {
            DbCommand dbCommand = GetStoredProcCommand("p_SaveAccount");

            AddInParameter(dbCommand, "AccountId", DbType.Int32, model.AccountId);
            AddInParameter(dbCommand, "FrameworkId", DbType.Int32, model.FrameworkId);
            AddInParameter(dbCommand, "UserName", DbType.String, model.UserName);
            AddInParameter(dbCommand, "Password", DbType.String, model.Password);
            AddInParameter(dbCommand, "Name", DbType.String, model.Name);
            AddInParameter(dbCommand, "Status", DbType.Byte, model.Status);
            AddInParameter(dbCommand, "RoleID", DbType.Int32, roleID);
            // A zero scope is not sent at all, so the procedure uses whatever it has for a missing
            // ScopeID.
            if (scopeID != 0)
            {
                AddInParameter(dbCommand, "ScopeID", DbType.Int32, scopeID);
            }
            AddInParameter(dbCommand, "OrgID", DbType.Int32, orgID);
            // Only an exact empty string skips these parameters; a null phone or code is still
            // added.
            if (model.MobilePhone != "")
            {
                AddInParameter(dbCommand, "MobilePhone", DbType.String, model.MobilePhone);
            }
            if (model.IdentifyCode != "")
            {
                AddInParameter(dbCommand, "IdentifyCode", DbType.String, model.IdentifyCode);

            }
            // Zero counts as unset: OrgTypeCode falls back to OrgType.City here, and AccountType
            // below falls back to the administrator type.
            if (model.OrgTypeCode != 0)
            {
                AddInParameter(dbCommand, "OrgTypeCode", DbType.Int16, model.OrgTypeCode);
            }
            else
            {
                AddInParameter(dbCommand, "OrgTypeCode", DbType.Int16, (int)(OrgType.City));
            }
            if (model.AccountType != 0)
            {
                AddInParameter(dbCommand, "AccountType", DbType.Byte, model.AccountType);
            }
            else
            {
                AddInParameter(dbCommand, "AccountType", DbType.Byte, (int)(AccountType.Administrator));//默认为管理员账户
            }
            // The result is an Int32 output parameter filled by the procedure and converted only
            // after ExecuteNonQuery returns.
            AddOutParameter(dbCommand, "Result", DbType.Int32, 6); //0保存成功 1 已存在 2未选择工作范围
            ExecuteNonQuery(dbCommand);
            return Convert.ToInt32(dbCommand.Parameters["@Result"].Value);
        }

        /// <summary>
        /// 删除账户
        /// 0 删除成功
        /// 1 当前账户有子节点,不可删除
        /// </summary>
        /// <param name="accountId">账户编号</param>
        /// <returns>删除是否成功</returns>
        public int Delete(int accountId)
        {
            // Only the id is sent, and the procedure's result code is returned unchanged.
            DbCommand dbCommand = GetStoredProcCommand("p_DeleteAccount");
            AddInParameter(dbCommand, "AccountId", DbType.Int32, accountId);
            AddOutParameter(dbCommand, "Result", DbType.Int32, 6);
            ExecuteNonQuery(dbCommand);
            return Convert.ToInt32(dbCommand.Parameters["@Result"].Value);
        }

        public Account GetModel(int accountId)
        {
            Account model = new Account();
            DbCommand dbCommand = GetStoredProcCommand("p_FindAccountByAccountId");
            AddInParameter(dbCommand, "AccountId", DbType.Int32, accountId);
            using (IDataReader dataReader = ExecuteReader(dbCommand))
            {
                // Only the first row is read. With no row, the empty Account created above is
                // returned, so callers get a default object and never null.
                if (dataReader.Read())
                {
                    model = ConvertDataRowToAccount(dataReader);
                }
            }

            return model;
        }

        public DataSet GetList(Account model, ref Paging paging)
        {
            #region 查询语句
            // Each set field appends a fragment starting with " And ", with zero or empty meaning
            // no filter. For example, AccountId 5 and Name O'Li give " And AccountId=5 And Name
            // LIKE '%O''Li%'". Text fields match anywhere within the column.
            string strCondition = "";
            if (model.AccountId != 0)
            {
                strCondition += " And AccountId=" + model.AccountId;
            }
            if (model.FrameworkId != 0)
            {
                strCondition += " And FrameworkId=" + model.FrameworkId;
            }
            if (!string.IsNullOrEmpty(model.UserName))
            {
                strCondition += " And UserName LIKE '%" + model.UserName.Replace("'", "''") + "%'";
            }
            if (!string.IsNullOrEmpty(model.Password))
            {
                strCondition += " And Password LIKE '%" + model.Password.Replace("'", "''") + "%'";
            }
            if (!string.IsNullOrEmpty(model.Name))
            {
                strCondition += " And Name LIKE '%" + model.Name.Replace("'", "''") + "%'";
            }
            if (!string.IsNullOrEmpty(model.MobilePhone))
            {
                strCondition += " And MobilePhone LIKE '%" + model.MobilePhone.Replace("'", "''") + "%'";
            }
            // Because zero means unset, Status, OrgTypeCode and AccountType cannot be filtered on
            // the value 0.
            if (model.Status != 0)
            {
                strCondition += " And Status=" + model.Status;
            }
            if (!string.IsNullOrEmpty(model.IdentifyCode))
            {
                strCondition += " And IdentifyCode LIKE '%" + model.IdentifyCode.Replace("'", "''") + "%'";
            }
            if (model.OrgTypeCode != 0)
            {
                strCondition += " And OrgTypeCode=" + model.OrgTypeCode;
            }
            if (model.AccountType != 0)
            {
                strCondition += " And AccountType=" + model.AccountType;
            }
            #endregion

            DbCommand dbCommand = GetStoredProcCommand("p_SearchAccount");
            AddInParameter(dbCommand, "PageSize", DbType.Int32, paging.PageSize);
            AddInParameter(dbCommand, "CurrentPage", DbType.Int16, paging.CurrentPage);
            // The whole condition goes over as one text parameter, and it is an empty string when
            // no filter is set.
            AddInParameter(dbCommand, "StrCondition", DbType.String, strCondition);
            AddOutParameter(dbCommand, "PageCount", DbType.Int32, 6);
            AddOutParameter(dbCommand, "RecordCount", DbType.Int32, 6);
            DataSet dts = new DataSet();
            dts = ExecuteDataSet(dbCommand);
            // The page and record totals are written back into the ref paging argument, so callers
            // read them from the object they passed in.
            paging.PageCount = Convert.ToInt32(dbCommand.Parameters["@PageCount"].Value.ToString());
            paging.RecordCount = Convert.ToInt32(dbCommand.Parameters["@RecordCount"].Value.ToString());
            return dts;
        }

        /// <summary>
        /// Reads the reader's current row. String columns become empty strings when null, because
        /// Convert.ToString of DBNull is empty. OrgTypeCode and AccountType use the same fact to
        /// fall back to 0, while AccountId, FrameworkId and Status have no such fallback.
        /// </summary>
        private Account ConvertDataRowToAccount(IDataReader dr)
        {
            Account model = new Account();
            model.AccountId = Convert.ToInt32(dr["AccountId"]);
            model.FrameworkId = Convert.ToInt32(dr["FrameworkId"]);
            model.UserName = Convert.ToString(dr["UserName"]);
            model.Password = Convert.ToString(dr["Password"]);
            model.Name = Convert.ToString(dr["Name"]);
            model.MobilePhone = Convert.ToString(dr["MobilePhone"]);
            model.Status = Convert.ToByte(dr["Status"]);
            model.IdentifyCode = Convert.ToString(dr["IdentifyCode"]);
            if (dr["OrgTypeCode"].ToString() != "")
            {
                model.OrgTypeCode = Convert.ToInt16(dr["OrgTypeCode"]);
            }
            else
            {
                model.OrgTypeCode = 0;
            }
            if (dr["AccountType"].ToString() != "")
            {
                model.AccountType = Convert.ToByte(dr["AccountType"]);
            }
            else
            {
                model.AccountType = 0;
            }
            return model;
        }


        public DataTable GetOrgFrameworkByOrgId(string orgId)
        {

            // A null orgId becomes an empty string and quotes are doubled, so the id is compared
            // as a quoted text literal.
            string sql = string.Format("SELECT FrameworkId,FrameworkName,ParentFrameworkId,OrgId FROM OrgFramework WHERE ORGID = '{0}'", (orgId ?? "").Replace("'", "''"));
            DataTable dt = new DataTable("OrgFramework");
            dt = DataExchangeBridge.FillDataTable(sql);
            return dt;
        }

        /// <summary>
        /// Same paging flow as GetList, but it filters only on FrameworkId and calls
        /// p_SearchAccounts.
        /// </summary>
        public DataSet GetAccountByFrameworkId(Account model, ref Paging paging)
        {
            string strCondition = "";
            if (model.FrameworkId != 0)
            {
                strCondition += " And FrameworkId=" + model.FrameworkId;
            }
            DbCommand dbCommand = GetStoredProcCommand("p_SearchAccounts");
            AddInParameter(dbCommand, "PageSize", DbType.Int32, paging.PageSize);
            AddInParameter(dbCommand, "CurrentPage", DbType.Int16, paging.CurrentPage);
            AddInParameter(dbCommand, "StrCondition", DbType.String, strCondition);
            AddOutParameter(dbCommand, "PageCount", DbType.Int32, 6);
            AddOutParameter(dbCommand, "RecordCount", DbType.Int32, 6);
            DataSet dts = new System.Data.DataSet();
            dts = ExecuteDataSet(dbCommand);
            paging.PageCount = Convert.ToInt32(dbCommand.Parameters["@PageCount"].Value.ToString());
            paging.RecordCount = Convert.ToInt32(dbCommand.Parameters["@RecordCount"].Value.ToString());
            return dts;
        }

        public DataTable GetC_SchoolingLength()
        {
            // Rows come back with the highest SchoolingLengthCode first.
            string sql = "select * from C_SchoolingLength order by SchoolingLengthCode desc";
            DataTable dt = new DataTable("C_SchoolingLength");
            dt = DataExchangeBridge.FillDataTable(sql);
            return dt;
        }

        public DataTable GetApplicationRole(string type)
        {
            // AppId 2 is always excluded. Type "1" or "3" also limits OrgTypeCode to that value,
            // and any other type, null included, returns all remaining roles.
            string sql = "select * from ApplicationRole where AppId != '2' ";
            if (type == "1")
            {
                //市民招生通办中心
                sql += " and OrgTypeCode = '1' ";
            }
            else if (type == "3")
            {
                //高中
                sql += " and OrgTypeCode = '3' ";
            }
            DataTable dt = new DataTable("ApplicationRole");
            dt = DataExchangeBridge.FillDataTable(sql);
            return dt;
        }

        public DataTable GetAccountScopeByAccountId(string accountId)
        {
            // Uses the same null and quote handling as GetOrgFrameworkByOrgId; the role lookup
            // below works the same way on AccountRole.
            string sql = string.Format("select * from AccountScope where AccountId = '{0}'", (accountId ?? "").Replace("'", "''"));
            DataTable dt = new DataTable("AccountScope");
            dt = DataExchangeBridge.FillDataTable(sql);
            return dt;
        }
        public DataTable GetAccountRoleByAccountId(string accountId)
        {
            string sql = string.Format("select * from AccountRole where AccountId = '{0}'", (accountId ?? "").Replace("'", "''"));
            DataTable dt = new DataTable("AccountRole");
            dt = DataExchangeBridge.FillDataTable(sql);
            return dt;
        }
    }
}
