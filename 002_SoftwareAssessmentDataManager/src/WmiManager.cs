using System;
using System.Text;
using System.Data.SqlClient;
using System.Collections;
using System.Management;
using System.Globalization;
using SoftwareAssessment;
using System.Threading;
using System.Runtime.CompilerServices;

namespace SoftwareAssessment.DataManager
{
    /// <summary>
    ///  Manager class for handling WMI queries.
    /// </summary>
    public sealed class WmiManager
    {
        /// <summary>
        /// Matched case-insensitively as another name for the local machine, but only by the
        /// overload that takes credentials.
        /// </summary>
        private const string LocalHost = "LocalHost";

       #region Constructor

        /// <summary>
        /// Private because every member is static and the class is never instantiated.
        /// </summary>
        private WmiManager()
        {
        }

        #endregion

        #region WMI Methods

        /// <summary>
        /// Gets a WMI scope connected to the given server.
        /// </summary>
        /// <param name="serverName">The server to connect to.</param>
        /// <param name="errMsg">Error while connecting to the server.</param>
        /// <returns></returns>
        public static ManagementScope GetWmiScope(string serverName, ref string errMsg)
        {
            ConnectionOptions wmiConOpts = new ConnectionOptions();
            ManagementScope scope;

            // do not impersonate if connecting to the same computer
            if (string.Compare(serverName,
                    System.Environment.MachineName, true, CultureInfo.CurrentCulture) == 0)
                scope = new ManagementScope("\\ROOT\\CIMV2", wmiConOpts);
            else
            {
                // A remote machine is addressed as \\server\root\cimv2. The local machine uses the
                // path without a server part.
                scope = new ManagementScope("\\\\" + serverName + "\\root\\cimv2", wmiConOpts);
                // A remote WMI call needs Impersonate so that it runs under the caller's identity
                // on the target machine.
                scope.Options.Impersonation = ImpersonationLevel.Impersonate;
            }
            try
            {
                // errors getting thrown from next statement are the once which we wish to hadle now              
                scope.Connect();
                return scope;
            }
            catch (System.Management.ManagementException msge)
            {
                // On a connect failure the method returns null and puts the reason in errMsg.
                // Callers must check for null before using the scope.
                errMsg = msge.Message;
                return null;
            }
            catch (System.Runtime.InteropServices.COMException coms)
            {
                errMsg = coms.Message;
                return null;
            }
            catch (System.UnauthorizedAccessException ae)
            {
                errMsg = ae.Message;
                return null;
            }
        }

        /// <summary>
        /// Gets a WMI scope connected to the given server and 
        /// impersonated using the user UserName and Password
        /// </summary>
        /// <param name="serverName">The server to connect to.</param>
        /// <param name="userName">UserName to impersonate with.</param>
        /// <param name="password">Password to impersonate with.</param>
        /// <param name="errMsg">Error while connecting to the server.</param>
        /// <returns></returns>
        public static ManagementScope GetWmiScope(string serverName, string userName,
            string password, ref string errMsg)
        {
            ConnectionOptions wmiConOpts = new ConnectionOptions();
            // Cleared first, so an empty errMsg together with a non-null scope means the
            // connection succeeded.
            errMsg = string.Empty;
            ManagementScope scope;

            // do not impersonate if connecting to the same/local computer
            if (string.Compare(serverName,
                Environment.MachineName, true, CultureInfo.CurrentCulture) == 0
                ||
                string.Compare(serverName,
                LocalHost, true, CultureInfo.CurrentCulture) == 0)
                scope = new ManagementScope("\\ROOT\\CIMV2", wmiConOpts);
            else
            {
                // Credentials are set only for remote machines, because WMI rejects a user name
                // and password on a local connection.
                wmiConOpts.Username = userName;
                wmiConOpts.Password = password;
                wmiConOpts.Impersonation = ImpersonationLevel.Impersonate;
                wmiConOpts.Authentication = AuthenticationLevel.Default;
                // EnablePrivileges lets queries that need user privileges run under the given
                // account.
                wmiConOpts.EnablePrivileges = true;
                scope = new ManagementScope("\\\\" + serverName + "\\root\\cimv2", wmiConOpts);
            }
            try
            {
                // errors getting thrown from next statement are the once which we wish to hadle now              
                scope.Connect();
                return scope;
            }
            catch (System.Management.ManagementException msge)
            {
                errMsg = msge.Message;
                return null;
            }
            catch (System.Runtime.InteropServices.COMException coms)
            {
                errMsg = coms.Message;
                return null;
            }
            catch (System.UnauthorizedAccessException ae)
            {
                errMsg = ae.Message;
                return null;
            }
        }

