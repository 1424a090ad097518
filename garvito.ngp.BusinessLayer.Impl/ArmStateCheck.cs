/*
 * Macro check holding one camera name. It is copied, compared, and read or written as a single
 * Camera element inside the Check wrapper that RuleCheck produces.
 */
using System;
using garvito.ngp.BusinessLayer.RuleAction;

namespace garvito.ngp.BusinessLayer.Impl
{
    /// <summary>
    /// Свойства проверки для макроса.
    /// </summary>
	public class ArmStateCheck : RuleCheck, IArmStateCheck
	{
        /// <summary>
        /// Камера.
        /// </summary>
		public string Camera { get; set; }

		public ArmStateCheck()
		{
			Camera = string.Empty;
		}

        /// <summary>
        /// конструктор копирования.
        /// </summary>
		public ArmStateCheck(IArmStateCheck check)
		{
            // Needs check.Camera to be non-null; Clone on a string returns the same instance.
            Camera = (String)check.Camera.Clone();
		}

        /// <summary>
        /// Равенство.
        /// </summary>
        /// <param name="other">Объект.</param>
        /// <returns>Результат.</returns>
		public override bool Equals(RuleCheck other)
		{
			ArmStateCheck check = other as ArmStateCheck;
			if (check == null)
				return false;

			return Camera == check.Camera;
		}

		public override Object Clone()
		{
			return new ArmStateCheck(this);
		}

		/// <summary>
		/// The reader must be on the Camera element, right after the Type element that
		/// RuleCheck.Deserialize reads.
		/// </summary>
		public override void TakeDataFromXml(System.Xml.XmlReader reader)
		{
			Camera = reader.ReadElementString("Camera");
		}

		public override void DumpDataToXml(System.Xml.XmlWriter writer)
		{
			writer.WriteElementString("Camera", Camera);
		}
	}
}
