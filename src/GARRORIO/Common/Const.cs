/*
 * Gathers the program's fixed names and texts in one holder: plugin XML element and attribute
 * names, file and script paths, user messages, job names, database file defaults, column captions,
 * SQL role names and plugin identity names. The const members are compile-time values that the
 * compiler copies into every caller, so changing one only takes effect in assemblies rebuilt
 * against it. The SQL_ properties work differently. Each read passes the property's own name as a
 * key to WizardSQL.GetSQLStatement and returns its result, so those texts are looked up at run
 * time rather than fixed here. NullDate is the one static field, set when the type is first used.
 */
using System.Data.SqlTypes;

// Information on how to use constants
// 1. Const is a constant class, where all constant variables should be held.
//
// 2. Const must only contain value types (int, double, char or string, or is derived from any of these, like the SqlDateTypes.SqlDateTime.Value).
//    In other words, no new objects or object arrays may be added.


namespace GARRORIO.Common
{
    /// <summary>
    /// Sealed, so no type can derive from it. Every member is const or static and is read through
    /// the type name, as in Const.NullDate or Const.SQL_DEFAULT_OWNER.
    /// </summary>
    public sealed class Const
    {
        /// <summary>
        /// SqlDateTime.MinValue.Value is the earliest DateTime that SqlDateTime accepts, which is
        /// far later than DateTime.MinValue. Using it as the empty-date marker keeps the value
        /// inside the range a SQL Server datetime column can store, where DateTime.MinValue would
        /// be out of range. It is static rather than const because C# does not allow a DateTime
        /// const. It is computed when the type is first initialized.
        /// </summary>
        public static System.DateTime NullDate = SqlDateTime.MinValue.Value;

        // File paths
        public const string WizardSQLConfigFile = @"SQL\WizardSQLList.xml"; // Indeholder alle SQL statements

        // Plugin XML file definition
        public const string PLUGIN_CONFIG_FILE_EXTENSION = @"plugin.config";                    // Extension on the XML file for plugins, like vibfin.plugin.config
        /// <summary>
        /// Written out as the plugin extension followed by ".xsd" rather than derived from
        /// PLUGIN_CONFIG_FILE_EXTENSION, so changing that constant leaves this value as it is.
        /// </summary>
        public const string PLUGIN_XML_SCHEMA_FILE_NAME = @"plugin.config.xsd";                 // Schema file for plugin XML files
        /// <summary>
        /// A bare folder name with no separator characters, so it needs Path.Combine or an explicit
        /// separator to be joined to a plugin folder path.
        /// </summary>
        public const string PLUGIN_BIN_FOLDER_NAME = "bin";                                     // Folder to put program files in, like EXE or DLL files
        /// <summary>
        /// Uses the same two-part form as the plugin extension, so the same suffix matching
        /// applies. Neither "plugin.config" nor "setup.config" is a suffix of the other, so a file
        /// ending in one never ends in the other.
        /// </summary>
        public const string PLUGIN_SETUP_FILE_EXTENSION = @"setup.config";                      // Extension on the XML file for installation, like vibfin.setup.config        

        /// <summary>
        /// XML element and attribute names are case-sensitive, so each value here must match the
        /// plugin files and the schema letter for letter. For example, "default_chosen" is all
        /// lower case with an underscore.
        /// </summary>
        public const string PLUGIN_XML_NODE_PLUGIN = "plugin";
        public const string PLUGIN_XML_ATTRIB_PLUGIN_CLASS = "class";
        public const string PLUGIN_XML_ATTRIB_PLUGIN_TITLE = "title";
        public const string PLUGIN_XML_ATTRIB_PLUGIN_IDENTITY = "identity";
        public const string PLUGIN_XML_ATTRIB_PLUGIN_NAMESPACE = "namespace";
        public const string PLUGIN_XML_ATTRIB_PLUGIN_DEFAULT_CHOSEN= "default_chosen";
        public const string PLUGIN_XML_ATTRIB_PLUGIN_ALWAYS_CHOSEN = "always_chosen";        
        /// <summary>
        /// The value is spelled exactly like the identifier, manufactor, and an XML attribute
        /// lookup matches only that spelling.
        /// </summary>
        public const string PLUGIN_XML_ATTRIB_PLUGIN_MANUFACTOR = "manufactor";
        public const string PLUGIN_XML_ATTRIB_PLUGIN_VERSION = "version";
        /// <summary>
        /// This attribute name mixes upper and lower case, so a lookup for "config_xml_file_path"
        /// would not find it.
        /// </summary>
        public const string PLUGIN_XML_ATTRIB_PLUGIN_XML_FILE_PATH = "config_XML_file_path";
        public const string PLUGIN_XML_ATTRIB_PLUGIN_PLUGIN_TYPE = "plugin_type";
        public const string PLUGIN_XML_ATTRIB_PLUGIN_AUTOUPDATE = "autoupdate";

        /// <summary>
        /// The three ATTRIB_INFO_PROPERTY constants below share this element's prefix and name its
        /// attributes: name, persistable and value.
        /// </summary>
        public const string PLUGIN_XML_NODE_INFO_PROPERTY = "infoproperty";
        public const string PLUGIN_XML_ATTRIB_INFO_PROPERTY_NAME = "name";
        public const string PLUGIN_XML_ATTRIB_INFO_PROPERTY_PERSISTABLE = "persistable";
        public const string PLUGIN_XML_ATTRIB_INFO_PROPERTY_VALUE = "value";

        public const string PLUGIN_XML_NODE_ASSEMBLY = "assembly";
        public const string PLUGIN_XML_ATTRIB_ASSEMBLY_FILENAME = "filename";

        public const string PLUGIN_XML_NODE_DEPENDENCY = "dependency";

        // Flags som bruges i sp.
        public const string FLAG_NAME_PARENT_CHILD = "Parent_Child";
        /// <summary>
        /// The value contains a space, so it only matches a flag name stored with that same space.
        /// Comparing against "JobID" or "Job_ID" gives no match.
        /// </summary>
        public const string FLAG_NAME_JOB_ID = "Job ID";

