/*
 * Loads and saves a student's family members and resume entries as typed DataSets, using
 * DataExchangeBridgeExtension's TypedDataSetManager on the student-status connection. Each load
 * attaches a SqlQueryString to the dataset's ExtendedProperties under QueryObjectKey, then lets a
 * short-lived manager bind data into that dataset. The SqlQueryString holds the SQL text and a
 * named parameter, both keyed by table name. Each save attaches a query in the same way and calls
 * UpdateData. The loaded datasets are fields created once per instance, so successive loads
 * replace the stored query and return the same HSFamily or HSResume object.
 */
using System.Data;
using HSExamModel.TypedDataSet.HSStudent;
using DxbClient;


namespace HSExamBusiness.HSStudent
{
    public class HighStudentFamilyAndResume
    {
        /// <summary>
        /// These two fields are the targets of every load. A caller still holding the result of an
        /// earlier call holds the same object that later loads fill.
        /// </summary>
        HSFamily _family = null;
        HSResume _resume = null;

        /// <summary>
        /// Set once in the constructor and handed to every manager, so all loads and saves of one
        /// instance use the same connection setting.
        /// </summary>
        private ConnectionManager _cm = null;

        public HighStudentFamilyAndResume()
        {
            _family = new HSFamily();
            _resume = new HSResume();

            _cm = new ConnectionManager(CommonData.StudentStatusConnection);
        }

