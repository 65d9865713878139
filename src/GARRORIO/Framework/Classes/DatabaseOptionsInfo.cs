using System;
using System.Xml.Serialization;
using GARRORIO.Framework.Interface;
using GARRORIO.Common;
using GARRORIO.Framework.Common;
namespace GARRORIO.Framework.Classes

{
	/// <summary>
	/// Class for database options information
	/// </summary>
	[Serializable()]
	public class DatabaseOptionsInfo: IDatabaseOptionsInfo
	{
    /// <summary>
    /// Recovery model (Modstatningsmetode: Fuld, Massetilfje, simpel ). 
    /// Default - massetilfje
    /// </summary>
    private Recoverymodel _recoveryModel;

    /// <summary>
    /// Ansi_null_dflt_on setting default false
    /// Sæt til sand for at kolonner som placeholder  indeholder null
    /// </summary>
    private bool _ansiNullDefaults;

    /// <summary>
    /// Sæt I sand for at datavarehouse skal have rekursiv trigger mode, defaul falst
    /// </summary>
    private bool _recursiveTriggers;

    /// <summary>
    /// Sæt til sand for opdatering af index statistik default true
    /// </summary>
    private bool _autoUpdateStatistics;

    /// <summary>
    /// Sæt til sand for opdatering af partielle pages configurering default true
    /// </summary>
    private bool _tornPagesDetection;

    /// <summary>
    /// sæt til sand for at krydsede ejerskap skal tillides af databasen, default false
    /// </summary>
    private bool _ownershipChanging;

    /// <summary>
    /// sæt til sand for at datavarehouse skal lukkes autmatisk, default true
    /// </summary>
    private bool _autoClose;

    /// <summary>
    /// Sæt til sand for at datavarehouse skal krympes automatisk, default true
    /// </summary>
    private bool _autoShrink;

    /// <summary>
    /// sæt til sand for at datavarehouse skal have automatisk oprettelse af statisk nødvendig til afvikling af queries, default true
    /// </summary>
    private bool _autoCreateStatistics;

    /// <summary>
    /// Set to true when the warehouse should have QUOTED_IDENTIFIER on. Default false, set in the
    /// constructor.
    /// </summary>
    private bool _quotedIdentifiers;

    /// <summary>
    /// Starts at Sql80 from the constructor; any level the SQL Server instance does not accept
    /// would have to be changed before the options are applied.
    /// </summary>
    private Compatibilitylevel _compatibilityLevel;

    #region Oracle
    /// <summary>
    /// Default true, set in the constructor, unlike the other cross-database ownership setting
    /// which starts false.
    /// </summary>
    private bool _trustWorthy;
    #endregion


    /// <summary>
    /// Constructor
    /// Sets opiotions default values:
    /// VALUE | Option
    /// true			| AutoUpdateStatistics
    /// true			| TornPageDetection
    /// true			| AutoClose
    /// true			| AutoShrink
    /// true			| AutoCreateStatistics
    /// false			| ANSINullDefault
    /// false			| RecursiveTriggers
    /// false			| OwnershipChangingAcrossDatabases
    /// false			| QUOTED_IDENTIFIER
    /// BULK_LOGGED		| RecoveryModel
    /// Sql80		| CompatibilityLevel
    /// true			| TrustWorthy
    /// </summary> 
    public DatabaseOptionsInfo()
    {
      // Every option is assigned here explicitly so the defaults listed in the summary are kept in
      // one place; changing a default means changing both this block and that table.
      this._autoUpdateStatistics = true;
      this._tornPagesDetection = true;
      this._autoClose = true;
      this._autoShrink = true;
      this._autoCreateStatistics = true;
      this._ansiNullDefaults = false;
      this._recursiveTriggers = false;
      this._ownershipChanging = false;
      this._quotedIdentifiers = false;

      // BULK_LOGGED matches the "massetilføje" default named in the field comment.
      this._recoveryModel = Recoverymodel.BulkLogged;
      this._compatibilityLevel = Compatibilitylevel.Sql80;
      this._trustWorthy = true;
    }

    /// <summary>
    /// Recovery model (Modstatningsmetode: Fuld, Massetilfje, simpel ). 
    /// Default - massetilfje
    /// </summary>
    public Recoverymodel RecoveryModel
    {
      get
      {
        return this._recoveryModel;
      }
      set
      {
        this._recoveryModel = value;
      }
    }


    /// <summary>
    /// Ansi_null_dflt_on setting default false
    /// Sæt til sand for at kolonner som placeholder  indeholder null
    /// </summary>
    public bool AnsiNullDefaults
    {
      get
      {
        return this._ansiNullDefaults;
      }
      set
      {
        this._ansiNullDefaults = value;
      }
    }

    /// <summary>
    /// Sæt I sand for at datavarehouse skal have rekursiv trigger mode, defaul falst
    /// </summary>
    public bool RecursiveTriggers
    {
      get
      {
        return this._recursiveTriggers;
      }
      set
      {
        this._recursiveTriggers = value;
      }
    }

    /// <summary>
    /// Sæt til sand for opdatering af index statistik default true
    /// </summary>
    public bool AutoUpdateStatistics
    {
      get
      {
        return this._autoUpdateStatistics;
      }
      set
      {
        this._autoUpdateStatistics = value;
      }
    }

    /// <summary>
    /// Sæt til sand for opdatering af partielle pages configurering default true
    /// </summary>
    public bool TornPagesDetection
    {
      get
      {
        return this._tornPagesDetection;
      }
      set
      {
        this._tornPagesDetection = value;
      }
    }

    /// <summary>
    /// sæt til sand for at krydsede ejerskap skal tillides af databasen, default false
    /// </summary>
    public bool OwnershipChanging
    {
      get
      {
        return this._ownershipChanging;
      }
      set
      {
        this._ownershipChanging = value;
      }
    }

    /// <summary>
    /// sæt til sand for at datavarehouse skal lukkes autmatisk, default true
    /// </summary>
    public bool AutoClose
    {
      get
      {
        return this._autoClose;
      }
      set
      {
        this._autoClose = value;
      }
    }

    /// <summary>
    /// Sæt til sand for at datavarehouse skal krympes automatisk, default true
    /// </summary>
    public bool AutoShrink
    {
      get
      {
        return this._autoShrink;
      }
      set
      {
        this._autoShrink = value;
      }
    }

    /// <summary>
    /// sæt til sand for at datavarehouse skal have automatisk oprettelse af statisk nødvendig til afvikling af queries, default true
    /// </summary>
    public bool AutoCreateStatistics
    {
      get
      {
        return this._autoCreateStatistics;
      }
      set
      {
        this._autoCreateStatistics = value;
      }
    }

    /// <summary>
    /// Mirrors the QUOTED_IDENTIFIER database option; default false.
    /// </summary>
    public bool QuotedIdentifiers
    {
      get
      {
        return this._quotedIdentifiers;
      }
      set
      {
        this._quotedIdentifiers = value;
      }
    }

    /// <summary>
    /// Compatibility level. Default - Sql80
    /// </summary>
    public Compatibilitylevel CompatibilityLevel
    {
      get
      {
        return this._compatibilityLevel;
      }
      set
      {
        this._compatibilityLevel = value;
      }
    }

    #region Oracle
    /// <summary>
    /// True if Trustworthy is true false if TrustWorthy is False
    /// Indicate whether the database has been marked as tustworthy
    /// Default - true
    /// </summary>
    public bool TrustWorthy
    {
      get
      {
        return _trustWorthy;
      }
      set
      {
        _trustWorthy = value;
      }
    }
    #endregion
  }
}
