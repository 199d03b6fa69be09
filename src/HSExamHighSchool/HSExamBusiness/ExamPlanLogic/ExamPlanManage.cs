/*
 * Exam points, exam rooms and seats are kept in the ExamPlan dataset held by the base class, and
 * student rows live in a second dataset whose query text is swapped for each exam point.
 * ArrangeExamStudent clears the old rooms and seats for the chosen scope, then goes through each
 * exam point. For each one it shuffles that point's students, creates rooms and numbered seats,
 * writes an archive code onto each student, and saves both datasets. ArrangeMissExamStudent adds
 * one more student to the last room of an exam point. The remaining methods build SQL text against
 * tables and views, and the warrant-print variants turn their rows into four-per-page XML.
 */
using System;
using System.Xml;
using System.Text;
using DxbClient;
using HSExamModel.TypedDataSet.ExamPlanManage;
using System.Data;
using HSExamModel.TypedDataSet.HSStudent;
using DxbClient.DataExchangeBridgeExtension;
using HSExamModel;


namespace HSExamBusiness.ExamPlanLogic
{
    /// <summary>
    /// The constructor must run GetAllHSEntityData before any method here reads _entity, because
    /// the arranging methods use the ExamPoint, ExamRoom, ExamSeat and ExamPointSchool tables
    /// already held in memory without reloading them.
    /// </summary>
    public class ExamPlanHelper : BaseHSExam<ExamPlan>
    {
        /// <summary>
        /// Working student dataset shared by GetRandomStudents and ArrangeExamStudent; its rows are
        /// replaced on every GetRandomStudents call, so edits must be written back before the next
        /// exam point is loaded.
        /// </summary>
        private HighSchoolStudentEntity _hsStu = null;
        /// <summary>
        /// Created once per instance and reused for every shuffle.
        /// </summary>
        private Random _ran = null;

        public ExamPlanHelper() : base(new ExamPlan())
        {
            _hsStu = new HighSchoolStudentEntity();
            _ran = new Random();
            // Registers a query holder for the student table with empty text; GetRandomStudents
            // later casts this same extended property back to SqlQueryString and overwrites the
            // entry, so the key and the type must stay matched.
            SqlQueryString sqlStrings = new SqlQueryString();
            sqlStrings.SqlStrings.Add(_hsStu.HighSchoolStudent.TableName, "");
            _hsStu.ExtendedProperties.Add(TypedDataSetManager<DataSet>.QueryObjectKey, sqlStrings);
            // Called last, so every field above is set before the base data is fetched.
            GetAllHSEntityData();
        }

        /// <summary>
        /// 一般语句添加
        /// </summary>
        /// <param name="sql"></param>
        /// <returns></returns>
        public int Update(string sql)
        {
            // Passes the caller's SQL text straight to DataExchangeBridge.ExecuteSql and returns
            // whatever count it reports.
            return DataExchangeBridge.ExecuteSql(sql);
        }

        #region
        /// <summary>
        /// 获取未选择学校(地区)
        /// </summary>
        /// <param name="orgId"></param>
        /// <returns></returns>
        public DataTable GetLeaveSchools(int orgId, int examPointID)
        {
            // Picks one of four queries. With orgId 0 and examPointID 0 it lists schools with
            // students that are not linked to any exam point; with examPointID set it lists the
            // schools linked to that exam point; a nonzero orgId also keeps only schools whose
            // CITYORG parent is orgId. Each label reads "[InnerSchoolCode] SchoolName(N人)", where
            // N is the student count, e.g. code 5, 120 students gives "[5] name(120人)". Rows are
            // ordered by region, then by inner school code.
            string sql = "";
            if (orgId == 0)
            {
                if (examPointID == 0)
                    sql = @" select H2.OrgId, SCHOOLNAME = ('[' + convert(varchar,H3.INNERSCHOOLCODE) + '] '+ H2.SCHOOLNAME  +'('+convert(varchar,count(H2.OrgId))+'人)') from dbo.HighSchoolStudent  H1  left join  dbo.HighSchool H2 on H1.OrgId=H2.OrgId  left join  dbo.School H3 on H3.OrgId=H1.OrgId  WHERE H1.ORGID NOT IN (SELECT ORGID FROM EXAMPOINTSCHOOL GROUP BY ORGID)   group by H2.OrgId,H2.SchoolName,H3.InnerSchoolCode ,H2.RegionId ORDER BY RegionId ASC,H3.INNERSCHOOLCODE ASC";
                else
                    sql = @" select H2.OrgId, SCHOOLNAME = ('[' + convert(varchar,H3.INNERSCHOOLCODE) + '] '+ H2.SCHOOLNAME  +'('+convert(varchar,count(H2.OrgId))+'人)') from dbo.HighSchoolStudent  H1  left join  dbo.HighSchool H2 on H1.OrgId=H2.OrgId  left join  dbo.School H3 on H3.OrgId=H1.OrgId  WHERE H2.ORGID IN (SELECT ORGID FROM EXAMPOINTSCHOOL WHERE EXAMPOINTID=" + examPointID + @" GROUP BY ORGID)  group by H2.OrgId,H2.SchoolName,H3.InnerSchoolCode ,H2.RegionId ORDER BY RegionId ASC,H3.INNERSCHOOLCODE ASC";
            }
            else
            {
                if (examPointID == 0)
                    sql = @" select H2.OrgId, SCHOOLNAME = ('[' + convert(varchar,H3.INNERSCHOOLCODE) + '] '+ H2.SCHOOLNAME  +'('+convert(varchar,count(H2.OrgId))+'人)') from dbo.HighSchoolStudent  H1  left join  dbo.HighSchool H2 on H1.OrgId=H2.OrgId  left join  dbo.School H3 on H3.OrgId=H1.OrgId  WHERE H1.ORGID NOT IN (SELECT ORGID FROM EXAMPOINTSCHOOL GROUP BY ORGID) AND  H1.ORGID IN(SELECT ORGID FROM CITYORG WHERE PARENTORGID=" + orgId + ") group by H2.OrgId,H2.SchoolName,H3.InnerSchoolCode ,H2.RegionId ORDER BY RegionId ASC,H3.INNERSCHOOLCODE ASC";
                else
                    sql = @" select H2.OrgId, SCHOOLNAME = ('[' + convert(varchar,H3.INNERSCHOOLCODE) + '] '+ H2.SCHOOLNAME  +'('+convert(varchar,count(H2.OrgId))+'人)') from dbo.HighSchoolStudent  H1  left join  dbo.HighSchool H2 on H1.OrgId=H2.OrgId  left join  dbo.School H3 on H3.OrgId=H1.OrgId  WHERE H1.ORGID IN (SELECT ORGID FROM EXAMPOINTSCHOOL WHERE EXAMPOINTID=" + examPointID + @"  GROUP BY ORGID) AND  H1.ORGID IN(SELECT ORGID FROM CITYORG WHERE PARENTORGID=" + orgId + ") group by H2.OrgId,H2.SchoolName,H3.InnerSchoolCode ,H2.RegionId ORDER BY RegionId ASC,H3.INNERSCHOOLCODE ASC";
            }
            // The read goes through the GetHSDxb transaction, so it is committed on success,
            // rolled back on error, and the exception is raised again to the caller.
            try
            {
                DataTable dt = GetHSDxb.GetSingleDataTable(sql);
                GetHSDxb.TransactionCommit();
                return dt;
            }
            catch (Exception ex)
            {
                GetHSDxb.TransactionRollback();
                throw ex;
            }
        }

