/*
 * Manages login accounts stored in AccountDetail through DataExchangeBridge. It lists and searches
 * accounts by name or id, suggests names by prefix, and changes passwords. Every read except the
 * public raw-SQL overload excludes one fixed account name, and every returned table is renamed
 * AccountDetail. The name and id searches build a parameter collection and run it through the
 * private GetAccountBySql overload.
 */
using System;
using System.Collections.ObjectModel;
using System.Data;
using Microsoft.Practices.EnterpriseLibrary.Data;
using DxbClient;
using System.Transactions;


namespace HSExamBusiness.LowerManagement
{
    public class LowerManagementHelper
    {
        public DataTable GetAllAccount()
        {
            // TOP 100 caps the list at 100 rows. There is no ORDER BY, so the database chooses
            // which 100.
            string sqlStr = "SELECT top 100 AccountId,UserName,Password,Name FROM AccountDetail WHERE Name != '河池市招生办'";
            DataTable dt = new DataTable();

            dt = DataExchangeBridge.FillDataTable(sqlStr);

            dt.TableName = "AccountDetail";

            return dt;
        }

        /// <summary>
        /// A null password is stored as an empty string. The method returns ExecuteSql's count, or
        /// 0 if it throws. Complete runs only after success, so a failure rolls the transaction
        /// back when the scope is disposed.
        /// </summary>
        public int UpdateAccountById(int accountId, string newPassword)
        {
            string sqlStr = "UPDATE AccountDetail SET Password = (@newPassword) WHERE AccountId = (@accountId)";

            Collection<IDataParameter> parameters = new Collection<IDataParameter>();
            IDataParameter passwordParameter = DataExchangeBridge.QueryParameter;
            passwordParameter.ParameterName = "@newPassword";
            passwordParameter.DbType = DbType.String;
            passwordParameter.Value = newPassword ?? string.Empty;
            parameters.Add(passwordParameter);

            IDataParameter idParameter = DataExchangeBridge.QueryParameter;
            idParameter.ParameterName = "@accountId";
            idParameter.DbType = DbType.Int32;
            idParameter.Value = accountId;
            parameters.Add(idParameter);

            int result = 0;
            using (TransactionScope ts = new TransactionScope())
            {
                try
                {
                    result = DataExchangeBridge.ExecuteSql(sqlStr, CommandType.Text, parameters);
                    ts.Complete();
                }
                catch
                {
                    return 0;
                }
            }

            return result;
        }

        public DataTable GetAccountByName(string name)
        {
            string sqlStr = "SELECT AccountId,UserName,Password,Name FROM AccountDetail WHERE Name != '河池市招生办' and Name like @name";

            Collection<IDataParameter> parameters = new Collection<IDataParameter>();
            IDataParameter nameParameter = DataExchangeBridge.QueryParameter;
            nameParameter.ParameterName = "@name";
            nameParameter.DbType = DbType.String;
            // Wraps the name for a substring match, so "li" becomes "%li%". A null name
            // concatenates to "%%", which matches every non-null Name.
            nameParameter.Value = "%" + name + "%";
            parameters.Add(nameParameter);

            return GetAccountBySql(sqlStr, parameters);
        }


        public DataTable GetAccountById(string id)
        {
            string sqlStr = "SELECT AccountId,UserName,Password,Name FROM AccountDetail WHERE Name != '河池市招生办' and AccountId = @id";

            Collection<IDataParameter> parameters = new Collection<IDataParameter>();
            IDataParameter idParameter = DataExchangeBridge.QueryParameter;
            idParameter.ParameterName = "@id";
            idParameter.DbType = DbType.String;
            // A null id is sent as DBNull. AccountId = NULL matches no row under standard NULL
            // comparison, so the table comes back empty. The id travels as a string, and the
            // database compares it with AccountId.
            idParameter.Value = (object)id ?? DBNull.Value;
            parameters.Add(idParameter);

            return GetAccountBySql(sqlStr, parameters);
        }

        /// <summary>
        /// Runs whatever SQL text it is given, with no parameters and without the fixed-name filter
        /// the other reads add.
        /// </summary>
        public DataTable GetAccountBySql(string sqlStr)
        {
            DataTable dt = new DataTable();

            dt = DataExchangeBridge.FillDataTable(sqlStr);

            dt.TableName = "AccountDetail";

            return dt;
        }

        /// <summary>
        /// Shared by the parameterised searches; it only runs the query and names the result table.
        /// </summary>
        private DataTable GetAccountBySql(string sqlStr, Collection<IDataParameter> parameters)
        {
            DataTable dt = new DataTable();

            dt = DataExchangeBridge.ExecuteDataTable(sqlStr, CommandType.Text, parameters);

            dt.TableName = "AccountDetail";

            return dt;
        }

        public string[] GetAccountNameHotSearchKeywords(string keyword, int displaycount)
        {

            // displaycount is formatted into TOP, so the rows never exceed the array allocated
            // below. The keyword is a prefix match, and results are ordered by FrameworkId.
            string sqlStr = string.Format("SELECT top {0} Name FROM AccountDetail WHERE Name != '河池市招生办' and Name like @keyword order by FrameworkId asc", displaycount);

            Collection<IDataParameter> parameters = new Collection<IDataParameter>();
            IDataParameter keywordParameter = DataExchangeBridge.QueryParameter;
            keywordParameter.ParameterName = "@keyword";
            keywordParameter.DbType = DbType.String;
            keywordParameter.Value = keyword + "%";
            parameters.Add(keywordParameter);

            DataTable dt = new DataTable();

            dt = DataExchangeBridge.ExecuteDataTable(sqlStr, CommandType.Text, parameters);

            // The array always has displaycount slots. With displaycount 5 and 3 matching names,
            // slots 3 and 4 stay null, so callers must skip nulls.
            string[] hotAccountNameKeywordsArray = new string[displaycount];

            for (int i = 0; i < dt.Rows.Count; i++)
            {
                hotAccountNameKeywordsArray[i] = dt.Rows[i]["Name"].ToString();

            }

            dt.Dispose();

            return hotAccountNameKeywordsArray;
        }

    }
}
