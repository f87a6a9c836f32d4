/*
 * Gathers hardware and installed-application details for networked machines through WMI and sorts
 * each machine into a server or client table. The constructor builds the WMI query strings once:
 * five machine queries and, when application data is loaded, one product query filtered by the
 * configured application names. Analyze clears both tables and, for each non-empty name in the
 * global machine list, calls GetMachineDetailsUsingWMI. That method opens a WMI scope, runs the
 * queries, classifies the machine through the XML config file and fills a row, which Analyze then
 * adds to the matching table. SoftwareAssessmentDocument must be set before Analyze runs in WMI
 * mode, because GetMachineDetailsUsingWMI reads its status window.
 */
using System;
using System.Collections;
using System.Data;
using System.Text;
using System.Xml.XPath;
using System.Xml;
using System.Management;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using SoftwareAssessment.VisioManager;
using SoftwareAssessment.DataManager;
using SoftwareAssessment.UtilityManager;

namespace SoftwareAssessment
{
    /// <summary>
    /// Retrieves information from WMI and Win32_Product.
    /// </summary>
    class Analyzer
    {
        #region Private data members
        
        /// <summary>
        /// Has only a setter. GetMachineDetailsUsingWMI dereferences it without a null check, so it
        /// must be assigned before any machine is analyzed.
        /// </summary>
        Document _softwareAssessmentDocument;
        /// <summary>
        /// Read from Global.AppDataTable once, in the constructor. When it is null, no
        /// application-type columns, product query or application matching are produced anywhere in
        /// this class.
        /// </summary>
        DataTable appData = null;

        /// <summary>
        /// Holds the five machine-level query strings in a fixed order. They are built once in the
        /// constructor and reused for every machine.
        /// </summary>
        ArrayList wmiMachQueries;
        /// <summary>
        /// Holds zero or one product query. It stays empty when appData is null.
        /// </summary>
        ArrayList wmiAppQueries;
        DataTable _ClientDetailsTable;
        DataTable _ServerDetailsTable;
        /// <summary>
        /// Cached across calls. Once a status form has been found, it keeps being used even if a
        /// later document has no status window.
        /// </summary>
        FormStatus statusDlg;
        /// <summary>
        /// Shares its schema with ClientDetailsTable, since both come from GetDataTable. A row
        /// created from one table is later added back to that same table.
        /// </summary>
        public DataTable ServerDetailsTable
        {
            get { return _ServerDetailsTable; }
            set { _ServerDetailsTable = value; }
        }
        public DataTable ClientDetailsTable
        {
            get { return _ClientDetailsTable; }
            set { _ClientDetailsTable = value; }
        }
        #endregion

        #region Properties
        /// <summary>
        /// Gets a value indicating the document that houses the analyzer.
        /// </summary>
        /// <value>Document object</value>
        internal Document SoftwareAssessmentDocument
        {
            set { _softwareAssessmentDocument = value; }
        }

        #endregion

