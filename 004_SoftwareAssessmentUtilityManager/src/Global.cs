using System;
using System.IO;
using System.Data;
using System.Reflection;
using System.Xml;
using System.Collections;
using System.Resources;
using System.Windows.Forms;
using System.Globalization;
using SoftwareAssessment.VisioManager;

namespace SoftwareAssessment.UtilityManager
{
    /// <summary>
    /// This is a static global class provides some constant and prop values.
    /// </summary>
    public sealed class Global
    {	
		/// <summary>
		/// Space for internal component.
		/// </summary>
		static readonly ResourceManager resourceMgr = new ResourceManager(
			"SoftwareAssessment.UtilityManager.GlobalResource",Assembly.GetExecutingAssembly());

		//Variables
		private static string _NA = GetResourceString("NA");

		//Constant
		public const MessageBoxOptions MsgBoxOption = MessageBoxOptions.ServiceNotification;

		public const string HtmlNetworkName = "NetworkName";
		public const string HtmlIPAddress = "IPAddress";
		public const string HtmlOperatingSystem = "OperatingSystem";
		public const string HtmlProcessor = "Processor";
		public const string HtmlProcessorType = "ProcessorType";
		public const string HtmlProcessorSpeed = "ProcessorSpeed";
		public const string HtmlPhysicalMemory = "PhysicalMemory";
		public const string HtmlFreeSpace = "FreeSpace";

		//Find By dialogue constant
		public const string FindByUpgradeDG = "FindByUpgradeDG";

		public const string FindByCriteriaName = "FindByCriteria";

		//Shape prop for find
		public const string NetworkNameProp = "Prop.NetworkName";
		/// <summary>
		/// These are shape cell references written as section.row. The row names carry the units of
		/// their values: MHz, bit, MB and GB.
		/// </summary>
		public const string IPAddressProp = "Prop.IPAddress";
		public const string OperatingSystemProp = "Prop.OperatingSystem";
		public const string ProcessorProp = "Prop._VisDM_Processor";
		public const string ProcessorSpeedProp = "Prop._VisDM_Processor_Speedin_MHz";
		public const string ProcessorBitProp = "Prop._VisDM_Processor_Typein_bit";
		public const string MemoryProp = "Prop._VisDM_Physical_Memoryin_MB";
		public const string FreeSpaceProp = "Prop._VisDM_Free_Disk_Spacein_GB";
        public const string HardDriveSizeProp = "Prop.HardDriveSize";

		/// <summary>
		/// This is the bare row name. The next two name the same row with its User section prefix
		/// and, for the value cell, with .Value appended, so a rename has to be made in all three.
		/// </summary>
		public const string IsSAShapeConfigured = "IsSAShapeConfigured";
		public const string IsUserSAShapeConfigured = "User.IsSAShapeConfigured";

		public const string IsUserSAShapeConfiguredValue = "User.IsSAShapeConfigured.Value";

		public const string FindByStatusName = "FindByStatus";
		public const string FindByStatusProp = "User.FindByStatus";
		public const string FindByCriteriaProp = "User.FindByCriteria";

		public const string ConvertStringToFormulaName = "ConvertStringToFormula";

		public const string ApplicationId = "SoftwareAssessmentAddin";

		public const string ActionImportData = "ImportData";
		public const string ActionFindUpgradeWindow = "FindUpgradeWindow";
		public const string ActionStatusWindow= "StatusWindow";
		public const string ActionReportWindow = "ReportWindow";
		public const string ActionHelp = "Help";

		public const string Paths = "Path";
	    public const string ExcelExe = "EXCEL.EXE";

		//Form names
		public const string FormSelectSource = "FormSelectSource";
		public const string FormCredentials = "FormCredentials";
		public const string FormOpsManager = "FormOpsManager";

		//Excel sheet names
		public const string SheetServerSelect = "Server Details";
		public const string SheetClientSelect = "Client Details";

		//WMI field names
		public const string WmiServerFieldIPAddress = "IPAddress";
		public const string WmiServerFieldOperatingSystem = "Caption";
		public const string WmiServerFieldVersion = "CSDVersion";
		public const string WmiServerFieldAddressWidth = "AddressWidth";
		public const string WmiServerFieldTotalMemory = "TotalPhysicalMemory";
		public const string WmiServerFieldMaxClockSpeed = "MaxClockSpeed";
		public const string WmiServerFieldProcessor = "Name";
		public const string WmiServerFieldDeviceId = "DeviceID";
		public const string WmiServerFieldFreeSpace = "FreeSpace";
		public const string WmiServerFieldProcessorName = "Name";
		public const string WmiServerFieldApplicationName = "Name";

