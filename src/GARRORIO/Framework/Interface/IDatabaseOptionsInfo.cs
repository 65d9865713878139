/*
 * Database options as settable values: the recovery model, the compatibility level, and on/off
 * flags such as ANSI null defaults, auto-close, auto-shrink, statistics handling and
 * trustworthiness.
 */
using GARRORIO.Framework.Common;
using GARRORIO.Common;

namespace GARRORIO.Framework.Interface
{
	public interface IDatabaseOptionsInfo
	{
		Recoverymodel RecoveryModel { get; set; }
		bool AnsiNullDefaults { get; set; }
		bool RecursiveTriggers { get; set; }
		bool AutoUpdateStatistics { get; set; }
		bool TornPagesDetection { get; set; }
		bool OwnershipChanging { get; set; }
		bool AutoClose { get; set; }
		bool AutoShrink { get; set; }
		bool AutoCreateStatistics { get; set; }
		bool QuotedIdentifiers { get; set; }
        Compatibilitylevel CompatibilityLevel { get; set; }
		bool TrustWorthy { get; set; }

	}
}
