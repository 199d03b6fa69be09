/*
 * Provides data access for C_CityRegion on top of DaoBase, which supplies command creation,
 * parameter helpers and execution. Save and Delete call stored procedures and return the integer
 * from their Result output parameter. GetModel maps one reader row into a CCityregion. GetList and
 * GetNewList build a filter string from the model's set fields and pass it, with page size and
 * page number, to a paging procedure that writes the counts back into the caller's Paging.
 */
using System;
using System.Data;
using System.Data.Common;

using HSExamModel.SystemManage;
namespace HSExamBusiness.SystemManage
{
    /// <summary>
    /// 数据层: C_CityRegion
    /// </summary>
    [Serializable]
    public class C_CityRegionDao:DaoBase
     {
         
        public C_CityRegionDao()
        { 
        }
        public C_CityRegionDao(string connName) : base(connName)
        {
        }
        

        #region 基本操作
   
  
        /// <summary>
        /// 保存C_CityRegion
        /// <param name="model">C_CityRegion</param>
        /// </summary>
        public int Save(CCityregion model)
        {
            DbCommand cmd = GetStoredProcCommand("p_SaveC_CityRegion");

       
            // Every field of model is sent regardless of its value; the procedure decides whether
            // RegionId means insert or update.
            AddInParameter(cmd, "RegionId", DbType.Int32, model.RegionId);
               
            AddInParameter(cmd, "RegionCode", DbType.String, model.RegionCode);
               
            AddInParameter(cmd, "CodeName", DbType.String, model.CodeName);
               
            AddInParameter(cmd, "ParentRegionId", DbType.Int32, model.ParentRegionId);
            AddOutParameter(cmd, "Result", DbType.Int32, 6);

            ExecuteNonQuery(cmd);

            // The outcome code is read from the output parameter, under the name @Result, only
            // after ExecuteNonQuery has run; its meaning is defined by p_SaveC_CityRegion.
            return Convert.ToInt32(cmd.Parameters["@Result"].Value);
        }
        
        /// <summary>
        /// 根据主键删除一条数据
        /// </summary>   
        public int Delete(int regionId)
        {
        	DbCommand cmd = GetStoredProcCommand("p_DeleteC_CityRegion");

      
        	AddInParameter(cmd, "RegionId", DbType.Int32, regionId);
            AddOutParameter(cmd, "Result", DbType.Int32, 6);

            ExecuteNonQuery(cmd);

            // Delete returns the procedure's Result code rather than an affected-row count.
            return Convert.ToInt32(cmd.Parameters["@Result"].Value);
        }

        public CCityregion GetModel(int regionId)
        {
            // When no row matches, this empty model is returned and never null, so callers must
            // check its fields instead of testing for null.
            CCityregion model=new CCityregion();
            DbCommand cmd = GetStoredProcCommand("p_FindC_CityRegionByRegionId");

      
            	AddInParameter(cmd, "RegionId",DbType.Int32, regionId);
            
            using (IDataReader dr = ExecuteReader(cmd))
            {
                if (dr.Read())
                {
                	// Only the first row is read, and the using block closes the reader even if
                	// the mapping throws.
                	model = ConvertDataRowToC_CityRegion(dr);
                }
            }	
            return model;
        }
        
