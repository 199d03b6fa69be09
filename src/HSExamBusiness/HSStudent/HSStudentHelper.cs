/*
 * Reads and writes high-school students whose data is split between two datasets: a
 * HighSchoolStudentEntity on the high-school-exam connection and a StudentInfor on the
 * student-status connection. The constructor creates three BaseHSExam wrappers that serve the
 * lookups and the code generators, and Dispose releases them together. Save and update first run
 * ValidateNewStudentData on the rows, which fills in missing IDs, signup codes and student codes.
 * They then write both datasets inside one TransactionScope. Most read methods build SQL text, run
 * it through DataExchangeBridge and return the resulting DataTable.
 */
using System;
using System.Data;
using System.Transactions;

using DxbClient.DataExchangeBridgeExtension;
using DxbClient;
using HSExamModel.TypedDataSet;
using HSExamModel.TypedDataSet.BaseData;
using HSExamModel.TypedDataSet.HSStudent;

namespace HSExamBusiness.HSStudent
{
    public class HSStudentHelper:IDisposable
    {
        /// <summary>
        /// Besides the high-school lookups, this wrapper's GetStuDxb and GetHSDxb run the raw
        /// queries in NewSignupCode and IsChangeClass.
        /// </summary>
        BaseHSExam<HighSchoolStudentEntity> _hsMag;
        BaseHSExam<StudentInfor> _stuMag;
        /// <summary>
        /// Used only by GetAllStudentInformation, the one read that returns student rows as
        /// StudentInforWithoutPhoto.
        /// </summary>
        BaseHSExam<StudentInforWithoutPhoto> _stuNoPhoto;

        /// <summary>
        /// 构造函数
        /// </summary>
        public HSStudentHelper()
        {
            _hsMag = new BaseHSExam<HighSchoolStudentEntity>(new HighSchoolStudentEntity());
            _stuMag = new BaseHSExam<StudentInfor>(new StudentInfor());
            _stuNoPhoto = new BaseHSExam<StudentInforWithoutPhoto>(new StudentInforWithoutPhoto());
            
        }

        /// <summary>
        /// 根据学生ID获取详细信息
        /// </summary>
        /// <param name="stuID"></param>
        /// <returns></returns>
        public HighSchoolStudentEntity GetHSStudentByID(string stuID)
        {
            HighSchoolStudentEntity hsEnity = new HighSchoolStudentEntity();
            // Each call starts from a new dataset passed by ref, so one lookup's rows are not
            // mixed into another's.
            _hsMag.GetHSEntityBySingleParam("StudentId", stuID, ref hsEnity);
            return hsEnity;
        }

        public StudentInfor GetStudentByID(string stuID)
        {
            StudentInfor stuEntity = new StudentInfor();
            _stuMag.GetStuEntityBySingleParam("StudentId", stuID, ref stuEntity);
            return stuEntity;
        }

        /// <summary>
        /// 根据学生报名号获取高中学员
        /// </summary>
        /// <param name="signupCode"></param>
        /// <returns></returns>
        public HighSchoolStudentEntity GetHSStudentBySignupCode(string signupCode)
        {
            HighSchoolStudentEntity hsEnity = new HighSchoolStudentEntity();
            _hsMag.GetHSEntityBySingleParam("SignUpCode", signupCode, ref hsEnity);
            return hsEnity;
        }

