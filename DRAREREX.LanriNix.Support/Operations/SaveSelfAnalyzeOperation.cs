/*
 * Copies monitoring data from under Locations.SupervisorConfigPath into the support report. The
 * drmonkey logs are always copied. Prometheus config and WAL data are copied only when the
 * constructor flag allows it. Each source can sit in one fixed folder (the UNSAFE_ paths) or in
 * subfolders found under a prefix that end in a suffix (the SAFE_ pairs), and copyServerData takes
 * both layouts in one call. copyPrometheusDB then adds the queries.active file from the same
 * Prometheus tree.
 */
using System;
using System.IO;
using DRAREREX.LanriNix.Support.Const;
using DRAREREX.LanriNix.SupportTool.Resources;
using DRAREREX.Framework.BaseUtils.Logging;

namespace DRAREREX.LanriNix.Support.Operations
{
	public class SaveSelfAnalyzeOperation : AbstractOperation
	{
		/// <summary>
		/// Set once in the constructor; when false, ExecuteOperation skips both Prometheus steps.
		/// </summary>
		private bool _allowSelfAnalyzeDataCollection;

		private readonly string UNSAFE_DRMONKEY_LOGS = Path.Combine(
			"Metadata", "drmonkey", "logs");

		private readonly string UNSAFE_PROMETHEUS_CONF = Path.Combine(
			"Metadata", "prometheus", "config");

		private readonly string UNSAFE_PROMETHEUS_DB = Path.Combine(
			"Metadata", "prometheus", "data", "wal");

		/// <summary>
		/// Each SAFE prefix is the parent whose immediate subfolders are scanned, and the matching
		/// SAFE suffix is the relative folder looked for inside each of them.
		/// </summary>
		private readonly string SAFE_DRMONKEY_LOGS_PREFIX = Path.Combine(
			"cluster", "nomad", "data", "alloc");
		private readonly string SAFE_PROMETHEUS_PREFIX = Path.Combine(
			"Metadata", "prometheus");

		private readonly string SAFE_DRMONKEY_LOGS_SUFFIX = Path.Combine(
			"alloc", "logs");
		private readonly string SAFE_PROMETHEUS_CONF_SUFFIX = "config";
		private readonly string SAFE_PROMETHEUS_DB_SUFFIX = Path.Combine(
			"data", "wal");
		private readonly string PROMETHEUS_QUERIES_SUFFIX = Path.Combine(
			"data", "queries.active");

		public SaveSelfAnalyzeOperation(bool allowSelfAnalyzeDataCollection)
		{
			_allowSelfAnalyzeDataCollection = allowSelfAnalyzeDataCollection;
			Description = StringResources.SaveSelfAnalyzeOperation_Desc;
		}

		private void copyServerData(string unsafePath,
			string safePrefix, string safeSuffix,
			string destinationPath, bool saveStruct = false)
		{
			string dstPath = "";
			// With saveStruct, the fixed path keeps its part below safePrefix under
			// destinationPath. For example, unsafePath Metadata\prometheus\config (26 chars) and
			// prefix Metadata\prometheus (19 chars) give i = 0 + 19 + 1 = 20 and a length of 26 -
			// 19 - 1 = 6, so dstPath is destinationPath\config. The WAL path gives data\wal the
			// same way.
			if (saveStruct)
			{
				int i = unsafePath.LastIndexOf(safePrefix) + safePrefix.Length + 1;
				string destinationPathStruct = unsafePath.Substring(i, unsafePath.Length - safePrefix.Length - 1);

				dstPath = Path.Combine(destinationPath, destinationPathStruct);
			}
			else
			{
				dstPath = destinationPath;
			}
			// The destination is created even when no source exists, so the report always gets the
			// folder.
			if (!Directory.Exists(dstPath))
			{
				Directory.CreateDirectory(dstPath);
			}

			string srcPath = Path.Combine(
				Locations.SupervisorConfigPath, unsafePath);
			// A missing fixed source is skipped, and the per-subfolder scan below still runs.
			if (Directory.Exists(srcPath))
			{
				DirectoryScan.CopyDirectoryStructure(srcPath, dstPath, true);
			}

			string safeSrcPath = Path.Combine(
				Locations.SupervisorConfigPath, safePrefix);
			if (!Directory.Exists(safeSrcPath))
			{
				return;
			}
			// Each subfolder of the prefix that contains the suffix folder is copied to
			// destinationPath\<subfolder name>\<suffix>, built from destinationPath rather than
			// dstPath. For example, alloc\X\alloc\logs goes to drmonkey\X\alloc\logs.
			foreach (var directory in Directory.GetDirectories(safeSrcPath))
			{
				string itemSrcPath = Path.Combine(safeSrcPath, directory, safeSuffix);
				if (Directory.Exists(itemSrcPath))
				{
					string itemDstPath = Path.Combine(destinationPath, Path.GetFileName(directory), safeSuffix);
					Directory.CreateDirectory(itemDstPath);
					DirectoryScan.CopyDirectoryStructure(
						itemSrcPath, itemDstPath, true);
				}
			}
		}

