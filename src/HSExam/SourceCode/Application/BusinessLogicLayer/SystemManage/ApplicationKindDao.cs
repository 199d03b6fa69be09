/*
 * Saves, deletes, loads and pages ApplicationKind records (AppId, AppName) through stored
 * procedures, using DaoBase to build and run the commands. Save and Delete report the procedure's
 * Result output parameter. GetList also writes page and record counts back into the caller's
 * Paging.
 */
using System;
using System.Data;
using System.Data.Common;
using HSExamModel.SystemManage;

namespace HSExamBusiness.SystemManage
{
	/// <summary>
	/// 数据操作接口：ApplicationKind
	/// </summary>
	[Serializable]
	public class ApplicationKindDao : DaoBase
	{
        public ApplicationKindDao()
            : base()
        {
        }

        public ApplicationKindDao(string connName)
            : base(connName)
        {

        }
		/// <summary>
		/// 保存数据
		/// </summary>
        public int Save(ApplicationKind model)
		{
            DbCommand dbCommand = GetStoredProcCommand("p_SaveApplicationKind");
			AddInParameter(dbCommand, "AppId", System.Data.DbType.Int32, model.AppId);
			AddInParameter(dbCommand, "AppName", System.Data.DbType.String, model.AppName);
			AddOutParameter(dbCommand, "Result", System.Data.DbType.Int32, 6);
			ExecuteNonQuery(dbCommand);
			// The output is read under "@Result", the prefixed form of the name given to
			// AddOutParameter. Its value is available only after the command has run.
			return Convert.ToInt32(dbCommand.Parameters["@Result"].Value);

		}

		/// <summary>
		/// 删除对象实体
		/// </summary>
		public int Delete(int appId)
		{
            DbCommand dbCommand = GetStoredProcCommand("p_DeleteApplicationKind");
			AddInParameter(dbCommand, "AppId", System.Data.DbType.Int32, appId);
			AddOutParameter(dbCommand, "Result", System.Data.DbType.Int32, 6);
			ExecuteNonQuery(dbCommand);
			return Convert.ToInt32(dbCommand.Parameters["@Result"].Value);

		}
		/// <summary>
		/// 得到一个对象实体
		/// </summary>
		public ApplicationKind GetModel(int appId)
		{
            // Starts as an empty model, so an AppId with no row returns a blank ApplicationKind
            // rather than null. Only the first row read is used.
            ApplicationKind model = new ApplicationKind();
            DbCommand dbCommand = GetStoredProcCommand("p_FindApplicationKindByAppId");
			AddInParameter(dbCommand, "AppId", System.Data.DbType.Int32, appId);
			using (IDataReader dr=ExecuteReader(dbCommand))
			{
				if (dr.Read())
				{
					model = ConvertDataRowToApplicationKind(dr);
				}
			}
			return model;
		}

        /// <summary>
        /// 获得数据列表
        /// </summary>
        public DataSet GetList(ApplicationKind model, ref Paging paging)
        {
            DbCommand dbCommand;
            // The condition text is passed to p_SearchApplicationKind, with each clause opening
            // with " And". AppId 0 and an empty AppName add nothing. Example: AppId 3 and AppName
            // a'b give " And AppId=3 And AppName LIKE '%a''b%'".
            string whereClause = "";
            if (model.AppId != 0)
            {
                whereClause += " And AppId=" + model.AppId;

            }
            if (!string.IsNullOrEmpty(model.AppName))
            {
                whereClause += " And AppName LIKE '%" + model.AppName.Replace("'", "''") + "%'";

            }
            dbCommand = GetStoredProcCommand("p_SearchApplicationKind");
            AddInParameter(dbCommand, "PageSize", DbType.Int32, paging.PageSize);
            AddInParameter(dbCommand, "CurrentPage", DbType.Int16, paging.CurrentPage);
            AddInParameter(dbCommand, "StrCondition", DbType.String, whereClause);
            AddOutParameter(dbCommand, "PageCount", DbType.Int32, 6);
            AddOutParameter(dbCommand, "RecordCount", DbType.Int32, 6);
            DataSet ds = new DataSet();
            ds = ExecuteDataSet(dbCommand);
            // Page and record counts are output parameters, readable only after ExecuteDataSet has
            // run. They are written back through the ref Paging.
            paging.PageCount = Convert.ToInt32(dbCommand.Parameters["@PageCount"].Value.ToString());
            paging.RecordCount = Convert.ToInt32(dbCommand.Parameters["@RecordCount"].Value.ToString());

            return ds;
        }

		/// <summary>
		/// 装载数据到对象实体
		/// </summary>
		private ApplicationKind ConvertDataRowToApplicationKind(IDataReader dr)
		{
            ApplicationKind model = new ApplicationKind();
			// Expects AppId and AppName columns. A DBNull AppId would make Convert.ToInt32 throw.
			model.AppId = Convert.ToInt32(dr["AppId"]);
			model.AppName = Convert.ToString(dr["AppName"]);
			return model;
		}

	}
}