        //Beskeder
        public const string MESSAGE_DATABASE_IN_USE = "Databasen er i brug af en anden Wizard og kan ikke opdateres nu.";
        public const string MESSAGE_NOT_LOGGED_IN_AT_SQLSERVER = "Du er ikke logget ind p" + "\u00E5" + " serveren";
        public const string MESSAGE_NO_ACTIVE_DATABASE = "Der er ingen aktiv database";
        /// <summary>
        /// {0} and {1} are composite-format placeholders, so the text needs string.Format with at
        /// least two arguments. For example, string.Format(MESSAGE_COULD_NOT_CONNECT, "SRV1")
        /// throws FormatException when it reaches {1}. A brace inside an argument is inserted as is
        /// and needs no escaping.
        /// </summary>
        public const string MESSAGE_COULD_NOT_CONNECT = "Kan ikke connecte til serveren '{0}', med brugeren '{1}'.";
        public const string MESSAGE_MISSING_DATAWAREHOUSE = "Du skal v" + "\u00E6" + "lge et datavarehus.";
        public const string MESSAGE_NO_SQL_SERVER_SPECIFIED = "Der er ikke specificeret en SQL-server";
        /// <summary>
        /// Identical to the next message except for the last verb, so code telling the two apart by
        /// text has to compare the ending.
        /// </summary>
        public const string MESSAGE_COULD_NOT_RUN_PREUPDATE_CODE = "Kunne ikke installere den n" + "\u00F8" + "dvendig kode p" + "\u00E5" + " SQL-serveren for at afslutte installationen.";
        public const string MESSAGE_COULD_NOT_RUN_INITIALIZE_CODE = "Kunne ikke installere den n" + "\u00F8" + "dvendig kode p" + "\u00E5" + " SQL-serveren for at forts" + "\u00E6" + "tte installationen.";
        public const string MESSAGE_NO_DATAWAREHOUSE_CHOSEN_NOR_CREATED = "Du skal enten v" + "\u00E6" + "lge et eksisterende datavarehus eller lave en ny database p" + "\u00E5" + " serveren.";
        public const string MESSAGE_NEW_DATAWAREHOUSE_NAME_EXISTS_ON_SERVER = "En database med det valgte datavarehusnavn findes allerede p" + "\u00E5" + " serveren.";
        public const string MESSAGE_NEW_DATAWAREHOUSE_NAME_CONTAINS_ILLEGAL_CHARACTERS = "Datavarehuset indeholder ulovlige tegn.  Angiv venligst et andet navn til datavarehuset.";        
        public const string MESSAGE_INSUFFICIENT_USER_ROLE_PERMISSIONS = "Den angivne SQL Server-bruger har ikke de n" + "\u00F8" + "dvendige rettigheder p" + "\u00E5" + " den valgte database. Kontakt din IT-administrator.";
        public const string MESSAGE_WIZARD_DATAMART_VERSION_CONFLICT = "Denne version af wizarden underst" + "\u00F8" + "tter ikke opdatering af det valgte " + "\u00D8" + "SLDV datamart.";
        public const string MESSAGE_COULD_NOT_RUN_POSTUPDATE = "Kunne ikke fuldf" + "\u00F8" + "re datavarehusopdateringen.";
        public const string MESSAGE_COULD_NOT_VALIDATE_USER_ROLE_PERMISSIONS = "Der er sket en fejl, og programmmet kunne ikke validere brugerens SQL Server-rettigheder.";

        // Job oprettelse (GetJobSQLString)
        // Navnet p" + "\u00E5" + " jobbet er efterfulgt af databasenavnet
        public const string JOB_NAME_PREFIX = "Datavarehus opdateringsjob: ";
        public const string JOB_CATEGORY_NAME = "GARRORIO jobs";
        // Schedule navnet er efterfulgt af jobID
        public const string JOB_SCHEDULE_NAME = "Datavarehus_schedulering";
        /// <summary>
        /// The five step names are plain text without placeholders, and all five differ from each
        /// other, so each one names a single step when looked up by name.
        /// </summary>
        public const string JOB_DM_STEP1_NAME = "Vent p" + "\u00E5" + " EDV";
        public const string JOB_STEP1_NAME = "Opdater datavarhus";
        public const string JOB_STEP2_NAME = "Marker at jobbet er afsluttet med succes";
        public const string JOB_STEP3_NAME = "Marker at jobbet er afsluttet med fejl";
        public const string JOB_STEP4_NAME = "Kontroller udfald";

        // Midlertidig plugin praksis
        public const string OKONOMISTYRELSEN_MANUFACTOR = "Zalmeria";
        public const string UNKNOWN_MANUFACTOR = "Ukendt leverand" + "\u00F8" + "r";
        /// <summary>
        /// Contains words and a space, so System.Version.Parse on this value throws rather than
        /// returning a version. A version comparison has to test for this text before parsing.
        /// </summary>
        public const string UNKNOWN_VERSION = "Ukendt version";

        //Dafault fil værdier
        public const string DEFAULT_DATABASE_DATA_FILE_EXT = ".mdf";
        public const string DEFAULT_DATABASE_LOG_FILE_EXT = ".ldf";
        /// <summary>
        /// These two alias the DEFAULT_ values above. A const that refers to another const is
        /// resolved by the compiler, so both names carry the same string, and changing the default
        /// changes these as well.
        /// </summary>
        public const string DATABASE_DATAFILE_EXTENSION = DEFAULT_DATABASE_DATA_FILE_EXT;
        public const string DATABASE_LOGFILE_EXTENSION = DEFAULT_DATABASE_LOG_FILE_EXT;
        /// <summary>
        /// The postfixes have no dot and come before the extension: "_Data" + ".mdf" reads
        /// "_Data.mdf", and "_Log" + ".ldf" reads "_Log.ldf".
        /// </summary>
        public const string DEFAULT_DATABASE_DATA_FILE_POSTFIX = "_Data";
        public const string DEFAULT_DATABASE_LOG_FILE_POSTFIX = "_Log";
        public const string DEFAULT_DATABASE_DATA_FILE_SECONDARY_EXT = ".ndf";
        /// <summary>
        /// PRIMARY is the name SQL Server gives the default filegroup, the one that holds the
        /// primary .mdf file.
        /// </summary>
        public const string PRIMARY_DATABASE_FILE_GROUP = "PRIMARY";
        /// <summary>
        /// In this collation name, CS_AS means case- and accent-sensitive comparison and CP850 is
        /// the code page for non-Unicode data. In a database using it, 'abc' and 'ABC' compare as
        /// different.
        /// </summary>
        public const string DEFAULT_DATABASE_COLLATION = "SQL_Scandinavian_CP850_CS_AS";

