/*
 * Fetches roster, statistics, quality-grade and per-school exam-count tables through
 * DataExchangeBridge and returns them as DataTables. The roster and exam-count tables then have
 * their columns renamed in place to Chinese display headings, and unneeded roster columns are
 * dropped. The other tables keep the column names the query returns. _roster keeps the last roster
 * fetched. _stat keeps whichever of the statistics or grade tables was fetched last, because both
 * methods write to it.
 */
using System.Collections.Generic;
using DxbClient;
using System.Data;
using System.Collections.ObjectModel;

namespace HSExamBusiness.RosterPrint
{
    /// <summary>
    /// 花名册智能类
    /// </summary>
    public class Roster
    {
        /// <summary>
        /// Replaced by each GetRosterData call; the empty table set in the constructor is only the
        /// starting value.
        /// </summary>
        DataTable _roster;
        /// <summary>
        /// Shared by GetStudentStat and GetIntegrativeDiathesisGradeByOrgID, so each call
        /// overwrites the other's result.
        /// </summary>
        DataTable _stat;

        public Roster()
        {
            _roster = new DataTable();
            _stat = new DataTable();
        }

        /// <summary>
        /// Roster layout: renames the kept columns and removes the rest. Every column named here
        /// must exist in the table, because an indexer miss gives null and Remove throws on an
        /// unknown name.
        /// </summary>
        private void ChangeRosterColumnName(DataTable dt)
        {
            if (dt == null)
            {
                return;
            }
            // Caption is set before ColumnName because the indexer looks the column up by its old
            // name, which no longer matches once it is renamed.
            dt.Columns["SIGNUPCODE"].Caption = "中考报名号";
            dt.Columns["SIGNUPCODE"].ColumnName = "中考报名号";
            dt.Columns["ARCHIVECODE"].Caption = "准考证号";
            dt.Columns["ARCHIVECODE"].ColumnName = "准考证号";
            dt.Columns["STUDENTNAME"].Caption = "姓名";
            dt.Columns["STUDENTNAME"].ColumnName = "姓名";
            dt.Columns["SEX"].Caption = "性别";
            dt.Columns["SEX"].ColumnName = "性别";
            dt.Columns["BIRTHDAY"].Caption = "出生日期";
            dt.Columns["BIRTHDAY"].ColumnName = "出生日期";
            dt.Columns["NATION"].Caption = "民族";
            dt.Columns["NATION"].ColumnName = "民族";
            dt.Columns["STUTYPE"].Caption = "考生类别";
            dt.Columns["STUTYPE"].ColumnName = "考生类别";
            dt.Columns["SCHOOLNAME"].Caption = "所在学校";
            dt.Columns["SCHOOLNAME"].ColumnName = "所在学校";
            dt.Columns["CLASSNAME"].Caption = "班级";
            dt.Columns["CLASSNAME"].ColumnName = "班级";
            dt.Columns["MemberName"].Caption = "家长姓名";
            dt.Columns["MemberName"].ColumnName = "家长姓名";
            dt.Columns["UnitName"].Caption = "家长工作单位";
            dt.Columns["UnitName"].ColumnName = "家长工作单位";
            dt.Columns["ProfessionCodeName"].Caption = "联系电话";
            dt.Columns["ProfessionCodeName"].ColumnName = "联系电话";
            dt.Columns["HOMEADDRESS"].Caption = "家庭地址";
            dt.Columns["HOMEADDRESS"].ColumnName = "家庭地址";
            dt.Columns["HouseholdAddress"].Caption = "邮政编码";
            dt.Columns["HouseholdAddress"].ColumnName = "邮政编码";

            // These columns are dropped from the printed roster; each one must be present in the
            // procedure result.
            dt.Columns.Remove("POST");
            dt.Columns.Remove("TEL");
            dt.Columns.Remove("AREASTU");
            dt.Columns.Remove("POLITICAL");
            dt.Columns.Remove("HEALTH");
            dt.Columns.Remove("SERIAL");
            dt.Columns.Remove("AREATYPE");
            dt.Columns.Remove("VALIDATEAREATYPE");

            // Marks all rows Unchanged after the edits; the column changes themselves take effect
            // immediately.
            dt.AcceptChanges();
        }

