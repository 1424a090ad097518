/*
 * Presents a camera's automatic detector rules as a dictionary keyed by timezone, while each entry
 * actually holds an AutomaticRulesTrigger whose AutomaticRules property carries the value. Init
 * rebuilds the map in the constructor, whenever the "NvrLogic.0" item reports online, and whenever
 * the timezone manager raises ChangedHandler. Every read and write takes _lockThis, and the
 * enumeration members work on copies taken under that lock. Removing an entry first sets its
 * trigger's rules to an empty DetectorAutoRules, so removal clears the rules and does not only
 * forget them.
 */
using System;
using System.Collections.Generic;
using garvito.ngp.BusinessLayer;
using garvito.ngp.BusinessLayer.Impl.Global;
using garvito.ngp.BusinessLayer.Global;
using omg.org.CosTrading;
using garvito.ngp.Common;

namespace garvito.ngp.BusinessLayer.Impl
{
    internal class TimezoneAutoRules : IDictionary<Timezone, DetectorAutoRules>
    {
        private readonly Camera _camera;
        private readonly TzManager _tzMgr;

        // Ассоциирует с таймзоной её правило работы и тригер применения правила.
        private Dictionary<Timezone, AutomaticRulesTrigger> _rules;

        /// <summary>
        /// Guards _rules for every member and for Init, which also runs from event callbacks; C#
        /// locks are reentrant, so Add can call the indexer setter while holding it.
        /// </summary>
        private readonly object _lockThis;

        public TimezoneAutoRules(Camera cam, TzManager mgr)
        {
            _camera = cam; _tzMgr = mgr;
            _rules = new Dictionary<Timezone, AutomaticRulesTrigger>();
            _lockThis = new object();

            Init();

            _camera.HostImpl.Subscribe("NvrLogic.0", item =>
            {
                if (garvito.ru.InfraServer.EStatus.EStatus_AdminState_online == item.Status)
                    Init();
            });

            _tzMgr.ChangedHandler += (sender, e) => Init();
        }

        /// <summary>
        /// Each attempt starts from an empty map. A StaleSnapshot restarts the loop, while any
        /// other exception is logged and ends it, keeping whatever TryInit added before the
        /// failure.
        /// </summary>
        private void Init()
        {
            lock (_lockThis)
            {
                while (true)
                {
                    _rules.Clear();
                    try
                    {
                        TryInit();
                        break;
                    }
                    catch (StaleSnapshot) { }
                    catch (Exception ex)
                    {
                        Utils.Log("Can not initialize, an error has occured: " + ex.Message);
                        break;
                    }
                }
            }
        }

        private void TryInit()
        {
            RulesPersistenceHelper rulesHelper = _camera.HostImpl.RulesPersistenceHelper;

            // Refreshes the persisted rules before asking which timezones this camera has rules
            // for.
            rulesHelper.Update();

            IEnumerable<Guid> timezones = rulesHelper.GetTimezones(_camera);

            using (ISnapshot<Timezone> tzs = _tzMgr.MakeSnapshot())
            {
                foreach (Guid timezone in timezones)
                {
                    var trigger = new AutomaticRulesTrigger(_camera, timezone);
                    Timezone tz = tzs.Lookup(timezone);
                    // A timezone id the snapshot no longer knows gets its rules reset to an empty
                    // DetectorAutoRules and is left out of the map.
                    if (tz == null)
                    {
                        trigger.AutomaticRules = new DetectorAutoRules();
                        continue;
                    }

                    _rules.Add(tz, trigger);
                }
            }
        }

        public void Add(Timezone key, DetectorAutoRules value)
        {
            lock (_lockThis)
            {
                if (_rules.ContainsKey(key))
                {
                    // An existing key is rejected as Dictionary.Add would; otherwise the indexer
                    // setter creates the trigger.
                    throw new ArgumentException();
                }

                this[key] = value;
            }
        }

        public bool ContainsKey(Timezone key)
        {
            lock (_lockThis)
            {
                return _rules.ContainsKey(key);
            }
        }

        public ICollection<Timezone> Keys
        {
            get
            {
                lock (_lockThis)
                {
                    // Returns a copy, so callers can iterate without holding the lock.
                    return new List<Timezone>(_rules.Keys);
                }
            }
        }

