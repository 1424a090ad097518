/*
 * Drives a remote MMExportAssistant through a Robust wrapper to provide IExportController. Every
 * remote call goes through ExecuteMethod with a success delegate that copies the result into a
 * captured local and an error delegate. The error delegate rethrows as ExportError everywhere
 * except Dispose, which only logs. The task is turned into an ExportDescriptor in the constructor,
 * so a task with no contexts fails at construction. Start, Stop, LastFrame and GetResult read
 * State first as a guard, which adds one remote call each. GetResult pages locally by trimming the
 * full list.
 */
using System;
using System.Collections.Generic;

using garvito.ngp.Common;
using garvito.ngp.Common.Logging;
using garvito.ru.MMSS.ExportService;
using garvito.ru.MMSS.ExportService.MMExportAssistant_package;


namespace garvito.ngp.BusinessLayer.Impl
{
	class MMExportAssistantController : IExportController
	{
		public MMExportAssistantController(Robust<MMExportAssistant> assistant, MMExportAgentTask description)
		{
			_assistant = assistant;
			_description = convert(description);
		}

		#region IExportController Members

		public EExportControllerState State
		{
			get
			{
				// The success delegate overwrites this default. The error delegate passed here
				// throws ExportError instead of leaving the default in place.
				EExportControllerState state = EExportControllerState.NOT_STARTED;
				_assistant.ExecuteMethod(
					delegate(MMExportAssistant exportAssistant) { state = convert(exportAssistant.State()); },
					delegate(Exception e) { throw new ExportError(e.Message); });
				return state;
			}
		}

		public string LastError
		{
			get { throw new NotImplementedException(); }
		}

		public DateTime LastFrame
		{
			get
			{
				// State is read first, so an assistant that is not yet working, or in an unlisted
				// state, raises NotStarted before the timestamp is requested.
				if (State == EExportControllerState.NOT_STARTED)
					throw new NotStarted();

				DateTime result = DateTime.MinValue;
				_assistant.ExecuteMethod(
					delegate(MMExportAssistant assistant) { result = DateTime.Parse(assistant.LastFrameTimestamp); },
					delegate(Exception e) { throw new ExportError(e.Message); });
				return result;
			}
		}

		public void Start()
		{
			// Only a WORKING assistant blocks Start. A completed or broken export can be started
			// again with the same descriptor.
			if (State == EExportControllerState.STARTED)
				throw new AlreadyStarted();

			_assistant.ExecuteMethod(
				delegate(MMExportAssistant assistant) { assistant.StartExport(_description); },
				delegate(Exception e) { throw new ExportError(e.Message); });
		}

		public void Stop()
		{
			// Only a WORKING export can be broken. NOT_STARTED and COMPLETED both raise
			// NotStarted.
			if (State != EExportControllerState.STARTED)
				throw new NotStarted();

			_assistant.ExecuteMethod(
				delegate(MMExportAssistant assistant) { assistant.BreakExport(); },
				delegate(Exception e) { throw new ExportError(e.Message); });
		}

		public IList<MMYieldFile> GetResult(int startIndex, bool completeOnly)
		{
			// Only COMPLETED falls through to fetch results. A still-working export raises
			// NotCompleted.
			switch( State )
			{
				case EExportControllerState.NOT_STARTED:
					throw new NotStarted();
				case EExportControllerState.STARTED:
					throw new NotCompleted();
			}

			List<MMYieldFile> result = null;
			_assistant.ExecuteMethod(
				delegate(MMExportAssistant assistant) { result = ExtractYieldFiles(assistant.GetResult()); },
				delegate(Exception e) { throw new ExportError(e.Message); });

			// Paging is emulated by fetching everything and then dropping the first startIndex
			// entries. For example, with 5 files, startIndex 3 leaves 2 files, and startIndex 8 is
			// clamped to 5 and leaves an empty list.
			if (result != null && startIndex > 0)
				result.RemoveRange(0, Math.Min(startIndex, result.Count));

			return result;
		}