		//Menu states
		public const string MenuStateSetStatus = "SetStatusWindow";
		public const string MenuStateResetStatus = "ResetStatusWindow";
		public const string MenuStateToggleStatus = "ToggleStatus";
		public const string MenuStateSetReport = "SetReportWindow";
		public const string MenuStateResetReport = "ResetReportWindow";
		public const string MenuStateToggleReport = "ToggleReport";
		public const string MenuStateSetFind = "SetFindWindow";
		public const string MenuStateResetFind = "ResetFindWindow";
		public const string MenuStateToggleFind = "ToggleFind";

		/// <summary>
		/// These paths are fixed when Global is first initialized. The readonly ones cannot change
		/// afterwards, while HtmlReportTemplate and SoftwareAssessmentTemplate can be overridden
		/// through their setters.
		/// </summary>
		public static readonly string ImageArrow = AppPath() + @"Images\arrow.gif";
		public static readonly string ImageDisabledArrow = AppPath() + @"Images\arrow_disabled.gif";
		public static readonly string ImageMeetsRecommended = AppPath() + @"Images\Recommended.jpg";
		public static readonly string ImageMeetsMinimum = AppPath() + @"Images\Minimum.jpg";
		public static readonly string ImageMeetsBelowMinimum = AppPath() + @"Images\BelowMinimum.jpg";
		public static readonly string ImageOnReportHeader = AppPath() + @"Images\Upgrade.jpg";
		private static string _HtmlReportTemplate = AppPath() + @"Template\ReportTemplate.htm";
		/// <summary>
		/// This is the DocTemplateProp name with the User section prefix, and the two must change
		/// together.
		/// </summary>
		private static string _DocTemplateUserProp = "User.IsSoftwareAssessment";
		private static string _SoftwareAssessmentStencil = "Software Assessment.vss";
		private static string _SoftwareAssessmentTemplate = AppPath() + @"Template\Software Assessment.vst";
		private static string _DefaultToolBar = AppPath() + @"Template\DefaultToolbar.vsu";
		private static string _ConfigFile = AppPath() + @"XSD\Config.xml";
		
		//Prop
		private static string _DocTemplateProp = "IsSoftwareAssessment";
		private static string _MeetsRecommendedRequirements = "MeetsRecommendedRequirements";
		private static string _MeetsMinimumRequirements = "MeetsMinimumRequirements";
		private static string _MeetsBelowMinRequirements = "MeetsBelowMinRequirements";
		private static string _MeetsRecommendedRequirementsText = "MeetsRecommendedRequirementsText";
		private static string _MeetsMinimumRequirementsText = "MeetsMinimumRequirementsText";
		private static string _MeetsBelowMinRequirementsText = "MeetsBelowMinRequirementsText";
		/// <summary>
		/// These are the same row name with and without the User section prefix, and they must
		/// change together.
		/// </summary>
		private static string _SoftwareAssessmentApplication = "SA_Application";
		private static string _UserSoftwareAssessmentApplication = "User.SA_Application";

		//DataTable
		private static DataTable appDataTable = null;
       
		//Space for form return
		public enum DataOption 
		{
			Wmi,
			OperationsManager,
			None = Wmi, UseWMI = Wmi
		};

		public enum InputDataOption 
		{
			/// <summary>
			/// IPOption starts at Excel, not at the first member.
			/// </summary>
			Template,
			Excel,
			ImportExcel,
			WmiQueryServices, QueryBase, ExistingExcelFile = WmiQueryServices, InputData = QueryBase, ExistingVisioFile = Excel
		};

		//static variables for dialogue result

		private static bool _windowsAuthentication = true;
		/// <summary>
		/// By default WMI is the data source and Windows authentication is on.
		/// </summary>
		private static DataOption _dtOption = DataOption.Wmi;

		/// <summary>
		/// Empty names make both connection-string getters return an empty string until they are
		/// set.
		/// </summary>
		private static string _ServerName = "";
		private static string _ReportServerName = "";
		private static string _OpsDBName = "";
		private static string _OpsReportingDBName = "";
		private static bool _internalDocOpen = false ;
		/// <summary>
		/// These stay null until set, as do the sheet names, network names, queries and XML strings
		/// below, so readers must expect null before any import.
		/// </summary>
		private static string _excelFileName = null;
		private static string[] _excelSheetsName;
		private static string _userName = null;
		private static string _password = null;
		private static bool _userCredentials = false;
 
