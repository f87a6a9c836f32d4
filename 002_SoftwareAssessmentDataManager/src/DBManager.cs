using System;
using System.Text;
using System.Data;
using System.Globalization;
using System.Data.SqlClient;
using System.IO;
using System.Collections;

namespace SoftwareAssessment.DataManager
{
    /// <summary>
    /// Provides access to the SQL Server Database.
    /// </summary>
    public class DBManager : IDisposable
    {
        #region Private Members

        /// <summary>
        /// Holds the connection string.
        /// </summary>
        private string connectionString;

        /// <summary>
        /// Holds the sql connection.
        /// </summary>
        private SqlConnection sqlConnection = null;

        /// <summary>
        /// Holds the indicator for whether the Dispose was explicitly called.
        /// </summary>
        private bool disposed = false;

        #endregion Private Members

        #region Constructor/Destructor

        /// <summary>
        /// DBManager constructor
        /// </summary>
        /// <param name="strConn"></param>
        public DBManager(string strConn)
        {
            try
            {
                this.connectionString = strConn;
                this.sqlConnection = new SqlConnection(this.connectionString);
                // Opening in the constructor makes a bad connection string or bad credentials fail
                // at construction time.
                this.OpenConnection();
            }
            catch (SqlException ex)
            {
                // SQL errors on open are rethrown as UnauthorizedAccessException. The original
                // SqlException is kept as the inner exception.
                throw new UnauthorizedAccessException("DBManager", ex);
            }
            catch (Exception)
            {
                throw ;
            }
        }

        /// <summary>
        /// Finalize the DBManager.
        /// </summary>
        ~DBManager()
        {
            // Runs with disposing false, so GC.SuppressFinalize is skipped. The connection is
            // still closed if Dispose was never called.
            this.Dispose(false);
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Dispose.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
        }

        /// <summary>
        /// Dispose.
        /// </summary>
        /// <param name="disposing"></param>
        protected virtual void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                this.CloseConnection();