		#endregion

		#region IDisposable Members

		public void Dispose()
		{
			// A failure in Free is logged and not rethrown. The field is nulled so a second
			// Dispose does nothing.
			if (_assistant != null)
			{
				_assistant.ExecuteMethod(
					delegate(MMExportAssistant assistant) { assistant.Free(); },
					delegate(Exception e) { Log.Error(e, "Can't free export assistant"); }
					);
				_assistant = null;
			}
		}

		#endregion

		#region Private utility methods

		private Robust<MMExportAssistant> _assistant;
		private ExportDescriptor _description;

		/// <summary>
		/// The descriptor starts with an empty YieldFiles array and takes the task's user, its
		/// contexts and its common settings.
		/// </summary>
		static ExportDescriptor convert(MMExportAgentTask description)
		{
			if (description.Contexts.Count == 0)
				throw new ArgumentException("No camera to export");
			ExportDescriptor result  = new ExportDescriptor();
			result.YieldFiles = new YieldFile[0];
			result.Client.SetUserName(description.User);
			result.Contexts = ExportSettingsHelper.MakeContexts(description.Contexts);

			result.SessionSetting = ExportSettingsHelper.ExtractCommonSettings(description.Tunes, null);

			// ExportFlags is 1 for CLOUD, 7 for CLOUD_AND_LOCAL and 3 for any other target.
			switch( description.ExportTarget)
			{
				case MMExportAgentTask.EExportTarget.CLOUD:
					result.ExportFlags = 1;
					break;
				case MMExportAgentTask.EExportTarget.CLOUD_AND_LOCAL:
					result.ExportFlags = 7;
					break;

				default:
					result.ExportFlags = 3;
					break;
			}

		    return result;
		}

		/// <summary>
		/// A name is added only when its value is non-empty, so a file may carry LocalFile,
		/// CloudId, both or neither. Timestamps use the same exact format as the session controller
		/// and fall back to DateTime.MinValue.
		/// </summary>
		List<MMYieldFile> ExtractYieldFiles(ExportDescriptor result)
		{
			List<MMYieldFile> list = new List<MMYieldFile>();
			foreach (var file in result.YieldFiles)
			{
				MMYieldFile yieldFile = new MMYieldFile();
				yieldFile.Names = new Dictionary<MMYieldFile.ENameKind, string>();
				if (!string.IsNullOrEmpty(file.LocalPath))
					yieldFile.Names.Add(MMYieldFile.ENameKind.LocalFile, file.LocalPath);
				if (!string.IsNullOrEmpty(file.CloudId))
					yieldFile.Names.Add(MMYieldFile.ENameKind.CloudId, file.CloudId);

				DateTime t;
				if (!DateTime.TryParseExact(file.MaxTimestamp, "yyyyMMdd'T'HHmmss.ffffff", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out t))
					t = DateTime.MinValue;
				yieldFile.MaxTimestamp = t;

				if (!DateTime.TryParseExact(file.MinTimestamp, "yyyyMMdd'T'HHmmss.ffffff", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out t))
					t = DateTime.MinValue;
				yieldFile.MinTimestamp = t;
				yieldFile.MimeType = file.MimeType;
				list.Add(yieldFile);
			}

			return list;
		}

		/// <summary>
		/// COMPLETED and BREAKED both map to COMPLETED, so an export that was broken off reads as
		/// completed. Any value other than WORKING, COMPLETED or BREAKED becomes NOT_STARTED.
		/// </summary>
		static EExportControllerState convert(EAssistantState value)
		{
			switch( value )
			{
				case EAssistantState.WORKING:
					return EExportControllerState.STARTED;
				case EAssistantState.COMPLETED:
				case EAssistantState.BREAKED:
					return EExportControllerState.COMPLETED;
				default:
					return EExportControllerState.NOT_STARTED;
			}
		}

		#endregion
	}
}
