/*
 * Describes a RecordMultimedia rule action with a camera and an archive identifier, two intervals
 * (MinPrerecord and PostEventTimeout) and a frame rate. In XML the intervals are skipped in
 * TimeSpan form and carried as text through their Xml* properties, while the string and float
 * members are serialized directly. Equals, Clone and the copy constructor cover all five fields.
 */
using garvito.ngp.BusinessLayer.RuleAction;
using garvito.ru.ORM;

using System;
using System.Xml.Serialization;


namespace garvito.ngp.BusinessLayer.Impl
{
    public class RecordMultimediaAction : Action, IRecordMultimediaAction
    {
        /// <summary>
        /// Идентификатор камеры
        /// </summary>
        private String _camera;
        public String Camera
        {
            get
            {
                return _camera;
            }
            set
            {
                _camera = value;
            }
        }
        /// <summary>
        /// Идентификатор архива
        /// </summary>
        private String _archive;
        public String Archive
        {
            get
            {
                return _archive;
            }
            set
            {
                _archive = value;
            }
        }
        /// <summary>
        /// Пререкорд
        /// </summary>
        private TimeSpan _minPrerecord;
        [XmlIgnore]
        public TimeSpan MinPrerecord
        {
            get
            {
                return _minPrerecord;
            }
            set
            {
                _minPrerecord = value;
            }
        }
        /// <summary>
        /// Written with TimeSpan.ToString, so a 10-second interval becomes "00:00:10". The setter
        /// needs text that TimeSpan.Parse accepts, or it throws.
        /// </summary>
        [XmlElement(ElementName = "MinPrerecord")]
        public String XmlMinPrerecord
        {
            get
            {
                return _minPrerecord.ToString();
            }
            set
            {
                _minPrerecord = TimeSpan.Parse(value);
            }
        }
        private TimeSpan _postEventTimeout;
        /// <summary>
        /// Время, в течение которого происходит запись после наступления события.
        /// </summary>
        [XmlIgnore]
        public TimeSpan PostEventTimeout
        {
            get
            {
                return _postEventTimeout;
            }

            set
            {
                _postEventTimeout = value;
            }
        }

        /// <summary>
        /// Same text scheme as XmlMinPrerecord. An interval that was never assigned is
        /// TimeSpan.Zero and serializes as "00:00:00".
        /// </summary>
        [XmlElement(ElementName = "PostEventTimeout")]
        public String XmlPostEventTimeout
        {
            get
            {
                return _postEventTimeout.ToString();
            }
            set
            {
                _postEventTimeout = TimeSpan.Parse(value);
            }
        }
        private float _fps;
        /// <summary>
        /// Has no Xml attribute, so the XML serializer writes it as an element named Fps containing
        /// the float's text.
        /// </summary>
        public float Fps
        {
            get
            {
                return _fps;
            }
            set
            {
                _fps = value;
            }
        }

        /// <summary>
        /// Copies both intervals through their tick counts and the other three members directly.
        /// The copied intervals are equal to the source values.
        /// </summary>
        public RecordMultimediaAction(IRecordMultimediaAction a)
        {
            _camera = a.Camera;
            _archive = a.Archive;
            _postEventTimeout = new TimeSpan(a.PostEventTimeout.Ticks);
            _minPrerecord = new TimeSpan(a.MinPrerecord.Ticks);
            _fps = a.Fps;
        }

        public RecordMultimediaAction()
        {

        }

        public override RuleActionType ActionType()
        {
            return RuleActionType.RecordMultimedia;
        }

        public override bool Equals(object other)
        {
            RecordMultimediaAction a = other as RecordMultimediaAction;
            if (a == null)
                return false;
            // Equal only when all five members match. Strings are compared by value, intervals to
            // the tick, and the frame rate exactly with float ==.
            return _camera == a._camera
                && _archive == a._archive
                && _postEventTimeout.Equals(a._postEventTimeout)
                && _minPrerecord.Equals(a._minPrerecord)
                && _fps == a._fps;
        }
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// Produces an independent instance. TimeSpan and float are value types and strings are
        /// immutable, so a later setter call on either object does not affect the other.
        /// </summary>
        public override object Clone()
        {
            RecordMultimediaAction a = new RecordMultimediaAction();
            a._camera = _camera;
            a._archive = _archive;
            a._postEventTimeout = TimeSpan.FromTicks(_postEventTimeout.Ticks);
            a._minPrerecord = TimeSpan.FromTicks(_minPrerecord.Ticks);
            a._fps = _fps;
            return a;
        }
    }
}