        /// <summary>
        /// 得到考点下学生数
        /// </summary>
        /// <param name="examPointID">考点编号</param>
        /// <returns>考点下学生总数</returns>
        public int GetExamPointStudentCount(int examPointID)
        {
            // Counts students of every school linked to the exam point through EXAMPOINTSCHOOL; an
            // exam point with no links gives 0.
            string sql = string.Format("SELECT COUNT(*) FROM HIGHSCHOOLSTUDENT WHERE ORGID IN (SELECT ORGID FROM EXAMPOINTSCHOOL WHERE EXAMPOINTID = {0})", examPointID);
            return Convert.ToInt32(DataExchangeBridge.ExecuteScalar(sql));
        }

        /// <summary>
        /// 删除选择的考点
        /// </summary>
        /// <param name="examPointId"></param>
        /// <returns></returns>
        public bool DeleteExamPointByID(byte examPointID)
        {
            // Rows that carry this EXAMPOINTID in the seat, room and school-link tables are
            // removed before the EXAMPOINT row itself.
            string sql = string.Format("DELETE FROM EXAMSEAT WHERE EXAMPOINTID = {0}", examPointID);
            string sql2 = string.Format("DELETE FROM EXAMROOM WHERE EXAMPOINTID = {0}", examPointID);
            string sql3 = string.Format("DELETE FROM EXAMPOINTSCHOOL  WHERE EXAMPOINTID = {0}", examPointID);
            string sql1 = string.Format("DELETE FROM EXAMPOINT WHERE EXAMPOINTID = {0}", examPointID);
            try
            {
                // All four deletes share one transaction, so either all of them are committed or,
                // on any exception, all are rolled back and false is returned instead of throwing.
                GetHSDxb.ExecuteTransactionSql(sql);
                GetHSDxb.ExecuteTransactionSql(sql2);
                GetHSDxb.ExecuteTransactionSql(sql3);
                GetHSDxb.ExecuteTransactionSql(sql1);
                GetHSDxb.TransactionCommit();
            }
            catch
            {
                GetHSDxb.TransactionRollback();
                return false;
            }
            return true;
        }

