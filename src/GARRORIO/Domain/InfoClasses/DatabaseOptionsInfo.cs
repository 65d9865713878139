/*
 * Holds a set of database option values: a recovery model, a compatibility level and ten on/off
 * switches, each read and written through its own property. The constructor fills in the defaults,
 * and the properties store whatever they are given, so nothing here checks or applies the
 * settings.
 */
using System;
using GARRORIO.Framework;
using GARRORIO.Framework.Interface;
using GARRORIO.Common;

namespace GARRORIO.Domain.InfoClasses
{
	/// <summary>
	/// [Serializable] makes the runtime serializer copy the private fields by name, so renaming or
	/// removing a field stops data written before that change from being read back.
	/// </summary>
	[Serializable]
	public class DatabaseOptionsInfo : IDatabaseOptionsInfo
	{
		#region Atributter
		// Recovery
		private Recoverymodel    _recoveryModel;
		// Misc
		private bool _ansiNullDefaults;
		private bool _recursiveTriggers;
		// Automatic
		private bool _autoUpdateStatistics;
		private bool _tornPagesDetection;
		private bool _ownershipChanging;
		private bool _autoClose;
		private bool _autoShrink;
		private bool _autoCreateStatistics;
		// Restrict Access
		private bool _quotedIdentifiers;
		// Compatibility
		private Compatibilitylevel _compatibilityLevel;
		private bool _trustWorthy;
		#endregion

		/// <summary>
		/// AutoUpdateStatistics, TornPagesDetection, AutoShrink, AutoCreateStatistics and
		/// TrustWorthy start true, and the other switches start false. Recovery starts at Full and
		/// compatibility at Version80.
		/// </summary>
		public DatabaseOptionsInfo()
		{
			_autoUpdateStatistics = true;
			_tornPagesDetection = true;
			_autoShrink = true;
			_autoCreateStatistics = true;

			_autoClose = false;
			_ansiNullDefaults = false;
			_recursiveTriggers = false;
			_ownershipChanging = false;
			_quotedIdentifiers = false;
			_recoveryModel = GARRORIO.Common.Recoverymodel.Full;
			_compatibilityLevel = GARRORIO.Common.Compatibilitylevel.Version80;
			_trustWorthy = true;
		}

		#region Egenskaber
		/// <summary>
		/// Like every property below, this passes straight through to its field with no range
		/// check. Any enum value, including one cast from an undefined number, is stored as given.
		/// </summary>
		public Recoverymodel RecoveryModel
		{
			get { return _recoveryModel; }
			set { _recoveryModel = value; }
		}
		public bool AnsiNullDefaults
		{
			get { return _ansiNullDefaults; }
			set { _ansiNullDefaults = value; }
		}
		public bool RecursiveTriggers
		{
			get { return _recursiveTriggers; }
			set { _recursiveTriggers = value; }
		}
		public bool AutoUpdateStatistics
		{
			get { return _autoUpdateStatistics; }
			set { _autoUpdateStatistics = value; }
		}
		public bool TornPagesDetection
		{
			get { return _tornPagesDetection; }
			set { _tornPagesDetection = value; }
		}
		public bool OwnershipChanging
		{
			get { return _ownershipChanging; }
			set { _ownershipChanging = value; }
		}
		public bool AutoClose
		{
			get { return _autoClose; }
			set { _autoClose = value; }
		}
		public bool AutoShrink
		{
			get { return _autoShrink; }
			set { _autoShrink = value; }
		}
		public bool AutoCreateStatistics
		{
			get { return _autoCreateStatistics; }
			set { _autoCreateStatistics = value; }
		}
		public bool QuotedIdentifiers
		{
			get { return _quotedIdentifiers; }
			set { _quotedIdentifiers = value; }
		}
		public Compatibilitylevel CompatibilityLevel
		{
			get { return _compatibilityLevel; }
			set { _compatibilityLevel = value; }
		}
		public bool TrustWorthy
		{
			get { return _trustWorthy; }
			set { _trustWorthy = value; }
		}
		#endregion
	}
}
