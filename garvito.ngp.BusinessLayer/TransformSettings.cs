/*
 * Settings used when binding a data source. BindingSettings bundles a transport, archive sources,
 * port parameters and a preroll flag, and its static CreateAppData builds an AppData tagged with a
 * four-character code for the chosen type. JitterBufferParams holds a lower and an upper time
 * bound fixed at construction.
 */
using garvito.ngp.BusinessLayer.Archive;
using garvito.ngp.BusinessLayer.Global;
using garvito.ngp.Common;
using garvito.ru.MMSS.MonitorR;
using garvito.ru.MMSS.MonitorR.PortParams;
using System;
using System.Collections.Generic;

namespace garvito.ngp.BusinessLayer
{
	public class BindingSettings
	{
		public NetworkTransportType               Transport;
		public IEnumerable<IArchiveDataSource>    Archives;
		public Object                             PortParams;
		public Boolean                            Preroll;

		/// <summary>
		/// With every default, this also serves as the parameterless form. A single archive is
		/// wrapped in a one-element list, but a null archive leaves Archives null rather than
		/// empty, so readers must check for null.
		/// </summary>
		public BindingSettings(NetworkTransportType transport = NetworkTransportType.EAUTO, IArchiveDataSource archive = null, Object portParams = null, Boolean preroll = false)
		{
			List<IArchiveDataSource> archives = null;
			if (archive != null)
			{
				archives = new List<IArchiveDataSource>();
				archives.Add(archive);
			}

			Transport = transport;
			Archives = archives;
			PortParams = portParams;
			Preroll = preroll;
		}

		/// <summary>
		/// Stores the archive sequence as given without copying it, so a lazily evaluated sequence
		/// is enumerated again each time readers iterate Archives.
		/// </summary>
		public BindingSettings(NetworkTransportType           transport,
		                       IEnumerable<IArchiveDataSource> archives,
		                       Object                         portParams,
		                       Boolean                        preroll)
		{
			Transport          = transport;
			Archives           = archives;
			PortParams         = portParams;
			Preroll            = preroll;
		}

		/// <summary>
		/// Maps each listed type to its four-character code together with the main port index; any
		/// other value, including an undefined integer cast to the enum, throws
		/// ArgumentOutOfRangeException naming the type parameter.
		/// </summary>
		public static AppData CreateAppData(AppDataType type, Int32 mainPortIndex)
		{
			switch(type)
			{
				case AppDataType.VMDA:
					return new AppData(Utils.MakeFourcc('V', 'M', 'D', 'A'), mainPortIndex);

				case AppDataType.SVOV:
					return new AppData(Utils.MakeFourcc('S', 'V', 'O', 'L'), mainPortIndex);

				case AppDataType.HBON:
					return new AppData(Utils.MakeFourcc('H', 'B', 'O', 'N'), mainPortIndex);

				case AppDataType.MASK:
					return new AppData(Utils.MakeFourcc('M', 'A', 'S', 'K'), mainPortIndex);
			}
			throw new ArgumentOutOfRangeException("type");
		}
	}

	public struct JitterBufferParams
	{
		public readonly TimeSpan LowerBound;
		public readonly TimeSpan UpperBound;

		public JitterBufferParams(TimeSpan lower, TimeSpan upper)
		{
			LowerBound = lower;
			UpperBound = upper;
		}
	}
}
