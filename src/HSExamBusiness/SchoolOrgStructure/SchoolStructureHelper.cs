/*
 * Reads school and organization structure from the student-status database. The plain queries each
 * run one statement, committing on success and rolling back then rethrowing on failure.
 * GetBelongSchools instead calls BindData to load CityOrg, OrgFramework and School into
 * _schoolStruc. It then walks that data by the framework's organization type, with
 * SearchSchoolsBelongOrg recursing through child organizations. GetBelongSchools and
 * GetCityEduSchools both return one table with SchoolOrgID and SchoolName columns wrapped in a new
 * DataSet.
 */
using System;
using System.Data;

using DxbClient;
using HSExamModel.TypedDataSet.School;

namespace HSExamBusiness.SchoolOrgStructure
{
    public class SchoolStructureHelper : BaseHSExam<SchoolInfor>
    {
        /// <summary>
        /// Rebuilt by each BindData call; SearchSchoolsBelongOrg and GetBelongSchools read it, so
        /// BindData must run before them.
        /// </summary>
        private SchoolStructure _schoolStruc;

        public SchoolStructureHelper() : base(new SchoolInfor()) { }

        public SchoolInfor GetMiddleSchoolByID(int orgID)
        {
            // Fills the helper's own _entity by ref and returns it, so the caller holds the same
            // instance that later calls on this helper work on.
            GetStuEntityBySingleParam("OrgID", orgID, this._entity.School.TableName, ref this._entity);
            return this._entity;
        }

        /// <summary>
        /// 找到某所初中学校的所有初中三年级的班级
        /// 历届生没有必要选择
        /// </summary>
        /// <param name="orgID">初中学校的OrgID</param>
        /// <returns></returns>
        public DataTable GetAllClassOfMiddleSchoolGrade3(int orgID)
        {
            // Rows come back ordered by CLASSID; a failure is rolled back and rethrown.
            string sql = string.Format("SELECT CLASSID,CLASSNAME FROM V_SCHOOLORG WHERE ORGID = {0} AND SCHOOLINGLENGTHGRADE = 2 AND GRADENO = 3 order by CLASSID",
                orgID);//选初三年级

            DataTable classTab = new DataTable();
            try
            {
                classTab = this.GetStuDxb.GetSingleDataTable(sql);
                this.GetStuDxb.TransactionCommit();
            }
            catch (Exception e)
            {
                this.GetStuDxb.TransactionRollback();
                throw e;
            }
            return classTab;
        }

        private void BindData(int schoolType)
        {
            // Each query is keyed by a SchoolStructure table name. CityOrg keeps STATUS 1 rows
            // ordered by SchoolOrder.OrderNum, with rows lacking one placed last through the 9999
            // default, then by name. School keeps only schools listed in SchoolScholingLength
            // under code schoolType.
            DataExchangeBridgeExtension.SqlQueryString sqlExp = new DataExchangeBridgeExtension.SqlQueryString();
            //tblCityOrg
            sqlExp.SqlStrings.Add("CityOrg", " SELECT CITYORG.* FROM CITYORG  left outer join SchoolOrder on CITYORG.OrgId = SchoolOrder.OrgId WHERE CITYORG.STATUS = 1 ORDER BY IsNull(SchoolOrder.OrderNum, 9999), CITYORG.OrgName");
            //tblOrgFramework
            sqlExp.SqlStrings.Add("OrgFramework", " SELECT * FROM OrgFramework");
            //tblSchool
            sqlExp.SqlStrings.Add("School", string.Format("select SchoolOrder.OrderNum, School.*  from School join Cityorg on School.OrgId = Cityorg.OrgId join Cityorg Cityorg1 on Cityorg1.OrgId = Cityorg.ParentOrgId left outer join SchoolOrder on School.OrgId = SchoolOrder.OrgId where School.ORGID IN (SELECT ORGID FROM SchoolScholingLength WHERE SchoolingLengthCode = {0}) order by IsNull(SchoolOrder.OrderNum, 9999), Cityorg1.OrgName, School.InnerSchoolCode", schoolType));

            this._schoolStruc = new SchoolStructure();
            // The queries reach the manager through the dataset's ExtendedProperties under
            // QueryObjectKey, and BindData then loads them over the student-status connection.
            this._schoolStruc.ExtendedProperties[DataExchangeBridgeExtension.TypedDataSetManager<DataSet>.QueryObjectKey] = sqlExp;
            ConnectionManager conn = new ConnectionManager(CommonData.StudentStatusConnection);
            using (DataExchangeBridgeExtension.TypedDataSetManager<SchoolStructure> tdsManager = new DataExchangeBridgeExtension.TypedDataSetManager<SchoolStructure>(this._schoolStruc))
            {
                tdsManager.ConnectionManager = conn;
                tdsManager.BindData();
            }
        }

