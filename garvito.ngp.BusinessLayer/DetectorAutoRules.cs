using System;
using System.Collections.Generic;
using Drarerex.Ngp.BusinessLayer;

namespace garvito.ngp.BusinessLayer
{
	/// <summary>
	/// Набор возможных типов действий автоматических правил
	/// </summary>
	public enum AutoRuleActionType
	{
		EmailNotification,
		GotoPreset,
		RaiseAlert,
		SmsNotification,
		SwitchRelay,
		VoiceNotification,
		WriteArchive,
		UnknownRuleActionType,
		CreateArchive,
		Custom,
		GoToPresetOperation,
		MakePhoto,
		MakePhotoOperation,
		PlayVideo,
		PlayVideoOperation,
		ShowAlert
	}

	/// <summary>
	/// Параметры автоматических правил
	/// </summary>
	public class DetectorAutoRules
	{
		/// <summary>
		/// Необходимо ли включенное состояние камеры для срабатывания автоматических правил
		/// </summary>
        public bool OnlyIfArmed;

		/// <summary>
		/// Действия
		/// </summary>
        public IEnumerable<object> Actions;

		/// <summary>
		/// Пустой конструктор
		/// </summary>
		public DetectorAutoRules()
			: this(false, new List<object>())
		{
		}

		/// <summary>
		/// конструктор
		/// </summary>
		/// <param name="onlyIfArmed">Необходимо ли включенное состояние камеры для срабатывания автоматических правил</param>
		/// <param name="actions">Действия автоматических правил</param>
		public DetectorAutoRules(bool onlyIfArmed, IEnumerable<object> actions)
		{
			OnlyIfArmed = onlyIfArmed;
			Actions = actions;
		}

		public override bool Equals(object obj)
		{
			if (obj == null || GetType() != obj.GetType()) 
				return false;

			var o = (DetectorAutoRules)obj;

			var actionsList = new List<object>(Actions ?? new List<object>());
			var oActionsList = new List<object>(o.Actions ?? new List<object>());

			if (actionsList.Count != oActionsList.Count)
				return false;

			for (int i = 0; i < actionsList.Count; i++)
			{
				var action = actionsList[i];
				var objAction = oActionsList[i];

                if((action != null || objAction != null) && !(action != null && action.Equals(objAction)))
				{
					return false;
				}
			}

			return OnlyIfArmed == o.OnlyIfArmed;
		}

		public override int GetHashCode()
		{
			int hash = OnlyIfArmed.GetHashCode();
			if (Actions != null)
			{
				foreach (var action in Actions)
					hash = hash * 31 + (action != null ? action.GetHashCode() : 0);
			}
			return hash;
		}
	}


	/// <summary>
	/// Расширенные параметры автоматических правил
	/// </summary>
	public class DetectorAutoRulesEx : DetectorAutoRules
	{
		/// <summary>
		/// Таймзона
		/// </summary>
		public Guid Timezone;

		/// <summary>
		/// конструктор
		/// </summary>
		/// <param name="rules">Автоматические правила</param>
		/// <param name="tz">Таймзона</param>
		public DetectorAutoRulesEx(DetectorAutoRules rules, Guid tz)
			: base(rules.OnlyIfArmed, rules.Actions)
		{
			Timezone = tz;
		}

		public override bool Equals(object obj)
		{
			if (obj == null || GetType() != obj.GetType()) 
				return false;

			var o = (DetectorAutoRulesEx)obj;
			return base.Equals(o) && Timezone.Equals(o.Timezone);
		}

		public override int GetHashCode()
		{
			return base.GetHashCode() ^ Timezone.GetHashCode();
		}
	}
}
