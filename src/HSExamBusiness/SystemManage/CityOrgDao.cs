/*
 * Data access for city organisation records, built on DaoBase's stored-procedure helpers. Save and
 * Delete each call a stored procedure and return its integer Result output. GetModel reads one
 * record into a CityOrg through ConvertDataRowToCityOrg. GetList and GetOrgsByParentOrgId turn the
 * filter fields into an " And ..." condition string, pass it with the page settings to a search
 * procedure, and write the page and record counts back into the caller's Paging. GetOrg and
 * GetMasterOrg instead send raw SQL through DxbClient.DataExchangeBridge.FillDataTable.
 */
using System;
using System.Data;
using System.Data.Common;
using HSExamModel;
using HSExamModel.SystemManage;

namespace HSExamBusiness.SystemManage
{ 
	[Serializable]
	public class CityOrgDao : DaoBase
	{
        public CityOrgDao()
		{
		}
         /// <summary>
        /// 连接另外一个数据库
        /// </summary>
        /// <param name="connName"></param>
		public CityOrgDao(string connName): base(connName)
		{
		}

        /// <summary>
        /// 保存
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public int Save(CityOrg model)
        {
            DbCommand dcmd = GetStoredProcCommand("p_SaveCityOrg");
            AddInParameter(dcmd, "OrgId", DbType.Int32, model.OrgId);
            AddInParameter(dcmd, "OrgName", DbType.String, model.OrgName);
            AddInParameter(dcmd, "OrgType", DbType.Byte, model.OrgType);
            AddInParameter(dcmd, "RegionId", DbType.Int32, model.RegionId);
            // ParentOrgId, SchoolingGradeId and Comment are left off the command when zero or
            // empty, so a zero value is never sent for them.
            if (model.ParentOrgId != 0)
                AddInParameter(dcmd, "ParentOrgId", DbType.Int32, model.ParentOrgId);
            if (model.SchoolingGradeId != 0)
                AddInParameter(dcmd, "SchoolingGradeId", DbType.Int32, model.SchoolingGradeId);
            AddInParameter(dcmd, "Status", DbType.Byte, model.Status);
            // A null Comment is not equal to "", so it still gets a parameter, with a null value.
            if (model.Comment != "")
                AddInParameter(dcmd, "Comment", DbType.String, model.Comment);
            // The value is read back under "@Result", so the lookup depends on the output
            // parameter being stored under that "@"-prefixed name.
            AddOutParameter(dcmd, "Result", DbType.Int32, 6);
            ExecuteNonQuery(dcmd);
            return Convert.ToInt32(dcmd.Parameters["@Result"].Value);
        }

        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="orgId">机构ID</param>
        /// <returns></returns>
        public int Delete(int orgId)
        {
            DbCommand dcmd = GetStoredProcCommand("p_DeleteCityOrg");
            AddInParameter(dcmd, "OrgId", DbType.Int32, orgId);
            AddOutParameter(dcmd, "Result", DbType.Int32, 6);
            ExecuteNonQuery(dcmd);
            return Convert.ToInt32(dcmd.Parameters["@Result"].Value);
        }
        
        /// <summary>
        /// 根据机构ID查询机构信息
        /// </summary>
        /// <param name="orgId">机构ID</param>
        /// <returns>机构信息</returns>
         public CityOrg GetModel(int orgId)
        {
             // If the procedure returns no row, the caller gets this freshly constructed CityOrg
             // rather than null, so "not found" must be detected from its field values.
             CityOrg model = new CityOrg();
            DbCommand dcmd = GetStoredProcCommand("p_FindCityOrgByOrgId");
            AddInParameter(dcmd, "OrgId", DbType.Int32, orgId);
            using (IDataReader reader = ExecuteReader(dcmd))
            {
                // Only the first row is read; any further rows are ignored.
                if (reader.Read())
                {
                    model = ConvertDataRowToCityOrg(reader);
                }
            }
            return model;
        }

        /// <summary>
        /// 动态获取记录
        /// </summary>
        /// <param name="model">CityOrg类</param>
        /// <param name="paging">paging分页类</param>
        /// <returns>DataSet</returns>
        public DataSet GetList(CityOrg model,ref Paging paging)
        {
            // Each filter adds a fragment that begins with " And ", and zero or empty fields add
            // nothing, so zero cannot be used as a filter value. For example, OrgId 5 with OrgName
            // "O'Hare" gives " And OrgId=5 And OrgName LIKE '%O''Hare%'".
            string strCondition = "";
            if (model.OrgId != 0)
            {
                strCondition += " And OrgId="+model.OrgId;
            }
            if (!string.IsNullOrEmpty(model.OrgName))
            {
                // Single quotes are doubled so the text stays inside the SQL string literal.
                strCondition += " And OrgName LIKE '%" + model.OrgName.Replace("'", "''") + "%'";
            }
            if (model.OrgType != 0)
            {
                strCondition += " And OrgType="+model.OrgType;
            }
            if (model.ParentOrgId != 0)
            {
                strCondition += " And ParentOrgId="+model.ParentOrgId;
            }
            if (model.RegionId != 0)
            {
                strCondition += " And RegionId="+model.RegionId;
            }
            if (model.SchoolingGradeId != 0)
            {
                strCondition += " And SchoolingGradeId="+model.SchoolingGradeId;
            }
            if (model.Status != 0)
            {
                strCondition += " And Status="+model.Status;
            }
            if (!string.IsNullOrEmpty(model.Comment))
            {
                strCondition += " And Comment LIKE '%" + model.Comment.Replace("'", "''") + "%'";
            }
            DbCommand dcmd = GetStoredProcCommand("p_SearchCityOrg");
            AddInParameter(dcmd, "PageSize", DbType.Int32, paging.PageSize);
            // CurrentPage is sent as a 16-bit value, so page numbers must fit in Int16.
            AddInParameter(dcmd, "CurrentPage", DbType.Int16, paging.CurrentPage);
            AddInParameter(dcmd, "StrCondition", DbType.String, strCondition);
            AddOutParameter(dcmd, "PageCount", DbType.Int32, 6);
            AddOutParameter(dcmd, "RecordCount", DbType.Int32, 6);
            DataSet ds = new DataSet();
            ds = ExecuteDataSet(dcmd);
            // The counts are written back into the ref Paging, so the caller's object carries the
            // totals after the call.
            paging.PageCount = Convert.ToInt32(dcmd.Parameters["@PageCount"].Value.ToString());
            paging.RecordCount = Convert.ToInt32(dcmd.Parameters["@RecordCount"].Value.ToString());
            return ds;
        }
               
