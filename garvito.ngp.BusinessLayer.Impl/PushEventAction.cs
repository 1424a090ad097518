/*
 * Rule action describing a push notification. It holds a title, subtitle, body and recipient list,
 * plus a video-attach flag and export agent, camera, archive, window length and window offset
 * values. ActionHolder serializes it by reflection, so the ignored typed properties Recipients,
 * Span and Offset travel through their Xml counterparts under the same element names. The copy
 * constructor and Clone produce independent recipient arrays, and Equals compares all ten stored
 * values.
 */
using System;
using System.Xml.Serialization;
using garvito.ru.ORM;
using garvito.ngp.Common.Config;
using garvito.ngp.BusinessLayer.RuleAction;
using System.Collections.Generic;
using System.Linq;

namespace garvito.ngp.BusinessLayer.Impl
{
    public class PushEventAction : Action, IPushEventAction
    {
        /// <summary>
        /// Текст ссобщения.
        /// </summary>
        public string Title
        {
            get { return _title; }
            set { _title = value; }
        }
        private string _title;

        /// <summary>
        /// Текст ссобщения.
        /// </summary>
        public string Subtitle
        {
            get { return _subtitle; }
            set { _subtitle = value; }
        }
        private string _subtitle;

        /// <summary>
        /// Текст ссобщения.
        /// </summary>
        public string Body
        {
            get { return _body; }
            set { _body = value; }
        }
        private string _body;

        /// <summary>
        /// Адреса получателей.
        /// </summary>
        [XmlIgnore]
        public string[] Recipients
        {
            get { return _recipients.Data; }
            set { _recipients.Data = value; }
        }

        /// <summary>
        /// Адреса получателей.
        /// </summary>
        [XmlElement(ElementName = "Recipients")]
        public BoostVector<string> XmlRecipients
        {
            get { return _recipients; }
            set { _recipients = value; }
        }

        /// <summary>
        /// Прилагать ли запись видео. 
        /// </summary>
        public bool AttachVideo
        {
            get { return _attachVideo; }
            set { _attachVideo = value; }
        }
        private bool _attachVideo;

        /// <summary>
        /// Укзатель на MM экспортер.
        /// </summary>
        public string ExportAgent
        {
            get { return _exportAgent; }
            set { _exportAgent = value; }
        }
        private string _exportAgent;

        /// <summary>
        /// Размер окна.
        /// </summary>
        [XmlIgnore]
        public TimeSpan Span
        {
            get { return _span; }
            set { _span = value; }
        }
        private TimeSpan _span;

        /// <summary>
        /// Размер окна.
        /// </summary>
        [XmlElement(ElementName = "Span")]
        public string XmlSpan
        {
            get { return _span.ToString(); }
            set { _span = TimeSpan.Parse(value); }
        }

        /// <summary>
        /// Сдвиг окна относительно события.
        /// </summary>
        [XmlIgnore]
        public TimeSpan Offset
        {
            get { return _offset; }
            set { _offset = value; }
        }
        private TimeSpan _offset;

        /// <summary>
        /// Сдвиг окна относительно события.
        /// </summary>
        [XmlElement(ElementName = "Offset")]
        public string XmlOffset
        {
            get { return _offset.ToString(); }
            set { _offset = TimeSpan.Parse(value); }
        }

        /// <summary>
        /// Created with the object so the Recipients getter has a vector to reach on a new
        /// instance.
        /// </summary>
        private BoostVector<string> _recipients = new BoostVector<string>();

        public string Camera
        {
            get { return _camera; }
            set { _camera = value; }
        }
        private string _camera;

        public string Archive
        {
            get { return _archive; }
            set { _archive = value; }
        }
        private string _archive;

        /// <summary>
        /// Copies every value from another IPushEventAction and turns null strings into empty
        /// strings. Recipients are copied into a new array only when non-null; otherwise the fresh
        /// vector is kept.
        /// </summary>
        public PushEventAction(IPushEventAction a)
        {
          _title       = a.Title != null ? (string)a.Title.Clone() : "";
          _subtitle    = a.Subtitle != null ? (string)a.Subtitle.Clone() : "";
          _body        = a.Body != null ? (string)a.Body.Clone() : "";
          if (a.Recipients != null)
            _recipients.Data = new List<string>(a.Recipients).ToArray();
          _attachVideo = a.AttachVideo;
          _exportAgent = a.ExportAgent != null ? (string)a.ExportAgent.Clone() : "";
          _span        = TimeSpan.FromTicks(a.Span.Ticks);
          _offset      = TimeSpan.FromTicks(a.Offset.Ticks);
          _camera      = a.Camera != null ? (string)a.Camera.Clone() : "";
          _archive     = a.Archive != null ? (string)a.Archive.Clone() : "";
        }

      public PushEventAction()
      {
      }

      /// <summary>
      /// Тип действия.
      /// </summary>
      public override RuleActionType ActionType()
      {
          return RuleActionType.ACTION_PUSH_EVENT;
      }

      public override bool Equals(object other)
      {
        var otherAction = other as PushEventAction;
        if (null == otherAction)
          return false;

        bool equal_title        = _title == otherAction._title;
        bool equal_subtitle     = _subtitle == otherAction._subtitle;
        bool equal_body         = _body == otherAction._body;
        // Recipient lists are equal when they are the same array, which includes both being null,
        // or when both are non-null with the same items in the same order.
        bool equal_recipients   = ReferenceEquals(_recipients.Data, otherAction._recipients.Data) ||
           (_recipients.Data != null && otherAction._recipients.Data != null &&
            _recipients.Data.SequenceEqual(otherAction._recipients.Data));
        bool equal_attachVideo  = _attachVideo.Equals(otherAction._attachVideo);
        bool equal_exportAgent  = _exportAgent == otherAction._exportAgent;
        bool equal_span         = _span.Equals(otherAction._span);
        bool equal_offset       = _offset.Equals(otherAction._offset);
        bool equal_camera       = _camera == otherAction._camera;
        bool equal_archive      = _archive == otherAction._archive;

        return equal_title && equal_subtitle && equal_body && equal_recipients &&
           equal_attachVideo && equal_exportAgent && equal_span && equal_offset &&
           equal_camera && equal_archive;
      }

      public override int GetHashCode()
      {
        return base.GetHashCode();
      }

      /// <summary>
      /// Strings are shared because they are immutable. The recipient array is cloned into a new
      /// vector, so editing the copy's array does not change this one.
      /// </summary>
      public override object Clone()
      {
        PushEventAction c = new PushEventAction();
        c._title       = _title;
        c._subtitle    = _subtitle;
        c._body        = _body;
        c._recipients  = new BoostVector<string>((string[])_recipients.Data.Clone());
        c._attachVideo = _attachVideo;
        c._exportAgent = _exportAgent;
        c._span        = TimeSpan.FromTicks(_span.Ticks);
        c._offset      = TimeSpan.FromTicks(_offset.Ticks);
        c._camera      = _camera;
        c._archive     = _archive;
        return c;
      }
  }
}