         /// <summary>
        /// 根据条件对象查找C_CityRegion
        /// <param name="model">C_CityRegion</param>
        /// </summary>
        public DataSet GetList(CCityregion model,ref Paging paging)
        {
            string strCondition="";

            // Each filter is appended with a leading And and skipped when its field is 0 or empty.
            // Example: RegionId 5 with CodeName x gives And RegionId=5 And CodeName LIKE '%x%'.
            if(model.RegionId!=0)
            {
                strCondition+=" And RegionId="+model.RegionId;
            }

            if(!string.IsNullOrEmpty(model.RegionCode))
            {
                // Single quotes are doubled before the value goes inside the LIKE literal, so a'b
                // becomes LIKE '%a''b%', which matches anywhere in the column.
                strCondition+=" And RegionCode LIKE '%"+model.RegionCode.Replace("'", "''")+"%'";    
            }

            if(!string.IsNullOrEmpty(model.CodeName))
            {
                strCondition+=" And CodeName LIKE '%"+model.CodeName.Replace("'", "''")+"%'";    
            }

            if(model.ParentRegionId!=0)
            {
                strCondition+=" And ParentRegionId="+model.ParentRegionId;
            }
            DbCommand cmd = GetStoredProcCommand("p_SearchC_CityRegion");

            AddInParameter(cmd, "PageSize", DbType.Int32, paging.PageSize);
            // CurrentPage is sent as Int16, so page numbers must stay within that type's range.
            AddInParameter(cmd, "CurrentPage", DbType.Int16, paging.CurrentPage);
            AddInParameter(cmd, "StrCondition", DbType.String, strCondition);
            AddOutParameter(cmd, "PageCount", DbType.Int32, 6);
            AddOutParameter(cmd, "RecordCount", DbType.Int32, 6);
            DataSet ds = new DataSet(); 
            ds = ExecuteDataSet(cmd);
            // PageCount and RecordCount are read from the output parameters after ExecuteDataSet
            // and written into paging, so the caller sees them through the ref argument.
            paging.PageCount = Convert.ToInt32(cmd.Parameters["@PageCount"].Value.ToString());
            paging.RecordCount = Convert.ToInt32(cmd.Parameters["@RecordCount"].Value.ToString());
            return ds;
        }
        /// <summary>
        /// 根据条件对象查找C_CityRegion
        /// <param name="model">C_CityRegion</param>
        /// </summary>
        public DataSet GetNewList(CCityregion model, ref Paging paging)
        {
            // Uses the same filter building and paging as GetList; the only difference is that it
            // runs p_SearchC_CityRegions.
            string strCondition = "";

            if (model.RegionId != 0)
            {
                strCondition += " And RegionId=" + model.RegionId;
            }

            if (!string.IsNullOrEmpty(model.RegionCode))
            {
                strCondition += " And RegionCode LIKE '%" + model.RegionCode.Replace("'", "''") + "%'";
            }

            if (!string.IsNullOrEmpty(model.CodeName))
            {
                strCondition += " And CodeName LIKE '%" + model.CodeName.Replace("'", "''") + "%'";
            }

            if (model.ParentRegionId != 0)
            {
                strCondition += " And ParentRegionId=" + model.ParentRegionId;
            }
            DbCommand cmd = GetStoredProcCommand("p_SearchC_CityRegions");

            AddInParameter(cmd, "PageSize", DbType.Int32, paging.PageSize);
            AddInParameter(cmd, "CurrentPage", DbType.Int16, paging.CurrentPage);
            AddInParameter(cmd, "StrCondition", DbType.String, strCondition);
            AddOutParameter(cmd, "PageCount", DbType.Int32, 6);
            AddOutParameter(cmd, "RecordCount", DbType.Int32, 6);
            DataSet ds = new DataSet();
            ds = ExecuteDataSet(cmd);
            paging.PageCount = Convert.ToInt32(cmd.Parameters["@PageCount"].Value.ToString());
            paging.RecordCount = Convert.ToInt32(cmd.Parameters["@RecordCount"].Value.ToString());
            return ds;
        }
        #endregion


        #region private methods
        private CCityregion ConvertDataRowToC_CityRegion(IDataReader dr)
        {
            CCityregion model=new CCityregion();
            // Text columns holding DBNull become empty strings through Convert.ToString, while
            // both ID columns go through Convert.ToInt32.
            model.RegionId = Convert.ToInt32(dr["RegionId"]);
            model.RegionCode = Convert.ToString(dr["RegionCode"]);
            model.CodeName = Convert.ToString(dr["CodeName"]);
            model.ParentRegionId = Convert.ToInt32(dr["ParentRegionId"]);
            
            return model;
        }
        #endregion
    }
}