        /// <summary>
        /// 数据转换
        /// </summary>
        /// <param name="dr">记录集</param>
        /// <returns>机构信息</returns>
        private CityOrg ConvertDataRowToCityOrg(IDataReader dr)
        {
            CityOrg model = new CityOrg();
            model.OrgId = Convert.ToInt32(dr["OrgId"]);
            model.OrgName = Convert.ToString(dr["OrgName"]);
            model.OrgType = Convert.ToByte(dr["OrgType"]);
            // A database null converts to an empty string, so a null ParentOrgId or
            // SchoolingGradeId is skipped and keeps the value from the new CityOrg.
            if (!string.IsNullOrEmpty(dr["ParentOrgId"].ToString()))
                model.ParentOrgId = Convert.ToInt32(dr["ParentOrgId"]);
            model.RegionId = Convert.ToInt32(dr["RegionId"]);
            if(!string.IsNullOrEmpty(dr["SchoolingGradeId"].ToString()))
                model.SchoolingGradeId = Convert.ToInt32(dr["SchoolingGradeId"]);
            model.Status = Convert.ToByte(dr["Status"]);
            model.Comment = Convert.ToString(dr["Comment"]);
            return model;
        }

        /// <summary>
        /// 根据机构ID回去机构详细信息
        /// </summary>
        /// <param name="orgId"></param>
        /// <returns></returns>
        public DataTable GetOrg(string orgId)
        {
            // A null orgId becomes an empty string and quotes are doubled before it is placed in
            // quotes. Patent is the parent organisation's name from a subquery, and StatusName is
            // '启用' when Status is 1 and '停用' otherwise. The left joins keep organisations that
            // have no matching type, region or grade.
            string strSql = string.Format(
                @"select OrgId,OrgName,OrgType,ParentOrgId,A.RegionId,A.SchoolingGradeId,Status, 
                    B.CodeName as OrgTypeName,Patent = (select OrgName from CityOrg 
                    where OrgId = A.ParentOrgId), C.CodeName as Region,GradeName,
                    (Case when Status=1 then '启用' else '停用' end) as StatusName,Comment 
                    from CityOrg A left join C_OrgType B on A.OrgType = B.OrgTypeCode 
                    left join C_CityRegion C on A.RegionId = C.RegionId left join SchoolingGrade D  on A.SchoolingGradeId = D.SchoolingGradeId where OrgId = '{0}'", (orgId ?? "").Replace("'", "''"));
            DataTable dt = new DataTable("CityOrg");
            // The table built on the line above is replaced by the returned one, so the name
            // "CityOrg" is not kept.
            dt = DxbClient.DataExchangeBridge.FillDataTable(strSql);
            return dt;
        }

        /// <summary>
        /// 获得主管理机构
        /// </summary>
        /// <returns></returns>
        public DataTable GetMasterOrg()
        {
            // Organisations with OrgType 1 are the ones returned as master organisations.
            string strSql = "select OrgId,OrgName from CityOrg where OrgType = '1'";
            DataTable dt = new DataTable("MasterCityOrg");
            dt = DxbClient.DataExchangeBridge.FillDataTable(strSql);
            return dt;
        }

        /// <summary>
        /// 根据上级机构ID动态获取记录
        /// </summary>
        /// <param name="model">CityOrg类</param>
        /// <param name="paging">paging分页类</param>
        /// <returns>DataSet</returns>
        public DataSet GetOrgsByParentOrgId(CityOrg model, ref Paging paging)
        {
            string strCondition = "";
            // Only ParentOrgId filters here; when it is zero the condition stays empty and no
            // parent filter is sent.
            if (model.ParentOrgId != 0)
            {
                strCondition += " And ParentOrgId=" + model.ParentOrgId;
            }
            // This uses p_SearchCityOrgs, a different procedure from the p_SearchCityOrg that
            // GetList calls, with the same parameters and page-count handling.
            DbCommand dcmd = GetStoredProcCommand("p_SearchCityOrgs");
            AddInParameter(dcmd, "PageSize", DbType.Int32, paging.PageSize);
            AddInParameter(dcmd, "CurrentPage", DbType.Int16, paging.CurrentPage);
            AddInParameter(dcmd, "StrCondition", DbType.String, strCondition);
            AddOutParameter(dcmd, "PageCount", DbType.Int32, 6);
            AddOutParameter(dcmd, "RecordCount", DbType.Int32, 6);
            DataSet ds = new DataSet();
            ds = ExecuteDataSet(dcmd);
            paging.PageCount = Convert.ToInt32(dcmd.Parameters["@PageCount"].Value.ToString());
            paging.RecordCount = Convert.ToInt32(dcmd.Parameters["@RecordCount"].Value.ToString());
            return ds;
        }
    }
}
