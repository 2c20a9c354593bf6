/*
 * Central store of shared values: version identifiers, service and product names, network ports,
 * fixed GUIDs, file and folder names, web link pieces, debug-config tag names and named event
 * handles. Almost every member is a const, so its value is compiled into each assembly that reads
 * it, and changing one here takes effect only after those callers are rebuilt. The three static
 * fields, MASTER_SWITCH, BPA_LINKTOWEBSITE_TARGET_UPDATES and SERVER_CONFIG_PATH, are the
 * exceptions: they are read at run time and can be reassigned by any code in the process.
 */
namespace AutoMate.Utilities.v11;
/// <summary>
/// Being abstract, the class cannot be created directly; its public members are reached through the
/// type name, and its protected constants are visible only to classes that derive from it.
/// </summary>
public abstract class InfoManagerConstants
{
    /// <summary>
    /// A mutable static field rather than a const, so any code can flip it at run time, and every
    /// reader in the same AppDomain sees the change at once.
    /// </summary>
    public static bool MASTER_SWITCH = true;
    /// <summary>
    /// Kept as text rather than an int, so code that needs arithmetic must parse it first.
    /// </summary>
    public const string CURRENT_YEAR = "2023";

    public const string AUTOMATE_VERSION_STRING = "22.1.0.64";
    /// <summary>
    /// Mirrors the version string with two digits per component: 22, 01, 00 and 64 give 22010064,
    /// so the two must be changed together. BPA_LINKTOWEBSITE_TARGET_UPDATES also embeds this
    /// number.
    /// </summary>
    public const int AUTOMATE_VERSION_NUMBER = 22010064;
    public const int AUTOMATE_BUILD_NUMBER = 12200;
    public const int AUTOMATE_RELEASE_DATE = 11023;
    /// <summary>
    /// Stored as a string even though it holds only digits, unlike the int version and build
    /// numbers above.
    /// </summary>
    public const string AUTOMATE_TASKSERVICE_VERSION_NUMBER = "22000";

    public const string COMPANY_NAME = "Automate";
    public const string PRODUCT_NAME_BPA = "Automate Enterprise 2022";
    public const string PRODUCT_NAME_AUTOMATE = "Automate 2022";
    public const string PRODUCT_NAME_BPAEM = "Automate Enterprise 2022 Agent";

    public const string SERVICE_NAME_AUTOMATE = "Automate2022";
    public const string SERVICE_NAME_BPAAGENT = "AMAgent2022";
    /// <summary>
    /// Holds the same text as COMPANY_NAME, but as a separate constant, so changing one leaves the
    /// other as it is.
    /// </summary>
    public const string SERVICE_NAME_AM_DESKTOP_API = "Automate";

    /// <summary>
    /// Both installer names contain spaces and parentheses, so any command line built from them
    /// needs quoting.
    /// </summary>
    public const string AGENT_MSI64 = "Automate Agent 2022 (64-bit).msi";
    public const string AGENT_MSI32 = "Automate Agent 2022 (32-bit).msi";

    /// <summary>
    /// These help names carry no path separators; callers join them into full paths themselves.
    /// </summary>
    public const string HTML_HELP_FOLDER_NAME = "Help";
    public const string HTML_HELP_FOLDER_REDIRECT = "Data";
    public const string HTML_HELP_WELCOME_PAGE = "Default.htm";
    public const string HTML_HELP_CONTENT_FOLDER = "Content";

    /// <summary>
    /// The trailing colon is part of the marker, so a prefix test against this constant also
    /// requires the colon.
    /// </summary>
    public const string CredentialMarker = "AMCredential:";
    public const string CREDENTIAL_BROKER_API_BASEPATH = "CredentialBroker";
    /// <summary>
    /// Same text as the base path above, but a separate constant so the event log name can differ
    /// from the API path without affecting it.
    /// </summary>
    public const string CREDENTIAL_BROKER_API_EVENTLOG = "CredentialBroker";

