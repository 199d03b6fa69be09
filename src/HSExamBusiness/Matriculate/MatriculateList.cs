// ********************************************************************
// 描述：提供招生名单数据的业务处理
// ********************************************************************
using System.Data;
using System.Collections.ObjectModel;
using DxbClient;

namespace HSExamBusiness.Matriculate
{
    /// <summary>
    /// Builds SQL text for admission-list views and tables, runs it through DataExchangeBridge, and
    /// returns the rows as a DataTable or a DataSet. The three Search methods share their filters
    /// through three fields, which callers set via the properties before calling; the other methods
    /// take their filters as arguments. In the shared filters, recruit type is always applied, the
    /// school only when it is positive, and the area flag only when it is 0 or 1.
    /// SearchStudentByCondition and GetStudentWillSymbol bind their inputs as command parameters,
    /// while the other methods format the values straight into the query text.
    /// </summary>
    public class MatriculateList
    {
        //搜索条件               

        /// <summary>
        /// 志愿学校ID，若不是查询特定学校的招生名单，则为-1
        /// </summary>
        private int _willSchoolid;     
               
        /// <summary>
        /// 录取类型代码
        /// </summary>
        private int _recruitTypeCode;
        
        /// <summary>
        /// 是否是本区县生源，-1-全部生源;0或1-按是否本区县生源筛选
        /// </summary>
        private int _areaStudent;

        /// <summary>
        /// Defaults mean no school filter (-1), recruit type 2 and every source (-1), so an
        /// untouched instance searches type 2 rows across all schools.
        /// </summary>
        public MatriculateList()
        {
            _willSchoolid = -1;
            _recruitTypeCode = 2;
            _areaStudent = -1;
        }

        /// <summary>
        /// 查询招生名单数据
        /// </summary>
        /// <returns></returns>
        public DataTable SearchMatriStudents()
        {
            // The recruit-type condition is the fixed base of the WHERE clause; every optional
            // condition below is appended after it with a leading " AND".
            string queryString = string.Format("SELECT * FROM V_MATRI_MAINLIST_DATA WHERE RECRUITTYPECODE = {0} ",
                                               _recruitTypeCode);            
            // Only positive IDs narrow the search, so both the -1 default and 0 mean every school.
            if (_willSchoolid > 0)
            {
                queryString += string.Format(" AND WILLSCHOOLID = {0}", _willSchoolid);
            }
            // Any other value, such as the -1 default, leaves the area unfiltered; AreaStudent = 1
            // appends " AND ISAREASTUDENT = 1".
            if (_areaStudent == 0 || _areaStudent == 1)
            {
                queryString += string.Format(" AND ISAREASTUDENT = {0}", _areaStudent);
            }            
            // ORDER BY has to be appended last, after every WHERE condition, or the appended ANDs
            // would land after it.
            queryString += " ORDER BY SORTSUMSCORE,SORTCOMBINEDSCORE,SORTREMARKSCORE,SORTSUBJECTORDERSCORE";

            DataTable dt = DataExchangeBridge.ExecuteDataTable(queryString);
            return dt;
        }

        /// <summary>
        /// 查询最终的录取名单
        /// </summary>
        /// <returns></returns>
        public DataTable SearchFinalMatriStudents()
        {
            // Uses the same filter rules as SearchMatriStudents, but reads the final-data view.
            string queryString = string.Format("SELECT * FROM V_MATRI_MAINLIST_FINALDATA WHERE RECRUITTYPECODE = {0} ",
                                               _recruitTypeCode);
            if (_willSchoolid > 0)
            {
                queryString += string.Format(" AND WILLSCHOOLID = {0}", _willSchoolid);
            }
            if (_areaStudent == 0 || _areaStudent == 1)
            {
                queryString += string.Format(" AND ISAREASTUDENT = {0}", _areaStudent);
            }            
            // Rows whose RECRUITSTATUS is 3 are dropped; this must sit between the optional
            // filters and the ORDER BY.
            queryString += " AND RECRUITSTATUS <> 3";            
            queryString += " ORDER BY SORTSUMSCORE,SORTCOMBINEDSCORE,SORTREMARKSCORE,SORTSUBJECTORDERSCORE";

            DataTable dt = DataExchangeBridge.ExecuteDataTable(queryString);
            return dt;
        }

