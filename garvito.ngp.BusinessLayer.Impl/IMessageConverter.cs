/*
 * Contract for turning an event object into system messages, reporting the event type it handles
 * and a maximum severity.
 */
using System.Collections.Generic;

using ConfiguratorInterface;

using System;


namespace garvito.ngp.BusinessLayer.Impl
{
    #region IMessageConverter

    interface IMessageConverter
    {
        IEnumerable<ISystemMessage> Convert(object obj, IAdminClientHelper adminHelper);
        Type EventType { get; }
        SystemMessageSeverity MaxSeverity { get; }
    }

    #endregion
}