        // Scripts
        public const string SQL_FILE_REGISTER_HENT_REGNSKAB_KONFIG = @"\NSDatavarehus\Opret Datavarehus\Stored Procedures\zs_hent_regnskab_konfig.sql";
        public const string SQL_FILE_REGISTER_HENT_LINKBRUGER_KONFIG = @"\NSDatavarehus\Opret Datavarehus\Stored Procedures\zs_hent_linkbruger_konfig.sql";
        public const string SQL_FILE_REGISTER_HENT_HOVEDARTINDELING_KONFIG = @"\NSDatavarehus\Opret Datavarehus\Stored Procedures\zs_Hent_hovedartindeling_konfig.sql";
        public const string SQL_FILE_REGISTER_HENT_BRUGER_KONFIG = @"\NSDatavarehus\Opret Datavarehus\Stored Procedures\zs_hent_bruger_konfig.sql";
        public const string SQL_FILE_REGISTER_HENT_BRUGER_ROLLE_KONFIG = @"\NSDatavarehus\Opret Datavarehus\Stored Procedures\zs_hent_bruger_rolle_konfig.sql";
        public const string SQL_FILE_REGISTER_HENT_ROLLE_KONFIG = @"\NSDatavarehus\Opret Datavarehus\Stored Procedures\zs_hent_rolle_konfig.sql";
        public const string SQL_FILE_REGISTER_HENT_MODULER_KONFIG = @"\NSDatavarehus\Opret Datavarehus\Stored Procedures\zs_hent_moduler_konfig.sql";
        public const string SQL_FILE_REGISTER_HENT_ROLLE_MODULER_KONFIG = @"\NSDatavarehus\Opret Datavarehus\Stored Procedures\zs_hent_rolle_module_konfig.sql";
        public const string SQL_FILE_REGISTER_GEM_REGNSKAB_KONFIG = @"\NSDatavarehus\Opret Datavarehus\Stored Procedures\zs_gem_regnskaber_konfig.sql";
        public const string SQL_FILE_REGISTER_GEM_LINKBRUGER_KONFIG = @"\NSDatavarehus\Opret Datavarehus\Stored Procedures\zs_gem_linkserver_konfig.sql";
        public const string SQL_FILE_REGISTER_GEM_HOVEDARTINDELING_KONFIG = @"\NSDatavarehus\Opret Datavarehus\Stored Procedures\zs_gem_hovedart_konfig.sql";
        public const string SQL_FILE_REGISTER_GEM_BRUGER_KONFIG = @"\NSDatavarehus\Opret Datavarehus\Stored Procedures\zs_gem_bruger_konfig.sql";
        public const string SQL_FILE_REGISTER_GEM_BRUGER_ROLLE_KONFIG = @"\NSDatavarehus\Opret Datavarehus\Stored Procedures\zs_gem_bruger_rolle_konfig.sql";
        public const string SQL_FILE_REGISTER_GEM_ROLLE_KONFIG = @"\NSDatavarehus\Opret Datavarehus\Stored Procedures\zs_gem_roller_konfig.sql";
        public const string SQL_FILE_REGISTER_GEM_MODULER_KONFIG = @"\NSDatavarehus\Opret Datavarehus\Stored Procedures\zs_gem_moduler_konfig.sql";
        public const string SQL_FILE_REGISTER_GEM_ROLLE_MODULER_KONFIG = @"\NSDatavarehus\Opret Datavarehus\Stored Procedures\zs_gem_rolle_modul_konfig.sql";
        public const string SQL_FILE_REGISTER_GEM_MODUL_TABEL_KONFIG = @"\NSDatavarehus\Opret Datavarehus\Stored Procedures\zs_gem_modul_tabel_konfig.sql";
        public const string SQL_FILE_PLUGINS_SQL = @"\NSDatavarehus\Opret Datavarehus\Stored Procedures\PluginsSQL.sql";
        public const string SQL_FILE_REGISTER_GEM_MODUL_DEFPROD_KONFIG = @"\NSDatavarehus\Opret Datavarehus\Stored Procedures\zs_gem_modul_defprod_konfig.sql";
        /// <summary>
        /// From here the paths move from the Opret Datavarehus folder to the Afvikling af
        /// Datavarehus folder. The nine module script names that follow differ only in their last
        /// word.
        /// </summary>
        public const string SQL_FILE_CREATE_NAVISION_MODUL_ANLAEG = @"\NSDatavarehus\Afvikling af Datavarehus\Moduler\zs_Modul_Anlaeg.sql";
        public const string SQL_FILE_CREATE_NAVISION_MODUL_FAELLES = @"\NSDatavarehus\Afvikling af Datavarehus\Moduler\zs_Modul_Faelles.sql";
        public const string SQL_FILE_CREATE_NAVISION_MODUL_FINANS = @"\NSDatavarehus\Afvikling af Datavarehus\Moduler\zs_Modul_Finans.sql";
        public const string SQL_FILE_CREATE_NAVISION_MODUL_KOB = @"\NSDatavarehus\Afvikling af Datavarehus\Moduler\zs_Modul_Kob.sql";
        public const string SQL_FILE_CREATE_NAVISION_MODUL_LAGER = @"\NSDatavarehus\Afvikling af Datavarehus\Moduler\zs_Modul_Lager.sql";
        public const string SQL_FILE_CREATE_NAVISION_MODUL_PERSONALE = @"\NSDatavarehus\Afvikling af Datavarehus\Moduler\zs_Modul_Personale.sql";
        public const string SQL_FILE_CREATE_NAVISION_MODUL_RESSOURCE = @"\NSDatavarehus\Afvikling af Datavarehus\Moduler\zs_Modul_Ressource.sql";
        public const string SQL_FILE_CREATE_NAVISION_MODUL_SAG = @"\NSDatavarehus\Afvikling af Datavarehus\Moduler\zs_Modul_Sag.sql";
        public const string SQL_FILE_CREATE_NAVISION_MODUL_SALG = @"\NSDatavarehus\Afvikling af Datavarehus\Moduler\zs_Modul_Salg.sql";
        public const string SQL_FILE_INSERT_DEFAULT_DATA = @"\NSDatavarehus\Opret Datavarehus\insert_default_data.sql";
        public const string SQL_FILE_CLEANUP_KONFIG = @"\NSDatavarehus\Opret Datavarehus\Stored Procedures\zs_clean_dv_konfig.sql";
        public const string SQL_FILE_CREATE_DATAVAREHUS_AFVIKLING = @"\NSDatavarehus\Afvikling af Datavarehus\Create_afviklings_Stored_Procedure.sql";
        public const string SQL_FILE_CREATE_ZS_VIEWS = @"\NSDatavarehus\Opret Datavarehus\create_views.sql";
        public const string SQL_FILE_CREATE_ZS_KONFIG_TABELLER = @"\NSDatavarehus\Opret Datavarehus\create_zs_konfig_tabeller.sql";
        /// <summary>
        /// These four paths start under a GARRORIO folder instead of NSDatavarehus, so they resolve
        /// against the same base but a different top folder.
        /// </summary>
        public const string SQL_FILE_REGISTER_START_UPDATE = @"\GARRORIO\Stored procedures\zs_registrer_start_opdatering.sql";
        public const string SQL_FILE_REGISTER_END_UPDATE = @"\GARRORIO\Stored procedures\zs_registrer_slut_opdatering.sql";
        public const string SQL_FILE_CREATE_MOVE_EXTERNAL_USERS = @"\GARRORIO\Stored procedures\zs_create_move_login.sql";
        public const string SQL_FILE_DROP_MOVE_EXTERNAL_USERS = @"\GARRORIO\Stored procedures\zs_drop_move_login.sql";