         /// <summary>
         /// Wraps the filtered rows in a derived table named Temp and adds a Num column from
         /// ROW_NUMBER over the four sort columns, so Num is each row's 1-based rank in that order;
         /// the inner TOP 10000 caps how many rows are numbered.
         /// </summary>
         public DataTable SearchFinalMatriculateStudentsWithAllInfo()
        {
            string queryString = string.Format("Select ROW_NUMBER() OVER(ORDER BY SORTSUMSCORE,SORTCOMBINEDSCORE,SORTREMARKSCORE,SORTSUBJECTORDERSCORE) as Num,* from (SELECT Top 10000 * FROM V_MATRI_MAINLIST_FINALDATA_ALLSTUDENTINFO WHERE RECRUITTYPECODE = {0} ",
                                               _recruitTypeCode);
            if (_willSchoolid > 0)
            {
                queryString += string.Format(" AND WILLSCHOOLID = {0}", _willSchoolid);
            }
            if (_areaStudent == 0 || _areaStudent == 1)
            {
                queryString += string.Format(" AND ISAREASTUDENT = {0}", _areaStudent);
            }            
            // Only rows with RECRUITSTATUS 2 are kept here, unlike the "<> 3" rule of the other
            // two searches.
            queryString += " AND RECRUITSTATUS = 2";
            // Closes the subquery; SQL Server requires an alias for a derived table in FROM.
            queryString += " ) As Temp";
            DataTable dt = DataExchangeBridge.ExecuteDataTable(queryString);
            return dt;
        }
        

        /// <summary>
        /// 查询的招生录取学校标识
        /// </summary>
        public int WillSchoolID
        {
            // Read by all three Search methods when they build their query; any value of 0 or less
            // means no school filter.
            get
            {
                return _willSchoolid;
            }
            set
            {
                _willSchoolid = value;
            }
        }

       public int RecruitTypeCode
        {
            // Always formatted into the WHERE clause of the three Search methods; no value
            // switches this filter off.
            get
            {
                return _recruitTypeCode;
            }
            set
            {
                _recruitTypeCode = value;
            }
        }

        /// <summary>
        /// 招生生源属性
        /// </summary>
        public int AreaStudent
        {
            // Only 0 and 1 filter on ISAREASTUDENT; any other value returns every source.
            get
            {
                return _areaStudent;
            }
            set
            {
                _areaStudent = value;
            }
        }

        /// <summary>
        /// 获取本校内部使用 招生名单数据
        /// </summary>
        /// <param name="signupSchoolID"></param>
        /// <param name="recruitType"></param>
        /// <returns></returns>
        public DataSet InnerMatriculateList(int signupSchoolID, int recruitType, int inputOrgID)
        {
            // Always excludes RECRUITSTATUS 3; every other condition is optional, and the table is
            // returned inside a DataSet named "InnerMatri".
            string queryString = "SELECT * FROM V_INNERMATRI_STUDENTLIST WHERE RECRUITSTATUS <> 3  ";
            if (recruitType > 0)
            {
                // Codes 7 and 9 each also match the code one lower, giving IN (6,7) or IN (8,9);
                // any other positive code matches exactly, and 0 or less applies no type filter.
                switch (recruitType)
                { 
                    case 7:
                        queryString += " AND RECRUITTYPECODE IN (6,7)";
                        break;
                    case 9:
                        queryString += " AND RECRUITTYPECODE IN (8,9)";
                        break;
                    default:
                        queryString += string.Format(" AND RECRUITTYPECODE = {0}", recruitType);
                        break;
                }
            }
            // The school filter starts above 1 here, so both 0 and 1 mean every school, unlike the
            // "> 0" test on inputOrgID.
            if (signupSchoolID > 1)
            {
                queryString += string.Format(" AND ORGID = {0}", signupSchoolID);
            }
            if (inputOrgID > 0)
            {
                queryString += string.Format(" AND INPUTORGID = {0}", inputOrgID);
            }
            // Sorted by archive code first, then school, then the four sort-score columns.
            queryString += " ORDER BY ArchiveCode,ORGID,SORTSCORE1,SORTSCORE2,SORTSCORE3,SORTSCORE4";
            DataTable dt = DataExchangeBridge.ExecuteDataTable(queryString);
            DataSet ds = new DataSet();
            ds.DataSetName = "InnerMatri";
            ds.Tables.Add(dt);
            return ds;
        }