        /// <summary> 
        /// Creates the WMI query using the class name, condition and columns.
        /// </summary>
        /// <param name="className">Name of the WMI class.</param>
        /// <param name="condition">Condition on which the WMI query should filter.</param>
        /// <param name="columns">Columns to be included in the query.</param>
        /// <returns></returns>
        public static string CreateWmiQuery(string className, string condition, params string[] columns)
        {
            StringBuilder query = new StringBuilder();

            query.Append("Select ");

            if (columns != null)
            {
                foreach (string column in columns)
                {
                    query.Append(column);
                    query.Append(" , ");
                }
                int i = query.Length;
                // Trims the trailing " , " left by the loop. For "Name","Size" the text "Select
                // Name , Size , " becomes "Select Name , Size " before " from" is added.
                query.Remove(i - 3, 2);
            }

            query.Append(" from ");
            query.Append(className);

            // A null or empty condition produces a query with no where clause.
            if (!string.IsNullOrEmpty(condition))
            {
                query.Append(" where ");
                query.Append(condition);
            }

            return query.ToString();
        }

        private static Hashtable serverTableWMI;
        private static ManagementScope scopeWMI;

        /// <summary>
        /// Gets a Hastable of data which hold columns name as keys
        /// and column value as value for which the connection was made
        /// while creating the scope.
        /// </summary>
        /// <param name="scope">The scope in which to execute the query.</param>
        /// <param name="wmiQueries">Queries to be executed to get the values.</param>
        /// <returns></returns>
        // One call at a time, because its worker threads share the static table and scope below.
        [MethodImpl(MethodImplOptions.Synchronized)]
        public static Hashtable GetHostData(ManagementScope scope, ArrayList wmiQueries)
        {
            //For all the queries that need to be executed
            //a new thread is created any query
            serverTableWMI = new Hashtable();

            // A null query list gives back an empty table instead of failing.
            if (wmiQueries == null)
                return serverTableWMI;
            
            // The worker threads read the scope from this static field because Thread.Start passes
            // only one argument, the query.
            scopeWMI = scope;
            int i = 0;
            // One thread per query, so all the queries run against the same scope in parallel.
            Thread[] threads = new Thread[wmiQueries.Count];

            foreach (string query in wmiQueries)
            {
                threads[i] = new Thread(GetData);
                threads[i].Start(query);
                i++;
            }

            // Waits for every thread, so the table is complete before it is returned.
            for (int j = 0; j < i; j++)
                threads[j].Join();

            return serverTableWMI;
        }

        /// <summary>
        /// Thread enabled function which gets the query from the
        /// query object and adds new rows to serverTableWMI hashtable.
        /// </summary>
        /// <param name="query"></param>
        private static void GetData(object query)
        {
            // Any failure in one query is swallowed. That query adds nothing, and the results from
            // the other queries are still returned.
            try
            {
                ManagementObjectSearcher searcher =
                        new ManagementObjectSearcher(scopeWMI,
                                         new ObjectQuery(query.ToString()));
                ManagementObjectCollection queryCollection = searcher.Get();

                foreach (ManagementObject m in queryCollection)
                {
                    foreach (PropertyData pd in m.Properties)
                    {
                        // Several threads write to the same Hashtable, so each check-then-update
                        // must be atomic.
                        lock (serverTableWMI)
                        {
                            // The first value for a property is stored as is. Later values with
                            // the same name, from other rows or other queries, are appended with
                            // ";". For example, two disks give Size "100;200". A null value adds
                            // an empty piece.
                            if (!serverTableWMI.Contains(pd.Name))
                                serverTableWMI.Add(pd.Name, pd.Value);
                            else
                                serverTableWMI[pd.Name] =  serverTableWMI[pd.Name]
                                                         + ";"+ pd.Value;
                        }
                    }
                    m.Dispose();
                }
                queryCollection.Dispose();
                searcher.Dispose();

            }
            catch
            {
            }
        }
        
        #endregion
    }
}
