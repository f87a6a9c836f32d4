/*
 * Reads Excel workbooks through the ACE OLE DB provider for the add-in: it imports one column of
 * network names from the first sheet, lists sheet names, and lists the column names a query
 * returns. GetExcelSheetNames stores its connection string in Global.ExcelConnString, and
 * GetColumnNamesFromExcel reuses it, so sheet names must be fetched before column names. The
 * methods share static connection and adapter fields, which each finally block closes or disposes.
 * OLE DB errors are shown in a message box and return null, while other failures are rethrown
 * wrapped in VisioException. The class also checks the registry for Excel and launches Excel on a
 * file, waiting until it closes.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.OleDb;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using Microsoft.Win32;
using SoftwareAssessment.VisioManager;


namespace SoftwareAssessment.UtilityManager
{
    /// <summary>
    /// This is the manager class for excel functionalities used in the addin 
    /// </summary>
   public sealed class ExcelManager
   {
      #region Variables used
      private static OleDbConnection excelConnection;
      /// <summary>
      /// Holds the result of the latest ImportFromExcel call; each call with a non-null path
      /// replaces it with a new list.
      /// </summary>
      private static ArrayList arrayNetworkNames;
      private static OleDbDataAdapter excelAdapter;
      #endregion

      #region Constructor
      /// <summary>
      /// A private constructor with only static members means the class is never instantiated.
      /// </summary>
      private ExcelManager()
      {
      }
      #endregion

      #region Import From Excel
      /// <summary>
      /// Returns every value of the column whose header equals the NetworkName_Text resource, read
      /// from the first sheet, or null after showing a message.
      /// </summary>
      public static ArrayList ImportFromExcel(string excelFile)
      {
         string connectionString = null;
         DataTable recordSet = new DataTable();

          recordSet.Locale = CultureInfo.InstalledUICulture;

         bool match = false;

         try
         {
            if (null != excelFile)
            {
               arrayNetworkNames = new ArrayList();

               // Only paths ending in Global.ExcelExtension get a connection string; HDR=YES makes
               // the first row the column names and IMEX=1 reads mixed columns as text.
               if (excelFile.EndsWith(Global.ExcelExtension))
               {
                  connectionString = "Provider=Microsoft.ACE.OLEDB.12.0;Data Source=" + excelFile + ";Mode=Read;" +
                              "Extended Properties=\"HDR=YES;IMEX=1;MaxScanRows=0;Excel 12.0;\";" +
                              "Jet OLEDB:Engine Type=35;";
               }
               else
               {
                  MessageBox.Show(Global.GetResourceString("OleDBException_Text"),
                      Global.GetResourceString("MessageBoxCaption"),
                      MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                  return null;
               }

               excelConnection = new OleDbConnection(connectionString);
               excelConnection.Open();

               // Get the name of the first worksheet:
               DataTable dbSchema = excelConnection.GetOleDbSchemaTable(OleDbSchemaGuid.Tables, null);
               if (dbSchema == null)
               {
                  return null;
               }

               string[] excelSheets = new string[dbSchema.Rows.Count];
               int i = 0;

               // The loop stops after the first row, so only excelSheets[0] is filled; if the
               // schema has no rows, that index throws and the general catch wraps it.
               foreach (DataRow row in dbSchema.Rows)
               {
                  excelSheets[i] = row["TABLE_NAME"].ToString();
                  break;
               }
               string firstSheetName = excelSheets[0];

               // The adapter is given the connection string rather than excelConnection, so it
               // opens and closes its own connection.
               OleDbDataAdapter dAdapter = new OleDbDataAdapter(string.Format(CultureInfo.InvariantCulture, "Select * from [{0}]", firstSheetName), connectionString);
               dAdapter.Fill(recordSet);

               foreach (DataColumn dc in recordSet.Columns)
               {
                  // string.Compare is culture-sensitive and case-sensitive, so a header that
                  // differs only in case does not match.
                  if (0 == string.Compare(dc.ToString(), Global.GetResourceString("NetworkName_Text")))
                  {
                     foreach (DataRow dr in recordSet.Rows)
                     {
                        // Cells are stored through ToString, so an empty cell (DBNull) becomes an
                        // empty string rather than being skipped.
                        arrayNetworkNames.Add(dr[dc].ToString());
                     }
                     match = true;
                     break;
                  }

               }

               // A sheet without the expected header returns null after the BlankExcel_Text
               // warning, even when it has data.
               if (!match)
               {
                  MessageBox.Show(Global.GetResourceString("BlankExcel_Text"),
                      Global.GetResourceString("MessageBoxCaption"),
                      MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
                  return null;
               }
               return arrayNetworkNames;
            }
            else
            {
               MessageBox.Show(Global.GetResourceString("NoExcelFile_Text"),
                    Global.GetResourceString("MessageBoxCaption"),
                    MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
               return null;
            }
         }
         catch (VisioException vsexp)
         {
            // Rewrapping keeps only the inner exception, so the original VisioException's own
            // message is replaced by this one.
            throw new VisioException("Import From Excel", vsexp.InnerException);
         }
         catch (OleDbException oledbexp)
         {
                MessageBox.Show(oledbexp.Message + Global.GetResourceString("OleDBException_Text"),Global.GetResourceString("MessageBoxCaption"),
         MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1,MessageBoxOptions.ServiceNotification);
                return null;
            }
         catch (Exception ex)
         {
            throw new VisioException("Import From Excel", ex);
         }
         finally
         {
            // The field can still hold a connection from an earlier call when this call returned
            // before opening one; closing an already closed connection is harmless.
            if (excelConnection != null)
            {
               excelConnection.Close();
               excelConnection.Dispose(); //Release the connection from the excel file
            }
         }
      }
      #endregion

      #region This function is for Excel Installed method

      /// <summary>
      /// This will check for Excel installed in the machine 
      /// </summary>
      public static bool ExcelInstalled()
      {
         const string KeyPath = @"SOFTWARE\Microsoft\Office\12.0\Excel";
         // This opens the local machine's registry directly, so the remote-registry service is
         // not needed. Only the Office 12.0 Excel key is checked, so other Excel versions return
         // false.
         RegistryKey keyMachine = Registry.LocalMachine;
         RegistryKey regKey = keyMachine.OpenSubKey(KeyPath);
         if (regKey == null)
         {
            return false;
         }
         // The key is opened only to test that it exists, so it is closed at once.
         regKey.Close();
         return true;
      }
      #endregion

      #region This funciton will Open Excel File
      /// <summary>
      /// Starts Excel on the given file and returns only after that Excel process has exited.
      /// </summary>
      public static void OpenExcelFile(string fileName)
      {

         Process proc = new Process();
         RegistryKey excelRegistryKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Office\12.0\Excel\InstallRoot");
         // The executable path is the InstallRoot value named by Global.Paths joined with
         // Global.ExcelExe; when the key is missing, FileName stays unset and Start fails.
         if (excelRegistryKey != null)
            proc.StartInfo.FileName = (excelRegistryKey.GetValue(Global.Paths).ToString() + Global.ExcelExe);
         // Quoting the argument keeps a path with spaces as one argument.
         proc.StartInfo.Arguments = "\"" + fileName + "\"";
         proc.Start();

         // Polls HasExited continuously, so the calling thread stays busy until the user closes
         // Excel.
         while (false == proc.HasExited)
         { }
      }

      #endregion

      #region GetExcelSheetNames
      /// <summary>
      /// Returns every table name the provider reports for the workbook, in schema order, or null
      /// when the schema is null or an OLE DB error occurs.
      /// </summary>
      public static string[] GetExcelSheetNames(string excelFile)
      {
         DataTable dbSchema = null;
         try
         {

            string connectionString = "Provider=Microsoft.ACE.OLEDB.12.0;Data Source=" + excelFile + ";Mode=Read;" +
                        "Extended Properties=\"HDR=YES;IMEX=1;MaxScanRows=0;Excel 12.0;\";" +
                        "Jet OLEDB:Engine Type=35;";

            // Saved for GetColumnNamesFromExcel, which takes no file path of its own.
            Global.ExcelConnString = connectionString;
            excelConnection = new OleDbConnection(connectionString);
            excelConnection.Open();

            dbSchema = excelConnection.GetOleDbSchemaTable(OleDbSchemaGuid.Tables, null);
            if (dbSchema == null)
            {
               return null;
            }

            string[] excelSheets = new string[dbSchema.Rows.Count];
            int i = 0;

            // The counter advances each row, so the array's length equals the schema row count and
            // every slot is filled.
            foreach (DataRow row in dbSchema.Rows)
            {
               excelSheets[i] = row["TABLE_NAME"].ToString();
               i = i + 1;
            }
            return excelSheets;
         }
         catch (OleDbException oledbexp)
         {
                MessageBox.Show(oledbexp.Message + Global.GetResourceString("OleDBException_Text"), Global.GetResourceString("MessageBoxCaption"),
         MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, MessageBoxOptions.ServiceNotification);
                return null;
            }
         catch (VisioException vsexp)
         {
            throw new VisioException("Get Excel Sheets Name", vsexp.InnerException);
         }
         catch (Exception ex)
         {
            throw new VisioException("Get Excel Sheets Name", ex);
         }
         finally
         {
            if (excelConnection != null)
            {
               excelConnection.Close();
               excelConnection.Dispose(); //Release the connection from the excel file
            }

            if (dbSchema != null)
            {
               dbSchema.Dispose();
            }
         }
      }
      #endregion

      # region Excel Column Names

      /// <summary>
      /// Runs sqlSelect against the workbook last opened by GetExcelSheetNames and returns the
      /// result's column names in order.
      /// </summary>
      public static string[] GetColumnNamesFromExcel(string sqlSelect)
      {
         DataTable recordSet;
         try
         {
            recordSet = new DataTable();
             recordSet.Locale = CultureInfo.InvariantCulture;
            // When GetExcelSheetNames has not run, this connection string is whatever Global last
            // held, and any resulting failure is wrapped in VisioException.
            string connection = Global.ExcelConnString;
            excelAdapter = new OleDbDataAdapter(sqlSelect, connection);
            // Only the column list is used, but Fill reads every row the query returns.
            excelAdapter.Fill(recordSet);

            string[] colArray = new string[recordSet.Columns.Count];
            int i = 0;
            // With HDR=YES the names come from the sheet's header row, for example a header row
            // Name, Type gives the array {"Name", "Type"}.
            while (i < recordSet.Columns.Count)
            {
               colArray[i] = recordSet.Columns[i].ColumnName;
               i = i + 1;
            }
            return colArray;
         }
         catch (VisioException vsexep)
         {
            throw new VisioException("Get Excel Columns Name", vsexep.InnerException);
         }
         catch (Exception ex)
         {
            throw new VisioException("Get Excel Columns Name", ex);
         }
         finally
         {
            // The adapter is static and shared; disposing it here ends its use with each call.
            if (excelAdapter != null)
            {
               excelAdapter.Dispose();
            }
         }
      }
      # endregion
   }
}