        /// <summary>
        /// 获取本校内部使用 招生名单数据
        /// </summary>
        /// <param name="signupSchoolID"></param>
        /// <param name="recruitType"></param>
        /// <returns></returns>
        public DataSet InnerAllMatriculateList(int signupSchoolID, int recruitType, int inputOrgID)
        {
            // Same shape as InnerMatriculateList, but it reads a different view, matches the
            // recruit type exactly with no 6/7 or 8/9 pairing, and sorts by school first.
            string queryString = "SELECT * FROM V_INNERMATRI_MATRILIST WHERE RECRUITSTATUS <> 3  ";
            if (recruitType > 0)
            {
                queryString += string.Format(" AND RECRUITTYPECODE = {0}", recruitType);
            }
            if (signupSchoolID > 1)
            {
                queryString += string.Format(" AND ORGID = {0}", signupSchoolID);
            }
            if (inputOrgID > 0)
            {
                queryString += string.Format(" AND INPUTORGID = {0}", inputOrgID);
            }
            queryString += " ORDER BY ORGID,SORTSCORE1,SORTSCORE2,SORTSCORE3,SORTSCORE4";
            DataTable dt = DataExchangeBridge.ExecuteDataTable(queryString);
            DataSet ds = new DataSet();
            ds.DataSetName = "InnerMatri";
            ds.Tables.Add(dt);
            return ds;
        }

        /// <summary>
        /// 根据学生的档案号或者姓名进行查询
        /// </summary>
        /// <param name="archive"></param>
        /// <param name="stuName"></param>
        /// <returns></returns>
        public DataSet SearchStudentByCondition(string archive, string stuName)
        {
            // Chooses one of three queries by which inputs are non-empty, caps each at 30 rows,
            // and binds every value with a trailing "%" so LIKE does a prefix match.
            FormatParameterName formatName = new FormatParameterName();
            string queryString = string.Empty;
            string archiveCodeParam = "ARCHIVECODE";
            string studentNameParam = "STUDENTNAME";
            Collection<IDataParameter> parameterList = new Collection<IDataParameter>();
            IDataParameter parameter;
            // Archive-only case: archive "123" becomes the parameter value "123%".
            if (archive != null && archive.Length > 0)
            {                
                queryString = string.Format("SELECT TOP(30) * FROM V_MATRI_SEARCH_STUDENT WHERE ARCHIVECODE LIKE {0}", formatName.BuildSqlParameterName(archiveCodeParam));
                parameter = DataExchangeBridge.QueryParameter;
                parameter.ParameterName = formatName.BuildSqlParameterName(archiveCodeParam);
                parameter.Value = string.Format("{0}%", archive);
                // Clearing before adding keeps exactly one parameter in the list for this
                // single-condition query.
                parameterList.Clear();
                parameterList.Add(parameter);
            }
            // When both inputs are given, this replaces the archive query, and the combined block
            // below then replaces both.
            if (stuName != null && stuName.Length > 0)
            {
                queryString = string.Format("SELECT TOP(30) * FROM V_MATRI_SEARCH_STUDENT WHERE STUDENTNAME LIKE {0}", formatName.BuildSqlParameterName(studentNameParam));
                parameter = DataExchangeBridge.QueryParameter;
                parameter.ParameterName = formatName.BuildSqlParameterName(studentNameParam);
                parameter.Value = string.Format("{0}%", stuName);
                parameterList.Clear();
                parameterList.Add(parameter);
            }
            //姓名+档案号
            if (archive != null && archive.Length > 0 && stuName != null && stuName.Length > 0)
            {
                queryString = string.Format("SELECT TOP(30) * FROM V_MATRI_SEARCH_STUDENT WHERE ARCHIVECODE LIKE {0} AND STUDENTNAME LIKE {1}", formatName.BuildSqlParameterName(archiveCodeParam), formatName.BuildSqlParameterName(studentNameParam));
                // Each earlier block left one parameter in the list, so it is cleared before the
                // two parameters matching the combined query are added.
                parameterList.Clear();
                parameter = DataExchangeBridge.QueryParameter;
                parameter.ParameterName = formatName.BuildSqlParameterName(archiveCodeParam);
                parameter.Value = string.Format("{0}%", archive);
                parameterList.Add(parameter);
                parameter = DataExchangeBridge.QueryParameter;
                parameter.ParameterName = formatName.BuildSqlParameterName(studentNameParam);
                parameter.Value = string.Format("{0}%", stuName);
                parameterList.Add(parameter);
            }
            // With neither input given, queryString is still string.Empty and the parameter list
            // is empty when this runs.
            DataTable dt = DataExchangeBridge.ExecuteDataTable<IDataParameter>(queryString, CommandType.Text, parameterList);
            DataSet ds = new DataSet();
            // A null table is not added, so the caller gets an empty DataSet instead.
            if (dt != null)
            {
                ds.Tables.Add(dt);
            }

            return ds;
        }

