/*
 * Keeps, for one camera, a map from timezone to automatic rules trigger in step with the rules
 * stored on the host. Init rebuilds the map from the timezones that have stored rules for the
 * camera and still exist in a fresh timezone snapshot. It reuses existing triggers and removes the
 * rules of triggers whose timezone has vanished. Getters and setters work on that map under
 * _lockThis. SetRulesForTimezone confirms a timezone exists before creating a trigger for it.
 */
using garvito.ngp.BusinessLayer;
using garvito.ngp.BusinessLayer.Global;
using garvito.ngp.BusinessLayer.Impl.Global;
using garvito.ngp.Common;
using garvito.ngp.Common.Logging;
using System;
using System.Collections.Generic;
using System.Linq;

namespace garvito.ngp.BusinessLayer.Impl
{
    class TimezonesAutoRules : ITimezonesAutoRules
    {
        private IVideoComponent _camera; 
        private Host _host;
        private TzManager _tzMgr; 
        private Dictionary<Timezone, IAutomaticRulesTrigger> _triggers = new Dictionary<Timezone, IAutomaticRulesTrigger>();

        private Object _lockThis;

        public TimezonesAutoRules(IVideoComponent cam, TzManager mgr)
        {
            _camera = cam;
            _tzMgr = mgr;
            _lockThis = new Object();
            _host = _camera.Host as Host;

            Init();
        }

        public void Refresh()
        {
            Init();
        }

        private void Init()
        {
            lock (_lockThis)
            {
                // Retries for as long as the snapshot turns out stale; any other error is logged
                // and stops initialization, leaving the previous map in place.
                while (true)
                {
                    try
                    {
                        TryInit();
                        break;
                    }
                    catch (StaleSnapshot)
                    {

                    }
                    catch (System.Exception e)
                    {
                        Log.Error(e, "Can not initialize, an error has occured");
                        break;
                    }
                }
            }
        }

        private void TryInit()
        {
            Dictionary<Timezone, IAutomaticRulesTrigger> triggers = new Dictionary<Timezone, IAutomaticRulesTrigger>();
            List<IAutomaticRulesTrigger> ruleTriggersToRemove = new List<IAutomaticRulesTrigger>();

            RulesPersistenceHelper helper = _host.RulesPersistenceHelper;
            var rulesUuids = helper.FindTimezonesRules(_camera.Name);
            ISnapshot<Timezone> snapshot = _tzMgr.MakeSnapshot(false);
            using (snapshot)
            {
                // Only ids whose timezone is found in the snapshot get a trigger; an existing
                // trigger for the same timezone is kept rather than recreated.
                foreach (var guid in rulesUuids.Keys)
                {
                    var timezone = snapshot.Lookup(guid);
                    if (timezone != null)
                    {
                        if ((_triggers != null) && (_triggers.ContainsKey(timezone)))
                        {
                            triggers.Add(timezone, _triggers[timezone]);
                        }
                        else
                        {
                            triggers.Add(timezone, new AutomaticRulesTrigger(_camera.Name, guid, _host));
                        }
                    }
                }
            }

            // Triggers left out of the new map have their stored rules removed as one group before
            // the map is swapped.
            if (_triggers != null)
            {
                foreach (var pair in _triggers)
                {
                    if (!triggers.ContainsKey(pair.Key))
                    {
                        ruleTriggersToRemove.Add(pair.Value);
                    }
                }
                helper.RemoveRulesForGroup(ruleTriggersToRemove);
            }

            _triggers = triggers;
        }

        public IMacro GetRulesForTimezone(Timezone key)
        {
            lock (_lockThis)
            {
                if (_triggers.ContainsKey(key))
                {
                    return _triggers[key].GetAutomaticRules();
                }
                return null;
            }
        }

        public void SetRulesForTimezone(Timezone timezone, IMacro macro)
        {
            lock (_lockThis)
            {
                // A timezone without a trigger and a null macro needs nothing, so the call returns
                // without taking a snapshot.
                if (!_triggers.ContainsKey(timezone))
                {
                    if (macro == null) return; // крайний случай на случай отсутствия
                    Timezone checkTimezone;

                    // Retries the lookup on a stale snapshot; other failures become
                    // ApplicationException, and a timezone absent from the snapshot raises
                    // DoesNotExist with its short name.
                    while (true)
                    {
                        checkTimezone = null;
                        try
                        {
                            ISnapshot<Timezone> snp = _tzMgr.MakeSnapshot(false);
                            using (snp)
                            {
                                checkTimezone = snp.Lookup(timezone.Id);
                            }
                            break;
                        }
                        catch (StaleSnapshot)
                        {
                        }
                        catch (Exception msnp)
                        {
                            throw new ApplicationException(msnp.Message, msnp);
                        }
                    }

                    if (checkTimezone == null)
                    {
                        throw new DoesNotExist(timezone.Name.Short);
                    }

                    _triggers.Add(timezone, new AutomaticRulesTrigger(_camera.Name, timezone.Id, _host));
                }

                // A null macro is still passed to the trigger before the trigger is dropped from
                // the map, so a later GetRulesForTimezone returns null for that timezone.
                _triggers[timezone].SetAutomaticRules(macro);

                if (macro == null) 
                {
                    _triggers.Remove(timezone);
                }
            }
        }

        public void RemoveAllRules()
        {
            lock (_lockThis) 
            {
                // Stored rules for all current triggers are removed in one call, then the map is
                // emptied.
                _host.RulesPersistenceHelper.RemoveRulesForGroup(new List<IAutomaticRulesTrigger>(_triggers.Values));
                _triggers.Clear();
            }
        }

        /// <summary>
        /// As an iterator, this takes _lockThis when enumeration starts and holds it until
        /// enumeration ends or is disposed, so the caller's loop body runs under the lock.
        /// </summary>
        public IEnumerable<KeyValuePair<Timezone, IMacro>> GetAllRules()
        {
            lock (_lockThis)
            {
                foreach (var pair in _triggers)
                {
                    yield return new KeyValuePair<Timezone, IMacro>(pair.Key, pair.Value.GetAutomaticRules());
                }
            }
        }
    }
}