        /// <summary>
        /// 安排考点考生考号
        /// </summary>
        /// <param name="seatPerRoom">每个考场座位数</param>
        /// <param name="orgId">考点所在单位</param>
        /// <returns>是否成功</returns>
        public bool ArrangeExamStudent(byte seatPerRoom, int orgId)
        {
            // Only filled in the scoped branch; the loop below uses it to skip exam points outside
            // orgId.
            DataTable dtExamPoint = new DataTable();
            // orgId 0 rebuilds the whole plan: it needs at least one exam point in memory, then
            // resets every student's ARCHIVECODE to SIGNUPCODE and drops every seat and room.
            if (orgId == 0)
            {
                if (_entity.ExamPoint.Count == 0)
                {
                    return false;
                }
                // Resetting first means a student who gets no seat below keeps the signup code as
                // archive code. For example, 3 rooms × 30 seats with 100 students leaves 10
                // students with that value.
                DataExchangeBridge.ExecuteSql("UPDATE HIGHSCHOOLSTUDENT SET ARCHIVECODE = SIGNUPCODE");

                // Seats are deleted and saved before rooms, so no saved seat still points at a
                // deleted UniqueExamRoomID.
                foreach (ExamPlan.ExamSeatRow exseat in _entity.ExamSeat)
                    exseat.Delete();
                SaveAllHSEntityData();
                foreach (ExamPlan.ExamRoomRow exroom in _entity.ExamRoom)
                    exroom.Delete();
                SaveAllHSEntityData();
            }
            else
            {
                // Type 1 returns the exam points whose ORGID is a child of orgId; returning false
                // when there are none leaves the data untouched.
                dtExamPoint = GetExamPointByOrgID(orgId, 1);
                if (dtExamPoint.Rows.Count <= 0)
                {
                    return false;
                }
                // In the scoped branch the reset and the seat and room deletes touch only rows
                // under orgId's child organisations, and the deletes run as SQL in one transaction
                // instead of through the in-memory rows.
                DataExchangeBridge.ExecuteSql("UPDATE HIGHSCHOOLSTUDENT SET ARCHIVECODE = SIGNUPCODE WHERE ORGID IN (SELECT ORGID FROM CITYORG WHERE PARENTORGID=" + orgId + " )");
                string sql = string.Format("DELETE FROM EXAMSEAT WHERE EXAMPOINTID IN (SELECT ExamPointID FROM ExamPoint WHERE ORGID IN(SELECT ORGID FROM CITYORG WHERE PARENTORGID={0} ))", orgId);
                string sql2 = string.Format("DELETE FROM EXAMROOM WHERE EXAMPOINTID IN (SELECT ExamPointID FROM ExamPoint WHERE ORGID IN(SELECT ORGID FROM CITYORG WHERE PARENTORGID={0} ))", orgId);
                try
                {
                    GetHSDxb.ExecuteTransactionSql(sql);
                    GetHSDxb.ExecuteTransactionSql(sql2);
                    GetHSDxb.TransactionCommit();
                }
                catch
                {
                    GetHSDxb.TransactionRollback();
                    return false;
                }
            }

            // New rooms continue numbering after the largest UniqueExamRoomID still in
            // _entity.ExamRoom. For example, a maximum of 37 makes the first new room 38; an empty
            // table starts at 1.
            int nextExamRoomId = 1;
            if (_entity.ExamRoom.Rows.Count > 0)
                nextExamRoomId = Convert.ToInt32(_entity.ExamRoom.Compute("max([UniqueExamRoomID])", "")) + 1;

            // In the scoped case, exam points missing from dtExamPoint are skipped. In either
            // case, a point with no linked schools gets no rooms at all.
            foreach (ExamPlan.ExamPointRow expoint in _entity.ExamPoint)
            {
                if (orgId != 0)
                {
                    if (dtExamPoint.Select(" ExamPointID=" + expoint.ExamPointID).Length <= 0)
                    {
                        continue;
                    }
                }
                if (_entity.ExamPointSchool.Select("ExamPointID=" + expoint.ExamPointID).Length <= 0)
                {
                    continue;
                }
                // The students come from every school linked to this exam point, in random order,
                // so seat order does not follow school or signup order.
                HighSchoolStudentEntity.HighSchoolStudentRow[] stuStates = GetRandomStudents(expoint.ExamPointID);

                // nowIndex moves through the shuffled students across all rooms of this exam
                // point; studentsUsedUp stops room creation once the list ends.
                int nowIndex = 0;
                bool studentsUsedUp = false;
                // At most ExamRoomSum rooms are created; students beyond ExamRoomSum × seatPerRoom
                // get no seat.
                for (byte roomIndex = 0; roomIndex < expoint.ExamRoomSum && !studentsUsedUp; roomIndex++)
                {
                    ExamPlan.ExamRoomRow roomRow = _entity.ExamRoom.NewExamRoomRow();
                    // UniqueExamRoomID runs on across exam points and links seats to rooms, while
                    // ExamRoomID restarts at 1 inside each exam point.
                    roomRow.UniqueExamRoomID = nextExamRoomId++;
                    roomRow.ExamPointID = expoint.ExamPointID;
                    roomRow.ExamRoomID = Convert.ToByte(roomIndex + 1);
                    roomRow.SeatCount = seatPerRoom;
                    roomRow.ExamRoomState = (byte)ExamRoomState.Normal;
                    _entity.ExamRoom.AddExamRoomRow(roomRow);
                    // The seat loop stops at seatPerRoom or as soon as no student is left, so the
                    // last room may be partly filled.
                    for (byte seatIndex = 0; seatIndex < seatPerRoom; seatIndex++)
                    {
                        if (nowIndex >= stuStates.Length)
                        {
                            studentsUsedUp = true;
                            break;
                        }
                        // SeatNo is 1-based inside its room, and each seat carries the ExamPointID
                        // as well as the room key.
                        ExamPlan.ExamSeatRow seatRow = _entity.ExamSeat.NewExamSeatRow();
                        seatRow.UniqueExamRoomID = roomRow.UniqueExamRoomID;
                        seatRow.SeatNo = seatIndex + 1;
                        seatRow.ExamPointID = expoint.ExamPointID;
                        _entity.ExamSeat.AddExamSeatRow(seatRow);
                        HighSchoolStudentEntity.HighSchoolStudentRow tempStu = stuStates[nowIndex++];
                        seatRow.StudentId = tempStu.StudentId;
                        // The inner school code is taken from the exam point's own organisation,
                        // not from the student's school, so every code at one exam point shares
                        // its prefix.
                        string schoolSql = string.Format("select InnerSchoolCode from School where OrgId = '{0}'", expoint.OrgId);
                        string innerSchoolCode = GetStuDxb.ExecuteTransactionScalar(schoolSql).ToString();
                        // Each part is padded to at least two digits. For example, school code 7,
                        // room 3, seat 12 gives "070312"; a school code of 123 stays three digits
                        // ("1230312"). int.Parse throws if InnerSchoolCode is not a whole number.
                        string stuCode = string.Format("{0:D2}{1:D2}{2:D2}", int.Parse(innerSchoolCode), roomRow.ExamRoomID, seatRow.SeatNo);
                        tempStu.ArchiveCode = stuCode;
                    }
                }
                // Writes the new archive codes of this exam point's students back now, because the
                // next GetRandomStudents call clears _hsStu.
                using (TypedDataSetManager<HighSchoolStudentEntity> update = new TypedDataSetManager<HighSchoolStudentEntity>(_hsStu))
                {
                    update.UpdateData();
                }
            }
            // Saves the rooms and seats added for all exam points in one pass at the end.
            SaveAllHSEntityData();
            return true;
        }

