/*
 * Wraps an Enterprise Library Database so derived data-access classes can build stored-procedure
 * or SQL-text commands, attach input and output parameters, and run them. A subclass gets a
 * command from GetStoredProcCommand or GetSQLCommand, adds parameters to that same command, runs
 * one of the Execute methods, and then reads output parameter values back from the command. Every
 * call goes through the single _db chosen when the object is constructed.
 */
using System;
using System.Data.Common;
using System.Data;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace HSExamBusiness
{
    /// <summary>
    /// 数据操作基类
    /// </summary>
    public abstract class DaoBase
    {
        /// <summary>
        /// Set by a constructor and used by every helper below; the connection name alone does not
        /// change it.
        /// </summary>
        private Database _db = null;
        private string _connName = string.Empty;

        public DaoBase()
        {
            // No name is given, so this is the default database configured for Enterprise Library.
            _db = DatabaseFactory.CreateDatabase();
        }

        /// <param name="connName">数据库连接字符串的配置名称</param>
        public DaoBase(string connName)
        {
            _connName = connName;
            _db = DatabaseFactory.CreateDatabase(_connName);
        }

        protected DbCommand GetStoredProcCommand(string storedProcedureName)
        {
            DbCommand cmd = null;
            try
            {
                cmd = _db.GetStoredProcCommand(storedProcedureName);
            }
            catch
            {
                throw;
            }
            return cmd;
        }
        protected DbCommand GetSQLCommand(string queryStr)
        {
            DbCommand cmd = _db.GetSqlStringCommand(queryStr);
            return cmd;
        }

        protected void AddInParameter(DbCommand cmd, string name, DbType dbType, object value)
        {
            try
            {
                _db.AddInParameter(cmd, name, dbType, value);
            }
            catch
            {
                throw;
            }
        }

        protected void AddOutParameter(DbCommand cmd, string name, DbType dbType, int size)
        {
            try
            {
                _db.AddOutParameter(cmd, name, dbType, size);
            }
            catch
            {
                throw;
            }
        }
        protected DataSet ExecuteDataSet(DbCommand cmd)
        {
            DataSet ds = null;
            try
            {
                ds = _db.ExecuteDataSet(cmd);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return ds;
        }
        /// <summary>
        /// The reader is still open when it is returned. The caller owns it and must dispose it, as
        /// ApplicationKindDao.GetModel does with a using block.
        /// </summary>
        protected IDataReader ExecuteReader(DbCommand cmd)
        {
            IDataReader reader = null;
            try
            {
                reader = _db.ExecuteReader(cmd);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return reader;
        }
        protected int ExecuteNonQuery(DbCommand cmd)
        {
            int iRlt = 0;
            try
            {
                iRlt = _db.ExecuteNonQuery(cmd);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return iRlt;
        }

        protected object ExecuteScalar(DbCommand cmd)
        {
            object obj = null;
            try
            {
                obj = _db.ExecuteScalar(cmd);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return obj;
        }
        public string ConnName
        {
            get { return _connName; }
            // Setting this only changes the stored name. _db is not rebuilt and keeps the database
            // chosen in the constructor.
            set { _connName = value; }
        }
    }
}