    protected const int TASK_SERVER_PORT = 7100;            // TCPIPPort for the Automate Scheduler from version 12-2018
    protected const int TASK_SERVICE_PORT = 7000;           // TCPIPPort for the Automate Scheduler Task Service
                                                            // The range of useable ports on the client side and server side is hard coded for compatability with SharePoint workflow.
                                                            // You cannot change these port ranges unless Microsoft revises their workflow solution.

    // Port for REST API, dealing with credentials
    public const short CREDENTIAL_BROKER_API_PORT = 9720;  // Used to for all external connections from AMPS -- now credential broker API over http(s).

    /// <summary>
    /// The execution, management and bridge ports in this block are all different from one another
    /// and from the SharePoint listener ports below, which lets each service listen on the same
    /// host without a collision.
    /// </summary>
    public const int BPA_EXECUTIONSERVER_TCPPORT = 9700;    // BPA Execution Service's TCPIPPort for Agents
    public const int BPA_EXECUTIONSERVER_HTTPPORT = 9702;    // BPA Execution Service's port for pinging by Agents
    public const int BPA_MANAGEMENTSERVER_TCPPORT = 9701;   // BPA Managmement Service's TCPIPPort remoting
    public const int BPA_MANAGEMENTSERVER_HTTPPORT = 9703;  // BPA Managmement Service's TCIIPPort html
    public const int BPA_COMMUNICATIONBRIDGE_TCPPORT = 9710;    // BPA's Communication bridge TCPPort that Servers and Agents talk to.
    public const int BPA_COMMUNICATIONBRIDGE_HTTPPORT = 9711;   // BPA's Communications Bridge port for html insite the firewall.
    public const int BPA_MANAGEMENTSERVER_API_HTTPPORT = 9708;  // BPA's Management Service's API accessed through the Communications Bridge.

    /// <summary>
    /// Declared as short, unlike most ports here, so it can hold values only up to 32767; 11012
    /// fits, but a port such as 40000 would not compile as this type.
    /// </summary>
    public const short AUTOMATE_DESKTOP_API_PORT = 11012;   // Used to for all external connections from AMPS -- now desktop API over http(s).
    /// <summary>
    /// The AutoMate listener on 9705 and the BPA listener on 9706 are kept as separate ports, so
    /// both can listen on one machine.
    /// </summary>
    public const int SHAREPOINT_LISTENER_TCPPORT = 9705;		// AutoMate SharePoint event listener TCPIPPort

    public const int SHAREPOINT_BPA_LISTENER_TCPPORT = 9706;// BPA SharePoint event listener TCPIPPort

    /// <summary>
    /// GUIDs here use the braced form with mixed hex case (for example "49ca" here but "404D" in
    /// META_WORKFLOW_GUID), so an ordinal string comparison against another rendering of the same
    /// GUID fails; Guid.Parse accepts the braced form and compares by value.
    /// </summary>
    public const string REPOSITORY_ROOTNODE_GUID = "{B1114A8C-6429-49ca-85AA-B09711BBCAB6}";	    // Pre Server; Unique ID to represent repository root node
    public const string WORKFLOW_ROOTNODE_GUID = "{589D12C2-1282-4466-B7E3-FE547509AF31}";	        // Pre Server; Unique ID to represent workflow root node
    public const string TASK_ROOTNODE_GUID = "{E893A7FD-2758-4315-9181-93F8728332E5}";			    // Pre Server; Unique ID to represent task root node
    public const string TRIGGER_ROOTNODE_GUID = "{5B00CA35-3EFB-41ea-95C0-D8B50B9BFA9F}";          // Pre Server; Unique ID to represent trigger root node
    public const string USERS_ROOTNODE_GUID = "{CF0A8EFD-08A7-47b1-9A2A-335B743D284A}";				// Pre Server; Unique ID to represent users root node
    public const string USERSGROUPS_ROOTNODE_GUID = "{E6B6C664-3B87-43a1-AD19-4B60191B8F3C}";		// Pre Server; Unique ID to represent users groups root node
    public const string AGENTS_ROOTNODE_GUID = "{A5B6AF52-5DAC-45a0-8B26-602E3E3BBC59}"; 	        // Pre Server; Unique ID to represent agents root node
    public const string AGENTGROUPS_ROOTNODE_GUID = "{65B26C46-C286-45d8-88AE-2E16774F0DAB}";		// Pre Server; Unique ID to represent agent groups root node
    public const string PROCESS_ROOTNODE_GUID = "{8E19BEB0-9625-4810-AF6E-5EAD7069E83C}";			// Pre Server; Unique ID to represent process root node
    public const string PROCESSAGENT_ROOTNODE_GUID = "{84334DCF-3643-4988-83CA-79019097AA7D}";	    // Pre Server; Unique ID to represent processagent root node