        /// <summary>
        /// Points the student query at the schools linked to examPointID and reloads, clearing
        /// first so rows from the previous exam point do not remain. The "Random" column is added
        /// only once because Clear keeps columns. Each row gets Random.Next(1, 2n), where n is the
        /// row count; for example, 50 students draw keys 1 to 99. Rows are then returned sorted by
        /// that key, largest first.
        /// </summary>
        private HighSchoolStudentEntity.HighSchoolStudentRow[] GetRandomStudents(byte examPointID)
        {
            ((SqlQueryString)_hsStu.ExtendedProperties[TypedDataSetManager<DataSet>.QueryObjectKey]).SqlStrings[_hsStu.HighSchoolStudent.TableName] = "SELECT * FROM HIGHSCHOOLSTUDENT WHERE ORGID IN (SELECT ORGID FROM EXAMPOINTSCHOOL WHERE EXAMPOINTID = " + examPointID + ")";
            _hsStu.Clear();
            using (TypedDataSetManager<HighSchoolStudentEntity> man = new TypedDataSetManager<HighSchoolStudentEntity>(_hsStu))
            {
                man.BindData();
            }
            if (!_hsStu.HighSchoolStudent.Columns.Contains("Random"))
            {
                _hsStu.HighSchoolStudent.Columns.Add("Random", typeof(int));
            }
            foreach (HighSchoolStudentEntity.HighSchoolStudentRow row in _hsStu.HighSchoolStudent)
            {
                row["Random"] = _ran.Next(1, _hsStu.HighSchoolStudent.Count * 2);
            }
            return (HighSchoolStudentEntity.HighSchoolStudentRow[])_hsStu.HighSchoolStudent.Select("", "Random desc");
        }
        #endregion



        /// <summary>
        /// 获取所有考生考号安排信息
        /// </summary>
        /// <param name="examPointID"></param>
        /// <param name="orgId"></param>
        /// <returns></returns>
        public DataTable GetArrangeList(byte examPointID, int orgId)
        {
            // Precedence runs from the last rule back: an examPointID below 100 overrides
            // everything and returns that exam point only. Otherwise a nonzero orgId limits rows
            // to its child organisations, and if neither applies all rows come back. For example,
            // examPointID 5 with orgId 12 returns only exam point 5.
            string sql = "SELECT * FROM V_EXAMPLANARRANGE ORDER BY EXAMPOINTID,EXAMROOM,SEATNO";
            if (orgId != 0)
            {
                sql = string.Format("SELECT * FROM V_EXAMPLANARRANGE WHERE ORGID IN(SELECT ORGID FROM CITYORG WHERE PARENTORGID={0}) ORDER BY EXAMPOINTID,EXAMROOM,SEATNO", orgId);
            }
            if (examPointID < 100)
            {
                sql = string.Format("SELECT * FROM V_EXAMPLANARRANGE WHERE EXAMPOINTID = {0} ORDER BY EXAMPOINTID,EXAMROOM,SEATNO", examPointID);
            }
            DataTable dt = DataExchangeBridge.ExecuteDataTable(sql);
            return dt;
        }

        #region 《在线报名考号安排》页面用的方法==开始

        /// <summary>
        /// 获取未安排考号的考生名单
        /// </summary>
        /// <param name="orgId"></param>
        /// <returns></returns>
        public DataTable GetUnarrangeExamStudents(int orgId)
        {
            // orgId 0 returns every row of the view; otherwise only rows whose ORGID has orgId as
            // CITYORG parent.
            string sql = "SELECT * FROM V_UNARRANGEEXAMSTUDENT";
            if (orgId != 0)
            {
                sql = string.Format("SELECT * FROM V_UNARRANGEEXAMSTUDENT WHERE ORGID IN(SELECT ORGID FROM CITYORG WHERE PARENTORGID={0})", orgId);
            }
            DataTable dt = DataExchangeBridge.ExecuteDataTable(sql);
            return dt;
        }

        /// <summary>
        /// 根据报名号查询未安排考号的学生数据
        /// </summary>
        /// <param name="signUpCode">报名号</param>
        /// <param name="orgId">0为市地区</param>
        /// <returns></returns>
        public DataTable GetUnarrangeExamStudentsBysignUpCode(string signUpCode, int orgId)
        {
            // EscapeSqlString doubles single quotes so the value stays inside the literal, e.g.
            // O'Neil becomes O''Neil; the match on SignUpCode is exact.
            string sql = string.Format("SELECT * FROM V_UNARRANGEEXAMSTUDENT WHERE SignUpCode = '{0}'", EscapeSqlString(signUpCode));
            if (orgId != 0)
            {
                sql = string.Format("SELECT * FROM V_UNARRANGEEXAMSTUDENT WHERE ORGID IN(SELECT ORGID FROM CITYORG WHERE PARENTORGID={0}) AND SignUpCode = '{1}'", orgId, EscapeSqlString(signUpCode));
            }
            DataTable dt = DataExchangeBridge.ExecuteDataTable(sql);
            // All three lookups name their table "Students", so callers get the same table name
            // whichever search was used.
            dt.TableName = "Students";
            return dt;
        }

