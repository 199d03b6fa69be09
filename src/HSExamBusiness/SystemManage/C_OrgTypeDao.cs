/*
 * Data access for organisation type codes, built on DaoBase, with stored-procedure methods for
 * save, delete, single lookup and paged search. Save and Delete return the procedure's Result
 * output, and GetList fills a Paging passed by ref. Three further reads fetch whole lookup tables
 * through DataExchangeBridge instead of DaoBase: organisation types, city regions and schooling
 * grades. These take no input and return every row of their table.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using HSExamModel.SystemManage;
using Microsoft.Practices.EnterpriseLibrary.Data;
using DxbClient;


namespace HSExamBusiness.SystemManage
{
    [Serializable()]
    public class C_OrgTypeDao : DaoBase
    {
        public C_OrgTypeDao()
        {
        }

        public C_OrgTypeDao(string connName):base(connName)
        {
        }

        #region Save (1)

        /// <summary>
        /// The procedure decides between insert and update. The method returns the integer it
        /// writes to the Result output, read after ExecuteNonQuery.
        /// </summary>
        public int Save(C_OrgType model)
        {
            DbCommand dbCommand = GetStoredProcCommand("p_SaveC_OrgType");

            AddInParameter(dbCommand, "OrgTypeCode", DbType.Int16, model.OrgTypeCode);
            AddInParameter(dbCommand, "CodeName", DbType.String, model.CodeName);


            AddOutParameter(dbCommand, "Result", DbType.Int32, 6);

            ExecuteNonQuery(dbCommand);

            return Convert.ToInt32(dbCommand.Parameters["@Result"].Value);
        }

        #endregion Save

        #region Delete (1)

        /// <summary>
        /// The int code is sent as Int16, so the procedure receives it in that narrower type. It
        /// returns the Result output once the command has run.
        /// </summary>
        public int Delete(int orgTypeCode)
        {
            DbCommand dbCommand = GetStoredProcCommand("p_DeleteC_OrgType");

            AddInParameter(dbCommand, "OrgTypeCode", DbType.Int16,orgTypeCode );


            AddOutParameter(dbCommand, "Result", DbType.Int32, 6);

            ExecuteNonQuery(dbCommand);

            return Convert.ToInt32(dbCommand.Parameters["@Result"].Value);
        }

        #endregion Delete

        #region GetModel (1)

        /// <summary>
        /// 根据OrgTypeCode查询
        /// </summary>
        /// <param name="orgTypeCode">OrgTypeCode</param>
        /// <returns>返回逐条记录</returns>
        public C_OrgType GetModel(int orgTypeCode)
        {
            // When no row matches, this default C_OrgType is returned, never null. Only the first
            // row is read.
            C_OrgType model = new C_OrgType();

            DbCommand dbCommand = GetStoredProcCommand("p_FindC_OrgTypeByOrgTypeCode");

            AddInParameter(dbCommand, "OrgTypeCode", DbType.Int16, orgTypeCode);

            using (IDataReader dataReader = ExecuteReader(dbCommand))
            {
                if (dataReader.Read())
                {
                    model = ConvertDataRowToC_OrgType(dataReader);
                }
            }

            return model;
        }

        #endregion GetModel

        #region GetList (1)

        /// <summary>
        /// 查询所有C_OrgType信息
        /// </summary>
        public DataSet GetList(C_OrgType model, ref Paging paging)
        {
            DbCommand dbCommand;
            string strCondition = "";
            // A zero code or empty name adds no filter. Code 2 with name "a'b" gives " And
            // OrgTypeCode=2 And CodeName LIKE '%a''b%'", with the quote doubled so it stays inside
            // the literal.
            if (model.OrgTypeCode != 0)
            {
                strCondition += " And OrgTypeCode=" + model.OrgTypeCode;
            }
            if (!string.IsNullOrEmpty(model.CodeName ))
            {
                strCondition += " And CodeName LIKE '%" + model.CodeName.Replace("'", "''")  + "%'";
            }


            dbCommand = GetStoredProcCommand("p_SearchC_OrgType");
            AddInParameter(dbCommand, "PageSize", DbType.Int32, paging.PageSize);
            AddInParameter(dbCommand, "CurrentPage", DbType.Int16, paging.CurrentPage);
            AddInParameter(dbCommand, "StrCondition", DbType.String, strCondition);
            AddOutParameter(dbCommand, "PageCount", DbType.Int32, 6);
            AddOutParameter(dbCommand, "RecordCount", DbType.Int32, 6);

            DataSet ds = new DataSet();
            ds = ExecuteDataSet(dbCommand);
            // These output values exist only after ExecuteDataSet and are written back into the
            // caller's Paging.
            paging.PageCount = Convert.ToInt32(dbCommand.Parameters["@PageCount"].Value.ToString());
            paging.RecordCount = Convert.ToInt32(dbCommand.Parameters["@RecordCount"].Value.ToString());

            return ds;
        }

        #endregion GetList
      
        #region DataRow2Bean

        private C_OrgType ConvertDataRowToC_OrgType(IDataReader dr)
        {
            C_OrgType model = new C_OrgType();

            // A DBNull CodeName becomes an empty string, while a DBNull OrgTypeCode makes
            // Convert.ToInt16 throw.
            model.OrgTypeCode = Convert.ToInt16(dr["OrgTypeCode"]);
            model.CodeName = Convert.ToString(dr["CodeName"]);


            return model;
        }
        #endregion DataRow2Bean

           #region GetC_OrgType(1)

        /// <summary>
        /// Returns every row, unfiltered and unordered, as whatever table FillDataTable gives back.
        /// </summary>
        public DataTable GetC_OrgType()
        {
            string sqlStr = "select OrgTypeCode,CodeName from C_OrgType";
            DataTable dt = new DataTable("C_OrgType");

            dt = DataExchangeBridge.FillDataTable(sqlStr);

            return dt;
        }
        #endregion GetC_OrgType


           #region GetC_CityRegion(1)

        public DataTable GetC_CityRegion()
        {
            // All regions come back in one flat table that includes their ParentRegionId column;
            // no nesting is done here.
            string sqlStr = "select RegionId,RegionCode,CodeName,ParentRegionId from C_CityRegion";
            DataTable dt = new DataTable("C_CityRegion");

            dt = DataExchangeBridge.FillDataTable(sqlStr);

            return dt;
        }
        #endregion GetC_CityRegion

        #region GetSchoolingGrade(1)

        public DataTable GetSchoolingGrade()
        {
            // The same whole-table read for SchoolingGrade, with no ordering by No or
            // SchoolingLengthCode.
            string sqlStr = "select SchoolingGradeId,SchoolingLengthCode,No,GradeName from SchoolingGrade";
            DataTable dt = new DataTable("SchoolingGrade");

            dt = DataExchangeBridge.FillDataTable(sqlStr);

            return dt;
        }

        #endregion GetSchoolingGrade

    }
}