    public const string WORKFLOW_SAMPLENODE_GUID = "{30A8069C-585F-41da-B7A1-4A5A053816FB}";		// Unique ID to represent workflow sample node
    public const string TASK_SAMPLENODE_GUID = "{A3CE7F97-2B6F-4312-9F3B-226B698C5947}";			// Unique ID to represent task sample node
    public const string TRIGGER_SAMPLENODE_GUID = "{005D7F6D-2FA3-4a07-95C4-87F9D7FBCA50}";        // Unique ID to represent trigger sample node

    public const string ADMIN_USER_GUID = "{6AD627E8-373B-4104-81B7-9670A9D2F430}";
    public const string SERVER_GUID = "{F910794D-0969-409d-9096-BB9A5BF3D5FE}";
    public const string META_WORKFLOW_GUID = "{7A6D4D66-90FF-404D-807B-97C403F6198A}";
    public const string SERVICE_USER_GUID = "{D861132E-8459-4201-A487-7349CA0AAA80}";
    public const string TRIGGEREDAGENT_GUID = "{C1E0C335-CF54-42f0-AA90-BB2854E37E8A}";
    public const string CONDITIONAGENT_GUID = "{2C046FDD-97A9-4a79-B34F-0C7A97E9CE69}";
    public const string PREVIOUSAGENT_GUID = "{AC557F76-ABFF-4860-9ED4-259CC8758C76}";
    public const string DEFAULTAGENT_GUID = "{CC3AD52F-C1DC-4d24-B6BE-32467159C86C}";
    public const string VARIABLEAGENT_GUID = "{EEF25965-316C-4a47-98F7-8D113F76333D}";
    public const string EXECUTIONSERVER_GUID = "{1F35ABC9-8C3A-49C3-AA84-9BF5B9CE5862}";
    public const string MANAGEMENTSERVER_GUID = "{FE4BB4CE-0CF9-45E4-AA9C-8EE3FB9A4FB8}";
    public const string DEVTOOLS_GUID = "{9475D334-ED92-4F1D-B8FB-9C956FAAADCF}";
    /// <summary>
    /// Unlike the other GUIDs, this one has no braces, so string comparisons with braced text will
    /// not match it.
    /// </summary>
    public const string SCHEDULETRIGGER_LICENSE_GUID = "0B1406BC-1418-4BC6-B14F-A47972D0EB5F";