        /// <summary>
        /// 根据考生姓名查询未安排考号的学生数据
        /// </summary>
        /// <param name="name">姓名</param>
        /// <param name="orgId">0为市地区</param>
        /// <returns></returns>
        public DataTable GetUnarrangeExamStudentsByName(string name, int orgId)
        {
            string sql = string.Format("SELECT * FROM V_UNARRANGEEXAMSTUDENT WHERE StudentName = '{0}'", EscapeSqlString(name));
            if (orgId != 0)
            {
                sql = string.Format("SELECT * FROM V_UNARRANGEEXAMSTUDENT WHERE ORGID IN(SELECT ORGID FROM CITYORG WHERE PARENTORGID={0}) AND StudentName = '{1}'", orgId, EscapeSqlString(name));
            }
            DataTable dt = DataExchangeBridge.ExecuteDataTable(sql);
            dt.TableName = "Students";
            return dt;
        }

        /// <summary>
        /// 根据学校名称(模糊查询)查询未安排考号的学生数据
        /// </summary>
        /// <param name="schoolName">学校名称</param>
        /// <param name="orgId">0为市地区</param>
        /// <returns></returns>
        public DataTable GetUnarrangeExamStudentsBySchoolName(string schoolName, int orgId)
        {
            // Only quotes are escaped, so % or _ typed in schoolName still act as LIKE wildcards
            // inside the '%…%' pattern.
            string sql = string.Format("SELECT * FROM V_UNARRANGEEXAMSTUDENT WHERE SchoolName like '%{0}%'", EscapeSqlString(schoolName));
            if (orgId != 0)
            {
                sql = string.Format("SELECT * FROM V_UNARRANGEEXAMSTUDENT WHERE ORGID IN(SELECT ORGID FROM CITYORG WHERE PARENTORGID={0}) AND SchoolName like '%{1}%'", orgId, EscapeSqlString(schoolName));
            }
            DataTable dt = DataExchangeBridge.ExecuteDataTable(sql);
            dt.TableName = "Students";
            return dt;
        }

        /// <summary>
        /// 安排在线报名缺考学生考号
        /// </summary>
        /// <param name="examPoint"></param>
        /// <param name="stuID"></param>
        /// <returns></returns>
        public int ArrangeMissExamStudent(byte examPoint, string stuID)
        {
            // Returns 1 when the student row is updated, 2 when no student has that StudentId, 4
            // when the exam point has no room, 8 when its last room is full, and 16 when the
            // student update changes no rows.
            HighSchoolStudentEntity hsStu = new HighSchoolStudentEntity();
            BaseHSExam<HighSchoolStudentEntity> baseHS = new BaseHSExam<HighSchoolStudentEntity>(hsStu);
            using (baseHS)
            {
                baseHS.GetHSEntityBySingleParam("StudentId", stuID, ref hsStu);
            }
            if (hsStu.HighSchoolStudent.Count == 0)//无该考生信息
            {
                return 2;
            }
            ExamPlan.ExamPointRow expoint = _entity.ExamPoint.FindByExamPointID(examPoint);
            ExamPlan.ExamRoomRow[] rooms = expoint.GetExamRoomRows();
            ExamPlan.ExamRoomRow room = null;
            // Only the room with the highest ExamRoomID is used, so free seats in earlier rooms
            // are never filled here.
            foreach (ExamPlan.ExamRoomRow r in rooms)
            {
                if (room == null || room.ExamRoomID < r.ExamRoomID)
                {
                    room = r;
                }
            }
            if (room == null)//无考场
            {
                return 4;
            }
            ExamPlan.ExamSeatRow[] seats = room.GetExamSeatRows();
            // A room counts as full when its number of seat rows equals SeatCount.
            if (seats.Length == room.SeatCount)//考场无空位
            {
                return 8;
            }
            // The new seat takes the highest existing SeatNo plus one, or 1 when the room is
            // empty. For example, seats 1, 2 and 5 give 6.
            int maxSeatNo = 0;
            if (seats.Length > 0)
            {
                foreach (ExamPlan.ExamSeatRow s in seats)
                {
                    if (maxSeatNo == 0 || maxSeatNo < s.SeatNo)
                    {
                        maxSeatNo = s.SeatNo;
                    }
                }
            }
            ExamPlan.ExamSeatRow newSeat = _entity.ExamSeat.NewExamSeatRow();
            newSeat.UniqueExamRoomID = room.UniqueExamRoomID;
            newSeat.ExamPointID = examPoint;
            newSeat.SeatNo = maxSeatNo + 1;
            newSeat.StudentId = stuID;
            _entity.ExamSeat.AddExamSeatRow(newSeat);
            // The seat is saved before the student's archive code, through a separate save, so a
            // 16 result still leaves the new seat stored.
            SaveAllHSEntityData();

            // Same code layout as ArrangeExamStudent: exam-point school code, room number and seat
            // number, each padded to two digits.
            string schoolSql = string.Format("select InnerSchoolCode from School where OrgId = '{0}'", expoint.OrgId);
            string innerSchoolCode = GetStuDxb.ExecuteTransactionScalar(schoolSql).ToString();
            string studentWarrantNo = string.Format("{0:D2}{1:D2}{2:D2}", int.Parse(innerSchoolCode), room.ExamRoomID, newSeat.SeatNo);
            hsStu.HighSchoolStudent[0].ArchiveCode = studentWarrantNo;
            int result = 0;
            using (TypedDataSetManager<HighSchoolStudentEntity> update = new TypedDataSetManager<HighSchoolStudentEntity>(hsStu))
            {
                // This update runs on the base class's _hsCm connection manager.
                update.ConnectionManager = _hsCm;
                result = update.UpdateData();
            }
            if (result > 0)
            {
                return 1;
            }
            return 16;
        }
        #endregion //《在线报名考号安排》页面用的方法==开始