        /// <summary>
        /// 保存学生信息
        /// </summary>
        /// <param name="newHS"></param>
        /// <param name="newStu"></param>
        /// <returns></returns>
        public bool SaveHSStudent(HighSchoolStudentEntity newHS,StudentInfor newStu)
        {
            // Only a row in the Added state is validated and given defaults; a modified row is
            // written as is. The method reads row 0, so newHS must hold at least one row.
            if (newHS.HighSchoolStudent[0].RowState == DataRowState.Added)
            {
                if (!ValidateNewStudentData(newHS, newStu))
                {
                    return false;
                }
            }

            using (TypedDataSetManager<HighSchoolStudentEntity> hsMag = new TypedDataSetManager<HighSchoolStudentEntity>(newHS))
            {
                hsMag.ConnectionManager = new ConnectionManager(CommonData.HighSchoolExamConnection);

                using (TypedDataSetManager<StudentInfor> stuMag = new TypedDataSetManager<StudentInfor>(newStu))
                {
                    stuMag.ConnectionManager = new ConnectionManager(CommonData.StudentStatusConnection);

                    // Both UpdateData calls run inside one ambient transaction. If either throws,
                    // Complete is skipped, disposing the scope rolls back, and the caught
                    // exception becomes a false result.
                    using (TransactionScope ts = new TransactionScope())
                    {
                        try
                        {
                            hsMag.UpdateData();
                            stuMag.UpdateData();
                            ts.Complete();
                        }
                        catch
                        {
                            return false;
                        }
                    }
                }
            }

            return true;
        }

        /// <param name="newHS"></param>
        /// <param name="newStu"></param>
        /// <returns></returns>
        public bool UpdateHSStudent(HighSchoolStudentEntity newHS, StudentInfor newStu)
        {
            // If the student's current code is not found in the given class, the student is taken
            // to have moved and gets a code built for the new class. Example: code X stored under
            // class 5, with ClassId now 7, counts zero rows for (X, 7), so a class-7 code is
            // assigned.
            if (IsChangeClass(newStu.Student[0].StudentCode, newStu.Student[0].ClassId))
            {
                newStu.Student[0].StudentCode = NewStudentCode(newStu.Student[0].ClassId);
            }

            // Here validation runs for Modified rows. Its duplicate student-code check applies
            // only to Added student rows, so an updated student is not rejected against its own
            // code.
            if (newHS.HighSchoolStudent[0].RowState == DataRowState.Modified)
            {
                if (!ValidateNewStudentData(newHS, newStu))
                {
                    return false;
                }
            }

            using (TypedDataSetManager<HighSchoolStudentEntity> hsMag = new TypedDataSetManager<HighSchoolStudentEntity>(newHS))
            {
                hsMag.ConnectionManager = new ConnectionManager(CommonData.HighSchoolExamConnection);

                using (TypedDataSetManager<StudentInfor> stuMag = new TypedDataSetManager<StudentInfor>(newStu))
                {
                    stuMag.ConnectionManager = new ConnectionManager(CommonData.StudentStatusConnection);

                    using (TransactionScope ts = new TransactionScope())
                    {
                        try
                        {
                            hsMag.UpdateData();
                            stuMag.UpdateData();
                            ts.Complete();
                        }
                        catch
                        {
                            return false;
                        }
                    }
                }
            }

            return true;
        }

        public HighSchoolStudentEntity GetAllHighStudent
        {
            get
            {
                // Each read of this property calls GetAllHSEntityData again; nothing is cached
                // here.
                return _hsMag.GetAllHSEntityData();
            }
        }

        public StudentInforWithoutPhoto GetAllStudentInformation
        {
            get
            {
                return _stuNoPhoto.GetAllStuEntityData();
            }
        }

        #region student and highschoolstudent get methods

