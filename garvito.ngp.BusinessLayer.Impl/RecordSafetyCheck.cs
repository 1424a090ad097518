/*
 * Record check variant that adds no data. It differs from RecordCheck only by its type, which
 * RuleCheck writes as a distinct Type code.
 */
using garvito.ngp.BusinessLayer.RuleAction;
using System;

namespace garvito.ngp.BusinessLayer.Impl
{
	public class RecordSafetyCheck : RecordCheck, IRecordSafetyCheck
	{
		public RecordSafetyCheck()
			: base()
		{
		}

        public RecordSafetyCheck(IRecordSafetyCheck check)
			: base(check)
		{
		}

		public override bool Equals(RuleCheck other)
		{	
            // Only another RecordSafetyCheck can compare equal here, and then by the same three
            // values.
            RecordSafetyCheck check = other as RecordSafetyCheck;
			if (check == null)
				return false;

			if (Camera != check.Camera)
				return false;
			if (Archive != check.Archive)
				return false;
			if (!Depth.Equals(check.Depth))
				return false;

			return true;
		}

		public override Object Clone()
		{
			return new RecordSafetyCheck(this);
		}
	}
}
