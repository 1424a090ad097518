/*
 * Model for a sink audio notification action with state control, source endpoint, sink endpoint
 * and timeout. The constructor copies these from an action, and Build produces a new action from
 * them.
 */
using System;
using garvito.ngp.BusinessLayer.Impl;
using lorvivio.Core;
using lorvivio.Attributes;
using lorvivio.Interfaces;

namespace lorvivio.Domain.Rules.Actions
{
    [ModelObjectType(typeof(SinkAudioNotificationAction))]
    class SinkAudioNotificationActionModel : BaseModelObject
    {
        public SinkAudioNotificationActionModel()
        {
        }

        public SinkAudioNotificationActionModel(SinkAudioNotificationAction action)
        {
            StateControl = action.StateControl;
            SourceEndpoint = action.SourceEndpoint;
            SinkEndpoint = action.SinkEndpoint;
            Timeout = action.Timeout;
        }

        public string StateControl { get; set; }
        public string SourceEndpoint { get; set; }
        public string SinkEndpoint { get; set; }
        /// <summary>
        /// Timeout is a TimeSpan that stays zero when the parameterless constructor is used and the
        /// value is not set.
        /// </summary>
        public TimeSpan Timeout { get; set; }

        public override object Build()
        {
            var action = new SinkAudioNotificationAction
            {
                StateControl = StateControl,
                SourceEndpoint = SourceEndpoint,
                SinkEndpoint = SinkEndpoint,
                Timeout = Timeout
            };

            return action;
        }
    }
}
