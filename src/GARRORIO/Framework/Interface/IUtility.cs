using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Text;
using GARRORIO.Common;
using GARRORIO.Framework.Common;

namespace GARRORIO.Framework.Interface
{

    /// <summary>
    /// Entry point for a deployment run: Setup parses the arguments first, DeployDatamart runs once
    /// per datamart and EndUp finishes the run.
    /// </summary>
    public interface IUtility {
        // Properties
        List<string> DatamartList { get; }

        // the arguments and their value in the ComLine options
        IUtilityArguments ApplicationArguments { get; }

        // Name of test folder - mainly for debugging
        string ThisProgramName { get; }

        // Status and error messages
        string LogBatchNr { get; }
        /// <summary>
        /// Both builders collect text during the whole run, so callers append to them instead of
        /// replacing them.
        /// </summary>
        StringBuilder StatusText { get; } 
        StringBuilder DebugText { get; }

        // Methods
        int Setup(string[] args);
        /// <summary>
        /// Returns an int status, as Setup and EndUp do, so the caller can turn the result into an
        /// exit code.
        /// </summary>
        int DeployDatamart(string datamartName);
        int EndUp();
    }

    /// <summary>
    /// Holds parsed command line values; AnyErrors and Errors report parse problems, and
    /// AppArgumentsUsages gives the usage text to show when they occur.
    /// </summary>
    public interface IUtilityArguments
    {
        string EDVDatabaseName { get; }
        bool DebugMode { get; }
        bool AnyErrors { get; }
        string Errors { get; }
        string AppArgumentsUsages { get; }
        // Command line args
        string Password{ get; }
        string Login { get;  }
        /// <summary>
        /// When true, Login and Password are not used for the connection.
        /// </summary>
        bool ErWindowsLogin { get;  }
        string ServerName { get;  }
        string SuppliedArgs { get; }
        void Setup(string[] args);
    }

    #region Interfaces

    // *************************************************************
    //
    // Interfaces  - Classes that is using these should override
    //               public properties in order to gain access to
    //               a type that is down the class lvl of the same 
    //               name as in the interface
    //
    // *************************************************************

    /// <summary>
    /// This interface describes a class which may take care of the configuration file
    /// </summary>
	public interface IConfigXMLFileDAO
	{
		/// <summary>
		/// Raised with an integer level and a text message while a plugin configuration file is
		/// executed.
		/// </summary>
		event MessageEvent Message;
		/// <summary>
		/// The execution mode selects which group of scripts in the file runs against the given
		/// database.
		/// </summary>
		void ExecutePluginConfigXMLFile(string xmlFileLocation, ExecutionMode executionMode, ISQLDatabase db);
	}

    /// <summary>
    /// An interface holding the dimensions of a datasource dataset and their mapped counterparts
    /// </summary>
	public interface IDataSourceSetDimensionInfo
	{
		/// <summary>
		/// Both tables are untyped, so callers cast keys and values themselves.
		/// </summary>
		Hashtable DimmensionSet { get; set; }
		Hashtable MappedDimmensionSet { get; set; }
	}

	#endregion


}