        /// <summary>
        /// 根据院校编码和院校内序号新建一个报名号
        /// </summary>
        /// <param name="orgID"></param>
        /// <returns></returns>
        private string NewSignupCode(int orgID)
        {
            // A signup code is four digits of school code, a literal 3 and a four-digit sequence.
            // sql2 takes characters 6 to 9 of this school's existing codes (SQL substring is
            // 1-based), and the highest value plus one becomes the next sequence.
            string sql = string.Format("SELECT InnerSchoolCode FROM School WHERE ORGID = {0}", orgID);
            string sql2 = string.Format("SELECT max(Convert(int,substring(signupcode,6,4))) FROM HighSchoolStudent WHERE ORGID = {0}", orgID);
            object orgCode = 0;
            object orgOrderIndex = 1;
            try
            {
                orgCode = _hsMag.GetStuDxb.ExecuteTransactionScalar(sql);
                orgOrderIndex = _hsMag.GetHSDxb.ExecuteTransactionScalar(sql2);
                // Both connections are committed only after both scalars succeed. On any failure
                // both are rolled back and the exception is rethrown to the caller.
                _hsMag.GetStuDxb.TransactionCommit();
                _hsMag.GetHSDxb.TransactionCommit();
            }
            catch (Exception ex)
            {
                _hsMag.GetStuDxb.TransactionRollback();
                _hsMag.GetHSDxb.TransactionRollback();
                throw ex;
            }
            // MAX over no rows gives DBNull, so the first student of a school gets sequence 1.
            if (Convert.IsDBNull(orgOrderIndex))
            {
                orgOrderIndex = 0;
            }

            // Example: an integer school code 12 and a highest sequence of 41 give 001230042. That
            // is nine characters, the length ValidateNewStudentData accepts.
            return string.Format("{0:D4}{1:D1}{2:D4}", orgCode, "3", (Convert.ToInt32(orgOrderIndex) + 1));
        }

        /// <summary>
        /// 根据班级ID和班级序号新建一个学号
        /// </summary>
        /// <param name="classID"></param>
        /// <returns></returns>
        private string NewStudentCode(int? classID)
        {
            DataTable dt = new DataTable();
            string sql = string.Format("SELECT STUDENTCODE FROM STUDENT WHERE CLASSID = {0}", classID);
            try
            {
                dt = _stuMag.GetStuDxb.GetSingleDataTable(sql);
                _stuMag.GetStuDxb.TransactionCommit();
            }
            catch
            {
                _stuMag.GetStuDxb.TransactionRollback();
                throw;
            }

            // For each existing code, the characters from index 13 on are parsed as the in-class
            // sequence. Codes that are too short or not numeric there are skipped by the empty
            // catch.
            int classOrderIndex = 0;
            int tempOrderIndex = 1;
            foreach (DataRow dr in dt.Rows)
            {
                try
                {
                    tempOrderIndex = int.Parse(dr["StudentCode"].ToString().Substring(13));
                    if (tempOrderIndex > classOrderIndex)
                    {
                        classOrderIndex = tempOrderIndex;
                    }
                }
                catch { }
            }
            // An empty class gives sequence 1; existing codes ending 001 and 004 give 5.
            int orderIndex = classOrderIndex + 1;

            object classCode = "";
            try
            {
                classCode = _stuMag.GetStuDxb.ExecuteTransactionScalar(string.Format("SELECT CLASSCODE FROM CLASS WHERE CLASSID = {0}", classID));
                _stuMag.GetStuDxb.TransactionCommit();
            }
            catch
            {
                // If the class code cannot be read, thirteen zeros are used in its place so a code
                // is still produced.
                _stuMag.GetStuDxb.TransactionRollback();
                classCode = string.Format("{0:D13}", 0);
            }

            // A 13-character class code plus the three-digit sequence gives the 16 characters
            // ValidateNewStudentData checks for. For example, class code 1234567890123 and
            // sequence 5 give 1234567890123005.
            return string.Format("{0}{1:D3}", classCode, orderIndex);
        }