    public const string PRODUCT_VERSION_CHECK_URL = "http://update.productvendor.example/Versions.xml";
    /// <summary>
    /// Each "begin gotarget" prefix ends with "=", so a target constant is appended directly;
    /// adding "register" to the AM prefix gives a query ending in gotarget=register.
    /// </summary>
    public const string BPA_LINKTOWEBSITE_BEGIN_GOTARGET = "http://redirect.productvendor.example/bpa.aspx?gotarget=";
    public const string AM_LINKTOWEBSITE_BEGIN_GOTARGET = "http://redirect.productvendor.example/automate.aspx?gotarget=";
    public const string AM_LINKTOREDIRECT = "http://redirect.productvendor.example/automate.aspx";
    public const string AM_LINKTOWEBSITE_TARGET_REGISTER = "register";
    public const string AM_LINKTOWEBSITE_TARGET_PRIVACY = "privacy";
    public const string AM_LINKTOWEBSITE_TARGET_PASSWORD = "password";
    public const string AM_LINKTOWEBSITE_TARGET_EULA = "eula";
    public const string BPA_LINKTOWEBSITE_TARGET_MAINPAGE = "mainpage";
    public const string BPA_LINKTOWEBSITE_TARGET_EXTEND = "extend";
    public const string BPA_LINKTOWEBSITE_TARGET_ORDER = "order";
    public const string BPA_LINKTOWEBSITE_TARGET_ACCOUNT = "account";
    public const string BPA_LINKTOWEBSITE_TARGET_URC = "urc";
    public const string BPA_LINKTOWEBSITE_TARGET_PRODINFO = "productinfo";
    /// <summary>
    /// Same text as BPA_LINKTOWEBSITE_TARGET_ORDER, kept under its own name.
    /// </summary>
    public const string BPA_LINKTOWEBSITE_TARGET_ORDER_NAG = "order";
    /// <summary>
    /// Cannot be const because ToString() is not a constant expression, so it is a static built
    /// once when the type initializes: "updates&amp;amversion=22010064". The "&amp;" starts a
    /// second query parameter after the gotarget value.
    /// </summary>
    public static string BPA_LINKTOWEBSITE_TARGET_UPDATES = "updates&amversion=" + AUTOMATE_VERSION_NUMBER.ToString();
    public const string AM_LINKTOWEBSITE_TARGET_WELCOME = "welcome";
    public const string AM_LINKTOWEBSITE_TARGET_NEWSFEED = "newsfeed";

    public const string WINDOWWATCHER_CURSOR_FILENAME = "ww.csr";
    public const string BUILDINFO_FILENAME = "buildinfo.inf";
    public const string README_FILENAME = "Readme_BPA_English.rtf";
    public const string AMTA_README_FILENAME = "Readme_AM_English.rtf";
    public const string HOLIDAYS_FILENAME = "Holidays.aho";
    public const string USER_HOLIDAYS_FILENAME = "Users.aho";
    public const string CUSTOMHOLIDAYS_FILENAME = "Custom.aho";
    public const string TUTORIAL_FILENAME = "Tutorial.exe";
    /// <summary>
    /// Both EULA constants name the same file.
    /// </summary>
    public const string EULA_FILENAME = "EULA_English.rtf";
    public const string EULA_FILENAME_AM_PROFESSIONAL = "EULA_English.rtf";

    /// <summary>
    /// The preference paths here end with a separator, so a file name can be appended directly,
    /// e.g. this path plus "SMC Preferences.xml" gives "Automate\Automate Enterprise 2022\SMC
    /// Preferences.xml". The folder paths further down have no trailing separator and need one
    /// inserted; Path.Combine handles both forms.
    /// </summary>
    protected const string DEFAULT_DESKTOPUSERPREFS_PATH = "Automate\\Automate Enterprise 2022\\";
    protected const string DEFAULT_AMADESKTOPUSERPREFS_NAME = "SMC Preferences.xml";
    protected const string DEFAULT_WFDDESKTOPUSERPREFS_NAME = "WFD Preferences.xml";
    protected const string DEFAULT_SMCREPORTINGPREFS_NAME = "SMC Reporting Preferences.xml";
    protected const string DEFAULT_WORKFLOWDESIGNER_CACHE_PATH = "Automate\\Automate Enterprise 2022\\";