		private void copyDrmonkeyLogs()
		{
			copyServerData(UNSAFE_DRMONKEY_LOGS, SAFE_DRMONKEY_LOGS_PREFIX, SAFE_DRMONKEY_LOGS_SUFFIX,
				Path.Combine(Locations.SupportLogsFolder, "drmonkey"));
		}

		private void copyPrometheusConfig()
		{
			copyServerData(UNSAFE_PROMETHEUS_CONF, SAFE_PROMETHEUS_PREFIX, SAFE_PROMETHEUS_CONF_SUFFIX,
				Path.Combine(Locations.ReportFolder, "Prometheus"), true);
		}

		private void copyFileInDirectoryAndSubdirectories(string filePrefix,
			string fileSuffix, string destinationPath)
		{
			// The top-level copy creates no folder, so destinationPath\data must already exist.
			// copyPrometheusDB gets this by calling copyServerData first, which creates
			// Prometheus\data\wal and with it Prometheus\data.
			if (File.Exists(Path.Combine(filePrefix, fileSuffix)))
			{
				File.Copy(Path.Combine(filePrefix, fileSuffix), Path.Combine(
					destinationPath, fileSuffix), true);
			}

			if (!Directory.Exists(filePrefix))
			{
				return;
			}

			foreach (var directory in Directory.GetDirectories(filePrefix))
			{
				string itemSrcPath = Path.Combine(filePrefix, directory, fileSuffix);
				if (File.Exists(itemSrcPath))
				{
					string itemDstPath = Path.Combine(destinationPath, Path.GetFileName(directory), fileSuffix);

					// Subfolder copies need their parent created, e.g. Prometheus\X\data for
					// X\data\queries.active.
					Directory.CreateDirectory(Path.GetDirectoryName(itemDstPath));
					File.Copy(itemSrcPath, itemDstPath, true);
				}
			}
		}
		private void copyPrometheusDB()
		{
			string destinationPath = Path.Combine(Locations.ReportFolder, "Prometheus");
			copyServerData(UNSAFE_PROMETHEUS_DB, SAFE_PROMETHEUS_PREFIX, SAFE_PROMETHEUS_DB_SUFFIX,
				destinationPath, true);

			copyFileInDirectoryAndSubdirectories(
				Path.Combine(Locations.SupervisorConfigPath, SAFE_PROMETHEUS_PREFIX),
				PROMETHEUS_QUERIES_SUFFIX, destinationPath);
		}

		/// <summary>
		/// Always returns true; exceptions from the copy helpers are not caught here.
		/// </summary>
		protected override bool ExecuteOperation()
		{
			Log.Debug("[SaveSelfAnalyzeOperation] copy drmonkey logs.");
			copyDrmonkeyLogs();

			if (_allowSelfAnalyzeDataCollection)
			{
				Log.Debug("[SaveSelfAnalyzeOperation] copy prometheus config.");
				copyPrometheusConfig();

				Log.Debug("[SaveSelfAnalyzeOperation] copy prometheus database metrics.");
				copyPrometheusDB();
			}

			return true;
		}
	}
}
