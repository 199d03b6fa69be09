/*
 * Data access for application roles, built on DaoBase, whose helpers create stored-procedure
 * commands, add parameters and execute them. Save and Delete call a procedure and return the
 * integer it writes to its Result output. GetModel reads one role by id. GetList turns a filled-in
 * role into a condition string and asks a paging procedure for one page, writing the page and
 * record counts back into the caller's Paging. The connName constructor passes a connection name
 * to DaoBase.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using HSExamModel.SystemManage;
using Microsoft.Practices.EnterpriseLibrary.Data;



namespace HSExamBusiness.SystemManage
{
    [Serializable()]
    public class ApplicationRoleDao : DaoBase
    {
        public ApplicationRoleDao()
        {
        }

        public ApplicationRoleDao(string connName):base(connName)
        {
        }

        #region Save (1)

        /// <summary>
        /// One procedure serves both insert and update; p_SaveApplicationRole decides which happens
        /// and what the Result value means. OrgTypeCode and RoleType are sent as Int16 and Byte.
        /// </summary>
        public int Save(ApplicationRole model)
        {
            DbCommand dbCommand = GetStoredProcCommand("p_SaveApplicationRole");

            AddInParameter(dbCommand, "RoleId", DbType.Int32, model.RoleId);
            AddInParameter(dbCommand, "AppId", DbType.Int32, model.AppId);
            AddInParameter(dbCommand, "RoleName", DbType.String, model.RoleName);
            AddInParameter(dbCommand, "OrgTypeCode", DbType.Int16, model.OrgTypeCode);
            AddInParameter(dbCommand, "RoleType", DbType.Byte, model.RoleType);


            // The output is added under "Result" and read back below as "@Result", so the read
            // must match the name DaoBase gives the parameter.
            AddOutParameter(dbCommand, "Result", DbType.Int32, 6);

            ExecuteNonQuery(dbCommand);

            // The output value exists only after ExecuteNonQuery, so this read must come after it.
            return Convert.ToInt32(dbCommand.Parameters["@Result"].Value);
        }

        #endregion Save

        #region Delete (1)

        public int Delete(int roleId)
        {
            DbCommand dbCommand = GetStoredProcCommand("p_DeleteApplicationRole");

            AddInParameter(dbCommand, "RoleId", DbType.Int32,roleId );


            AddOutParameter(dbCommand, "Result", DbType.Int32, 6);

            ExecuteNonQuery(dbCommand);

            return Convert.ToInt32(dbCommand.Parameters["@Result"].Value);
        }

        #endregion Delete

        #region GetModel (1)

        /// <summary>
        /// 根据RoleId查询
        /// </summary>
        /// <param name="roleId">RoleId</param>
        /// <returns>返回逐条记录</returns>
        public ApplicationRole GetModel(int roleId)
        {
            // If the procedure returns no row, this empty role with default field values is
            // returned instead of null. Only the first row is read.
            ApplicationRole model = new ApplicationRole();

            DbCommand dbCommand = GetStoredProcCommand("p_FindApplicationRoleByRoleId");

            AddInParameter(dbCommand, "RoleId", DbType.Int32, roleId);

            using (IDataReader dataReader = ExecuteReader(dbCommand))
            {
                if (dataReader.Read())
                {
                    model = ConvertDataRowToApplicationRole(dataReader);
                }
            }

            return model;
        }

        #endregion GetModel

        #region GetList (1)

        /// <summary>
        /// 查询所有ApplicationRole信息
        /// </summary>
        public DataSet GetList(ApplicationRole model, ref Paging paging)
        {
            DbCommand dbCommand;
            string strCondition = "";
            // A field that is zero or empty adds no filter, and each set field appends a clause
            // beginning with " And ". For AppId 3 and RoleName "a'b" the string becomes " And
            // A.AppId=3 And RoleName LIKE '%a''b%'".
            if (model.RoleId != 0)
            {
                strCondition += " And RoleId=" + model.RoleId;
            }
            if (model.AppId != 0)
            {
                strCondition += " And A.AppId=" + model.AppId;
            }
            if (!string.IsNullOrEmpty(model.RoleName))
            {
                // Single quotes are doubled so the name stays inside the quoted LIKE literal.
                strCondition += " And RoleName LIKE '%" + model.RoleName.Replace("'", "''") + "%'";
            }
            if (model.OrgTypeCode != 0)
            {
                strCondition += " And OrgTypeCode=" + model.OrgTypeCode;
            }
            if (model.RoleType != 0)
            {
                strCondition += " And RoleType=" + model.RoleType;
            }


            dbCommand = GetStoredProcCommand("p_SearchApplicationRole");
            AddInParameter(dbCommand, "PageSize", DbType.Int32, paging.PageSize);
            AddInParameter(dbCommand, "CurrentPage", DbType.Int16, paging.CurrentPage);
            AddInParameter(dbCommand, "StrCondition", DbType.String, strCondition);
            AddOutParameter(dbCommand, "PageCount", DbType.Int32, 6);
            AddOutParameter(dbCommand, "RecordCount", DbType.Int32, 6);

            DataSet ds = new DataSet();
            ds = ExecuteDataSet(dbCommand);
            // PageCount and RecordCount are output parameters filled only after ExecuteDataSet
            // runs. They are copied into paging, which is why paging is passed by ref.
            paging.PageCount = Convert.ToInt32(dbCommand.Parameters["@PageCount"].Value.ToString());
            paging.RecordCount = Convert.ToInt32(dbCommand.Parameters["@RecordCount"].Value.ToString());

            return ds;
        }

        #endregion GetList
      
        #region DataRow2Bean

        /// <summary>
        /// Reads columns by name from the reader's current row. A DBNull RoleName becomes an empty
        /// string through Convert.ToString, while a DBNull in any numeric column makes its Convert
        /// call throw.
        /// </summary>
        private ApplicationRole ConvertDataRowToApplicationRole(IDataReader dr)
        {
            ApplicationRole model = new ApplicationRole();

            model.RoleId = Convert.ToInt32(dr["RoleId"]);
            model.AppId = Convert.ToInt32(dr["AppId"]);
            model.RoleName = Convert.ToString(dr["RoleName"]);
            model.OrgTypeCode = Convert.ToInt16(dr["OrgTypeCode"]);
            model.RoleType = Convert.ToByte(dr["RoleType"]);


            return model;
        }
        #endregion DataRow2Bean
    }
}