        /// <summary>
        /// Analyzer Class Constructor
        /// </summary>
        public Analyzer()
        {
            try
            {
                appData = Global.AppDataTable;
                // Two separate tables with an identical schema. DataRow.NewRow ties a row to the
                // table that created it, so each table must own its own rows.
                ClientDetailsTable = GetDataTable();
                ServerDetailsTable = GetDataTable();

                #region Generate WMI Query

                wmiMachQueries = new ArrayList();
                wmiAppQueries = new ArrayList();
                string wmiClassMach, whereClause, wmiQueryMach;
                
                //Query for getting the IP Address of the machines
                wmiClassMach = "Win32_NetworkAdapterConfiguration";
                whereClause = "IPEnabled = True";
                // Restricted to IP-enabled adapters, so disabled or non-IP adapters contribute no
                // address.
                wmiQueryMach = WmiManager.CreateWmiQuery(wmiClassMach, whereClause, "IPAddress");
                wmiMachQueries.Add(wmiQueryMach);
                
                //Query for getting the operating system installed on the machine
                wmiClassMach = "Win32_OperatingSystem";
                whereClause = string.Empty;
                // CSDVersion holds the service pack text that later becomes the ServicePack
                // column.
                wmiQueryMach = WmiManager.CreateWmiQuery(wmiClassMach, whereClause, "Caption", "CSDVersion");
                wmiMachQueries.Add(wmiQueryMach);
                
                //Query for getting the 'Total Physical Memory' of the machine
                wmiClassMach = "Win32_ComputerSystem";
                whereClause = string.Empty;
                wmiQueryMach = WmiManager.CreateWmiQuery(wmiClassMach, whereClause, "TotalPhysicalMemory");
                wmiMachQueries.Add(wmiQueryMach);
                
                //Query for getting the processor information of the machine
                wmiClassMach = "Win32_Processor";
                whereClause = string.Empty;
                // AddressWidth from this query is later used as the operating system bit width,
                // not only as a processor attribute.
                wmiQueryMach = WmiManager.CreateWmiQuery(wmiClassMach, whereClause, "Name", "AddressWidth", "MaxClockSpeed");
                wmiMachQueries.Add(wmiQueryMach);
                
                //Query to get the free hard disk space of the machine
                wmiClassMach = "Win32_LogicalDisk ";
                whereClause = string.Empty;
                wmiQueryMach = WmiManager.CreateWmiQuery(wmiClassMach, whereClause, "DeviceID", "FreeSpace");
                wmiMachQueries.Add(wmiQueryMach);

                //Query for getting the installed application list
                StringBuilder strBuilderWhere = new StringBuilder();
                if (appData != null)
                {
                    DataView dataView = appData.DefaultView;
                    // The distinct application names keep one name configured under several types
                    // from adding duplicate LIKE terms.
                    DataTable appTable = dataView.ToTable(true, "ApplicationName");

                    foreach(DataRow row in appTable.Rows)
                    {
                        // Backslashes are escaped before quotes. Otherwise the backslash added in
                        // front of each quote would itself be doubled. Example: A'B becomes A\'B,
                        // and A\B becomes A\\B.
                        string appName = row.ItemArray[0].ToString().Replace("\\", "\\\\").Replace("'", "\\'");

                        // Each name adds a term ending in " OR  " (space, OR, two spaces). For a
                        // name X the term is Name Like '%X%' OR  .
                        strBuilderWhere.Append(String.Format(CultureInfo.InvariantCulture, "{0} Like '%{1}%' OR  ", new Object[] { "Name", appName }));
                    }

                    // Any single term is at least 19 characters long, so this check passes
                    // whenever at least one name was appended.
                    int lengthWhereClause = strBuilderWhere.Length;
                    if (lengthWhereClause >= 10)
                    {
                        // Removes the four characters " OR " that start five characters from the
                        // end, leaving one trailing space. Example: a 20-character single term,
                        // Remove(15, 4), gives Name Like '%A%' followed by a space.
                        strBuilderWhere.Remove(lengthWhereClause - 5, 4);
                    }

                    wmiClassMach = "Win32_Product";
                    // The OR chain is put in parentheses, so the vendor test applies to every name.
                    // An empty clause passes "" and the query has no filter.
                    whereClause = strBuilderWhere.Length == 0 ? "" : strBuilderWhere.Insert(0, "(").Append(") and Vendor='Microsoft Corporation'").ToString() ;
                    // Only the product Name is requested. Matching to application types happens
                    // later in GetMachineDetailsUsingWMI.
                    wmiQueryMach = WmiManager.CreateWmiQuery(wmiClassMach, whereClause, "Name");
                    wmiAppQueries.Add(wmiQueryMach);
                }
                #endregion

            }
            catch (System.Threading.ThreadAbortException)
            {
            }
            catch (VisioException ex)
            {
                throw new VisioManager.VisioException("Analyzer", ex.InnerException);
            }
            catch (Exception ex)
            {
                throw new VisioManager.VisioException("Analyzer", ex);
            }
        }

