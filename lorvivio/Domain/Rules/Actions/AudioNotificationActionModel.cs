/*
 * Mirrors an AudioNotificationAction as an editable model holding its Notifier and Timeout; the
 * second constructor copies them in and Build copies them back out.
 */
using System;
using garvito.ngp.BusinessLayer.Impl;
using lorvivio.Attributes;

namespace lorvivio.Domain.Rules.Actions
{
    [ModelObjectType(typeof(AudioNotificationAction))]
    internal class AudioNotificationActionModel : BaseModelObject
    {
        /// <summary>
        /// Leaves Notifier null and Timeout at TimeSpan.Zero until they are set.
        /// </summary>
        public AudioNotificationActionModel()
        {
        }

        public AudioNotificationActionModel(AudioNotificationAction action)
        {
            Notifier = action.Notifier;
            Timeout = action.Timeout;
        }
        
        public String Notifier { get; set; }
        public TimeSpan Timeout { get; set; }

        
        public override object Build()
        {
            return new AudioNotificationAction() { Notifier = Notifier, Timeout = Timeout };
        }
    }
}
