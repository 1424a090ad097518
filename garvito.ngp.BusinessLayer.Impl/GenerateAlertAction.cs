/*
 * Models a GenerateAlert rule action as a zone criterion, an archive, an offset, a raise mode and
 * a map from alert cases to Guids. For XML the TimeSpan becomes text, the enum becomes an int, and
 * the dictionary passes through a BoostMap keyed by each AlertCase's integer value. The copy
 * constructor, the Reactions setter and Clone each build a new dictionary, so the resulting map is
 * independent of the one it came from.
 */
using garvito.ngp.BusinessLayer.RuleAction;
using garvito.ngp.Common.Config;
using garvito.ru.ORM;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;


namespace garvito.ngp.BusinessLayer.Impl
{
    public class GenerateAlertAction : Action, IGenerateAlertAction
    {
        /// <summary>
        /// Критерий зоны.
        /// </summary>
        private String _zone;
        public String Zone
        {
            get
            {
                return _zone;
            }
            set
            {
                _zone = value;
            }
        }
        /// <summary>
        /// Программа-архиватор, с которой связано порождение сигналов.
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
        /// Смещение в архиве от начала архива до регистрации факта 
        /// возникновения причины порождения сигнала.
        /// </summary>
        private TimeSpan _offset;
        [XmlIgnore]
        public TimeSpan Offset
        {
            get
            {
                return _offset;
            }
            set
            {
                _offset = value;
            }
        }
        /// <summary>
        /// Text form of Offset through TimeSpan.ToString and TimeSpan.Parse. For example, an offset
        /// of 2.5 seconds is written as "00:00:02.5000000".
        /// </summary>
        [XmlElement(ElementName = "Offset")]
        public String XmlOffset
        {
            get
            {
                return _offset.ToString();
            }
            set
            {
                _offset = TimeSpan.Parse(value);
            }
        }
        private ERaiseAlertMode _mode;
        /// <summary>
        /// Тип порождения сигнала.
        /// </summary>
        [XmlIgnore]
        public ERaiseAlertMode Mode
        {
            get
            {
                return _mode;
            }
            set
            {
                _mode = value;
            }
        }
        /// <summary>
        /// Integer form of Mode. The setter casts without checking that the number names a defined
        /// mode.
        /// </summary>
        [XmlElement(ElementName = "Mode")]
        public int XmlMode
        {
            get
            {
                return (int)_mode;
            }
            set
            {
                _mode = (ERaiseAlertMode)value;
            }
        }
        /// <summary>
        /// Starts empty, so a default-constructed action compares, clones and serializes with no
        /// reactions instead of failing on null.
        /// </summary>
        private IDictionary<AlertCase, Guid> _reactions = new Dictionary<AlertCase, Guid>();
        [XmlIgnore]
        public IDictionary<AlertCase, Guid> Reactions
        {
            get
            {
                return _reactions;
            }
            // The getter hands out the live dictionary, but assigning copies the given map, so
            // later changes to the caller's dictionary do not reach this action. A null value
            // throws from the Dictionary constructor.
            set
            {
                _reactions = new Dictionary<AlertCase, Guid>(value);
            }
        }
        [XmlElement("Reactions")]
        public BoostMap<int, Guid> XmlReactions
        {
            // Builds a new BoostMap on every read and converts each AlertCase key to its int, so
            // edits to the returned map's Data do not change _reactions.
            get
            {
                var reactionsMap = new BoostMap<int, Guid>();
                reactionsMap.Data = _reactions.ToDictionary(item => (int)item.Key, item => item.Value);
                return reactionsMap;
            }
            set
            {
                // Replaces the whole map and casts each int key back to AlertCase, with no check
                // that the number is a defined case.
                _reactions = value.Data.ToDictionary(item => (AlertCase)item.Key, item => item.Value);
            }
        }

        public GenerateAlertAction(IGenerateAlertAction a)
        {
            _zone = a.Zone;
            _archive = a.Archive;
            _offset = new TimeSpan(a.Offset.Ticks);
            _mode = a.Mode;
            _reactions = new Dictionary<AlertCase, Guid>(a.Reactions);
        }

        public GenerateAlertAction()
        {
        }

        public override RuleActionType ActionType()
        {
            return RuleActionType.GenerateAlert;
        }

        public override bool Equals(object other)
        {
            GenerateAlertAction a = other as GenerateAlertAction;
            if (a == null)
                return false;
            // The reaction maps match when both have the same count and no key-value pair of this
            // map is missing from the other. Because keys are unique, this means identical
            // contents. For example, {A→g1} against {A→g2} has equal counts, but the pair (A, g1)
            // survives Except, so the result is false.
            return _zone == a._zone
                && _archive == a._archive
                && _offset.Equals(a._offset)
                && _mode == a._mode
                && _reactions.Count == a._reactions.Count
                && !_reactions.Except(a._reactions).Any();
        }
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override object Clone()
        {
            GenerateAlertAction a = new GenerateAlertAction();
            a._zone = _zone;
            a._archive = _archive;
            a._offset = TimeSpan.FromTicks(_offset.Ticks);
            a._mode = _mode;
            a._reactions = new Dictionary<AlertCase, Guid>(_reactions);
            return a;
        }
    }
}
