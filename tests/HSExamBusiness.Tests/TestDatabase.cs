using System.Data;
using System.IO;
using DxbClient;
using Microsoft.Data.Sqlite;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace HSExamBusiness.Tests
{
    /// <summary>
    /// Each test starts on a fresh database built from db/HSExam.sql through DataExchangeBridge.
    /// </summary>
    public abstract class TestDatabase
    {
        /// <summary>
        /// Clearing the pools releases open handles so the file can be deleted. Deleting the -wal
        /// and -shm files keeps old journal pages from being replayed into the new database. Tests
        /// share one file, hence parallelization is disabled.
        /// </summary>
        protected TestDatabase()
        {
            SqliteConnection.ClearAllPools();
            foreach (string file in new[] { "hsexam-tests.db", "hsexam-tests.db-wal", "hsexam-tests.db-shm" })
            {
                File.Delete(file);
            }
            DataExchangeBridge.ExecuteSql(File.ReadAllText("HSExam.sql"));
        }

        /// <summary>
        /// Runs the test's own rows (T-SQL) on the default connection.
        /// </summary>
        protected static void Sql(string sql)
        {
            DataExchangeBridge.ExecuteSql(sql);
        }

        /// <summary>
        /// The only row of a table.
        /// </summary>
        protected static DataRow Single(DataTable table)
        {
            // Fails with the actual row count before indexing row 0.
            Assert.Single(table.Rows);
            return table.Rows[0];
        }
    }
}
