/*
 * Model for a GUI action that copies id, data and cancel data from an existing action and builds a
 * new action from the same three values. The parameterless constructor lets the values be set one
 * by one before Build.
 */
using System;
using garvito.ngp.BusinessLayer.Impl;
using lorvivio.Core;
using lorvivio.Attributes;
using lorvivio.Interfaces;

namespace lorvivio.Domain.Rules.Actions
{
    [ModelObjectType(typeof(GuiAction))]
    class GuiActionModel : BaseModelObject
    {
        public GuiActionModel()
        {
        }

        public GuiActionModel(GuiAction action)
        {
            Id = action.Id;
            Data = action.Data;
            CancelData = action.CancelData;
        }

        public Guid Id { get; set; }
        public string Data { get; set; }
        public string CancelData { get; set; }

        public override object Build()
        {
            var action = new GuiAction
            {
                Id = Id,
                Data = Data,
                CancelData = CancelData
            };

            return action;
        }
    }
}