        /// <summary>
        /// Determines the Machine Type of the machine.
        /// </summary>
        /// <param name="osName">Name of Operating System.</param>
        /// <returns>Machine Type</returns>
        static string GetMachineType(string osName, string osBit)
        {
            // Stays NA when the config file is missing, fails validation, or no node matches.
            string machineType = Global.NA;
            XmlDocument xmlDoc = new XmlDocument();
            XmlNodeList xnlAllApp = null;
            
            try
            {

                

                if (File.Exists(Global.ConfigFile))
                {
                    xmlDoc.Load(Global.ConfigFile);
                    if (Global.ValidateXml(xmlDoc))
                    {
                        string appXPath = "//SoftwareAssessment//Applications//ApplicationType[@Name=\"Operating System\"]//BitType[@Name=\"{0}\"]//Application[contains(\"{1}\",@Name)]";
                        xnlAllApp = Global.ReadXmlNodes(xmlDoc, string.Format(CultureInfo.CurrentCulture, appXPath, osBit + " bit", osName));
                        // A null node list returns NA. An empty list also ends as NA, because the
                        // loop body never runs.
                        if (xnlAllApp == null)
                        {
                            return machineType;
                        }

                        foreach (XmlNode node in xnlAllApp)
                        {
                            // Only the first matching node's Type is used. The break ends the loop
                            // after one pass.
                            machineType = Global.ReadXmlAttributeValue(node, "Type");
                            break;
                        }
                    }
                }
            }
            catch (VisioException ex)
            {
                  throw new VisioManager.VisioException("Get MachineType",  ex.InnerException );
            }
            catch (Exception ex)
            {
                throw new VisioManager.VisioException( "Get MachineType", ex );
            }

            return machineType ;
        }
        /// <summary>
        /// Gets the free disk space
        /// </summary>
        /// <param name="diskName"></param>
        /// <param name="space"></param>
        /// <param name="maximumFreeSpace"></param>
        /// <returns></returns>
        static string GetFreeDiskValue(object diskName, object space, out string maximumFreeSpace)
        {
            string strReturn = Global.NA;
            // One GiB in bytes. Dividing a long by this long truncates, so 1,500,000,000 bytes
            // counts as 1 and 5,368,709,120 counts as 5.
            long conversion = 1024 * 1024 * 1024;
            double tempFreeDisk = 0;
            double maxFreeDisk = 0;
            string[] diskCollection = null;
            string[] spaceCollection = null;
            string retValue = string.Empty;
            // Assigned before any early return, so the out value is NA whenever the inputs are
            // null.
            maximumFreeSpace = strReturn;
            if (diskName == null || space == null)
            {
                return strReturn;    
            }
            try
            {
                retValue = diskName.ToString();
                
                if (retValue.IndexOf(';') >= 0)
                {
                    diskCollection = retValue.Split(';');
                    // The two splits are indexed in step below, which assumes FreeSpace lists its
                    // drives in the same order and count as DeviceID.
                    spaceCollection = space.ToString().Split(';');
                    
                }
                else
                {
                    // Single-drive path. retValue keeps the full DeviceID, and the loop below is
                    // skipped because diskCollection stays null.
                    maxFreeDisk = Convert.ToInt64(space, System.Globalization.CultureInfo.InvariantCulture) / conversion;    
                }
                

                // Get Free disk space information from all drives and compare
                if(diskCollection != null && spaceCollection != null)
                {            
                    for (int i = 0; i < diskCollection.Length; i++)
                    {
                        // Empty FreeSpace entries are skipped, so such a drive can never be
                        // chosen.
                        if (!string.IsNullOrEmpty(spaceCollection[i]))
                        {
                            // Example: with C:;D: and 10737418240;21474836480, C: is taken first
                            // as 10 while retValue still contains ';', then D: replaces it with
                            // 20. The result is D: with "20".
                            tempFreeDisk = Convert.ToInt64(spaceCollection[i], System.Globalization.CultureInfo.InvariantCulture) / conversion;

                            // The comparison is strict, so on a tie the earlier drive is kept.
                            // While retValue still holds the whole joined DeviceID string, the
                            // drive is taken even when it reports under 1 GiB.
                            if (tempFreeDisk > maxFreeDisk || retValue.IndexOf(';') >= 0)
                            {
                                maxFreeDisk = tempFreeDisk;
                                retValue = diskCollection[i].ToString();
                            }
                        }
                    }
                }
                // Formatted in the current culture. If no drive qualified in the multi-drive path,
                // this is "0" and the joined ID string is returned.
                maximumFreeSpace = maxFreeDisk.ToString(System.Globalization.CultureInfo.CurrentCulture);
                return retValue;
            }
            catch (System.Threading.ThreadAbortException)
            {
                return strReturn;
            }
            catch (VisioException ex)
            {
                throw new VisioManager.VisioException("", ex.InnerException);
            }
            catch (Exception ex)
            {
                throw new VisioManager.VisioException("Get Free Disk Value", ex);
            }
        }