        /// <summary>
        /// Narrower layout: it keeps only code, name, sex, class, birthday and school, labels the
        /// school column 报考单位, and also drops BIRTHYEAR and BIRTHMONTH. It has the same rule that
        /// every named column must exist.
        /// </summary>
        private void ChangeRosterAreaStudentOnly(DataTable dt)
        {
            if (dt == null)
            {
                return;
            }
            dt.Columns["SIGNUPCODE"].Caption = "中考报名号";
            dt.Columns["SIGNUPCODE"].ColumnName = "中考报名号";
            dt.Columns["STUDENTNAME"].Caption = "姓名";
            dt.Columns["STUDENTNAME"].ColumnName = "姓名";
            dt.Columns.Remove("NATION");
            dt.Columns["SEX"].Caption = "性别";
            dt.Columns["SEX"].ColumnName = "性别";
            dt.Columns.Remove("STUTYPE");
            dt.Columns.Remove("AREASTU");
            dt.Columns.Remove("POLITICAL");
            dt.Columns.Remove("TEL");
            dt.Columns.Remove("POST");
            dt.Columns.Remove("HOMEADDRESS");
            dt.Columns.Remove("HEALTH");
            dt.Columns.Remove("SERIAL");
            dt.Columns.Remove("BIRTHYEAR");
            dt.Columns.Remove("BIRTHMONTH");
            dt.Columns["CLASSNAME"].Caption = "班级";
            dt.Columns["CLASSNAME"].ColumnName = "班级";
            dt.Columns["BIRTHDAY"].Caption = "出生日期";
            dt.Columns["BIRTHDAY"].ColumnName = "出生日期";
            dt.Columns["SCHOOLNAME"].Caption = "报考单位";
            dt.Columns["SCHOOLNAME"].ColumnName = "报考单位";

            dt.Columns.Remove("AREATYPE");
            dt.Columns.Remove("VALIDATEAREATYPE");

            dt.AcceptChanges();
        }

        /// <summary>
        /// 获取花名册的数据
        /// </summary>
        /// <param name="orgID"></param>
        /// <returns></returns>
        public DataTable GetRosterData(int orgID, int areaType, int userFrameworkID)
        {
            // Builds the three ROSTERDATAQUERY parameters in the order SCHOOLORGID, SeachType,
            // EduID, with the spelling used by the procedure call.
            Collection<IDataParameter> col = new Collection<IDataParameter>();
            IDataParameter param = DataExchangeBridge.QueryParameter;
            param.ParameterName = "SCHOOLORGID";
            param.Value = orgID;
            col.Add(param);

            IDataParameter param2 = DataExchangeBridge.QueryParameter;
            param2.ParameterName = "SeachType";
            param2.Value = areaType;
            col.Add(param2);

            IDataParameter param3 = DataExchangeBridge.QueryParameter;
            param3.ParameterName = "EduID";
            param3.Value = userFrameworkID;
            col.Add(param3);

            _roster = DataExchangeBridge.ExecuteDataTable("ROSTERDATAQUERY", CommandType.StoredProcedure, col);
            // Named before renaming so the table keeps the name StudentRoster while its columns
            // change.
            _roster.TableName = "StudentRoster";
            ChangeRosterColumnName(_roster);
            return _roster;
        }
        /// <summary>
        /// 获取花名册统计
        /// </summary>
        /// <param name="orgID"></param>
        /// <returns></returns>
        public DataTable GetStudentStat(int orgID)
        {
            Collection<IDataParameter> col = new Collection<IDataParameter>();
            IDataParameter param = DataExchangeBridge.QueryParameter;
            param.ParameterName = "SCHOOLORGID";
            param.Value = orgID;
            col.Add(param);

            // The statistics table is returned with the procedure's own column names; no renaming
            // step follows.
            _stat = DataExchangeBridge.ExecuteDataTable("STUDENTSTAT", CommandType.StoredProcedure, col);
            _stat.TableName = "StudentStat";
            return _stat;
        }