		//Strings for tables
		private static string _NetworkName = GetResourceString("ServerTableNetworkName");
		private static string _IPAddress = GetResourceString("ServerTableIPAddress");
		private static string _MachineType = GetResourceString("ServerTableMachineType");
		private static string _OperatingSystem = GetResourceString("ServerTableOperatingSystem");
		private static string _ServicePack = GetResourceString("ServerTableServicePack");
		private static string _Processor = GetResourceString("ServerTableProcessor");
		private static string _ProcessorType = GetResourceString("ServerTableProcessorType");
		private static string _PhysicalMemory = GetResourceString("ServerTablePhysicalMemory");
		private static string _ProcessorSpeed = GetResourceString("ServerTableProcessorSpeed");
		private static string _FreeDisk = GetResourceString("ServerTableFreeDisk");
		private static string _FreeDiskSpace = GetResourceString("ServerTableFreeDiskSpace");
		private static string _SqlServer = GetResourceString("ServerTableSqlServer");
		private static string _MicrosoftOffice = GetResourceString("ServerTableOffice");
		
		private static string _Import = GetResourceString("MenuItemImportData");
		private static string _FindBy = GetResourceString("MenuItemFindUpgradeWindow");
		private static string _StatusWindow = GetResourceString("MenuItemStatusWindow");
		private static string _ReportWindow = GetResourceString("MenuItemReportWindow");
		private static string _Help = GetResourceString("MenuItemHelp");
		//Data tables
		private static string _ServerDataRecordSetName = GetResourceString("DiagramGeneration_ServerDetails");
		private static string _ClientDataRecordSetName = GetResourceString("DiagramGeneration_ClientDetails");
		public static readonly string ServerMasterName = GetResourceString("DiagramGeneration_Server");
		public static readonly string ClientMasterName = GetResourceString("DiagramGeneration_Client");
		public static readonly string EthernetMasterName = GetResourceString("DiagramGeneration_Ethernet");
		public static readonly string ServerDataRecordSetName = GetResourceString("DiagramGeneration_ServerDetails");
		public static readonly string ClientDataRecordSetName = GetResourceString("DiagramGeneration_ClientDetails");
		private static string _ServerFieldName = GetResourceString("SoftwareAssessmentMachineType");
		public static readonly string SampleExcel = AppPath() + @"Template\SoftwareAssessmentExcelTemplate.xlsx";
		public static readonly string SampleExcelTemplate = AppPath() + @"Template\ImportFromExcelTemplate.xlsx";

		public static readonly string ExcelExtension = GetResourceString("xlsx_Text");

		private static InputDataOption _ipOption = InputDataOption.Excel;

		public enum ThreadStop {Abort, Cancel, Complete, DiagramGenerationEnded = Complete, ThereWereExceptions};

		public enum Score {MeetsRecommended = 1, MeetsMinimum, MeetsBelowMinimum};

		//ArrayList for WMI... Space to get Network Names
		private static ArrayList _arrayNetworkNames = null;

		//Query to execute
		private static string _ServerSelectQuery = null;
		private static string _ClientSelectQuery = null;

		//Excel 
		private static string _excelConnString = null;

		//XML strings for DataSets from ADO Recordset Object for Client and Server
		private static string _adoServerXML = null;
		private static string _adoClientXML = null;

		//To Track is Record set is created or not
		private static bool _recordSetCreated = false;

		//Constructor
		private Global(){}

		/// <summary>
		/// Name of the html template file at the run time
		/// </summary>
		public static string HtmlReportTemplate
		{
			get {return _HtmlReportTemplate;}
			set {_HtmlReportTemplate = value;}
		}
		
		/// <summary>
		/// Name of the DocTemplate User prop string.
		/// </summary>
		public static string DocTemplateUserProp
		{
			get {return _DocTemplateUserProp;}
			set {_DocTemplateUserProp = value;}
					
		}
		/// <summary>
		/// Name of the DocTemplate Prop string.
		/// </summary>
		public static string DocTemplateProp
		{
			get {return _DocTemplateProp;}
			set {_DocTemplateProp = value;}
					
		}