        // Der kan ikke være krølle-parantes omkring disse texter!! (Connection object fails...)
        public static string SQL_REGISTER_START_UPDATE { get { return WizardSQL.GetSQLStatement("SQL_REGISTER_START_UPDATE"); } }
        public static string SQL_REGISTER_END_UPDATE { get { return WizardSQL.GetSQLStatement("SQL_REGISTER_END_UPDATE"); } }
        public static string SQL_IS_IN_TRANSACTION { get { return WizardSQL.GetSQLStatement("SQL_IS_IN_TRANSACTION"); } }
        public static string SQL_SET_LOCK_TIMEOUT { get { return WizardSQL.GetSQLStatement("SQL_SET_LOCK_TIMEOUT"); } }
        public static string SQL_REGISTER_UPDATE_TRANS_ISOLATION_LEVEL { get { return WizardSQL.GetSQLStatement("SQL_REGISTER_UPDATE_TRANS_ISOLATION_LEVEL"); } }
        public static string SQL_SET_DATABASE_OPTION_SCRIPT { get { return WizardSQL.GetSQLStatement("SQL_SET_DATABASE_OPTION_SCRIPT"); } }
        public static string SQL_RUN_CLEANUP_KONFIG_SCRIPT { get { return WizardSQL.GetSQLStatement("SQL_RUN_CLEANUP_KONFIG_SCRIPT"); } }
        public static string SQL_MOVE_EXTERNAL_USER { get { return WizardSQL.GetSQLStatement("SQL_MOVE_EXTERNAL_USER"); } }
        public static string SQL_CREATE_ADDLINK_SERVER_USER_TO_DB { get { return WizardSQL.GetSQLStatement("SQL_CREATE_ADDLINK_SERVER_USER_TO_DB"); } }
        public static string SQL_CREATE_LINK_SERVER_USER_LOGIN { get { return WizardSQL.GetSQLStatement("SQL_CREATE_LINK_SERVER_USER_LOGIN"); } }
        public static string SQL_VALIDATE_EXTERNAL_LINKUSER { get { return WizardSQL.GetSQLStatement("SQL_VALIDATE_EXTERNAL_LINKUSER"); } }
        public static string SQL_SELECT_FLAG { get { return WizardSQL.GetSQLStatement("SQL_SELECT_FLAG"); } }
        public static string SQL_UPDATE_FLAG { get { return WizardSQL.GetSQLStatement("SQL_UPDATE_FLAG"); } }
        /// <summary>
        /// Several statement keys look like a script path above, for example
        /// SQL_HENT_REGNSKAB_KONFIG and SQL_FILE_REGISTER_HENT_REGNSKAB_KONFIG. Nothing in this
        /// class links them: one is a fixed file path, the other a key looked up at run time.
        /// </summary>
        public static string SQL_HENT_REGNSKAB_KONFIG { get { return WizardSQL.GetSQLStatement("SQL_HENT_REGNSKAB_KONFIG"); } }
        public static string SQL_HENT_HOVEDARTINDELING_KONFIG { get { return WizardSQL.GetSQLStatement("SQL_HENT_HOVEDARTINDELING_KONFIG"); } }
        public static string SQL_HENT_BRUGER_KONFIG { get { return WizardSQL.GetSQLStatement("SQL_HENT_BRUGER_KONFIG"); } }
        public static string SQL_HENT_BRUGER_ROLLE_KONFIG { get { return WizardSQL.GetSQLStatement("SQL_HENT_BRUGER_ROLLE_KONFIG"); } }
        public static string SQL_HENT_ROLLE_KONFIG { get { return WizardSQL.GetSQLStatement("SQL_HENT_ROLLE_KONFIG"); } }
        public static string SQL_HENT_MODULER_KONFIG { get { return WizardSQL.GetSQLStatement("SQL_HENT_MODULER_KONFIG"); } }
        public static string SQL_HENT_ROLLE_MODULER_KONFIG { get { return WizardSQL.GetSQLStatement("SQL_HENT_ROLLE_MODULER_KONFIG"); } }
        public static string SQL_GEM_REGNSKAB_KONFIG { get { return WizardSQL.GetSQLStatement("SQL_GEM_REGNSKAB_KONFIG"); } }
        public static string SQL_GEM_LINKSERVER_KONFIG { get { return WizardSQL.GetSQLStatement("SQL_GEM_LINKSERVER_KONFIG"); } }
        public static string SQL_GEM_HOVEDARTINDELING_KONFIG { get { return WizardSQL.GetSQLStatement("SQL_GEM_HOVEDARTINDELING_KONFIG"); } }
        public static string SQL_GEM_BRUGER_KONFIG { get { return WizardSQL.GetSQLStatement("SQL_GEM_BRUGER_KONFIG"); } }
        public static string SQL_GEM_BRUGER_ROLLE_KONFIG { get { return WizardSQL.GetSQLStatement("SQL_GEM_BRUGER_ROLLE_KONFIG"); } }
        public static string SQL_GEM_ROLLER_KONFIG { get { return WizardSQL.GetSQLStatement("SQL_GEM_ROLLER_KONFIG"); } }
        public static string SQL_GEM_MODULER_KONFIG { get { return WizardSQL.GetSQLStatement("SQL_GEM_MODULER_KONFIG"); } }
        public static string SQL_GEM_ROLLE_MODULER_KONFIG { get { return WizardSQL.GetSQLStatement("SQL_GEM_ROLLE_MODULER_KONFIG"); } }
        public static string SQL_GEM_SSAS { get { return WizardSQL.GetSQLStatement("SQL_GEM_SSAS"); } }
        public static string SQL_GEM_SSAS_SERVER { get { return WizardSQL.GetSQLStatement("SQL_GEM_SSAS_SERVER"); } }
        public static string SQL_NULSTIL_FRONT_END_INFO { get { return WizardSQL.GetSQLStatement("SQL_NULSTIL_FRONT_END_INFO"); } }
        public static string SQL_DM_HENT_DATAVAREHUSINFO { get { return WizardSQL.GetSQLStatement("SQL_DM_HENT_DATAVAREHUSINFO"); } }
        public static string SQL_DM_GEM_DATAVAREHUSINFO { get { return WizardSQL.GetSQLStatement("SQL_DM_GEM_DATAVAREHUSINFO"); } }
        public static string SQL_EDV_HENT_DATAVAREHUSINFO { get { return WizardSQL.GetSQLStatement("SQL_EDV_HENT_DATAVAREHUSINFO"); } }
        public static string SQL_EDV_GEM_DATAVAREHUSINFO { get { return WizardSQL.GetSQLStatement("SQL_EDV_GEM_DATAVAREHUSINFO"); } }
        public static string SQL_VALIDATE_SA_USER { get { return WizardSQL.GetSQLStatement("SQL_VALIDATE_SA_USER"); } }
        public static string SQL_CREATE_LDVINTERNT_PLUGIN { get { return WizardSQL.GetSQLStatement("SQL_CREATE_LDVINTERNT_PLUGIN"); } }
        public static string SQL_HENT_LIST_SSAS_CUBE { get { return WizardSQL.GetSQLStatement("SQL_HENT_LIST_SSAS_CUBE"); } }
        public static string SQL_HENT_LIST_DYNAMISKE_DIMENSIONER { get { return WizardSQL.GetSQLStatement("SQL_HENT_LIST_DYNAMISKE_DIMENSIONER"); } }
        public static string SQL_HENT_LIST_DYNAMISKE_DIMENSIONER_FOR_RAPPORTER { get { return WizardSQL.GetSQLStatement("SQL_HENT_LIST_DYNAMISKE_DIMENSIONER_FOR_RAPPORTER"); } }
        public static string SQL_HENT_LIST_DYNAMISKE_DIMENSIONER_FOR_KUBER { get { return WizardSQL.GetSQLStatement("SQL_HENT_LIST_DYNAMISKE_DIMENSIONER_FOR_KUBER"); } }
        /// <summary>
        /// SQL_SELECT_FLAG, SQL_EKSISTERER_FLAG, SQL_HENT_FLAG, SQL_GEM_FLAG, SQL_HENT_FLAG_PARAM,
        /// SQL_SYSTEM_GEMFLAG and the EDV flag variants are all separate keys, so each can return
        /// different text even where the names look alike.
        /// </summary>
        public static string SQL_EKSISTERER_FLAG { get { return WizardSQL.GetSQLStatement("SQL_EKSISTERER_FLAG"); } }
        public static string SQL_HENT_FLAG { get { return WizardSQL.GetSQLStatement("SQL_HENT_FLAG"); } }
        public static string SQL_GEM_FLAG { get { return WizardSQL.GetSQLStatement("SQL_GEM_FLAG"); } }
        public static string SQL_SELECT_LOCK_TIMEOUT { get { return WizardSQL.GetSQLStatement("SQL_SELECT_LOCK_TIMEOUT"); } }
        public static string SQL_HENT_DEFAULT_DB_FIL_INFO { get { return WizardSQL.GetSQLStatement("SQL_HENT_DEFAULT_DB_FIL_INFO"); } }
        public static string SQL_HENT_SERVICE_STATE_SQLSERVERAGENT { get { return WizardSQL.GetSQLStatement("SQL_HENT_SERVICE_STATE_SQLSERVERAGENT"); } }
        public static string SQL_NS_DATASET_SOURCES { get { return WizardSQL.GetSQLStatement("SQL_NS_DATASET_SOURCES"); } }
        public static string SQL_SLS_DATASET_SOURCES { get { return WizardSQL.GetSQLStatement("SQL_SLS_DATASET_SOURCES"); } }
        public static string SQL_SYSTEM_HENT_DATABASE_INFO { get { return WizardSQL.GetSQLStatement("SQL_SYSTEM_HENT_DATABASE_INFO"); } }
        public static string SQL_SLS_CURRENT_VERSION { get { return WizardSQL.GetSQLStatement("SQL_SLS_CURRENT_VERSION"); } }
        public static string SQL_HENT_SERVERPROPERTY { get { return WizardSQL.GetSQLStatement("SQL_HENT_SERVERPROPERTY"); } }
        public static string SQL_HENT_SERVERPROPERTY_CAST_TO_INT { get { return WizardSQL.GetSQLStatement("SQL_HENT_SERVERPROPERTY_CAST_TO_INT"); } }
        public static string SQL_MASTER_XP_MSVER { get { return WizardSQL.GetSQLStatement("SQL_MASTER_XP_MSVER"); } }
        public static string SQL_HENT_SP_CONFIGURE { get { return WizardSQL.GetSQLStatement("SQL_HENT_SP_CONFIGURE"); } }
        public static string SQL_HENT_SYSCURCONFIGS { get { return WizardSQL.GetSQLStatement("SQL_HENT_SYSCURCONFIGS"); } }
        public static string SQL_SYSTEM_LOENSTATUS_OBJECT { get { return WizardSQL.GetSQLStatement("SQL_SYSTEM_LOENSTATUS_OBJECT"); } }
        public static string SQL_CREATE_DATABASE { get { return WizardSQL.GetSQLStatement("SQL_CREATE_DATABASE"); } }
        public static string SQL_HENT_RESULT_SP_DBOPTION { get { return WizardSQL.GetSQLStatement("SQL_HENT_RESULT_SP_DBOPTION"); } }
        public static string SQL_EXEC_SP_ADD_CATEGORY { get { return WizardSQL.GetSQLStatement("SQL_EXEC_SP_ADD_CATEGORY"); } }
        public static string SQL_HENT_FLAG_PARAM { get { return WizardSQL.GetSQLStatement("SQL_HENT_FLAG_PARAM"); } }
        public static string SQL_HENT_XP_CMDSHELL { get { return WizardSQL.GetSQLStatement("SQL_HENT_XP_CMDSHELL"); } }
        public static string SQL_HENT_XP_AVAILABLEMEDIA { get { return WizardSQL.GetSQLStatement("SQL_HENT_XP_AVAILABLEMEDIA"); } }
        public static string SQL_HENT_XP_SERVICECONTROL_START { get { return WizardSQL.GetSQLStatement("SQL_HENT_XP_SERVICECONTROL_START"); } }
        public static string SQL_SYSTEM_GEMFLAG { get { return WizardSQL.GetSQLStatement("SQL_SYSTEM_GEMFLAG"); } }
        public static string SQL_NS_CHECK_NAVISION_REGNSKAB { get { return WizardSQL.GetSQLStatement("SQL_NS_CHECK_NAVISION_REGNSKAB"); } }
        public static string SQL_HENT_SYSTEM_SSAS_INFO { get { return WizardSQL.GetSQLStatement("SQL_HENT_SYSTEM_SSAS_INFO"); } }
        public static string SQL_EDV_SYSTEM_HENT_FLAG_WITH_CHECK { get { return WizardSQL.GetSQLStatement("SQL_EDV_SYSTEM_HENT_FLAG_WITH_CHECK"); } }
        public static string SQL_EDV_SYSTEM_HENT_FLAG { get { return WizardSQL.GetSQLStatement("SQL_EDV_SYSTEM_HENT_FLAG"); } }
        public static string SQL_DELETE_SYSTEM_SSAS_INFO { get { return WizardSQL.GetSQLStatement("SQL_DELETE_SYSTEM_SSAS_INFO"); } }
        public static string SQL_INSERT_SYSTEM_SSAS_INFO { get { return WizardSQL.GetSQLStatement("SQL_INSERT_SYSTEM_SSAS_INFO"); } }
        public static string SQL_HENT_SYSTEM_SSRS_INFO { get { return WizardSQL.GetSQLStatement("SQL_HENT_SYSTEM_SSRS_INFO"); } }
        public static string SQL_DELETE_SYSTEM_SSRS_INFO { get { return WizardSQL.GetSQLStatement("SQL_DELETE_SYSTEM_SSRS_INFO"); } }
        public static string SQL_INSERT_SYSTEM_SSRS_INFO { get { return WizardSQL.GetSQLStatement("SQL_INSERT_SYSTEM_SSRS_INFO"); } }
        public static string SQL_EDV_HENT_DIMENSION_MAPNING { get { return WizardSQL.GetSQLStatement("SQL_EDV_HENT_DIMENSION_MAPNING"); } }
        public static string SQL_DM_HENT_PLUGIN_KONFIG { get { return WizardSQL.GetSQLStatement("SQL_DM_HENT_PLUGIN_KONFIG"); } }
        public static string SQL_DM_HENT_PLUGINS_KONFIG { get { return WizardSQL.GetSQLStatement("SQL_DM_HENT_PLUGINS_KONFIG"); } }
        public static string SQL_DM_HENT_PLUGINMODULER_KONFIG { get { return WizardSQL.GetSQLStatement("SQL_DM_HENT_PLUGINMODULER_KONFIG"); } }
        public static string SQL_DM_HENT_PLUGINMODUL_ROLLER_KONFIG { get { return WizardSQL.GetSQLStatement("SQL_DM_HENT_PLUGINMODUL_ROLLER_KONFIG"); } }
        public static string SQL_DM_HENT_PLUGIN_DATASAETSOURCES_KONFIG { get { return WizardSQL.GetSQLStatement("SQL_DM_HENT_PLUGIN_DATASAETSOURCES_KONFIG"); } }
        /// <summary>
        /// The key keeps the double M of the property name. The lookup string contains
        /// PLUGINMMODUL, not PLUGINMODUL, and the next two properties do the same.
        /// </summary>
        public static string SQL_DM_HENT_PLUGINMMODUL_BRUGERE_KONFIG { get { return WizardSQL.GetSQLStatement("SQL_DM_HENT_PLUGINMMODUL_BRUGERE_KONFIG"); } }
        public static string SQL_DM_HENT_PLUGINMMODUL_BRUGER_ROLLER_KONFIG { get { return WizardSQL.GetSQLStatement("SQL_DM_HENT_PLUGINMMODUL_BRUGER_ROLLER_KONFIG"); } }
        public static string SQL_DM_HENT_PLUGINMMODUL_ROLLE_BRUGERE_KONFIG { get { return WizardSQL.GetSQLStatement("SQL_DM_HENT_PLUGINMMODUL_ROLLE_BRUGERE_KONFIG"); } }
        public static string SQL_DM_HENT_NS_HOVEDARTER_KONFIG { get { return WizardSQL.GetSQLStatement("SQL_DM_HENT_NS_HOVEDARTER_KONFIG"); } }
        public static string SQL_DM_HENT_ROLLER_KONFIG { get { return WizardSQL.GetSQLStatement("SQL_DM_HENT_ROLLER_KONFIG"); } }
        public static string SQL_DM_HENT_BRUGER_ROLLE_KONFIG { get { return WizardSQL.GetSQLStatement("SQL_DM_HENT_BRUGER_ROLLE_KONFIG"); } }
        public static string SQL_DM_HENT_BRUGERE_KONFIG { get { return WizardSQL.GetSQLStatement("SQL_DM_HENT_BRUGERE_KONFIG"); } }
        /// <summary>
        /// Differs from SQL_SYSTEM_HENT_DATABASE_INFO above only by underscores. Keys are passed as
        /// exact strings, so the two name different entries.
        /// </summary>
        public static string SQL_SYSTEM_HENTDATABASEINFO { get { return WizardSQL.GetSQLStatement("SQL_SYSTEM_HENTDATABASEINFO"); } }
        public static string SQL_DM_HENT_SQL_AGENT_JOB { get { return WizardSQL.GetSQLStatement("SQL_DM_HENT_SQL_AGENT_JOB"); } }
        public static string SQL_EDV_HENT_SQL_AGENT_JOB { get { return WizardSQL.GetSQLStatement("SQL_EDV_HENT_SQL_AGENT_JOB"); } }
        public static string SQL_DM_SYSTEM_HENTWEBSCRIPTS { get { return WizardSQL.GetSQLStatement("SQL_DM_SYSTEM_HENTWEBSCRIPTS"); } }
        public static string SQL_HENT_SERVICE_BRUGER { get { return WizardSQL.GetSQLStatement("SQL_HENT_SERVICE_BRUGER"); } }
        public static string SQL_EDV_SLET_DYNAMISKE_DIMENSIONER { get { return WizardSQL.GetSQLStatement("SQL_EDV_SLET_DYNAMISKE_DIMENSIONER"); } }
        public static string SQL_EDV_GEM_PROGRAM_PAKKER { get { return WizardSQL.GetSQLStatement("SQL_EDV_GEM_PROGRAM_PAKKER"); } }
        public static string SQL_EDV_GEM_DYNAMISKE_DIMENSIONER { get { return WizardSQL.GetSQLStatement("SQL_EDV_GEM_DYNAMISKE_DIMENSIONER"); } }
        public static string SQL_EDV_GEM_DIMENSION_MAPNING { get { return WizardSQL.GetSQLStatement("SQL_EDV_GEM_DIMENSION_MAPNING"); } }
        public static string SQL_DM_GEM_NS_HOVEDARTER_KONFIG { get { return WizardSQL.GetSQLStatement("SQL_DM_GEM_NS_HOVEDARTER_KONFIG"); } }
        public static string SQL_EDV_GEM_LINKSERVER { get { return WizardSQL.GetSQLStatement("SQL_EDV_GEM_LINKSERVER"); } }
        public static string SQL_DM_GEM_PLUGIN_KONFIG { get { return WizardSQL.GetSQLStatement("SQL_DM_GEM_PLUGIN_KONFIG"); } }
        public static string SQL_DM_GEM_PLUGINMODUL_KONFIG { get { return WizardSQL.GetSQLStatement("SQL_DM_GEM_PLUGINMODUL_KONFIG"); } }
        public static string SQL_DM_GEM_PLUGIN_DATASAET_KONFIG { get { return WizardSQL.GetSQLStatement("SQL_DM_GEM_PLUGIN_DATASAET_KONFIG"); } }
        public static string SQL_DM_GEM_BRUGER_ROLLE_KONFIG { get { return WizardSQL.GetSQLStatement("SQL_DM_GEM_BRUGER_ROLLE_KONFIG"); } }
        public static string SQL_DM_GEM_PLUGINMODUL_ROLLE_KONFIG { get { return WizardSQL.GetSQLStatement("SQL_DM_GEM_PLUGINMODUL_ROLLE_KONFIG"); } }
        public static string SQL_DM_GEM_BRUGER_KONFIG { get { return WizardSQL.GetSQLStatement("SQL_DM_GEM_BRUGER_KONFIG"); } }
        public static string SQL_DM_GEM_DATAVAREHUS_MAPPING { get { return WizardSQL.GetSQLStatement("SQL_DM_GEM_DATAVAREHUS_MAPPING"); } }
        public static string SQL_EDV_GEM_DATAVAREHUS_MAPPING { get { return WizardSQL.GetSQLStatement("SQL_EDV_GEM_DATAVAREHUS_MAPPING"); } }
        public static string SQL_SYSTEM_DANSQLAGENTJOB { get { return WizardSQL.GetSQLStatement("SQL_SYSTEM_DANSQLAGENTJOB"); } }
        public static string SQL_DM_GEM_TABELLER_VIEWS_KONFIG { get { return WizardSQL.GetSQLStatement("SQL_DM_GEM_TABELLER_VIEWS_KONFIG"); } }
        public static string SQL_NS_HENT_VERSIONSINFO { get { return WizardSQL.GetSQLStatement("SQL_NS_HENT_VERSIONSINFO"); } }
        public static string SQL_DM_SYSTEM_GEMWEBSCRIPTS { get { return WizardSQL.GetSQLStatement("SQL_DM_SYSTEM_GEMWEBSCRIPTS"); } }
        public static string SQL_DM_SYSTEM_SLETWEBSCRIPTS { get { return WizardSQL.GetSQLStatement("SQL_DM_SYSTEM_SLETWEBSCRIPTS"); } }
        public static string SQL_SYSTEM_SINGLE_USER { get { return WizardSQL.GetSQLStatement("SQL_SYSTEM_SINGLE_USER"); } }
        public static string SQL_SYSTEM_PATH_EXITS { get { return WizardSQL.GetSQLStatement("SQL_SYSTEM_PATH_EXITS"); } }
        public static string SQL_FIX_MISSING_UNSELECTED_SSRS_INFO { get { return WizardSQL.GetSQLStatement("SQL_FIX_MISSING_UNSELECTED_SSRS_INFO"); } }
        public static string SQL_DM_HENT_MAX_REPORT_VERSION { get { return WizardSQL.GetSQLStatement("SQL_DM_HENT_MAX_REPORT_VERSION"); } }
        public static string SQL_HENT_JOB_SCHEDULE_INFO { get { return WizardSQL.GetSQLStatement("SQL_HENT_JOB_SCHEDULE_INFO"); } }
        public static string SQL_ENABLE_JOBSCHEDULE { get { return WizardSQL.GetSQLStatement("SQL_ENABLE_JOBSCHEDULE"); } }
        public static string SQL_GEM_FRONT_END_SERVER { get { return WizardSQL.GetSQLStatement("SQL_GEM_FRONT_END_SERVER"); } }
        public static string SQL_GEM_SSRS_SERVER { get { return WizardSQL.GetSQLStatement("SQL_GEM_SSRS_SERVER"); } }
        public static string SQL_GEM_SSAS_CUBE { get { return WizardSQL.GetSQLStatement("SQL_GEM_SSAS_CUBE"); } }
        public static string SQL_OPDATER_SSRS_DYNAMISKE_DIMENSIONER { get { return WizardSQL.GetSQLStatement("SQL_OPDATER_SSRS_DYNAMISKE_DIMENSIONER"); } }
        public static string SQL_OPDATER_SSAS_DYNAMISKE_DIMENSIONER { get { return WizardSQL.GetSQLStatement("SQL_OPDATER_SSAS_DYNAMISKE_DIMENSIONER"); } }
        public static string SQL_DM_GEM_DYNAMISKE_DIMENSIONER { get { return WizardSQL.GetSQLStatement("SQL_DM_GEM_DYNAMISKE_DIMENSIONER"); } }