        /// <summary>
        /// 根据考点ID获取考场列表
        /// </summary>
        /// <param name="examPointId">考点ID</param>
        /// <returns>包含ExamPoinID,ExamRoomID的DataTable</returns>
        public DataTable GetExamRoomByExamPointId(int examPointId)
        {
            string sql = string.Format("select ExamPointId,ExamRoomId from ExamRoom where ExamPointID={0}", examPointId);
            return DataExchangeBridge.FillDataTable(sql);
        }


        #region
        /// <summary>
        /// 得到打包的准考证数据(考点)
        /// </summary>
        /// <param name="examPointId"></param>
        /// <returns></returns>
        public string ExamWarrantPrintData(byte examPoint)
        {
            // Admission-ticket rows for one exam point, ordered by school, class and signup code,
            // packed into XML pages by TransformDataTableToXML.
            string sql = string.Format("SELECT * FROM V_EXAMWARRANTDATA WHERE EXAMPOINTID = {0} ORDER BY ORGID,CLASSID,SIGNUPCODE", examPoint);
            DataTable dt = DataExchangeBridge.FillDataTable(sql);
            return TransformDataTableToXML(dt).OuterXml;
        }

        /// <summary>
        /// 得到打包的准考证数据(按考生号的范围，考点，考室)
        /// </summary>
        /// <param name="examPointId"></param>
        /// <returns></returns>
        public string ExamWarrantPrintData(int examPointId, int examRoomId, string archiveCode, string maxarchivecode)
        {
            // Each filter adds "… AND", and the trailing "1=1" gives the last AND its right side.
            // With no filters the clause is just "WHERE 1=1". For example, examPointId 3 and
            // archiveCode "0101" give "WHERE ExamPointId=3 AND ARCHIVECODE=0101 AND 1=1".
            string sql = "SELECT * FROM V_EXAMWARRANTDATA WHERE ";
            if (examPointId != 0)
            {
                sql += string.Format(" ExamPointId={0} AND", examPointId);
            }
            if (examRoomId != 0)
            {
                sql += string.Format(" ExamRoomId={0} AND", examRoomId);
            }
            // Both codes give an inclusive BETWEEN; a single code gives an equality match on that
            // one value. SqlNumberList strips each code to digits and commas, and the result is
            // inserted without quotes.
            if (!string.IsNullOrEmpty(archiveCode) && !string.IsNullOrEmpty(maxarchivecode))
            {
                sql += string.Format(" ARCHIVECODE between {0} AND {1} AND", SqlNumberList(archiveCode), SqlNumberList(maxarchivecode));
            }
            else if (!string.IsNullOrEmpty(archiveCode))
            {
                sql += string.Format(" ARCHIVECODE={0} AND", SqlNumberList(archiveCode));
            }
            else if (!string.IsNullOrEmpty(maxarchivecode))
            {
                sql += string.Format(" ARCHIVECODE={0} AND", SqlNumberList(maxarchivecode));
            }
            sql += " 1=1  ORDER BY ORGID,CLASSID,SIGNUPCODE";
            DataTable dt = DataExchangeBridge.FillDataTable(sql);
            return TransformDataTableToXML(dt).OuterXml;
        }

        /// <summary>
        /// 得到打包的准考证数据(按报名号的范围，学校打包)
        /// </summary>
        /// <param name="schoolOrgID"></param>
        /// <param name="archiveCode"></param>
        /// <param name="maxarchivecode"></param>
        /// <param name="classId"></param>
        /// <returns></returns>
        public string ExamWarrantPrintData(int schoolOrgID, string archiveCode, string maxarchivecode, int classId)
        {

            string sql = string.Format("SELECT * FROM V_EXAMWARRANTDATA WHERE ORGID = {0} ", schoolOrgID);

            // The values "-1", "-2" and "-3" in maxarchivecode switch to a list lookup:
            // archiveCode is read as a comma list matched against ARCHIVECODE. "-1" also keeps
            // only schoolOrgID, "-2" keeps organisations under schoolOrgID with OrgType 3, and
            // "-3" adds no organisation filter.
            if (maxarchivecode == "-1" || maxarchivecode == "-2" || maxarchivecode == "-3")
            {
                sql = string.Format("SELECT * FROM V_EXAMWARRANTDATA WHERE ARCHIVECODE in ({0})", SqlNumberList(archiveCode));
                if (maxarchivecode == "-1")
                    sql += string.Format(" AND ORGID = {0} ", schoolOrgID);
                if (maxarchivecode == "-2")
                    sql += string.Format(" AND OrgId in (select OrgId from CityOrg where ParentOrgId={0} and OrgType=3) ", schoolOrgID);
            }
            else if (!string.IsNullOrEmpty(archiveCode) && !string.IsNullOrEmpty(maxarchivecode))
            {
                // Outside the list mode the bounds are compared with SignUpCode, not ARCHIVECODE,
                // and always within ORGID = schoolOrgID. Both given means BETWEEN; only the first
                // means ">="; only the second means "=".
                sql += string.Format(" AND SignUpCode between {0} AND {1}", SqlNumberList(archiveCode), SqlNumberList(maxarchivecode));
            }
            else if (!string.IsNullOrEmpty(archiveCode))
            {
                sql += string.Format(" AND SignUpCode>={0}", SqlNumberList(archiveCode));
            }
            else if (!string.IsNullOrEmpty(maxarchivecode))
            {
                sql += string.Format(" AND SignUpCode={0}", SqlNumberList(maxarchivecode));
            }
            // A nonzero classId narrows every mode above, including the list mode.
            if (classId != 0)
            {
                sql += string.Format(" AND CLASSID={0}", classId);
            }
            // The order differs from the other overloads: pages come out in signup-code order.
            sql += " ORDER BY SignUpCode ";

            DataTable dt = DataExchangeBridge.FillDataTable(sql);
            return TransformDataTableToXML(dt).OuterXml;
        }