        public bool Remove(Timezone key)
        {
            lock (_lockThis)
            {
                if (_rules.ContainsKey(key))
                {
                    _rules[key].AutomaticRules = new DetectorAutoRules();
                    _rules.Remove(key);
                    return true;
                }
            }

            return false;
        }

        public bool TryGetValue(Timezone key, out DetectorAutoRules value)
        {
            lock (_lockThis)
            {
                if (_rules.ContainsKey(key))
                {
                    value = _rules[key].AutomaticRules;
                    return true;
                }
            }

            // On a miss the out value is a fresh empty DetectorAutoRules, not null.
            value = new DetectorAutoRules();
            return false;
        }

        public ICollection<DetectorAutoRules> Values
        {
            get
            {
                lock (_lockThis)
                {
                    var values = new List<DetectorAutoRules>();
                    foreach (var kvp in _rules)
                    {
                        if (kvp.Value != null)
                        {
                            values.Add(kvp.Value.AutomaticRules);
                        }
                    }

                    return values;
                }
            }
        }

        public DetectorAutoRules this[Timezone key]
        {
            get
            {
                lock (_lockThis)
                {
                    // Throws KeyNotFoundException for a timezone not in the map, since it indexes
                    // the inner dictionary directly.
                    return _rules[key].AutomaticRules;
                }
            }
            set
            {
                lock (_lockThis)
                {
                    AutomaticRulesTrigger rulesTrigger;
                    if (!_rules.TryGetValue(key, out rulesTrigger))
                    {
                        // A missing timezone gets a new trigger built from key.Id, then the value
                        // is assigned through it as for an existing entry.
                        rulesTrigger = new AutomaticRulesTrigger(_camera, key.Id);
                        _rules[key] = rulesTrigger;
                    }
                    rulesTrigger.AutomaticRules = value;
                }
            }
        }

        public void Add(KeyValuePair<Timezone, DetectorAutoRules> item)
        {
            this.Add(item.Key, item.Value);
        }

        public void Clear()
        {
            lock (_lockThis)
            {
                // The loop only reads entries and sets a property on each trigger, so the
                // dictionary is not modified while its keys are enumerated.
                foreach (var key in _rules.Keys)
                {
                    _rules[key].AutomaticRules = new DetectorAutoRules();
                }

                _rules.Clear();
            }
        }

        public bool Contains(KeyValuePair<Timezone, DetectorAutoRules> item)
        {
            lock (_lockThis)
            {
                if (_rules.ContainsKey(item.Key))
                {
                    // Uses DetectorAutoRules.Equals, so the result depends on that type's
                    // equality.
                    return _rules[item.Key].AutomaticRules.Equals(item.Value);
                }

            }
            return false;
        }

        public void CopyTo(KeyValuePair<Timezone, DetectorAutoRules>[] array, int arrayIndex)
        {
            lock (_lockThis)
            {
                // Builds a key-to-rules copy so the standard dictionary CopyTo does the bounds
                // checks and the copying.
                IDictionary<Timezone, DetectorAutoRules> rules = new Dictionary<Timezone, DetectorAutoRules>();
                foreach (var kvp in _rules)
                {
                    rules.Add(kvp.Key, kvp.Value.AutomaticRules);
                }

                rules.CopyTo(array, arrayIndex);
            }
        }

        public int Count
        {
            get
            {
                lock (_lockThis)
                {
                    return _rules.Count;
                }
            }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        public bool Remove(KeyValuePair<Timezone, DetectorAutoRules> item)
        {
            return this.Remove(item.Key);
        }

        public IEnumerator<KeyValuePair<Timezone, DetectorAutoRules>> GetEnumerator()
        {
            lock (_lockThis)
            {
                // The enumerator walks a copy taken under the lock, so later changes do not affect
                // it and iteration runs without holding the lock.
                Dictionary<Timezone, DetectorAutoRules> rules = new Dictionary<Timezone, DetectorAutoRules>();
                foreach (var kvp in _rules)
                {
                    rules.Add(kvp.Key, kvp.Value.AutomaticRules);
                }

                return rules.GetEnumerator();
            }
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
