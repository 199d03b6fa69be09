/*
 * Calls two city-region stored procedures through DataExchangeBridge, passing SqlParameter objects
 * built straight from a CCityregion model. One procedure saves a region and the other reads
 * regions. The class holds no state.
 */
using System.Data;
using System.Data.SqlClient;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Collections.ObjectModel;
using HSExamModel.SystemManage;
using DxbClient;


namespace HSExamBusiness.SystemManage
{
    public class SystemManageDao
    {
        /// <summary>
        /// 新增或更新C_CityRegion表中信息
        /// </summary>
        public int SaveCCityRegion(CCityregion model)
        {
            // All four fields are sent with types that SqlParameter infers from their values. The
            // return value is whatever ExecuteSql gives back for the procedure.
            Collection<SqlParameter> param = new Collection<SqlParameter>();

            param.Add(new SqlParameter("@RegionId", model.RegionId));
            param.Add(new SqlParameter("@RegionCode", model.RegionCode));
            param.Add(new SqlParameter("@CodeName", model.CodeName));
            param.Add(new SqlParameter("@ParentRegionId", model.ParentRegionId));

            int returnValue = DataExchangeBridge.ExecuteSql("p_SaveC_CityRegion", CommandType.StoredProcedure, param);

            return returnValue;
        }

        /// <summary>
        /// 查询C_CityRegion表中部分的或全部地区信息
        /// </summary>
        public DataTable GetCCityRegion(CCityregion model)
        {
            DataTable retdt = new DataTable(); 
            Collection<SqlParameter> param = new Collection<SqlParameter>();
            // Only RegionId is sent, and p_SearchC_CityRegion decides which rows that id selects.
            // The result table is renamed GetCCityRegion.
            param.Add(new SqlParameter("@RegionId", model.RegionId));
            
            retdt = DataExchangeBridge.ExecuteDataTable("p_SearchC_CityRegion", CommandType.StoredProcedure, param);
            retdt.TableName = "GetCCityRegion";

            return retdt;
        }
 
     
    }
}