        /// <summary>
        /// Walks depth-first over ParentOrgId. An OrgType 3 organization is added only if it has a
        /// row in the already filtered School table. Children are visited in CityOrg table order,
        /// so results follow the CityOrg sort.
        /// </summary>
        private void SearchSchoolsBelongOrg(SchoolStructure.CityOrgRow org, DataTable resTab)
        {
            SchoolStructure.SchoolRow sch = this._schoolStruc.School.FindByOrgId(org.OrgId);
            if (org.OrgType == 3 && sch != null)
            {
                DataRow nr = resTab.NewRow();
                nr["SchoolOrgID"] = org.OrgId;
                nr["SchoolName"] = sch.SchoolName;
                resTab.Rows.Add(nr);
            }

            string fltr = string.Format("ParentOrgId = {0}", org.OrgId);
            SchoolStructure.CityOrgRow[] chOrgs = (SchoolStructure.CityOrgRow[])this._schoolStruc.CityOrg.Select(fltr);
            foreach (SchoolStructure.CityOrgRow chOrg in chOrgs)
                SearchSchoolsBelongOrg(chOrg, resTab);
        }

        /// <summary>
        /// 得到某一组织机构下属的某种学制（指所有低年级带高年级的学制）的学校（高中,初中,小学）
        /// </summary>
        /// <param name="orgFrameworkID"></param>
        /// <returns></returns>
        public DataSet GetBelongSchools(int orgFrameworkID, int schoolType)
        {
            //绑定
            this.BindData(schoolType);

            // An unknown framework ID makes the method return null rather than this empty table.
            DataTable resTab = new DataTable();
            resTab.Columns.Add("SchoolOrgID", typeof(int));
            resTab.Columns.Add("SchoolName", typeof(string));
            resTab.AcceptChanges();

            //基结构
            if (this._schoolStruc.OrgFramework.FindByFrameworkId(orgFrameworkID) == null)
                return null;

            SchoolStructure.CityOrgRow org = this._schoolStruc.OrgFramework.FindByFrameworkId(orgFrameworkID).CityOrgRow;
            // OrgType 1 collects schools anywhere below it, and OrgType 2 only schools whose
            // direct parent it is. OrgType 3 returns the organization itself with its OrgName,
            // without checking the School table. Example: an OrgType 2 organization with two child
            // schools of the requested type yields those two rows.
            if (org.OrgType == 1)
            {
                this.SearchSchoolsBelongOrg(org, resTab);
            }
            if (org.OrgType == 2)
            {
                //从市遍历的时候已经过滤出来的学校
                foreach (SchoolStructure.SchoolRow sch in this._schoolStruc.School.Rows)
                {
                    // Schools come in School table order, which the BindData query sorted by
                    // OrderNum, parent name and InnerSchoolCode.
                    if (this._schoolStruc.CityOrg.Select(string.Format("OrgId = {0} AND ParentOrgId = {1}", sch.OrgId, org.OrgId)).Length == 0)
                        continue;
                    DataRow nr = resTab.NewRow();
                    nr["SchoolOrgID"] = sch.OrgId;
                    nr["SchoolName"] = sch.SchoolName;
                    resTab.Rows.Add(nr);
                }
                resTab.AcceptChanges();
            }
            if (org.OrgType == 3)
            {
                DataRow nr = resTab.NewRow();
                nr["SchoolOrgID"] = org.OrgId;
                nr["SchoolName"] = org.OrgName;
                resTab.Rows.Add(nr);
            }
            DataSet res = new DataSet();
            res.Tables.Add(resTab);
            return res;
        }

        /// <summary>
        /// 获取市教育局及市属学校表
        /// </summary>
        /// <returns></returns>
        public DataSet GetCityEduSchools()
        {
            // The aliases match the GetBelongSchools columns, so callers can handle both results
            // alike.
            string sql = "SELECT ORGID AS SchoolOrgID,ORGNAME AS SchoolName "
                + " FROM CITYORG WHERE PARENTORGID = 1 AND ORGTYPE = 3";

            DataTable resTab = new DataTable();
            try
            {
                resTab = this.GetStuDxb.GetSingleDataTable(sql);
                this.GetStuDxb.TransactionCommit();
            }
            catch (Exception e)
            {
                this.GetStuDxb.TransactionRollback();
                throw e;
            }

            DataSet res = new DataSet();
            res.Tables.Add(resTab);
            return res;
        }

        /// <summary>
        /// 获取局属表
        /// </summary>
        /// <param name="orgType">1:市教育局（所有区县）区直属 2:区县教育局（市民招生通办中心沿用） 3:高中（X高）4:小学（X小）5:初中（X初）</param>
        /// <returns></returns>
        public DataSet GetEduByOrgType(int orgType)
        {
            // Unlike the school lists, columns keep their names OrgId and OrgName; a failure is
            // rolled back and rethrown.
            string sql = string.Format("select OrgId,OrgName from cityorg where OrgType={0}", orgType);

            DataTable resTab = new DataTable();
            try
            {
                resTab = this.GetStuDxb.GetSingleDataTable(sql);
                this.GetStuDxb.TransactionCommit();
            }
            catch (Exception e)
            {
                this.GetStuDxb.TransactionRollback();
                throw e;
            }

            DataSet res = new DataSet();
            res.Tables.Add(resTab);
            return res;
        }
    }
}