        // Kolonne navne
        public const string COLUMN_NAME_USER_LOGIN = "Login";
        public const string COLUMN_NAME_USER_FULLNAME = "Navn";
        public const string COLUMN_NAME_USER_USER_TYPE = "Brugertype";
        public const string COLUMN_NAME_USER_ROLES = "Roller";

        public const string COLUMN_NAME_SQL_SERVER = "SQL-server";
        public const string COLUMN_NAME_DATABASE = "Database";

        public const string COLUMN_NAME_ACCOUNT_SOURCE = "Datasæt";
        public const string COLUMN_NAME_ACCOUNT_SOURCE_VERSION = "Version";

        /// <summary>
        /// Same text as COLUMN_NAME_ACCOUNT_SOURCE, so string.Equals on the two returns true and
        /// the value alone cannot tell the two columns apart.
        /// </summary>
        public const string COLUMN_NAME_DATA_SET_SOURCE = "Datasæt";

        // Titler for "plugin moduler" i systemet, dvs. dele af produktET.
        public const string PLUGINMODULE_TITLE_FORTROLIG = "Personale";

        // Hovedartemplates for tolkningssprog konfiguration
        public const string HovedartTemplateTALRENIXDefault2006 = "Gl. standard";
        public const string HovedartTemplateTALRENIXUdgift2006 = "Udgiftsbaseret 2006";
        public const string HovedartTemplateTALRENIXDefault2007 = "Standard";