		/// <summary>
		/// Name of the Prop pane property to meets the recommended requirements.
		/// </summary>
		public static string MeetsRecommendedRequirements
		{
			get {return _MeetsRecommendedRequirements;}
			set {_MeetsRecommendedRequirements = value;}
					
		}

		/// <summary>
		/// Name of the Prop pane property to meets the minimum recommended requirements.
		/// </summary>
		public static string MeetsMinimumRequirements
		{
			get {return _MeetsMinimumRequirements;}
			set {_MeetsMinimumRequirements = value;}
					
		}

		/// <summary>
		/// Name of the Prop pane property to  meets the below minimum minimum recommended requirements.
		/// </summary>
		public static string MeetsBelowMinRequirements
		{
			get {return _MeetsBelowMinRequirements;}
			set {_MeetsBelowMinRequirements = value;}
					
		}
		
		
		/// <summary>
		/// Name of the Prop pane property of the text to label to meets the recommended requirements.
		/// </summary>
		public static string MeetsRecommendedRequirementsText
		{
			get {return _MeetsRecommendedRequirementsText;}
			set {_MeetsRecommendedRequirementsText = value;}
					
		}

		/// <summary>
		/// Name of the Prop pane property of the text to label to meets the minimum recommended requirements.
		/// </summary>
		public static string MeetsMinimumRequirementsText
		{
			get {return _MeetsMinimumRequirementsText;}
			set {_MeetsMinimumRequirementsText = value;}
					
		}

		/// <summary>
		///Name of the Prop pane property of the text to label to meets the below  minimum recommended requirements.
		/// </summary>
		public static string MeetsBelowMinRequirementsText
		{
			get {return _MeetsBelowMinRequirementsText;}
			set {_MeetsBelowMinRequirementsText = value;}
					
		}


		/// <summary>
		/// Name of the Prop pane property to get SA shape.
		/// </summary>
		public static string SoftwareAssessmentApplication
		{
			get {return _SoftwareAssessmentApplication;}
			set {_SoftwareAssessmentApplication = value;}
					
		}

		/// <summary>
		/// Name of the Prop pane User property to get SA shape.
		/// </summary>
		public static string UserSoftwareAssessmentApplication
		{
			get {return _UserSoftwareAssessmentApplication;}
			set {_UserSoftwareAssessmentApplication = value;}
					
		}
		

		/// <summary>
		/// Getter for the app data array.
		/// </summary>
		public static DataTable AppDataTable
		{
			get 
			{
				// The table is built once and cached. GetApplicationsSet returns null when the
				// config file is absent, so each access retries until the file exists. A file that
				// fails validation still gives a non-null table with both columns and no rows, and
				// that empty table stays cached.
				if (appDataTable == null)
				{
					appDataTable = GetApplicationsSet();
				}
				return appDataTable;
			}
		}

		/// <summary>
		///  Get and set the name of NA string.
		/// </summary>
		public static string NA
		{
			get {return _NA;}
			set {_NA = value;}
		}

		/// <summary>
		///  Gets the name of config file.
		/// </summary>
		public static string ConfigFile
		{
			get {return _ConfigFile;}
		}

		/// <summary>
		///  Gets the name of default tool bar file.
		/// </summary>
		public static string DefaultToolBar
		{
			get {return _DefaultToolBar;}
		}

		/// <summary>
		/// Name of the software assessment network name prop pane string.
		/// </summary>
		public static string NetworkName
		{
			get {return _NetworkName;}
			set {_NetworkName = value;}
		}
		/// <summary>
		/// Name of the software assessment ip address prop pane string.
		/// </summary>
		public static string IPAddress
		{
			get {return _IPAddress;}
			set {_IPAddress = value;}
		}
		/// <summary>
		/// Name of the software assessment machine type prop pane string.
		/// </summary>
		public static string MachineType
		{
			get {return _MachineType;}
			set {_MachineType = value;}
		}
		/// <summary>
		/// Name of the software assessment operating system prop pane string.
		/// </summary>
		public static string OperatingSystem
		{
			get {return _OperatingSystem;}
			set {_OperatingSystem = value;}
		}
		/// <summary>
		/// Name of the software assessment service pack prop pane string.
		/// </summary>
		public static string ServicePack
		{
			get {return _ServicePack;}
			set {_ServicePack = value;}
		}
		/// <summary>
		/// Name of the software assessment processor prop pane string.
		/// </summary>
		public static string Processor
		{
			get {return _Processor;}
			set {_Processor = value;}
		}
		/// <summary>
		/// Name of the software assessment processor type prop pane string.
		/// </summary>
		public static string ProcessorType
		{
			get {return _ProcessorType;}
			set {_ProcessorType = value;}
		}