        public int CollectExamPointStudentCount(string p_ExamPointId)
        {
            // The input is stripped to digits and commas before being placed after "=".
            string sql = string.Format("select count(StudentId) from HighSchoolStudent where OrgId in(select orgId from dbo.ExamPointSchool where  ExamPointID={0})", SqlNumberList(p_ExamPointId));

            return Convert.ToInt32(DataExchangeBridge.ExecuteScalar(sql));
        }

        /// <summary>
        /// Only types 1 and 2 build a query. Type 1 lists exam points with their school names; type
        /// 2 lists high schools not yet used as exam points, labelled "[InnerSchoolCode]
        /// SchoolName". Both are ordered by inner school code, and a nonzero orgId limits either
        /// one to its CITYORG children.
        /// </summary>
        public DataTable GetExamPointByOrgID(int orgId, int type)
        {
            string sql = "";
            if (orgId != 0)
            {
                if (type == 1)
                {
                    sql = string.Format("SELECT E.*,H.SchoolName FROM ExamPoint E   LEFT JOIN dbo.HighSchool H ON H.ORGID=E.ORGID  LEFT JOIN SCHOOL S ON S.ORGID=E.ORGID  WHERE E.ORGID IN(SELECT ORGID FROM CITYORG WHERE PARENTORGID={0})  ORDER BY S.INNERSCHOOLCODE ASC", orgId);

                }
                if (type == 2)
                {
                    sql = string.Format("SELECT HighSchool.OrgId,SchoolName =  ('[' + convert(varchar,SCHOOL.INNERSCHOOLCODE) + '] ' + HIGHSCHOOL.SCHOOLNAME)  FROM HighSchool,SCHOOL  WHERE HIGHSCHOOL.ORGID = SCHOOL.ORGID  And HIGHSCHOOL.OrgId NOT IN(SELECT OrgId FROM ExamPoint)  And HIGHSCHOOL.ORGID IN(SELECT ORGID FROM CITYORG WHERE PARENTORGID = {0})  ORDER BY SCHOOL.INNERSCHOOLCODE ASC", orgId);
                }
            }
            else
            {
                if (type == 1)
                {
                    sql = string.Format("SELECT E.*,H.SchoolName FROM ExamPoint E   LEFT JOIN dbo.HighSchool H ON H.ORGID=E.ORGID  LEFT JOIN SCHOOL S ON S.ORGID=E.ORGID ORDER BY S.INNERSCHOOLCODE ASC ");
                }
                if (type == 2)
                {
                    sql = string.Format("SELECT HighSchool.OrgId,SchoolName =  ('[' + convert(varchar,SCHOOL.INNERSCHOOLCODE) + '] ' + HIGHSCHOOL.SCHOOLNAME)  FROM HighSchool,SCHOOL  WHERE HIGHSCHOOL.ORGID = SCHOOL.ORGID  AND HIGHSCHOOL.OrgId NOT IN(SELECT OrgId FROM ExamPoint)  ORDER BY SCHOOL.INNERSCHOOLCODE ASC ");
                }
            }
            DataTable dt = DataExchangeBridge.ExecuteDataTable(sql);
            return dt;
        }

        /// <summary>
        /// 得到打包的准考证数据(超级管理员)
        /// </summary>
        /// <param name="examPointId"></param>
        /// <returns></returns>

        public string ExamWarrantPrintData(int orgId, int type)
        {
            string sql = "SELECT * FROM V_EXAMWARRANTDATA ORDER BY ORGID,CLASSID,SIGNUPCODE";
            if (orgId != 0)
            {
                // A nonzero orgId keeps only organisations under it with OrgType 3, the same
                // filter as the "-2" mode above.
                sql = string.Format("SELECT * FROM V_EXAMWARRANTDATA  WHERE OrgId in (select OrgId from CityOrg where ParentOrgId={0} and OrgType=3) ORDER BY ORGID,CLASSID,SIGNUPCODE", orgId);
            }
            DataTable dt = DataExchangeBridge.FillDataTable(sql);
            return TransformDataTableToXML(dt).OuterXml;
        }