        /// <summary>
        /// Given an object it remove ';' from the logical value and retrieves the first 
        /// valud from the list of values.
        /// </summary>
        /// <param name="p">Contains value(s) on WMI data.</param>
        /// <returns>First value of WMI object P</returns>
        static string GetHashValue(object p)
        {
            if (p == null)
            {
                return Global.NA;
            }      
            string hashString = string.Empty;
            Type typeOfP = p.GetType();            

            try
            {
                if (typeOfP == typeof(string[]))
                {
                    hashString = ((string[])p)[0].ToString();
                }
                else
                {
                    hashString = p.ToString();
                }

                
                //To determine the starting location of the ';'
                int index = hashString.IndexOf(';');

                // This if is just a safety net to deal with potential problems of strings being passed into this function that do not contain a ';'
                if (index < 0)
                {
                    // With no ';', the whole string is kept because the substring runs to its full
                    // length.
                    index = hashString.Length;
                }

                //Retrieve the string till the ';'                
                return hashString.Substring(0, index).TrimStart(' ');                
            }
            catch (System.Threading.ThreadAbortException)
            {
                return Global.NA;
            }
            catch (VisioException ex)
            {
                throw new VisioManager.VisioException("", ex.InnerException);
            }
            catch (Exception ex)
            {
                throw new VisioManager.VisioException("Get hash value", ex);
            }
        }

        /// <summary>
        /// Given an object it remove ';' from the logical value and retrieves the first 
        /// valud from the list of values.
        /// </summary>
        /// <param name="p">Contains value(s) on WMI data.</param>
        /// <param name="app">App on each PC.</param>
        /// <returns>First value of WMI object P</returns>
        static string GetHashValue(object p, ref string[] app)
        {

            if (p == null)
            {
                return Global.NA;
            }              

            string hashString = string.Empty;

            try
            {
                hashString = p.ToString();

                //To determine the starting location of the ';'
                int index = hashString.IndexOf(';');

                if (index >= 0)
                {
                    app = hashString.Split(';');
                }
                else
                {
                    app = new String[1];
                    app[0] = hashString;
                }

                return string.Empty;
            }
            catch (System.Threading.ThreadAbortException)
            {
                return Global.NA;
            }
            catch (VisioException ex)
            {
                throw new VisioManager.VisioException("", ex.InnerException);
            }
            catch (Exception ex)
            {
                throw new VisioManager.VisioException("Get hash value", ex);
            }
        }

        /// <summary>
        /// Returns a DataTable with the table schema for client and server machines.
        /// </summary>
        /// <returns> DataTable object</returns>
        private DataTable GetDataTable()
        {
            DataTable machineTable = null;
            try
            {
                machineTable = new DataTable();
                // The table locale follows the current culture, matching the culture used for the
                // numeric strings written into rows.
                machineTable.Locale = System.Globalization.CultureInfo.CurrentCulture;
                machineTable.Columns.Add(Global.NetworkName, Type.GetType("System.String"));
                machineTable.Columns.Add( Global.IPAddress, Type.GetType("System.String"));
                machineTable.Columns.Add(Global.MachineType, Type.GetType("System.String"));
                machineTable.Columns.Add( Global.OperatingSystem, Type.GetType("System.String"));
                machineTable.Columns.Add( Global.ServicePack, Type.GetType("System.String"));
                machineTable.Columns.Add(Global.Processor, Type.GetType("System.String"));
                machineTable.Columns.Add(Global.ProcessorType, Type.GetType("System.String"));
                machineTable.Columns.Add(Global.ProcessorSpeed, Type.GetType("System.String"));
                machineTable.Columns.Add( Global.PhysicalMemory, Type.GetType("System.String"));
                machineTable.Columns.Add( Global.FreeDisk, Type.GetType("System.String"));
                machineTable.Columns.Add(Global.FreeDiskSpace, Type.GetType("System.String"));
                // Adds one column per distinct application type, defaulting to NA. Rows from
                // NewRow therefore start with NA there, which the append logic in
                // GetMachineDetailsUsingWMI relies on.
                if (appData != null)
                {
                    DataView dataView = appData.DefaultView;
                    DataTable appTable = dataView.ToTable(true, "ApplicationType");

                    foreach (DataRow typeRow in appTable.Rows)
                    {
                        machineTable.Columns.Add(typeRow.ItemArray[0].ToString(), Type.GetType("System.String"));
                        machineTable.Columns[typeRow.ItemArray[0].ToString()].DefaultValue = Global.NA;
                    }
                }
            }
            catch (System.Threading.ThreadAbortException)
            {
            }
            catch (VisioException ex)
            {
                throw new VisioManager.VisioException("Get Data Table", ex.InnerException);
            }
            catch (Exception ex)
            {
                throw new VisioManager.VisioException("Get Data Table", ex);
            }
            return machineTable;
        }


