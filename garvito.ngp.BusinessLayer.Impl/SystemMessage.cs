/*
 * System event record whose parameters are filled lazily. Getter delegates placed in ParamsGetters
 * run once, on the first read of EventParameters, and can add entries through AddParameter.
 */
using System;
using System.Collections.Generic;
using garvito.ngp.Common;

namespace garvito.ngp.BusinessLayer.Impl
{
    class SystemMessage : ISystemMessage
    {
        public SystemMessage(garvito.ru.Notification.DateTime date, SystemMessageSeverity severity, SystemEventType eventType)
        {
            // The notification time is converted from its POSIX value by Utils.ParsePosixTime.
            _date = Utils.ParsePosixTime(date.value);
            _severity = severity;
            _eventType = eventType;
        }

        public List<ParamsGetter> ParamsGetters
        {
            get { return _paramsGetters; }
        }

        public DateTime Date
        {
            get { return _date; }
            set { _date = value; }
        }

        public SystemMessageSeverity Severity
        {
            get { return _severity; }
            set { _severity = value; }
        }

        public SystemEventType EventType
        {
            get { return _eventType; }
            set { _eventType = value; }
        }

        public IEnumerable<KeyValuePair<SystemEventParameterType, string>> EventParameters
        {
            get
            {
                // The lock keeps concurrent first reads from running the getters twice. A failing
                // getter is logged and skipped, and the list is marked filled anyway, so getters
                // added afterwards never run.
                lock (_lockThis)
                {
                    if (!_paramsFilled)
                    {
                        foreach (ParamsGetter getter in _paramsGetters)
                        {
                            try
                            {
                                getter();
                            }
                            catch (Exception e)
                            {
                                Utils.Log("Couldn't get parameters: {0}", e.Message);
                            }
                        }

                        _paramsFilled = true;
                    }

                    // The field itself is returned rather than a copy, so later AddParameter calls
                    // show up in it.
                    return _params;
                }
            }
        }

        internal void AddParameter(SystemEventParameterType type, string value)
        {
            _params.Add(new KeyValuePair<SystemEventParameterType, string>(type, value));
        }

        public delegate void ParamsGetter();

        bool _paramsFilled;

        DateTime _date;
        SystemMessageSeverity _severity;
        SystemEventType _eventType;

        object _lockThis = new object();
        List<ParamsGetter> _paramsGetters = new List<ParamsGetter>();

        List<KeyValuePair<SystemEventParameterType, string>> _params = new List<KeyValuePair<SystemEventParameterType, string>>();
    }
}
