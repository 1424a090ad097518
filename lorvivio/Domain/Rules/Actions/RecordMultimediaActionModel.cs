/*
 * Model for a record-multimedia action carrying camera, archive, minimum prerecord time and
 * post-event timeout. The constructor copies these from an action, and Build makes a new action
 * from them.
 */
using System;
using garvito.ngp.BusinessLayer.Impl;
using lorvivio.Core;
using lorvivio.Attributes;
using lorvivio.Interfaces;

namespace lorvivio.Domain.Rules.Actions
{
    [ModelObjectType(typeof(RecordMultimediaAction))]
    class RecordMultimediaActionModel : BaseModelObject
    {
        public RecordMultimediaActionModel()
        {
        }

        public RecordMultimediaActionModel(RecordMultimediaAction action)
        {
            Camera = action.Camera;
            Archive = action.Archive;
            MinPrerecord = action.MinPrerecord;
            PostEventTimeout = action.PostEventTimeout;
        }

        public string Camera { get; set; }
        public string Archive { get; set; }
        /// <summary>
        /// Both TimeSpan values default to zero, so a model from the parameterless constructor
        /// builds an action with zero prerecord and zero timeout unless they are set.
        /// </summary>
        public TimeSpan MinPrerecord { get; set; }
        public TimeSpan PostEventTimeout { get; set; }

        public override object Build()
        {
            var action = new RecordMultimediaAction
            {
                Camera = Camera,
                Archive = Archive,
                MinPrerecord = MinPrerecord,
                PostEventTimeout = PostEventTimeout,
            };

            return action;
        }
    }
}