        /// <summary>
        /// Sorts the list of client/server machines into two separate datatables and
        /// returns a hash table containing client and server machines.
        /// </summary>
        /// <returns> HashTable object</returns>
        public Hashtable Analyze()
        {
            // The global machine list is read once per call. A null or empty list is treated the
            // same way.
            ArrayList tempMachineList = Global.ArrayNetworkNames;
            Hashtable nameTable = new Hashtable();
            DataRow machinerow = null;

            try
            {
                if (ClientDetailsTable == null) ClientDetailsTable = GetDataTable();
                if (ServerDetailsTable == null) ServerDetailsTable = GetDataTable();
                // Clear empties the same DataTable objects that earlier calls placed in their
                // returned Hashtables, so results from an earlier run are emptied too.
                ClientDetailsTable.Clear();
                ServerDetailsTable.Clear();
                // In any other data option, no machine is queried and the Hashtable holds two
                // empty tables. In WMI mode an empty machine list returns null instead.
                if (Global.DTOption == Global.DataOption.UseWMI)
                {
                    if (tempMachineList == null || tempMachineList.Count == 0)
                    {
                        return null;
                    }

                    foreach (string machine in tempMachineList)
                    {
                        if (!string.IsNullOrEmpty( machine ) )
                        {                            
                            machinerow = GetMachineDetailsUsingWMI(machine);
                            // Case-insensitive comparison, the same one that chose the table
                            // the row was created from in GetMachineDetailsUsingWMI.
                            if (string.Compare(machinerow[Global.MachineType].ToString(), Global.ServerMasterName, true, CultureInfo.InvariantCulture) == 0)
                                ServerDetailsTable.Rows.Add(machinerow);
                            else
                                ClientDetailsTable.Rows.Add(machinerow);
                        }
                    }
                }
                // Keys are the server and client master names, and the values are references to
                // the two member tables.
                nameTable.Add(Global.ServerMasterName, ServerDetailsTable);
                nameTable.Add(Global.ClientMasterName, ClientDetailsTable);
                return nameTable;
            }
            catch (System.Threading.ThreadAbortException)
            {
                // A thread abort during analysis returns null, the same value callers see for an
                // empty machine list.
                return null;
            }
            catch (VisioException ex)
            {
                throw new VisioManager.VisioException("Analyze", ex.InnerException);
            }
            catch (Exception ex)
            {
                throw new VisioManager.VisioException("Analyze", ex);
            }
        }