        /// <summary>
        /// 根据班级ID打包准考证
        /// </summary>
        /// <param name="ClassId"></param>
        /// <returns></returns>
        public DataSet ExamWarrantPrintDataByClassId(string ClassId)
        {
            // ClassId is matched as a quoted string with quotes doubled. The result is a DataSet
            // with one table rather than the paged XML the other print methods return.
            string sql = string.Format(@"SELECT HighSchoolStudent.ArchiveCode, Student.StudentName, C_SexType.CodeName AS SexType, 
                    Student.ClassId, Student.Birthday, Student.Photo, HighSchoolStudent.SignUpCode FROM
                    HighSchoolStudent LEFT JOIN
                    Student ON HighSchoolStudent.StudentId = Student.StudentId LEFT OUTER JOIN
                    C_SexType ON Student.SexTypeCode = C_SexType.SexTypeCode where ClassId='{0}'", EscapeSqlString(ClassId));

            DataTable dt = DataExchangeBridge.FillDataTable(sql);
            System.Data.DataSet ds = new System.Data.DataSet();
            ds.Tables.Add(dt);
            return ds;
        }
        #endregion

        /// <summary>
        /// Builds &lt;archive&gt;&lt;pages&gt; with &lt;page&gt; elements of up to four &lt;stu&gt;
        /// elements, one per row, and copies eleven attributes from each row. Every row must have
        /// the ArchiveCode, StudentName, SexType, StudentType, SchoolName, ExamPointName,
        /// ExamRoomID, SeatNo, SignupCode and ClassName columns, or the DataRow indexer throws. An
        /// empty table yields &lt;archive&gt;&lt;pages/&gt;&lt;/archive&gt;.
        /// </summary>
        private XmlDocument TransformDataTableToXML(DataTable dt)
        {
            XmlDocument dtObj = new XmlDocument();
            XmlNode root = dtObj.CreateNode(XmlNodeType.Element, "archive", "");
            dtObj.AppendChild(root);
            XmlNode pagesObj = dtObj.CreateNode(XmlNodeType.Element, "pages", "");
            root.AppendChild(pagesObj);

            // page is the position of the current student within its page (1 to 4), and all is its
            // 1-based position in the whole table.
            int page = 1;
            int all = 1;
            XmlAttribute attr;
            XmlNode pageObj = dtObj.CreateNode(XmlNodeType.Element, "page", "");
            XmlNode stuObj;
            foreach (DataRow dr in dt.Rows)
            {

                stuObj = dtObj.CreateNode(XmlNodeType.Element, "stu", "");
                attr = dtObj.CreateAttribute("ArchiveCode");
                attr.Value = dr["ArchiveCode"].ToString();
                stuObj.Attributes.Append(attr);
                attr = dtObj.CreateAttribute("StudentName");
                attr.Value = dr["StudentName"].ToString();
                stuObj.Attributes.Append(attr);
                attr = dtObj.CreateAttribute("SexType");
                attr.Value = dr["SexType"].ToString();
                stuObj.Attributes.Append(attr);
                attr = dtObj.CreateAttribute("StudentType");
                attr.Value = dr["StudentType"].ToString();
                stuObj.Attributes.Append(attr);
                attr = dtObj.CreateAttribute("SchoolName");
                attr.Value = dr["SchoolName"].ToString();
                stuObj.Attributes.Append(attr);
                attr = dtObj.CreateAttribute("ExamPointName");
                attr.Value = dr["ExamPointName"].ToString();
                stuObj.Attributes.Append(attr);
                attr = dtObj.CreateAttribute("ExamRoomID");
                attr.Value = dr["ExamRoomID"].ToString();
                stuObj.Attributes.Append(attr);
                attr = dtObj.CreateAttribute("SeatNo");
                attr.Value = dr["SeatNo"].ToString();
                stuObj.Attributes.Append(attr);
                attr = dtObj.CreateAttribute("SignupCode");
                attr.Value = dr["SignupCode"].ToString();
                stuObj.Attributes.Append(attr);
                attr = dtObj.CreateAttribute("img");
                attr.Value = string.Format("../StuBigHead/image_photo/{0}.jpg", dr["SignUpCode"].ToString());
                stuObj.Attributes.Append(attr);
                attr = dtObj.CreateAttribute("Class");
                attr.Value = dr["ClassName"].ToString();
                stuObj.Attributes.Append(attr);
                pageObj.AppendChild(stuObj);
                // && binds before ||, so a page is closed after its fourth student, or at the last
                // row when the total is not a multiple of four. For example, 10 rows give pages of
                // 4, 4 and 2, and 8 rows give two full pages.
                if (page == 4 || dt.Rows.Count % 4 != 0 && all == dt.Rows.Count)
                {
                    page = 1;
                    pagesObj.AppendChild(pageObj);
                    pageObj = dtObj.CreateNode(XmlNodeType.Element, "page", "");
                }
                else
                {
                    page++;
                }
                all++;
            }
            return dtObj;
        }

        /// <summary>
        /// Doubles each single quote so the text can sit inside a '…' literal; null is returned
        /// unchanged.
        /// </summary>
        private static string EscapeSqlString(string value)
        {
            if (value == null)
            {
                return null;
            }
            return value.Replace("'", "''");
        }

        /// <summary>
        /// Keeps only ASCII digits and commas and drops everything else, e.g. "12a,3'4" becomes
        /// "12,34"; null is returned unchanged.
        /// </summary>
        private static string SqlNumberList(string value)
        {
            if (value == null)
            {
                return null;
            }
            StringBuilder sb = new StringBuilder();
            foreach (char ch in value)
            {
                if ((ch >= '0' && ch <= '9') || ch == ',')
                {
                    sb.Append(ch);
                }
            }
            return sb.ToString();
        }

    }
}
