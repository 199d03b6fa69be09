/*
 * Wraps a FunctionLimit dataset that the constructor fills through the base class. The status
 * lookup reads that in-memory copy, while saving swaps in a dataset supplied by the caller and
 * writes it out. A separate scalar query uses a framework's organization type to decide whether
 * access to the function-limit settings is allowed.
 */
using System;

using DxbClient.DataExchangeBridgeExtension;
using DxbClient;
using HSExamModel.TypedDataSet;

namespace HSExamBusiness.FuncLimit
{
    public class FunctionLimitHelper:BaseHSExam<FunctionLimit>, IDisposable
    {
        public FunctionLimitHelper()
            : base(new FunctionLimit())
        {
            this.GetAllHSEntityData();//获取所有功能权限
        }

        /// <summary>
        /// Looks the function ID up in the loaded FunctionLimitControl rows. A row with StatusID 1
        /// yields 1, and an ID with no row yields -1, so -1 means no row was found.
        /// </summary>
        public int GetSpecialFunctionLimit(int funcID)
        {
            FunctionLimit.FunctionLimitControlRow  controlDr= this._entity.FunctionLimitControl.FindByLimitFuncID(funcID);
            if (controlDr!=null)
            {
                return Convert.ToInt32(controlDr.StatusID);
            }
            return -1;
        }

        /// <summary>
        /// 保存权限设置
        /// </summary>
        /// <param name="newLimit">要保存的数据</param>
        public int SaveLimitSettings(FunctionLimit newLimit)
        {
            int returnStatus = 0;
            // The using block disposes the helper's own _entityMag once the save finishes, not a
            // newly made manager.
            using (TypedDataSetManager<FunctionLimit> funcLimit = this._entityMag)
            {
                this.BusinessEntity = newLimit;
                returnStatus = this.SaveAllHSEntityData();
            }

            return returnStatus;
        }
        public FunctionLimit GetAllFunctionLimit
        {
            get
            {
                return this._entity;
            }
        }

        /// <summary>
        /// 所属市级账号是否有权限访问对应市级账号的功能权限模块
        /// </summary>
        /// <param name="frameworkID"></param>
        /// <returns></returns>
        public bool HasRightAccessFunctionLimit(int frameworkID)
        {
            string sql = string.Format("SELECT C.OrgType AS ORGTYPE FROM CityOrg C,OrgFramework F WHERE C.ORGID = F.ORGID AND F.FrameworkId = {0}", frameworkID);
            object orgType = null;
            // Any failure in the query or the commit is rolled back and treated like a missing
            // row, so the method answers false rather than throwing.
            try
            {
                orgType = GetStuDxb.ExecuteTransactionScalar(sql);
                GetStuDxb.TransactionCommit();
            }
            catch
            {
                GetStuDxb.TransactionRollback();
                orgType = null;
            }

            if (orgType == null)
            {
                return false;
            }

            int type = int.Parse(orgType.ToString());
            // Only OrgType 2 is granted; for example, a framework whose organization has OrgType 1
            // or 3 gets false.
            if (type == 2)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// 设置无效考区=正常考区
        /// 设置无效考区学员=正常考区学员
        /// （独立考区不做处理。）
        /// </summary>
        /// <returns></returns>
        private int MakeUnvalidAreaToNorarea()
        {
            string sql = "UPDATE HIGHSCHOOLSTUDENT SET ISAREASTUDENT = 0 WHERE ISAREASTUDENT = 1 AND (VALIDATEAREATYPE = 0 OR VALIDATEAREATYPE IS NULL)";
            int backResult = DataExchangeBridge.ExecuteSql(sql);
            return backResult;
        }
    }
}