    public const string ProductFolderPath = "Automate\\Automate Enterprise 2022";
    public const string AutoMateFolderPath = "Automate\\Automate 2022";
    public const string BPAFolderPath = "Automate\\Automate Enterprise 2022";
    public const string AgentFolderPath = "Automate\\Automate Enterprise 2022 Agent";
    /// <summary>
    /// Relative path with no root, so callers must supply the base it is opened under.
    /// </summary>
    public const string LICENSING_PATH = "Software\\Automate\\Automate Enterprise 2022\\Licensing";
    public const string DEFAULT_TASKFOLDER = "Automate 2022 Tasks";
    public const string IMPORT_UTIL_EXECUTABLE_NAME = "ImportUtil.exe";
    public const string WELCOME_PAGE = "index.html";
    public const string WELCOME_PAGE_PATH = "welcome";

    /// <summary>
    /// Powers of two: 2^10, 2^20 and 2^30. GIGABYTE still fits in int, but 2 * GIGABYTE exceeds
    /// int.MaxValue (2147483647), so sizes of that scale need widening to long before multiplying.
    /// </summary>
    public const int KILOBYTE = 1024;
    public const int MEGABYTE = 1048576;
    public const int GIGABYTE = 1073741824;

    public const string BPA_EXECUTION_SERVICE_NAME = "Automate Enterprise 2022 Execution Server";
    public const string BPA_MANAGEMENT_SERVICE_NAME = "Automate Enterprise 2022 Management Server";
    public const string EXECUTION_CONFIG_FILE_NAME = "ExecutionServer.config.xml";
    public const string MANAGEMENT_CONFIG_FILE_NAME = "ManagementServer.config.xml";
    public const string AMTS_CONFIG_FILE_NAME = "TaskService.config.xml";
    public const string AMTB_CONFIG_FILE_NAME = "AMTB Preferences.xml";
    public const string REDIRECT_HELP_FILE_NAME = "Alias.xml";
    public const string LOGGING_CONFIG_FILE_NAME = "Logging.config.txt";
    public const string RECORDER_CONFIG_FILE_NAME = "Recorder Preferences.xml";
    public const string CREDENTIAL_BROKER_CONFIG_FILE_NAME = "CredentialBroker.config.xml";
    /// <summary>
    /// Mutable static rather than const, so code can assign the configuration path at run time; the
    /// value is shared by every caller in the process.
    /// </summary>
    public static string SERVER_CONFIG_PATH = string.Empty;

    /// <summary>
    /// Tag names below are element names looked up in the debug file named here; XML names are
    /// case-sensitive, so the spelling and case must match the file exactly.
    /// </summary>
    public const string BPAS_EXEC_DEBUGCONFIG_FILENAME = "BPAS_EXEC.debug.xml";
    public const string BPAS_EXEC_TAG_WAITFORDEBUGGER = "WaitForDebugger";
    public const string BPAS_EXEC_TAG_DISABLETRIGGERING = "DisableTriggering";
    public const string BPAS_EXEC_TAG_DISABLEAGENTCONNECTIONS = "DisableAgentConnections";
    public const string BPAS_EXEC_TAG_ENABLEMESSAGEPROCESSINGPROFILING = "EnableMessageProcessingProfiling";
    public const string BPAS_EXEC_TAG_ENABLEPACKETSIZEPROFILING = "EnablePacketSizeProfiling";
    public const string BPAS_EXEC_TAG_ENABLEDATAMANAGERPROFILING = "EnableDataManagerProfiling";
    public const string BPAS_EXEC_TAG_DATAMANAGERPROFILINGFILENAME = "DataManagerProfilingFilename";
    public const string BPAS_EXEC_TAG_DISABLESCHEDULETHREAD = "DisableScheduleThread";
    public const string BPAS_EXEC_TAG_SCHEDULETHREADPRIORITY = "ScheduleThreadPriority";
    public const string BPAS_EXEC_TAG_ENABLESCHEDULETHREADPROFILING = "EnableScheduleThreadProfiling";
    public const string BPAS_EXEC_TAG_SCHEDULETHREADPROFILINGFILENAME = "ScheduleThreadProfilingFilename";
    public const string BPAS_EXEC_TAG_DISABLEMETRICSTHREAD = "DisableMetricsThread";
    public const string BPAS_EXEC_TAG_METRICSTHREADPRIORITY = "MetricsThreadPriority";
    public const string BPAS_EXEC_TAG_ENABLEMETRICSTHREADPROFILING = "EnableMetricsThreadProfiling";
    public const string BPAS_EXEC_TAG_METRICSTHREADPROFILINGFILENAME = "MetricsThreadProfilingFilename";
    public const string BPAS_EXEC_TAG_ENABLEMETRICSLOGGING = "EnableMetricsLogging";
    public const string BPAS_EXEC_TAG_METRICSLOGGINGFILENAME = "MetricsLoggingFilename";
    public const string BPAS_EXEC_TAG_ENABLETRIGGERREFRESHTHREAD = "EnableTriggerRefreshThread";
    public const string BPAS_EXEC_TAG_TRIGGEREFRESHFREQUENCY = "TriggerRefreshFrequency";