        /// <summary>
        /// Returns false only when a row with this exact code and class exists. A zero, null or
        /// DBNull count, or a failed query, all return true, so callers then generate a new code.
        /// </summary>
        private bool IsChangeClass(string stuCode, int? classID)
        {
            FormatParameterName formatPara = new FormatParameterName(new ConnectionManager(CommonData.StudentStatusConnection));
            // The two values go in as named parameters built for the student-status connection's
            // parameter syntax, added to the GetStuDxb parameter collection.
            string sql = string.Format("SELECT COUNT(*) FROM STUDENT WHERE STUDENTCODE = {0} AND CLASSID = {1}", formatPara.BuildSqlParameterName("studentcode"), formatPara.BuildSqlParameterName("classid"));

            System.Data.IDataParameter para = _hsMag.GetStuDxb.CreateQueryParameter();
            para.ParameterName = formatPara.GetParameterName("studentcode");
            para.Value = stuCode;

            _hsMag.GetStuDxb.QueryParameters.Add(para);

            para = _hsMag.GetStuDxb.CreateQueryParameter();
            para.ParameterName = formatPara.GetParameterName("classid");
            para.Value = classID;

            _hsMag.GetStuDxb.QueryParameters.Add(para);

            object count = null;
            try
            {
                count = _hsMag.GetStuDxb.ExecuteTransactionScalar(sql);
            }
            catch
            {
                _hsMag.GetStuDxb.TransactionRollback();
                return true;
            }

            if (count != null && !Convert.IsDBNull(count) && int.Parse(count.ToString()) != 0)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// 验证信息是否合法合理，并非空的信息赋予相应的默认值
        /// </summary>
        /// <param name="newHS"></param>
        /// <param name="newStu"></param>
        /// <returns></returns>
        private bool ValidateNewStudentData(HighSchoolStudentEntity newHS, StudentInfor newStu)
        {
            if (newHS == null && newStu == null)
            {
                return false;
            }

            // The same Guid is given to whichever of the two rows lacks a StudentId, so a new pair
            // that has neither ends up sharing one ID.
            string newGuid = Guid.NewGuid().ToString("N");

            //对高中学员基础信息不空且保存动作是为保存
            if (newHS.HighSchoolStudent.Count > 0
                && newHS.HighSchoolStudent[0].RowState != DataRowState.Deleted)
            {
                //如果学员编号为空，则为其分配一个新的Guid值
                if (string.IsNullOrEmpty(newHS.HighSchoolStudent[0].StudentId)
                    || newHS.HighSchoolStudent[0].StudentId.Length == 0)
                {
                    newHS.HighSchoolStudent[0].StudentId = newGuid;
                }

                // A row without a positive OrgId is rejected, since the signup code generated
                // below is looked up by that organization.
                if (newHS.HighSchoolStudent[0].OrgId < 1)
                {
                    return false;
                }

                // Any signup code that is not exactly nine characters is replaced with a generated
                // one, and an empty archive code then copies it.
                if (string.IsNullOrEmpty(newHS.HighSchoolStudent[0].SignUpCode)
                    || newHS.HighSchoolStudent[0].SignUpCode.Length !=9)
                {
                    newHS.HighSchoolStudent[0].SignUpCode = NewSignupCode(newHS.HighSchoolStudent[0].OrgId);
                }

                if (string.IsNullOrEmpty(newHS.HighSchoolStudent[0].ArchiveCode)
                    || newHS.HighSchoolStudent[0].ArchiveCode.Length == 0)
                {
                    newHS.HighSchoolStudent[0].ArchiveCode = newHS.HighSchoolStudent[0].SignUpCode;
                }
            }

            if (newStu.Student.Count > 0
                && newStu.Student[0].RowState != DataRowState.Deleted)
            {
                if (string.IsNullOrEmpty(newStu.Student[0].StudentId)
                    || newStu.Student[0].StudentId.Length == 0)
                {
                    newStu.Student[0].StudentId = newGuid;
                }

                //学号为暂时空时自动分配一个新的学号或者学号的位数不同也重新分配学号
                if (string.IsNullOrEmpty(newStu.Student[0].StudentCode)
                    || newStu.Student[0].StudentCode == string.Format("{0:D16}", 0)
                    || newStu.Student[0].StudentCode.Length != 16)
                {
                    // Empty codes, sixteen zeros and codes of any length other than 16 are all
                    // regenerated from the row's ClassId.
                    newStu.Student[0].StudentCode = NewStudentCode(newStu.Student[0].ClassId);
                }
            }

            // For new students only, a code already present in the Student table fails validation.
            // By then the defaults above have already been written into the rows.
            if (newStu.Student.Count > 0 && newStu.Student[0].StudentCode != string.Empty 
                && newStu.Student[0].RowState == DataRowState.Added)
            {
                using (DataExchangeBridge dxb = new DataExchangeBridge(new ConnectionManager(CommonData.StudentStatusConnection)))
                {
                    // The code is inserted as a quoted literal, with single quotes doubled by
                    // EscapeSqlLiteral.
                    object count = dxb.GetDxbInstance.ExecuteTransactionScalar(string.Format("select count(*) from Student where StudentCode = '{0}'", EscapeSqlLiteral(newStu.Student[0].StudentCode)));
                    if (Convert.ToInt32(count) > 0)
                    {
                        return false;
                    }
                }
            }

            return true;
        }
        #endregion

        #region   简易学员状态报名统计相关的数据获取方法
        /// <summary>
        /// 根据条件获取学员详细信息
        /// </summary>
        /// <param name="orgID"></param>
        /// <param name="classID"></param>
        /// <param name="signUpCode"></param>
        /// <param name="studentName"></param>
        /// <returns></returns>
        public DataTable GetExportStudentDetailBySchoolOrClass(int orgID, int classID, int signUpCode, string studentName, int type, bool isPhoto)
        {
            // isPhoto switches both the queried view and the returned table's name.
            string viewName = "V_EducationRoster";
            string sql = "select * from V_EducationRoster where ";
            if (isPhoto)
            {
                viewName = "V_EducationRosterByPhoto";
                sql = "select * from V_EducationRosterByPhoto where ";
            }
            // For type 1, orgID is taken as a parent organization and rows are limited to its
            // OrgType 3 children. For other types, orgID filters by ORGID only when it is
            // positive.
            if (type == 1)
            {
                if (orgID > 0 && type == 3)
                    sql += string.Format("ORGID = {0} AND ", orgID);//院校
                else
                    sql += string.Format("OrgId in (select OrgId from CityOrg where ParentOrgId={0} and OrgType=3) AND ", orgID);//院校
            }
            else
            {
                if (orgID > 0)
                {
                    sql += string.Format("ORGID = {0} AND ", orgID);//院校
                }
            }

            // Each filter appends its clause followed by AND, and the closing 1=1 completes the
            // last one; zero or empty arguments leave their filter out. Example: orgID 0 and
            // classID 12, with no other filters under type 2, give 'where ClassId = 12 AND 1=1
            // order by SignUpCode'.
            if (classID > 0)
            {
                sql += string.Format("ClassId = {0} AND ", classID);//班级
            }
            if (signUpCode > 0)
            {
                sql += string.Format("SignUpCode = {0} AND ", signUpCode);//报名号
            }
            // A null name passes this check and formats as an empty string, giving like '%%'.
            if (studentName != "")
            {
                sql += string.Format("StudentName like '%{0}%'  AND", EscapeSqlLiteral(studentName));//姓名
            }
            sql += " 1=1 order by SignUpCode";

            DataTable dt = DataExchangeBridge.ExecuteDataTable(sql);
            dt.TableName = viewName;
            return dt;
        }

        /// <summary>
        /// 根据条件获取高中学员
        /// </summary>
        /// <param name="orgID"></param>
        /// <param name="classID"></param>
        /// <param name="signUpCode"></param>
        /// <param name="studentName"></param>
        /// <returns></returns>
        public DataTable GetStudentDetailBySchoolOrClass(int orgID, int classID, int signUpCode, string studentName,int type)
        {
            string sql = "SELECT * FROM V_HSEXAMINEE WHERE ";
            // Type 50 narrows the select list to ClassId and adds the ORGID filter here. As 50 is
            // not above 100, it still goes through the else branch below.
            if (type == 50)
            {
                sql = "SELECT ClassId FROM V_HSEXAMINEE WHERE ";
                sql += string.Format("ORGID = {0} AND ", orgID);//院校
            }
            // Types above 100 return a display label plus SignUpCode. The label is the signup code
            // in brackets, the name padded with full-width spaces to three characters, and a
            // bracketed photo-status marker; type 101 keeps only rows with isphoto 0. Example: a
            // two-character name gets one padding space.
            if (type > 100)
            {
                sql = "SELECT '['+SignUpCode+'] '+StudentName+isnull(replicate('　',3-len(StudentName)),'') +' ['+ case isphoto when 1 then '已照' else '未照' end +']' as StudentName,SignUpCode FROM V_HSEXAMINEE WHERE ";
                sql += string.Format("ORGID = {0} AND ", orgID);
                if (type == 101) sql +=string.Format("isphoto = {0} AND ", 0);
            }
            else
            {
                if (type == 1)
                {
                    if (orgID > 0 && type == 3)
                        sql += string.Format("ORGID = {0} AND ", orgID);//院校
                    else
                        sql += string.Format("OrgId in (select OrgId from CityOrg where ParentOrgId={0} and OrgType=3) AND ", orgID);//院校
                }
                else
                {
                    if (orgID > 0)
                    {
                        sql += string.Format("ORGID = {0} AND ", orgID);//院校
                    }
                }
            }

            if (classID > 0)
            {
                sql += string.Format("CLASSID = {0} AND ", classID);//班级
            }
            if (signUpCode > 0)
            {
                sql += string.Format("SignUpCode = {0} AND ", signUpCode);//报名号
            }
            if (studentName != "")
            {
                sql += string.Format("StudentName like '%{0}%'  AND", EscapeSqlLiteral(studentName));//姓名
            }
            sql += " 1=1 ORDER BY SIGNUPCODE";

            DataTable dt = DataExchangeBridge.ExecuteDataTable(sql);
            dt.TableName = "V_HSEXAMINEE";
            return dt;
        }

        #region 获取学校高中学员
        /// <summary>
        /// 获取学校的高中学员
        /// </summary>
        /// <param name="orgID"></param>
        /// <returns>高中学员TABLE</returns>
        public DataTable GetStudentsBySchoolByOrgID(int orgID)
        {
            // Unlike GetStudentDetailBySchoolOrClass, this filters on ORGID even when orgID is
            // zero or negative.
            string sql = string.Format("SELECT * FROM V_HSEXAMINEE WHERE ORGID = {0} ORDER BY SIGNUPCODE", orgID);

            DataTable dt = DataExchangeBridge.ExecuteDataTable(sql);
            dt.TableName = "V_HSEXAMINEE";
            return dt;
        }

        /// <summary>
        /// 获取学校的高中学员
        /// </summary>
        /// <param name="orgID"></param>
        /// <returns></returns>
        private DataTable GetStudentsBySchoolOrgID(int orgID)
        {
            string sql = string.Format("SELECT * FROM V_HSEXAMINEE WHERE ORGID = {0} ORDER BY SIGNUPCODE", orgID);

            DataTable dt = DataExchangeBridge.ExecuteDataTable(sql);
            dt.TableName = "V_HSEXAMINEE";
            return dt;
        }
        #endregion

        /// <summary>
        /// 获取班级的高中学员
        /// </summary>
        /// <param name="classID"></param>
        /// <returns></returns>
        private DataTable GetStudentsByClassID(int classID)
        {
            string sql = string.Format("SELECT * FROM V_HSEXAMINEE WHERE CLASSID = {0} ORDER BY SIGNUPCODE", classID);

            DataTable dt = DataExchangeBridge.ExecuteDataTable(sql);
            dt.TableName = "V_HSEXAMINEE";
            return dt;
        }

        /// <summary>
        /// 根据机构ID获取指定学校所有高中学员
        /// </summary>
        /// <param name="orgId"></param>
        /// <returns></returns>
        public DataTable GetHighSchoolStudentForSchoolByOrgId(int orgId)
        {
            string sql = string.Format("select * from dbo.V_HighSchoolStudentForSchool order by InnerSchoolCode");
            // Zero means no filter, so every school row is returned; any other value restricts the
            // result to schools whose parent organization is orgId.
            if (orgId != 0)
            {
                sql = string.Format("SELECT * FROM V_HighSchoolStudentForSchool WHERE OrgId IN(SELECT ORGID FROM CITYORG WHERE PARENTORGID={0}) order by InnerSchoolCode", orgId);
            }

            DataTable dt = DataExchangeBridge.ExecuteDataTable(sql);
            dt.TableName = "V_HighSchoolStudentForSchool";
            return dt;
        }
        #endregion

        #region 统计
        public DataTable StatisticsStudentPhoto()
        {
            // Left joins keep students with no class, grade or school, grouped under a row with
            // null school columns. COUNT on InnerSchoolCode skips nulls, so that row's Total is 0
            // while NoPhoto and HasPhoto still count its students.
            string sql = "select count(T.InnerSchoolCode) as Total, Sum(case when S.Photo is null  then 1 else 0 end) as NoPhoto, Sum(case when s.Photo is not null then 1 else 0 end) as HasPhoto, T.SchoolName,T.InnerSchoolCode,T.OrgId " +
                        " from dbo.Student S " +
                        " left join dbo.Class C " +
                        " on C.ClassId=S.ClassId " +
                        " left join dbo.Grade G " +
                        " on G.GradeId=C.GradeId " +
                        " left join dbo.School T " +
                        " on T.OrgId=G.SchoolId " +
                        " group by T.SchoolName,T.InnerSchoolCode,T.OrgId " +
                        "order by T.InnerSchoolCode";//取学员照片状态统计
            DataTable dt = DataExchangeBridge.ExecuteDataTable(sql);
            return dt;
        }
        public DataTable PhotoStatus(int orgId, int status)
        {
            string sql = string.Format("select T.SchoolName,C.ClassName,S.StudentName " +
                        " from dbo.Student S " +
                        " inner join dbo.Class C " +
                        " on C.ClassId=S.ClassId " +
                        " inner join dbo.Grade G " +
                        " on G.GradeId=C.GradeId " +
                        " inner join dbo.School T " +
                        " on T.OrgId=G.SchoolId " +
                        "where T.OrgId={0}", orgId);
            // Status 1 lists students with a photo; any other value lists those without one. Inner
            // joins drop students not linked through class, grade and school.
            if (status == 1)
            {
                sql = sql + " And S.Photo is not null ";
            }
            else
            {
                sql = sql + " And S.Photo is null ";
            }

            DataTable dt = DataExchangeBridge.ExecuteDataTable(sql);
            return dt;
        }
        #endregion

        /// <summary>
        /// 取学员通用数据
        /// </summary>
        /// <returns></returns>
        public static CommonStudentData GetAllStudentCommonData()
        {
            CommonStudentData data = new CommonStudentData();

            // The temporary wrapper is disposed at the end of the using block. Its loaded
            // BusinessEntity is read before that and returned, replacing the initial empty
            // dataset.
            using (BaseHSExam<CommonStudentData> sem = new BaseHSExam<CommonStudentData>(new CommonStudentData()))
            {
                sem.GetAllStuEntityData();
                data = sem.BusinessEntity;
            }

            return data;
        }

        /// <summary>
        /// 取高中学员通用数据
        /// </summary>
        /// <returns></returns>
        public static HSCommonStudentData GetAllHSCommonData()
        {
            HSCommonStudentData data = new HSCommonStudentData();

            using (BaseHSExam<HSCommonStudentData> sem = new BaseHSExam<HSCommonStudentData>(new HSCommonStudentData()))
            {
                sem.GetAllHSEntityData();
                data = sem.BusinessEntity;
            }

            return data;
        }

        /// <summary>
        /// Disposes each of the three wrappers made in the constructor that is set.
        /// </summary>
        public void Dispose()
        {
            if (_hsMag != null)
            {
                _hsMag.Dispose();
            }

            if (_stuMag != null)
            {
                _stuMag.Dispose();
            }

            if (_stuNoPhoto != null)
            {
                _stuNoPhoto.Dispose();
            }
        }

        /// <summary>
        /// Doubles each single quote so the value can sit inside a quoted SQL literal, for example
        /// a'b becomes a''b; null is returned as null.
        /// </summary>
        private static string EscapeSqlLiteral(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
    }
}
