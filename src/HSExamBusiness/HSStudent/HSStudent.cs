/*
 * Reads and writes student records for one school through the static DataExchangeBridge. One
 * method lists a school's students with their sign-up code and class name. Another stores photo
 * bytes on a student row, and a third clears that photo by sign-up code. The methods share no
 * state, so they can be called in any order.
 */
using System.Data;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Collections.ObjectModel;
using System.Data.SqlClient;
using System.Transactions;
using DxbClient;


namespace HSExamBusiness.HSStudent
{
    public class AddStudentPhotoHelper
    {
        /// <summary>
        /// Joins three tables on StudentId and ClassId and filters by HighSchoolStudent.OrgId. The
        /// id is formatted into the text as a quoted literal, so 12 gives OrgId = '12'. Only the
        /// first table of the returned DataSet is handed back.
        /// </summary>
        public DataTable GetAllStudentInfoBySchoolOrgId(int schoolOrgId)
        {
            string[] sqlStr = new string[1];
            sqlStr[0] = string.Format("SELECT HighSchoolStudent.StudentId,SignUpCode,ClassName,StudentName FROM HighSchoolStudent,Class,Student WHERE HighSchoolStudent.OrgId = '{0}' and Class.ClassId = Student.ClassId and HighSchoolStudent.StudentId = Student.StudentId", schoolOrgId);

            DataSet ds = new DataSet();
            DataTable dt = new DataTable("HighSchoolStudent");

            ds = DataExchangeBridge.ExecuteDataSet(sqlStr);

            dt = ds.Tables[0];

            return dt;
        }

        /// <summary>
        /// Returns the count that ExecuteSql gives back, or 0 when the call throws.
        /// </summary>
        public int UpdateStudentInfoByStudentId(string stuId, byte[] imgByte)
        {
            string sqlStr = "UPDATE Student SET Photo = (@imgByte) WHERE StudentId = (@stuId)";
            
            Collection<IDataParameter> parameters = new Collection<IDataParameter>();
            IDataParameter stuParameter = DataExchangeBridge.QueryParameter;
            stuParameter.ParameterName = "@stuId";
            stuParameter.DbType = DbType.String;
            stuParameter.Value = stuId;
            parameters.Add(stuParameter);

            IDataParameter imgParameter = DataExchangeBridge.QueryParameter;
            imgParameter.ParameterName = "@imgByte";
            imgParameter.DbType = DbType.Binary;
            imgParameter.Value = imgByte;
            parameters.Add(imgParameter);

            int result = 0;
            // Complete runs only after ExecuteSql succeeds. On an exception the catch returns 0,
            // and the scope is disposed without Complete, so the ambient transaction rolls back.
            using (TransactionScope ts = new TransactionScope())
            {
                try
                {
                    result = DataExchangeBridge.ExecuteSql(sqlStr, System.Data.CommandType.Text, parameters);
                    ts.Complete();
                }
                catch
                {
                    return 0;
                }
            }

             
            return result;
        }


        public int DelStudentInfoPhotoBySignUpCode(string signUpCode)
        {
            // The StudentId is looked up in HighSchoolStudent by sign-up code. When no row has
            // that code, the subquery yields NULL and no Student row is updated.
            string sqlStr = "update Student Set Photo = null where StudentId = (select StudentId from HighSchoolStudent where SignUpCode = @signUpCode)";

            Collection<IDataParameter> parameters = new Collection<IDataParameter>();
            IDataParameter codeParameter = DataExchangeBridge.QueryParameter;
            codeParameter.ParameterName = "@signUpCode";
            codeParameter.DbType = DbType.String;
            // A null code is sent as an empty string rather than as a null parameter.
            codeParameter.Value = signUpCode ?? string.Empty;
            parameters.Add(codeParameter);

            return DataExchangeBridge.ExecuteSql(sqlStr, System.Data.CommandType.Text, parameters);
        }

    }
}