		/// <summary>
		/// Name of the software assessment physical memory prop pane string.
		/// </summary>
		public static string PhysicalMemory
		{
			get {return _PhysicalMemory;}
			set {_PhysicalMemory = value;}
		}
		/// <summary>
		/// Name of the software assessment processor speed prop pane string.
		/// </summary>
		public static string ProcessorSpeed
		{
			get {return _ProcessorSpeed;}
			set {_ProcessorSpeed = value;}
		}
		/// <summary>
		/// Name of the software assessment free disk prop pane string.
		/// </summary>
		public static string FreeDisk
		{
			get {return _FreeDisk;}
			set {_FreeDisk = value;}
		}
		/// <summary>
		/// Name of the software assessment free disk space prop pane string.
		/// </summary>
		public static string FreeDiskSpace
		{
			get {return _FreeDiskSpace;}
			set {_FreeDiskSpace = value;}
		}
		/// <summary>
		/// Name of the software assessment sql server prop pane string.
		/// </summary>
		public static string SqlServer
		{
			get {return _SqlServer;}
			set {_SqlServer = value;}
		}
		/// <summary>
		/// Name of the software assessment microsoft office prop pane string.
		/// </summary>
		public static string MicrosoftOffice
		{
			get {return _MicrosoftOffice;}
			set {_MicrosoftOffice = value;}
		}
		/// <summary>
		/// Name of the software assessment field name prop pane string.
		/// </summary>
		public static string ServerFieldName
		{
			get {return _ServerFieldName;}
			set {_ServerFieldName = value;}
		}

		public static string SoftwareAssessmentStencil
		{
			get{return _SoftwareAssessmentStencil;}
			set{_SoftwareAssessmentStencil = value;}
		}

		/// <summary>
		/// Name and path to the software assessment template file
		/// </summary>
		public static string SoftwareAssessmentTemplate
		{
			get{return _SoftwareAssessmentTemplate;}
			set{_SoftwareAssessmentTemplate = value;}
		}

		/// <summary>
		/// Internal doc status 
		/// </summary>
		public static bool InternalDocOpen
		{
			get{return _internalDocOpen;}
			set{_internalDocOpen = value;}
		}
		/// <summary>
		/// Excel File name
		/// </summary>
		public static string ExcelFileName
		{
			get{return _excelFileName;}
			set{_excelFileName = value;}
		}

		/// <summary>
		/// Excel Sheets name array
		/// </summary>
		public static string[] ExcelSheetsName
		{
			get{return _excelSheetsName;}
			set{_excelSheetsName = value;}
		}

		/// <summary>
		/// Indicates whether Windows authentication is used
		/// </summary>
		public static bool WindowsAuthentication
		{
			get{return _windowsAuthentication;}
			set{_windowsAuthentication = value;}
		}

		/// <summary>
		/// Indicates whether user credentials are given
		/// </summary>
		public static bool UserCredentials
		{
			get{return _userCredentials;}
			set{_userCredentials= value;}
		}

		/// <summary>
		/// User Name in string
		/// </summary>
		public static string UserName
		{
			get{return _userName;}
			set{_userName = value;}
		}

		/// <summary>
		/// Password in string
		/// </summary>
		public static string Password
		{
			get{return _password;}
			set{_password = value;}
		}

		/// <summary>
		/// Server Name in string
		/// </summary>
		public static string ServerName
		{
			get{return _ServerName;}
			set{_ServerName = value;}
		}

		/// <summary>
		/// Report Server Name in string
		/// </summary>
		public static string ReportServerName
		{
			get{return _ReportServerName;}
			set{_ReportServerName = value;}
		}

		/// <summary>
		/// Operations DB Name in string
		/// </summary>
		public static string OpsDBName
		{
			get{return _OpsDBName;}
			set{_OpsDBName = value;}
		}

		/// <summary>
		/// Operations reporting DB name in string
		/// </summary>
		public static string OpsReportingDBName
		{
			get{return _OpsReportingDBName;}
			set{_OpsReportingDBName = value;}
		}
		/// <summary>
		/// Data input option
		/// </summary>
		public static DataOption DTOption
		{
			get{return _dtOption;}
			set{_dtOption = value;}
		}

