/*
 * Holds a macro as editable model objects. The IMacro constructor converts each condition, each
 * event rule and the mode through ModelObjectHelper, dropping the macro's own keys, and Build
 * converts them back into a new Macro.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using garvito.ngp.BusinessLayer;
using garvito.ngp.BusinessLayer.Impl;
using lorvivio.Interfaces;
using lorvivio.Utility;

namespace lorvivio.Domain
{
	public class RuleModel
	{
		public RuleModel()
		{
			Conditions = new List<IModelObject>();
			EventRules = new List<IModelObject>();
		}

		public RuleModel(IMacro macro)
		{
			Conditions = macro.Conditions.Select(c => ModelObjectHelper.CreateModel(c.Value)).ToList();
			EventRules = macro.EventRules.Select(c => ModelObjectHelper.CreateModel(c.Value)).ToList();
			Id = macro.Id;
			Name = macro.Name;
			Mode = ModelObjectHelper.CreateModel(macro.Mode);
		}

		public Guid Id { get; set; }
		public string Name { get; set; }
		public IModelObject Mode { get; set; }
		public List<IModelObject> Conditions { get; set; }

		public List<IModelObject> EventRules { get; set; }

		public IMacro Build()
		{
			var rule = new Macro();
			// A model with no id gets a fresh GUID, so a new rule receives its identity only when
			// it is built.
			rule.Id = Id.Equals(Guid.Empty) ? Guid.NewGuid() : Id;
			rule.Name = Name;
			rule.Mode = Mode.Build() as IMacroMode;

			// Entries are written at indexes 0, 1, 2 and so on in list order. The counter is reset
			// before the event rules so that both collections start at 0.
			ushort i = 0;
			Conditions.ForEach(condition => rule.Conditions[i++] = condition.Build());

			i = 0;
			EventRules.ForEach(eventRule => rule.EventRules[i++] = eventRule.Build());
			
			return rule;
		}
	}
}