        /// <summary>
        /// 获取综合素质等级
        /// </summary>
        /// <param name="orgID"></param>
        /// <returns></returns>
        public DataTable GetIntegrativeDiathesisGradeByOrgID(int orgID)
        {
            Collection<IDataParameter> col = new Collection<IDataParameter>();
            IDataParameter param = DataExchangeBridge.QueryParameter;
            param.ParameterName = "SCHOOLORGID";
            param.Value = orgID;
            col.Add(param);
            // Orders rows by class name and then sign-up code; the parameter collection is passed
            // alongside the SQL text.
            string strSql = @"select HS.SignUpCode,S.StudentName,HS.RemarkLevel,C.ClassName from HighSchoolStudent HS,Student S,Class C where HS.OrgId = " + orgID 
                + @" and S.StudentId = HS.StudentId and S.ClassId = C.ClassId order by C.ClassName,HS.SignUpCode";

            // Writes into _stat, replacing any statistics table fetched before.
            _stat = DataExchangeBridge.ExecuteDataTable(strSql, CommandType.Text, col);
            _stat.TableName = "StudentIntegrativeDiathesisGrade";
            return _stat;
        }
        #region 报考人数打印花名册
        private void ChangeExamStudentCountColumnName(DataTable dt)
        {
            if (dt == null)
            {
                return;
            }
            dt.Columns["InnerSchoolCode"].Caption = "学校代码";
            dt.Columns["InnerSchoolCode"].ColumnName = "学校代码";
            dt.Columns["SchoolName"].Caption = "学校名称";
            dt.Columns["SchoolName"].ColumnName = "学校名称";
            dt.Columns["stucount"].Caption = "考生人数";
            dt.Columns["stucount"].ColumnName = "考生人数";
            dt.Columns["area"].Caption = "所属城区";
            dt.Columns["area"].ColumnName = "所属城区";

            dt.AcceptChanges();
        }
 
        /// <summary>
        /// 获取报考人数花名册
        /// </summary>
        /// <param name="orgID"></param>
        /// <returns></returns>
        public DataTable GetExamStudentCount(int orgID)
        {
            string strwhere = "";
            // An orgID of 0 applies no area filter, so every school with schooling length code 2
            // is listed. An orgID of 5 adds "and orgid in (select orgid from cityorg where
            // parentorgid=5) ", which keeps only the schools directly under organisation 5.
            if (orgID != 0)
            {
                strwhere = "and orgid in (select orgid from cityorg where parentorgid=" + orgID.ToString() + ") ";
            }
            // stucount counts the exam students whose orgid equals the school's orgid. area is the
            // name of the school organisation's parent. Rows are sorted by school code and then
            // area.
            string strsql = "SELECT   InnerSchoolCode,SchoolName,(select count(*) from highschoolstudent where orgid = sch.orgid) as stucount,"
                                + "(select orgname from cityorg where orgid = (select parentorgid from cityorg where orgid = sch.orgid)) as area "
                                    + "FROM  School sch where orgid in (select orgid from schoolscholinglength where schoolinglengthcode = 2) " + strwhere + " order by InnerSchoolCode,area";
            DataTable result = new DataTable();
            // This query opens its own connection on HighSchoolExamConnection, and the using block
            // disposes the bridge once the table has been read.
            ConnectionManager cm = new ConnectionManager(CommonData.HighSchoolExamConnection);
            using(DataExchangeBridge dxb = new DataExchangeBridge(cm))
            {
                result = dxb.GetDxbInstance.GetSingleDataTable(strsql);
            }
            // Renaming runs after the bridge is disposed and works only on the DataTable already
            // in memory.
            ChangeExamStudentCountColumnName(result);
            return result;
        }
        #endregion
    }
}