		/// <summary>
		/// Data input option
		/// </summary>
		public static InputDataOption IPOption
		{
			get{return _ipOption;}
			set{_ipOption = value;}
		}

		/// <summary>
		/// Menu name for Import.
		/// </summary>
		public static string Import
		{
			get{return _Import;}
			set{_Import = value;}
		}

		/// <summary>
		/// Menu name for Find by.
		/// </summary>
		public static string FindBy
		{
			get{return _FindBy;}
			set{_FindBy = value;}
		}

		/// <summary>
		/// Menu name for Status windoe.
		/// </summary>
		public static string StatusWindow
		{
			get{return _StatusWindow;}
			set{_StatusWindow = value;}
		}

		/// <summary>
		/// Menu name for Report window.
		/// </summary>
		public static string ReportWindow
		{
			get{return _ReportWindow;}
			set{_ReportWindow = value;}
		}

		/// <summary>
		/// Menu name for Help.
		/// </summary>
		public static string Help
		{
			get{return _Help;}
			set{_Help = value;}
		}

		//Properties

		/// <summary>
		/// Array lsi get or set 
		/// </summary>
		public static ArrayList ArrayNetworkNames
		{
			get{return _arrayNetworkNames;}
			set{_arrayNetworkNames = value;}
		}

		/// <summary>
		/// Server Select Query
		/// </summary>
		public static string ServerSelectQuery
		{
			get{return _ServerSelectQuery;}
			set{_ServerSelectQuery = value;}
		}

		/// <summary>
		/// Client Select Query
		/// </summary>
		public static string ClientSelectQuery
		{
			get{return _ClientSelectQuery;}
			set{_ClientSelectQuery = value;}
		}

		/// <summary>
		/// Excel connecction string
		/// </summary>
		public static string ExcelConnString
		{
			get{return _excelConnString;}
			set{_excelConnString = value;}
		}

		/// <summary>
		/// XML data contains the server details of Adodb.Recordset
		/// </summary>
		public static string AdoServerXML
		{
			get{return _adoServerXML;}
			set{_adoServerXML = value;}
		}

		/// <summary>
		/// XML data Contains the client details of Adodb.Recordset
		/// </summary>
		public static string AdoClientXML
		{
			get{return _adoClientXML;}
			set{_adoClientXML = value;}
		}

		/// <summary>
		/// Indicates the data record set given by the user by any input option is created or not 
		/// </summary>
		public static bool RecordSetCreated
		{
			get{return _recordSetCreated;}
			set{_recordSetCreated = value;}
		}

		/// <summary>
		///Name of the data record set used by the VDT
		/// </summary>
		public static string ServerDataRecordSetNameDetails
		{
			get{return _ServerDataRecordSetName;}
			set{_ServerDataRecordSetName = value;}
		}

		/// <summary>
		///Name of the data record set used by the VDT
		/// </summary>
		public static string ClientDataRecordSetNameDetails
		{
			get{return _ClientDataRecordSetName;}
			set{_ClientDataRecordSetName = value;}
		}

		// ResourceManager Methods

		/// <summary>
		/// This function returns the value of the the resource entry corresponding
		/// to the specified resource key.
		/// </summary>
		/// <param name="resKey">Resource key </param>
		/// <returns>Value corresponding to the specified resource keys</returns>
		public static string GetResourceString(string resKey)
		{
			try 
			{
				// ResourceManager.GetString returns null for an unknown key rather than throwing.
				// Failures such as a missing resource set are wrapped in VisioException. Many
				// static fields call this in their initializers, so such a failure surfaces on
				// first use of Global as a TypeInitializationException.
				return resourceMgr.GetString(resKey);
			}
			catch(Exception ex)
			{
				throw new VisioException("Error in getting Resource String",ex);
			}
		}


