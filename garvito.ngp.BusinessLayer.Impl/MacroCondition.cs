/*
 * Defines the common base of the macro conditions: a Path field, abstract copy, abstract XML read
 * and write, and abstract equality. It also has a factory that wraps any condition interface
 * object in its matching concrete class. Each subclass here writes Path first and reads its
 * elements back in the same order. Equality goes through the typed Equals, which the subclasses
 * here make false for null or for a different concrete type.
 */
using System;
using System.Xml;

namespace garvito.ngp.BusinessLayer.Impl
{
	public abstract class MacroCondition : IEquatable<MacroCondition>, ICloneable
	{
		/// <summary>
		/// Starts as an empty string, so the subclasses' Path.Clone() calls and XML writing have a
		/// value before any path is set.
		/// </summary>
		public String	Path	= "";

		protected MacroCondition()
		{
		}

		// A copy keeps the path of the condition it is made from.
		protected MacroCondition(Object source)
		{
			var src = source as MacroCondition;
			if (src != null)
				Path = src.Path;
		}

		public abstract void DumpDataToXml(XmlWriter writer);
		public abstract void TakeDataFromXml(XmlReader reader);
		public abstract Object Clone();

		public void ResetPaths(String path)
		{
			Path = path;
		}

		public override Boolean Equals(Object other)
		{
			// An argument that is not a MacroCondition becomes null, and that null is passed on to
			// the typed override.
			return Equals(other as MacroCondition);
		}

		public abstract Boolean Equals(MacroCondition other);

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		/// <summary>
		/// Checks the interfaces in a fixed order and returns a copy built from the first one the
		/// object implements. An object implementing two of them is therefore converted by the
		/// earlier check. Null, or an object implementing none of them, ends in ArgumentException.
		/// </summary>
		public static MacroCondition Convert(Object iCondition)
		{
			var cond = iCondition as ITimezoneMacroCondition;
			if (cond != null)
				return new TimezoneMacroCondition(cond);

			var detCond = iCondition as IDetectorMacroCondition;
			if (detCond != null)
				return new DetectorMacroCondition(detCond);

			var alertCond = iCondition as IAlertMacroCondition;
			if (alertCond != null)
				return new AlertMacroCondition(alertCond);

			var devCond = iCondition as IDeviceMacroCondition;
			if (devCond != null)
				return new DeviceMacroCondition(devCond);

			var wCond = iCondition as IWriteMacroCondition;
			if (wCond != null)
				return new WriteMacroCondition(wCond);

			var rCond = iCondition as IRelayMacroCondition;
			if (rCond != null)
				return new RelayMacroCondition(rCond);

			var ptzCond = iCondition as IPtzMacroCondition;
			if (ptzCond != null)
				return new PtzMacroCondition(ptzCond);

			var audCond = iCondition as IAuditMacroCondition;
			if (audCond != null)
				return new AuditMacroCondition(audCond);

			var volCond = iCondition as IVolumeHealthCondition;
			if (volCond != null)
				return new VolumeHealthCondition(volCond);

			var textCond = iCondition as ITextEventCondition;
			if (textCond != null)
				return new TextEventCondition(textCond);

			var stateCond = iCondition as IServerStateCondition;
			if (stateCond != null)
				return new ServerStateCondition(stateCond);

			var armCond = iCondition as IArmStateCondition;
			if (armCond != null)
				return new ArmStateCondition(armCond);

			var faceCond = iCondition as IFaceMacroCondition;
			if(faceCond != null)
				return new FaceMacroCondition(faceCond);

			var plateCond = iCondition as IPlateMacroCondition;
			if ( plateCond != null )
				return new PlateMacroCondition( plateCond );

			var statCond = iCondition as IStatisticsCondition;
			if(statCond != null )
				return new StatisticsCondition(statCond);

			var licServCond = iCondition as ILicenseServerCondition;
			if(licServCond != null)
				return new LicenseServerCondition(licServCond);

			throw new ArgumentException("Invalid 'iCondition' argument.");
		}
	}
}
