/*
 * Two-way model for a group action. The constructor copies the group id and wraps the nested
 * action in its own model. Build rebuilds the nested action recursively.
 */
using System;
using garvito.ngp.BusinessLayer.Impl;
using lorvivio.Core;
using lorvivio.Attributes;
using lorvivio.Interfaces;
using lorvivio.Utility;

namespace lorvivio.Domain.Rules.Actions
{
    [ModelObjectType(typeof(GroupAction))]
    class GroupActionModel : BaseModelObject
    {
        public GroupActionModel()
        {
        }

        public GroupActionModel(GroupAction action)
        {
            Group = action.Group;
            Action = ModelObjectHelper.CreateModel(action.Action);
        }

        public Guid Group { get; set; }
        public IModelObject Action { get; set; }

        public override object Build()
        {
            // Action must be set, because Build calls Action.Build; the parameterless constructor
            // leaves it null.
            var action = new GroupAction
            {
                Group = Group,
                Action = Action.Build()
            };

            return action;
        }
    }
}