    /// <summary>
    /// The management debug file reuses three tag names identical to the execution-server ones, but
    /// they are read from a separate file.
    /// </summary>
    public const string BPAS_MAN_DEBUGCONFIG_FILENAME = "BPAS_MAN.debug.xml";
    public const string BPAS_MAN_TAG_WAITFORDEBUGGER = "WaitForDebugger";
    public const string BPAS_MAN_TAG_ENABLEDATAMANAGERPROFILING = "EnableDataManagerProfiling";
    public const string BPAS_MAN_TAG_DATAMANAGERPROFILINGFILENAME = "DataManagerProfilingFilename";

    public const string AUTOMATE_ALLCOMPUTERS_ROOTNODE_GUID = "{99999999-9999-9999-9999-999999999999}";
    public const string AUTOMATE_COMPUTER_ROOTNODE_GUID = "{00000000-0000-0000-0000-000000000000}";
    public const int AUTOMATE_DEFAULT_PORT_NUMBER = 11011;
    public const string DEFAULT_ERROR_FILENAME = "error.wav";
    protected const string DEFAULT_AUTOMATEDESKTOPUSERPREFS_PATH = "Automate\\Automate 2022\\";
    protected const string DEFAULT_AMTADESKTOPUSERPREFS_NAME = "AMTA Preferences.xml";
    protected const string DEFAULT_AUTOMATE_ADDITIONALLOGFILE_PATH = "My Automate Logs\\";

    /// <summary>
    /// Named events let separate processes signal suspend and resume, either for all tasks or for a
    /// single task. Windows object names are case-sensitive, so the signalling side and the waiting
    /// side must use these strings exactly.
    /// </summary>
    public const string NAMED_EVENT_HANDLE_AMTS_SUSPEND_ALL_TASKS = "AM11SuspendAllTasks";
    public const string NAMED_EVENT_HANDLE_AMTS_SUSPEND_TASK = "AM11SuspendTask";
    public const string NAMED_EVENT_HANDLE_AMTS_RESUME_ALL_TASKS = "AM11ResumeAllTasks";
    public const string NAMED_EVENT_HANDLE_AMTS_RESUME_TASK = "AM11ResumeTask";
    /// <summary>
    /// The BPA set uses names different from the AutoMate set above, so signals for one service
    /// never reach the other.
    /// </summary>
    public const string NAMED_EVENT_HANDLE_BPATS_SUSPEND_ALL_TASKS = "BPA11RTSuspendAll";
    public const string NAMED_EVENT_HANDLE_BPATS_SUSPEND_TASK = "BPA11RTSuspendTask";
    public const string NAMED_EVENT_HANDLE_BPATS_RESUME_ALL_TASKS = "BPA11RTResumeAll";
    public const string NAMED_EVENT_HANDLE_BPATS_RESUME_TASK = "BPA11RTResumeTask";
}