        // SQL roller
        // Konstanter til SQL roller

        // SQl-server roller
        public const string SQL_ROLES_SERVER_ROLE_SYSTEM_ADMINISTRATORS = "sysadmin";
        public const string SQL_ROLES_SERVER_ROLE_SECURITY_ADMINISTRATORS = "securityadmin";
        public const string SQL_ROLES_SERVER_ROLE_SERVER_ADMINISTRATORS = "serveradmin";
        public const string SQL_ROLES_SERVER_ROLE_SETUP_ADMINISTRATORS = "setupadmin";
        public const string SQL_ROLES_SERVER_ROLE_PROCESS_ADMINISTRATORS = "processadmin";
        public const string SQL_ROLES_SERVER_ROLE_DISK_ADMINISTRATORS = "diskadmin";
        public const string SQL_ROLES_SERVER_ROLE_DATABASE_CREATORS = "dbcreator";
        public const string SQL_ROLES_SERVER_ROLE_BULK_INSERT_ADMINISTRATORS = "bulkadmin";

        // Database roller
        public const string SQL_ROLES_DATABASE_ROLE_PUBLIC = "public";
        public const string SQL_ROLES_DATABASE_ROLE_DB_OWNER = "db_owner";
        public const string SQL_ROLES_DATABASE_ROLE_DB_ACCESSADMIN = "db_accessadmin";
        public const string SQL_ROLES_DATABASE_ROLE_DB_SECURITYADMIN = "db_securityadmin";
        public const string SQL_ROLES_DATABASE_ROLE_DB_DDLADMIN = "db_ddladmin";
        public const string SQL_ROLES_DATABASE_ROLE_DB_BACKUPOPERATOR = "db_backupoperator";
        public const string SQL_ROLES_DATABASE_ROLE_DB_DATAREADER = "db_datareader";
        public const string SQL_ROLES_DATABASE_ROLE_DB_DATAWRITER = "db_datawriter";
        public const string SQL_ROLES_DATABASE_ROLE_DB_DENYDATAREADER = "db_denydatareader";
        public const string SQL_ROLES_DATABASE_ROLE_DB_DENYDATAWRITER = "db_denydatawriter";