		/// <summary>
		/// OpsDB ConnectionString
		/// </summary>
		/// <returns></returns>
		public static string GetOpsDBConnectionString()
		{
			string connectionString = "";
			// Only null or empty names count as unset. Whitespace is not trimmed, so a name made
			// of spaces still builds a string.
			if ((ServerName == null || ServerName == "") || (OpsDBName == null || OpsDBName =="" ))
			{
				return string.Empty;
			}
			else
			{
				// With Windows authentication, ServerName "srv" and OpsDBName "ops" give "Data
				// Source=srv;Initial Catalog=ops;Integrated Security=SSPI".
				if (WindowsAuthentication)
				{ 						
					connectionString = "Data Source=" + ServerName + ";Initial Catalog=" + OpsDBName + ";Integrated Security=SSPI";						
				}				
				else
				{
					// A null UserName or Password concatenates as empty text, giving "User
					// Id=;Password=;".
					connectionString = "Data Source=" + ServerName + ";Initial Catalog=" + OpsDBName +
						";User Id=" + UserName + ";Password=" + Password + ";Integrated Security=False";
				}
			}
			return connectionString;
		}


		/// <summary>
		/// OpsReportingDB Connection String
		/// </summary>
		/// <returns></returns>
		public static string GetReportingDBConnectionString()
		{
			string connectionString = "";

			// This follows the same rules as GetOpsDBConnectionString but uses the reporting
			// server and database. The authentication choice and the credentials are shared with
			// the operations database.
			if ((ReportServerName == null || ReportServerName == "") || (OpsReportingDBName == null || OpsReportingDBName =="" ))
			{
				return string.Empty;
			}
			else
			{
				if (WindowsAuthentication)
				{ 						
					connectionString = "Data Source=" + ReportServerName + ";Initial Catalog=" + OpsReportingDBName + ";Integrated Security=SSPI";						
				}				
				else
				{
					connectionString = "Data Source=" + ReportServerName + ";Initial Catalog=" + OpsReportingDBName +
						";User Id=" + UserName + ";Password=" + Password + ";Integrated Security=false";
				}
			}
			return connectionString;
		}

		/// <summary>
		/// This function returns the application path
		/// </summary>
		/// <returns>String</returns>
		public static String AppPath()
		{

			String path;

			String currentExecuteFileName;

			// This is the location of this assembly, not of the host process, so images, templates
			// and the config file are looked up beside the add-in itself.
			currentExecuteFileName =  Assembly.GetExecutingAssembly().Location;

			path = Path.GetDirectoryName(currentExecuteFileName);
            
			// Path.GetDirectoryName drops the trailing separator except for a drive root, so one
			// is added only when missing. Every path built from AppPath() depends on this: a
			// folder ending in Addin becomes Addin\ and then Addin\Images\arrow.gif, while a root
			// such as C:\ is kept as it is.
			if(!path.EndsWith(Path.DirectorySeparatorChar.ToString()))
			{
				path += Path.DirectorySeparatorChar.ToString();
                
			} 
    
			return path;
		}

		/// <summary>
		/// This function creates a datatable of applications from the Config file
		/// </summary>
		/// <returns>DataTable</returns>
		public static DataTable GetApplicationsSet()
		{
			try
			{
				// The cache field itself is replaced here, not a local, so a direct call also
				// resets what AppDataTable returns. When the file is missing, the field keeps this
				// empty table while null is returned, unless the AppDataTable getter stores that
				// null over it.
				appDataTable = new DataTable();
				appDataTable.Columns.Add("ApplicationType", typeof(string));
				appDataTable.Columns.Add("ApplicationName", typeof(string));
				// The invariant locale keeps sorting and comparison in this table independent of
				// the user's culture.
				appDataTable.Locale = CultureInfo.InvariantCulture;

				XmlDocument configXml = new XmlDocument();

				XmlNodeList readXmlNodes;

				XmlNode selectedNode;
				string selectedNodeAttribute;
				XmlNodeList nodeList;
				XmlNode childNode;
				string childNodeAttribute;

				// A missing config file returns null instead of throwing.
				if (File.Exists(ConfigFile))
				{
					configXml.Load(ConfigFile);
					if (ValidateXml(configXml))
					{

						// The "//" between steps matches descendants at any depth, so
						// ApplicationType elements nested anywhere below Applications are read,
						// not only direct children.
						readXmlNodes = ReadXmlNodes(configXml,"//SoftwareAssessment//Applications//ApplicationType");

						foreach(XmlNode headingNode in readXmlNodes)
						{

							selectedNode = headingNode;
							selectedNodeAttribute = ReadXmlAttributeValue(selectedNode,"Name");

							// Entries under the Operating System type are left out of the table.
							// The compare ignores case, so "operating system" is skipped too.
							if (String.Compare(selectedNodeAttribute,"Operating System",true,CultureInfo.InvariantCulture) != 0)
							{

								nodeList  = selectedNode.ChildNodes;
								foreach(XmlNode node in nodeList)
								{

									// A BitType child is only a grouping level: each of its own
									// children becomes a row under the same ApplicationType name.
									// Any other child becomes a row directly. A child without a
									// Name attribute, a comment node included, gives a row with an
									// empty ApplicationName.
									if (node.Name == "BitType")
									{
										XmlNodeList selectType = node.ChildNodes;
										foreach(XmlNode node1 in selectType )
										{
											childNode = node1;
											childNodeAttribute = ReadXmlAttributeValue(childNode,"Name");
											appDataTable.Rows.Add(new object[]{selectedNodeAttribute, childNodeAttribute});
										}

									}
									else
									{
										// The type name was already read into
										// selectedNodeAttribute, so reusing selectedNode here does
										// not change the type written to the row. The loop keeps
										// walking the child list fetched before it.
										selectedNode = node;

										childNodeAttribute = ReadXmlAttributeValue(selectedNode,"Name");
										appDataTable.Rows.Add(new object[]{selectedNodeAttribute, childNodeAttribute});
									}

								}
							}
								
							
						}
					
					}
			
				}
				else
				{
					return null;
				}
			}
			catch(VisioException exVisio)
			{
				// Callers only ever see VisioException. A VisioException caught here is rebuilt
				// around its own inner exception, so its message is not carried over.
				throw new VisioException("",exVisio.InnerException) ;
			}
			catch(Exception  ex)
			{
				throw new VisioException("",ex) ;
			}

			return appDataTable;
		}
		