                this.disposed = true;
                // If disposing equals true, remove the object from the Finalize queue.
                if (disposing)
                {
                    // Once disposed, the finalizer does not need to run again.
                    GC.SuppressFinalize(this);
                }
            }
        }

        #endregion IDisposable Members

        #region Methods

        /// <summary>
        /// Executes the query, and returns a DataSet.
        /// </summary>
        /// <param name="cmdDataAccess">SQL command to execute</param>
        /// <returns>DataSet</returns>
        public DataSet GetDataSet(SqlCommand cmdDataAccess)
        {
            SqlDataAdapter objAdapter = null;
            DataSet objGetReportDataSet = new DataSet();
            objGetReportDataSet.Locale = CultureInfo.InvariantCulture;
            try
            {
                // Reopened on every call because CloseConnection discards the connection.
                // OpenConnection then builds a new one from connectionString.
                this.OpenConnection();
                if (cmdDataAccess == null)
                {
                    throw new ArgumentNullException(string.Empty);
                }
                else
                {
                    // Associate the passed command to a connection.
                    cmdDataAccess.Connection = this.sqlConnection;
                    // Timeout in seconds: 300 allows five minutes for long report queries.
                    cmdDataAccess.CommandTimeout = 300;
                    objAdapter = new SqlDataAdapter(cmdDataAccess);
                    objAdapter.Fill(objGetReportDataSet, "DataAccess");

                    // Clears the parameters so the caller can reuse the same command with new
                    // ones. This happens only after a successful fill.
                    cmdDataAccess.Parameters.Clear();

                    this.CloseConnection();
                }
            }
            catch (SqlException)
            {
                throw;
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                // Closes the connection even when the fill throws. Closing twice does nothing
                // because of the null check.
                this.CloseConnection();
            }

            return objGetReportDataSet;
        }

        /// <summary>
        /// This method executes a query which neither returns any records nor
        /// any column values. e.g. INSERT, UPDATE, DELETE STATEMENTS.
        /// It returns the number of rows affected, but if you have a trigger defined
        /// on the update, insert or delete statements, the value returned is the total
        /// number of rows affected including the ones affected in all the triggers
        /// invoked as a result of this query execution.
        /// It converts the result to String datatype.
        /// </summary>
        /// <param name="cmdDataAccess">SQL COmmand to execute.</param>
        /// <returns>Number of Rows affected.</returns>
        public string ExecuteQuery(SqlCommand cmdDataAccess)
        {
            string strNoOfRows = string.Empty;
            try
            {

                this.OpenConnection();
                if (cmdDataAccess == null)
                {
                    throw new ArgumentNullException(strNoOfRows);
                }
                else
                {
                    // Forces Text, so any CommandType the caller set is overwritten. The command
                    // runs as raw SQL.
                    cmdDataAccess.CommandType = CommandType.Text;
                    cmdDataAccess.Connection = this.sqlConnection;
                    // Same five-minute limit as GetDataSet. The affected-row count is returned as
                    // an invariant-culture string.
                    cmdDataAccess.CommandTimeout = 300;
                    //retrieve number of rows to be returned.
                    strNoOfRows = Convert.ToString(cmdDataAccess.ExecuteNonQuery(), CultureInfo.InvariantCulture);
                }
            }
            catch (SqlException)
            {
                throw;
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                this.CloseConnection();
            }
            return strNoOfRows;
        }

        /// <summary>
        /// This methods opens the connection.
        /// </summary>
        public void OpenConnection()
        {
            if (this.sqlConnection != null)
            {
                if (this.sqlConnection.State != ConnectionState.Open)
                {
                    this.sqlConnection.Open();
                }
            }
            else
            {
                // Covers the case where CloseConnection nulled the field; a new connection is
                // created from the stored string.
                this.sqlConnection = new SqlConnection(this.connectionString);
                this.sqlConnection.Open();
            }
        }

        /// <summary>
        /// This methods closes the connection.
        /// </summary>
        public void CloseConnection()
        {
            if (this.sqlConnection != null)
            {
                if (this.sqlConnection.State != ConnectionState.Closed)
                {
                    this.sqlConnection.Close();
                }
                // Dropping the reference means the next OpenConnection always starts from a new
                // SqlConnection.
                this.sqlConnection = null;
            }
        }

        /// <summary>
        /// Creates the sp from the provided input stream.
        /// </summary>
        /// <param name="objDBManager"></param>
        /// <param name="fs"></param>
        public static void CreateStoredProc(DBManager objDBManager, Stream fs)
        {
            // One command object is reused for every batch, with only its text changed each time.
            SqlCommand placeRecord = new SqlCommand();
            ArrayList sql = null;

            // A null stream or a null manager makes the method do nothing, without an error.
            if (fs == null)
            {
                return;
            }

            if (objDBManager == null)
            {
                return;
            }

            sql = DBManager.GetSql(fs);
            // Each batch is sent separately because GO is a client-side separator, not T-SQL.
            // Statements such as CREATE PROCEDURE must be first in their batch.
            foreach (string s in sql)
            {
                // Empty batches, for example two GO lines in a row, are skipped.
                if (s.Length > 0)
                {
                    try
                    {
                        placeRecord.CommandType = CommandType.Text;
                        placeRecord.CommandText = s;
                        objDBManager.ExecuteQuery(placeRecord);
                    }
                    catch (System.Threading.ThreadAbortException)
                    {
                     }
                    catch (SqlException)
                    {
                        throw;
                    }
                    catch (Exception)
                    {
                        throw;
                    }

                }
            }
        }

        /// <summary>
        /// Parses the query stream into separate queries split on GO lines.
        /// </summary>
        /// <param name="sqlQueryStream"></param>
        private static ArrayList GetSql(Stream sqlQueryStream)
        {
            string strLine = null;
            StringBuilder sb = null;
            ArrayList arlSqlCommands = null;

            try
            {
                sb = new StringBuilder();
                arlSqlCommands = new ArrayList();

                // Creates a stream
                StreamReader sr = new StreamReader(sqlQueryStream);

                // while the stream has lines left
                while ((strLine = sr.ReadLine()) != null)
                {
                    // A GO line is recognised after trimming and upper-casing, so "go" and "  Go
                    // " also split. A line with other text next to GO does not split.
                    if (String.Compare(strLine.Trim().ToUpper(CultureInfo.CurrentCulture), "GO") == 0)
                    {
                        arlSqlCommands.Add(sb.ToString());
                        sb.Length = 0;
                    }
                    else
                    {
                        // Blank lines are dropped. Every kept line ends with "\n" so statements on
                        // separate lines do not run together.
                        if (strLine.Trim().Length > 0)
                        {
                            sb.Append(strLine + "\n");
                        }
                    }
                }
                // The last batch needs no GO line after it.
                arlSqlCommands.Add(sb.ToString());
                return arlSqlCommands;
            }
            catch (System.Threading.ThreadAbortException)
            {
                // If the thread is aborted, null is returned instead of a partial list.
                return null;
            }
            catch (SqlException)
            {
                throw;
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                arlSqlCommands = null;
                sb = null;
            }
        }

        #endregion
    }
}