        public HSFamily GetFamilyByStuID(string stuID)
        {
            // FormatParameterName builds the placeholder, and AddParameter later supplies the
            // value under the plain name "sid". Both must use that same name, and the same table
            // key "StudentFamilyMember" as the SqlStrings entry.
            FormatParameterName fpn = new FormatParameterName();
            string fd_sqlStr = string.Format("SELECT * FROM StudentFamilyMember WHERE StudentId = {0}",fpn.BuildSqlParameterName("sid"));

            DataExchangeBridgeExtension.SqlQueryString sqlClass = new DataExchangeBridgeExtension.SqlQueryString();

            sqlClass.SqlStrings.Add("StudentFamilyMember", fd_sqlStr);
            sqlClass.AddParameter("StudentFamilyMember", "sid", stuID);
            // The query must be stored on the dataset before the manager is created, because the
            // manager receives only the dataset.
            _family.ExtendedProperties[DataExchangeBridgeExtension.TypedDataSetManager<DataSet>.QueryObjectKey] = sqlClass;

            // The using block disposes the manager right after BindData. The filled dataset
            // outlives it and is returned.
            using (DataExchangeBridgeExtension.TypedDataSetManager<HSFamily> fm1 = new DataExchangeBridgeExtension.TypedDataSetManager<HSFamily>(_family))
            {
                fm1.ConnectionManager = _cm;
                fm1.BindData();
            }

            return _family;
        }
        /// <summary>
        /// Works on the dataset passed in, not on the _family field, and returns the count from
        /// UpdateData.
        /// </summary>
        public int SaveHSFamily(HSFamily savFamily)
        {
            DataExchangeBridgeExtension.SqlQueryString sqlClass = new DataExchangeBridgeExtension.SqlQueryString();
            // UpdateData reads the query stored in ExtendedProperties, so it is set first. This
            // query selects the table's columns with a filter on FamilyMemberId 0.
            sqlClass.SqlStrings.Add("StudentFamilyMember", "SELECT * FROM StudentFamilyMember WHERE FamilyMemberId = 0");
            savFamily.ExtendedProperties[DataExchangeBridgeExtension.TypedDataSetManager<DataSet>.QueryObjectKey] = sqlClass;

            int resultFD = 0;

            using (DataExchangeBridgeExtension.TypedDataSetManager<HSFamily> fm2 = new DataExchangeBridgeExtension.TypedDataSetManager<HSFamily>(savFamily))
            {
                fm2.ConnectionManager = _cm;
                resultFD = fm2.UpdateData();
            }

            return resultFD;
        }
        public HSResume GetResumeByStuID(string stuID)
        {
            FormatParameterName fpn = new FormatParameterName();
            // Entries come back ordered by StartDate, earliest first.
            string rs_sqlStr = string.Format("SELECT * FROM StudentResume WHERE StudentId = {0} ORDER BY StartDate",fpn.BuildSqlParameterName("sid"));

            DataExchangeBridgeExtension.SqlQueryString sqlClass = new DataExchangeBridgeExtension.SqlQueryString();

            sqlClass.SqlStrings.Add("StudentResume", rs_sqlStr);
            sqlClass.AddParameter("StudentResume", "sid", stuID);
            _resume.ExtendedProperties[DataExchangeBridgeExtension.TypedDataSetManager<DataSet>.QueryObjectKey] = sqlClass;

            using (DataExchangeBridgeExtension.TypedDataSetManager<HSResume> fm1 = new DataExchangeBridgeExtension.TypedDataSetManager<HSResume>(_resume))
            {
                fm1.ConnectionManager = _cm;
                fm1.BindData();
            }

            return _resume;
        }
        public int SaveHSResume(HSResume savResume)
        {
            DataExchangeBridgeExtension.SqlQueryString sqlClass = new DataExchangeBridgeExtension.SqlQueryString();
            // Follows the same pattern as the family save, keyed on StudentResume with a filter on
            // ResumeId 0.
            sqlClass.SqlStrings.Add("StudentResume", "SELECT * FROM StudentResume WHERE ResumeId = 0");
            savResume.ExtendedProperties[DataExchangeBridgeExtension.TypedDataSetManager<DataSet>.QueryObjectKey] = sqlClass;

            int resultFD = 0;

            using (DataExchangeBridgeExtension.TypedDataSetManager<HSResume> fm2 = new DataExchangeBridgeExtension.TypedDataSetManager<HSResume>(savResume))
            {
                fm2.ConnectionManager = _cm;
                resultFD = fm2.UpdateData();
            }

            return resultFD;
        }
        /// <summary>
        /// Joins resume rows to Student on StudentId and filters by Student.ClassId. One call
        /// therefore returns the entries of every student in the class, ordered by StartDate across
        /// all of them. The placeholder is still named "sid" although it carries a class id.
        /// </summary>
        public HSResume GetResumeByClassID(string classId)
        {
            FormatParameterName fpn = new FormatParameterName();
            string rs_sqlStr = string.Format("select Resume.* from StudentResume Resume, Student where Resume.StudentId = Student.StudentId and Student.ClassId = {0} ORDER BY StartDate", fpn.BuildSqlParameterName("sid"));

            DataExchangeBridgeExtension.SqlQueryString sqlClass = new DataExchangeBridgeExtension.SqlQueryString();

            sqlClass.SqlStrings.Add("StudentResume", rs_sqlStr);
            sqlClass.AddParameter("StudentResume", "sid", classId);	//传班ID进去生成返回简历
            _resume.ExtendedProperties[DataExchangeBridgeExtension.TypedDataSetManager<DataSet>.QueryObjectKey] = sqlClass;

            using (DataExchangeBridgeExtension.TypedDataSetManager<HSResume> fm1 = new DataExchangeBridgeExtension.TypedDataSetManager<HSResume>(_resume))
            {
                fm1.ConnectionManager = _cm;
                fm1.BindData();
            }

            return _resume;
        }
        /// <summary>
        /// Class-wide counterpart of GetFamilyByStuID: it returns family rows of every student
        /// whose ClassId matches, in no set order.
        /// </summary>
        public HSFamily GetFamilyByClassID(string classId)
        {
            FormatParameterName fpn = new FormatParameterName();
            string fd_sqlStr = string.Format("select Family.* from StudentFamilyMember Family, Student where Family.StudentId = Student.StudentId and Student.ClassId = {0}",fpn.BuildSqlParameterName("sid"));

            DataExchangeBridgeExtension.SqlQueryString sqlClass = new DataExchangeBridgeExtension.SqlQueryString();

            sqlClass.SqlStrings.Add("StudentFamilyMember", fd_sqlStr);
            sqlClass.AddParameter("StudentFamilyMember", "sid", classId);
            _family.ExtendedProperties[DataExchangeBridgeExtension.TypedDataSetManager<DataSet>.QueryObjectKey] = sqlClass;

            using (DataExchangeBridgeExtension.TypedDataSetManager<HSFamily> fm1 = new DataExchangeBridgeExtension.TypedDataSetManager<HSFamily>(_family))
            {
                fm1.ConnectionManager = _cm;
                fm1.BindData();
            }

            return _family;
        }
    }
}