		/// <summary>
		/// This function validates XML with XSD and Data Type
		/// </summary>
		/// <param name="xml">XmlDocument </param>
		/// <returns>Boolean</returns>
		public static bool ValidateXml(XmlDocument xml)
		{
			XmlSchemaValidator validator = new XmlSchemaValidator();

			string error = string.Empty;
			bool Valid = true;	

			// The schema is read from the XSD folder beside the assembly, the same folder that
			// holds Config.xml. Only IsValidXml decides the result.
			validator.ValidXmlDoc(xml,"",AppPath() + @"XSD\SoftwareAssessment.xsd");
			
			if(!validator.IsValidXml)
			{
				error = error + validator.ValidationError;
				Valid = false;
			}
			return Valid;

		}


		/// <summary>
		/// This function read all of the nodes of the specified XPath of the sspecified XmlDocument
		/// </summary>
		/// <param name="xmlPath">XmlPath</param>
		/// <returns>Node List</returns>
		public static XmlNodeList ReadXmlNodes(XmlDocument configXml,string xmlPath)
		{	
			try
			{  
				
				XmlNodeList readVal;
				
				// A null document or XPath returns null rather than throwing. A malformed XPath
				// makes SelectNodes throw, and that reaches the caller as VisioException.
				if(configXml == null)
				{
					return null ;
				}
				
				if(xmlPath == null)
				{
					return null;
				}

				readVal	= configXml.SelectNodes(xmlPath);
				
				return readVal ;
			}
			catch(VisioException exVisio)
			{
				throw new VisioException("",exVisio.InnerException) ;
			}
			catch(Exception  ex)
			{
				throw new VisioException("",ex) ;
			}


		}

		/// <summary>
		/// Gets thee Attribute value for the xml node
		/// </summary>
		/// <param name="xmlNode">xml Node</param>
		/// <param name="nodeAttribute">Node Attribute</param>
		/// <returns></returns>
		public static string ReadXmlAttributeValue(XmlNode xmlNode,string nodeAttribute)
		{
			string resultValue = string.Empty;

			// This never returns null. A null node, a node with no attribute collection such as a
			// text or comment node, a null attribute name, or an absent attribute all give an
			// empty string.
			if(xmlNode == null)
			{
				return resultValue;
			}
			if(xmlNode.Attributes == null)
			{
				return resultValue;
			}
			if(nodeAttribute == null)
			{
				return resultValue;
			}

			try
			{
				if(xmlNode.Attributes[nodeAttribute] != null)
				{
					resultValue = xmlNode.Attributes[nodeAttribute].Value;
				}
			}
			catch(VisioException exVisio)
			{
				throw new VisioException(string.Empty,exVisio.InnerException );
			}
			catch(Exception  ex)
			{
				throw new VisioException(string.Empty,ex );
			}
			

			return resultValue;

		}


	}//class
}