        // Datawarehouse roller
        public const string SQL_ROLES_DATAWAREHOUSE_ROLE_STANDARDBRUGER = "dv_Standardbruger";
        public const string SQL_ROLES_DATAWAREHOUSE_ROLE_FORTROLIGDATA = "dv_Fortroligdata";

        // Database update-transaktion lock-tid maksimalt 5 sekunder
        public const int SQL_LOCK_TIMEOUT_FOR_UPDATE_TRANS = 5000;
        /// <summary>
        /// SQL Server keeps at most 32 characters of a transaction name, and this one has 14, so it
        /// is stored whole.
        /// </summary>
        public const string SQL_ONGOING_UPDATE_TRANS_NAME = "ONGOING_UPDATE";

        // Defaultnavn på dataset-selvstændige SQL-objekter, fx "dbo.DatavarehusInfo"
        public const string SQL_DEFAULT_OWNER = "dbo";

        // Plugins
        // Midlertidige Identitets navne indtil de eksterne plugins er modificeret
        public const string INTERNALSTART_PLUGIN_IDENTITYNAME = "Internal Start";
        public const string NAVISION_PLUGIN_IDENTITYNAME = "NS";
        public const string SLS_PLUGIN_IDENTITYNAME = "SLS";
        /// <summary>
        /// "Cube" is also the ending of "SSAS Cube" on the next line, so only an exact comparison
        /// tells the two identities apart. An EndsWith or Contains test on "Cube" matches both.
        /// </summary>
        public const string CUBE_PLUGIN_IDENTITYNAME = "Cube";
        public const string SSAS_CUBE_PLUGIN_IDENTITYNAME = "SSAS Cube";
        public const string INTERNALEND_PLUGIN_IDENTITYNAME = "Internal End";

        /// <summary>
        /// This identity uses an underscore-joined form with no spaces, unlike "Internal Start" and
        /// "Internal End". A StartsWith test on "Internal" therefore does not match it.
        /// </summary>
        public const string INTERNALMIDDLE_PLUGIN_IDENTITYNAME = "GARRORIO_MiddlePlugin";
    }
}
