/*
 * Wraps a remote export Session behind IExportController, turning its state, last frame time and
 * paged results into business-layer types. Every member turns session exceptions into business
 * exceptions: XAlreadyStarted becomes AlreadyStarted, XBadSources becomes BadSources, XNotStarted
 * becomes NotStarted, and anything else becomes ExportError carrying only the message. The
 * contexts and settings given to the constructor are kept until Start hands them to the session.
 * Dispose destroys the session and drops the field and the settings.
 */
using System;
using System.Collections.Generic;


using garvito.ngp.Common;
using garvito.ngp.Common.Logging;
using garvito.ru.MMSS.Export;
using Session_package = garvito.ru.MMSS.Export.Session_package;


namespace garvito.ngp.BusinessLayer.Impl
{
	class ExportSessionController : IExportController
	{
		public ExportSessionController(Session session, MMContext[] contexts, Setting[] param)
		{
			_contexts = contexts;
			_session = session;
		    _params = param;
		}

		#region IExportController Members

        public EExportControllerState State
        {
			get
			{
				try
				{
					// A failure while reading the remote state surfaces as ExportError.
					return convert(_session.State);
				}
				catch (Exception e)
				{
					throw new ExportError(e.Message);
				}
			}
		}

		public string LastError
		{
			get
			{
				try
				{
					return _session.LastError;
				}
				catch (Exception e)
				{
					throw new ExportError(e.Message);
				}
			}
		}

		public DateTime LastFrame
		{
			get
			{
				try
				{
					// Reads State first, so a session that is still CREATED, or in an unlisted
					// state, raises NotStarted before the frame is fetched.
					if (State == EExportControllerState.NOT_STARTED)
						throw new NotStarted();

					string lastFrame = _session.LastFrame;
					// A null or empty frame string means no frame yet, and DateTime.MinValue is
					// returned as the sentinel.
					if( string.IsNullOrEmpty(lastFrame) )
						return DateTime.MinValue;

					return Utils.ParsePosixTime(lastFrame);
				}
				catch (NotStarted e)
				{
					// NotStarted gets its own catch so the general handler below does not wrap it
					// in ExportError.
					throw e;
				}
				catch (Exception e)
				{
					throw new ExportError(e.Message);
				}
			}
		}

	    public void Start()
	    {
	        try
	        {
	            // The contexts and settings from the constructor are passed to the session
	            // unchanged.
	            _session.Start(_contexts, _params, -1);
	        }
	        catch (Session_package.XAlreadyStarted)
	        {
	            throw new AlreadyStarted();
	        }
	        catch (Session_package.XBadSources)
	        {
	            throw new BadSources();
	        }
	        catch (Exception e)
	        {
	            throw new ExportError(e.Message);
	        }
	    }

		public void Stop()
		{
			try
			{
				_session._Stop();
			}
			catch (Session_package.XNotStarted)
			{
				throw new NotStarted();
			}
			catch (Exception e)
			{
				throw new ExportError(e.Message);
			}
		}

		public IList<MMYieldFile> GetResult(int startIndex, bool completeOnly)
		{
			try
			{
				// The session does the paging itself, so startIndex and completeOnly are passed
				// straight through and only the returned array is converted.
				return ExtractYieldFiles(_session.GetResultPaged(startIndex, completeOnly));
			}
			catch (Session_package.XNotStarted)
			{
				throw new NotStarted();
			}
			catch (Exception e)
			{
				throw new ExportError(e.Message);
			}
		}

		#endregion

		#region IDisposable Members

		public void Dispose()
		{
			try
			{
				// The field is nulled after Destroy, so a repeated Dispose skips it. Any error
				// from Destroy is swallowed, so Dispose does not throw from here.
				if (_session != null)
				{
					_session.Destroy();
					_session = null;
				}
			}
			catch
			{ }

			_params = null;
		}

		#endregion

		#region Private utility methods

		Session _session;
		MMContext[] _contexts;
		Setting[] _params;

		/// <summary>
		/// Maps session states one to one except STARTING, which becomes STARTED, and any unlisted
		/// value, which becomes NOT_STARTED.
		/// </summary>
		private static EExportControllerState convert(Session_package.EState value)
		{
			switch (value)
			{
				case Session_package.EState.CREATED:
					return EExportControllerState.NOT_STARTED;
				case Session_package.EState.STARTING:
					return EExportControllerState.STARTED;
				case Session_package.EState.RUNNING:
					return EExportControllerState.RUNNING;
				case Session_package.EState.FINISHED:
					return EExportControllerState.FINISHED;
				case Session_package.EState.CANCELED:
					return EExportControllerState.CANCELED;
				case Session_package.EState.FAILED:
					return EExportControllerState.FAILED;
				default:
					return EExportControllerState.NOT_STARTED;
			}
		}

		/// <summary>
		/// Each YieldFile becomes an MMYieldFile whose only name is its Path as LocalFile.
		/// </summary>
		List<MMYieldFile> ExtractYieldFiles(YieldFile[] result)
		{
			List<MMYieldFile> list = new List<MMYieldFile>();
			foreach (var file in result)
			{
				MMYieldFile yieldFile = new MMYieldFile();
				yieldFile.Names = new Dictionary<MMYieldFile.ENameKind, string>();
				yieldFile.Names.Add(MMYieldFile.ENameKind.LocalFile, file.Path);

				DateTime t;
				// The format needs eight date digits, a literal T, six time digits, a dot and six
				// fractional digits. Any other text, including null, falls back to
				// DateTime.MinValue.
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

		#endregion
	}
}