        /// <summary>
        /// 获取入学注册信息
        /// </summary>
        /// <returns></returns>
        public DataSet GetAllStudentCurrentStatus()
        {
            // Reads the whole view unfiltered, and uses FillDataTable where the other methods use
            // ExecuteDataTable.
            string queryString = "SELECT * FROM V_INNERMATRI_TRACESTATUS";
            DataTable dt = DataExchangeBridge.FillDataTable(queryString);
            DataSet tds = new DataSet();
            tds.Tables.Add(dt);
            return tds;
        }

        /// <summary>
        /// 统计已录取学生的录取类别总数及学校招生录取计划
        /// </summary>
        /// <param name="orgid">学校ID</param>
        /// <returns></returns>
        public DataTable GetStatNum(int orgid)
        {
            // Returns the school's plan rows plus a row inserted first with RECRUITTYPECODE "0",
            // whose PLANNUM holds the count of STUDENTWILL rows with STATUS 1 for the same school.
            string strSql = string.Format("SELECT RECRUITTYPECODE, PLANNUM FROM SCHOOLRECRUITTYPEPLAN WHERE ORGID = {0}", orgid);
            string statSql = string.Format("SELECT COUNT(*) FROM STUDENTWILL WHERE STATUS = 1 AND ORGID = {0}", orgid);
            object statNum = DataExchangeBridge.ExecuteScalar(statSql);
            DataTable table = DataExchangeBridge.ExecuteDataTable(strSql);
            // The new row takes its columns from the plan query's result, so that query must
            // return both RECRUITTYPECODE and PLANNUM.
            DataRow newRow = table.NewRow();
            newRow["RECRUITTYPECODE"] = "0";
            newRow["PLANNUM"] = statNum;
            // Insert at index 0 to put the total first. With plans (1,50) and (2,30) and a count
            // of 42, the rows become (0,42), (1,50), (2,30).
            table.Rows.InsertAt(newRow, 0);
            // AcceptChanges marks the inserted row Unchanged, so it does not show up as an Added
            // row in later change tracking.
            table.AcceptChanges();
            return table;
        }

        /// <summary>
        /// 根据学生ID获取学生志愿符号
        /// </summary>
        /// <param name="stuid"></param>
        /// <returns></returns>
        public DataSet GetStudentWillSymbol(string stuid)
        {
            FormatParameterName formatName = new FormatParameterName();
            // The same name built from "sid" must appear both in the SQL text and on the parameter
            // so the value binds.
            string queryString = string.Format("SELECT * FROM STUDENTWILLSYMBOL WHERE STUDENTID = {0}", formatName.BuildSqlParameterName("sid"));
            Collection<IDataParameter> parameterList = new Collection<IDataParameter>();
            IDataParameter parameter = DataExchangeBridge.QueryParameter;
            parameter.ParameterName = formatName.BuildSqlParameterName("sid");
            parameter.Value = stuid;
            parameterList.Add(parameter);
            DataTable dt = DataExchangeBridge.ExecuteDataTable<IDataParameter>(queryString, CommandType.Text, parameterList);
            DataSet ds = new DataSet();
            ds.Tables.Add(dt);
            return ds;
        }

        public DataSet GetWinNos()
        {
            // Returns every account row whose winno is not null, with no ordering.
            string queryString = "select * from account where winno is not null";
            DataTable table = DataExchangeBridge.ExecuteDataTable(queryString);
            DataSet ds = new DataSet();
            ds.Tables.Add(table);
            return ds;
        }

        public DataSet GetExportAndPrintMatriList(int orgid)
        {
            // Keeps rows with MATRISTATUS 2 for the given school, sorted by the four sort-score
            // columns for export and printing.
            string queryString = string.Format("SELECT * FROM V_EXPORT_SCHOOLDOWNLOAD WHERE MATRISTATUS = 2 AND MATRISCHOOLID = {0} ORDER BY SORTSCORE1,SORTSCORE2,SORTSCORE3,SORTSCORE4", orgid);
            DataTable table = DataExchangeBridge.ExecuteDataTable(queryString);
            DataSet ds = new DataSet();
            ds.Tables.Add(table);
            return ds;
        }
    }
}