        /// <summary>
        /// Gets all the collected information of a machine using WMI and returns a DataRow object.
        /// </summary>
        /// <param name="machineName">Network name of the machine</param>
        /// <returns> DataRow object</returns>
        public DataRow GetMachineDetailsUsingWMI  ( string machineName )
        {
            // One MiB. Multiplied by 1024 below, it divides bytes into GiB. Example: 8,589,934,592
            // bytes becomes 8.00, and 4,294,967,295 becomes 4.00 after rounding to two places.
            long conversionValue = 1024 * 1024; // For memory retrieved in bytes
            string maximumFreeSpace = string.Empty;
            double physicalMemory = 0;
            bool windowsAuthentication = Global.WindowsAuthentication;
            string na = Global.NA;
            Hashtable windowsmgmtData = new Hashtable();
            DataRow dataRow;
            ManagementScope scope = null;
            string responseStatusText = string.Empty;

            try
            {
                // An empty name returns null without touching the status window or WMI.
                if (string.IsNullOrEmpty( machineName ))
                {
                    return null;
                }

                

                // Throws if SoftwareAssessmentDocument was never set. The exception is wrapped by
                // the handlers below.
                if (_softwareAssessmentDocument.StatusWindow != null)
                {
                    statusDlg = (FormStatus)_softwareAssessmentDocument.StatusWindow.FormToShow;
                }

                if (statusDlg != null)
                {
                    // An empty status line is written first, then the per-machine start message.
                    statusDlg.UpdateStatus(string.Empty);
                    statusDlg.UpdateStatus(string.Format(CultureInfo.InvariantCulture, Global.GetResourceString("StatusAnalyzeMachineStart"), machineName));
                }

                windowsmgmtData.Clear();

                //Gets the WMI Scope Object
                if (windowsAuthentication)
                {
                    // With Windows authentication, the scope uses the current credentials.
                    // Otherwise the stored user name and password are passed. On failure,
                    // responseStatusText receives the reason and the scope is null.
                    scope = WmiManager.GetWmiScope(machineName, ref responseStatusText);
                }
                else
                {
                    scope = WmiManager.GetWmiScope(machineName, Global.UserName, Global.Password, ref responseStatusText);
                }
                
                if (scope != null)
                {                    
                    // All five machine queries are merged into one table keyed by property name,
                    // so "Name" here is the processor name.
                    windowsmgmtData = WmiManager.GetHostData(scope, wmiMachQueries);

                    // Trademark marks and commas are stripped before the caption is stored and
                    // matched against the config's Application names.
                    string osCaption =  windowsmgmtData.Contains("Caption")? GetHashValue(windowsmgmtData["Caption"]).Replace("(R)", "").Replace("®", "").Replace(",", "") : na;
                    // The processor address width serves as the OS bit width, for example "64",
                    // which GetMachineType turns into "64 bit".
                    string osBit = windowsmgmtData.Contains("AddressWidth") ? GetHashValue(windowsmgmtData["AddressWidth"]) : na;
                    string machineType = GetMachineType( osCaption, osBit); // Server Or Client
                    
                    // The row comes from the table its machine type selects. Analyze repeats this
                    // case-insensitive comparison, so the row is added back to that same table.
                    if (string.Compare(machineType, Global.ServerMasterName, true, CultureInfo.InvariantCulture) == 0)
                    {
                        dataRow = ServerDetailsTable.NewRow();
                    }
                    else
                    {
                        dataRow = ClientDetailsTable.NewRow();
                    }

                    dataRow[Global.NetworkName] = machineName;
                    dataRow[Global.IPAddress] = windowsmgmtData.Contains("IPAddress") ? GetHashValue( windowsmgmtData["IPAddress"]) : na;
                    dataRow[Global.OperatingSystem] = osCaption;
                    // Removes the words "Service Pack", so "Service Pack 2" becomes "2". An NA
                    // value stays NA.
                    dataRow[Global.ServicePack] = Regex.Replace( windowsmgmtData.Contains("CSDVersion") ? GetHashValue(windowsmgmtData["CSDVersion"]) : na, "Service Pack", "").Trim();

                    // Memory
                    physicalMemory = windowsmgmtData.Contains("TotalPhysicalMemory") ? Math.Round(Convert.ToDouble(GetHashValue(windowsmgmtData["TotalPhysicalMemory"]), CultureInfo.InvariantCulture) / (conversionValue * 1024), 2) : 0;
                    // Zero memory, including a missing property, is stored as NA rather than "0".
                    dataRow[Global.PhysicalMemory] = physicalMemory != 0 ? physicalMemory.ToString(CultureInfo.CurrentCulture) : na;

                    // Processor
                    dataRow[Global.Processor] = windowsmgmtData.Contains("Name") ? GetHashValue(windowsmgmtData["Name"]) : na;
                    dataRow[Global.ProcessorSpeed] = windowsmgmtData.Contains("MaxClockSpeed") ? GetHashValue(windowsmgmtData["MaxClockSpeed"]) : na;

                    // ProcessorType holds the bit width, not a processor name.
                    dataRow[Global.ProcessorType] = osBit;
                    dataRow[Global.MachineType] = machineType;

                    // Free Disk
                    dataRow[Global.FreeDisk] = windowsmgmtData.Contains("DeviceID") ? GetFreeDiskValue(windowsmgmtData["DeviceID"], windowsmgmtData["FreeSpace"], out maximumFreeSpace ) : na;
                    dataRow[Global.FreeDiskSpace] = maximumFreeSpace;                    

                    windowsmgmtData.Clear();

                    // Follow similar steps as above for the required WMI values
                    if (appData != null)
                    {
                        // Replaces the machine results. "Name" now refers to installed product
                        // names from the product query, not the processor.
                        windowsmgmtData = WmiManager.GetHostData(scope, wmiAppQueries);

                        String[] apps = null;
                        // When no products were returned, appsString is NA and apps stays null.
                        // The loop below is guarded by that NA test.
                        string appsString = windowsmgmtData.Contains("Name") ? GetHashValue(windowsmgmtData["Name"], ref apps) : na;

                        // Table has unique row on app type and app name to find the apps installed in the machine from the hash table retrieved from WMI
                        DataView dataView = appData.DefaultView;
                        // One row per distinct name and type pair, so every configured name is
                        // checked against every installed product.
                        DataTable appTable = dataView.ToTable(true, "ApplicationName", "ApplicationType");                        
                        foreach (DataRow fieldRow in appTable.Rows)
                        {
                            string appName = fieldRow.ItemArray[0].ToString();
                            string appType = fieldRow.ItemArray[1].ToString();

                            if (appsString != na)
                            {
                                foreach (string app in apps)
                                {
                                    // A case-sensitive substring test: a configured name matches
                                    // any product whose name contains it. A product matching
                                    // several configured names of one type is appended once per
                                    // match.
                                    if (app.Contains(appName))                                    
                                    {
                                        // The first match replaces the NA default, and later
                                        // matches are appended with ';'. Example: "A" then "B"
                                        // gives "A;B".
                                        if (dataRow[appType].ToString() != na) dataRow[appType] = dataRow[appType].ToString() + ";" + app; else dataRow[appType] = app;
                                    }
                                }
                            }
                        }
                    }
                    if (statusDlg != null)
                    {
                        statusDlg.UpdateStatus( string.Format(CultureInfo.InvariantCulture, Global.GetResourceString("StatusAnalyzeMachineComplete"), machineName));
                    }

                    return dataRow;
                }
                else
                {

                    // An unreachable machine gets an all-NA row from the client table. Analyze's
                    // comparison of NA against the server name then adds it to the client table.
                    dataRow = ClientDetailsTable.NewRow();
                    dataRow[Global.NetworkName] = machineName;
                    dataRow[Global.IPAddress] = na ;
                    dataRow[Global.OperatingSystem] = na;
                    dataRow[Global.MachineType] = na;
                    dataRow[Global.ServicePack] = na;
                    dataRow[Global.PhysicalMemory] = na;
                    dataRow[Global.Processor] = na;
                    dataRow[Global.ProcessorSpeed] = na;
                    dataRow[Global.ProcessorType] = na;
                    dataRow[Global.FreeDisk] = na;
                    dataRow[Global.FreeDiskSpace] = na;
                    if (appData != null)
                    {
                        DataView dataView = appData.DefaultView;
                        DataTable appTable = dataView.ToTable(true, "ApplicationType");
                        foreach (DataRow typeRow in appTable.Rows)
                        {
                            dataRow[typeRow.ItemArray[0].ToString()] = na;
                        }
                    }
                    // Keeps the text up to and including the first '.', so "Access denied. More"
                    // becomes "Access denied.". With no '.', IndexOf returns -1, Remove(0) runs
                    // and the text becomes empty.
                    responseStatusText = responseStatusText.Remove(responseStatusText.IndexOf('.') + 1);
                    if (statusDlg != null)
                    {
                        statusDlg.UpdateStatus(string.Format(CultureInfo.InvariantCulture, Global.GetResourceString("StatusAnalyzeMachineFail"), machineName, responseStatusText));
                    }
                    
                    return dataRow;
                }
            }
            catch (System.Threading.ThreadAbortException)
            {
                // A thread abort returns null to Analyze rather than a row.
                return null;
            }
            catch (VisioException ex)
            {
                throw new VisioManager.VisioException("Get machine detailes using WMI", ex.InnerException);
            }
            catch (Exception ex)
            {
                throw new VisioManager.VisioException("Get machine detailes using WMI", ex);
            }
        }        
    }
}
