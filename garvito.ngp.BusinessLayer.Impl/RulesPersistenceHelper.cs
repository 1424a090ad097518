/*
 * Finds, replaces and removes automatic-rule macros stored in a domain's shared configuration,
 * keyed by an owner that is either a detector trigger or a timezone trigger. A cached copy of the
 * shared config is kept under _lockThis. It is refreshed by the domain's SharedConfigChanged event
 * when the revision differs, and fetched again on demand when empty. Writers edit a new
 * SharedConfig built from the cached one and commit it through the domain. When a commit fails
 * with an ApplicationException whose inner exception is XCurrentStateChanged, the cache is cleared
 * and the whole edit is retried. Dispose must be called to detach the event handler.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using garvito.ngp.Common.Logging;
using garvito.ru.InfraServer._New.ConfigRepository_package;

namespace garvito.ngp.BusinessLayer.Impl
{
    internal class RulesPersistenceHelper : System.IDisposable
    {
        private readonly Domain _domain;
        /// <summary>
        /// Null means nothing is cached. getSharedConfig then fetches from the domain on its next
        /// call.
        /// </summary>
        private ISharedConfig _config;

        private readonly object _lockThis = new object();

        /// <summary>
        /// Kept in a field so Dispose removes the same delegate instance that the constructor
        /// attached.
        /// </summary>
        private SharedConfigChangedDelegate _onConfigChangedDelegate;

        public RulesPersistenceHelper(Domain domain)
        {
            _domain = domain;

            _onConfigChangedDelegate = onSharedConfigChanged;
            _domain.SharedConfigChanged += _onConfigChangedDelegate;
        }

        public void Dispose()
        {
            _domain.SharedConfigChanged -= _onConfigChangedDelegate;
        }

        public void RemoveRulesForGroup(IList<IAutomaticRulesTrigger> triggers)
        {
            // Triggers that are not AutomaticRulesTrigger, Detector2Event or Ray add no owner and
            // are skipped.
            if ((triggers == null) || (triggers.Count <= 0)) return;

            ISharedConfig config = getSharedConfig();

            IList<object> owners = new List<object>();
            foreach (IAutomaticRulesTrigger trigger in triggers)
            {
                if (trigger is AutomaticRulesTrigger)
                {
                    owners.Add(((AutomaticRulesTrigger) trigger).GetOwner());
                }
                else if (trigger is Detector2Event)
                {
                    owners.Add((new AutomaticRulesTrigger((Detector2Event) trigger)).GetOwner());
                }
                else if (trigger is Ray)
                {
                    owners.Add((new AutomaticRulesTrigger((Ray) trigger)).GetOwner());
                }
            }

            RemoveRulesForGroup(owners);
        }

        public IMacro FindRulesFor(object owner)
        {
            if (owner == null) return null;

            return findRulesFor(owner, getSharedConfig());
        }

        public IDictionary<System.Guid, IMacro> FindTimezonesRules(string zone)
        {
            ISharedConfig config = getSharedConfig();

            IDictionary<System.Guid, IMacro> rules = new Dictionary<System.Guid, IMacro>();
            // For each matching rule only its first condition is checked. Results are keyed by
            // timezone Guid, so a later rule with the same timezone overwrites an earlier one.
            foreach (IMacro rule in config.NvrLogic.GetMacros().Values)
            {
                IAutoruleMacroMode automaticMode = rule.Mode as IAutoruleMacroMode;
                if (automaticMode == null) continue;

                // A null or empty zone matches rules of every zone.
                if ((!string.IsNullOrEmpty(zone)) && (automaticMode.Zone != zone)) continue;
                if (rule.Conditions.Count <= 0) continue;
                if (automaticMode.Timezone == System.Guid.Empty) continue;

                ITimezoneMacroCondition timezoneCondition = null;
                foreach (object condition in rule.Conditions.Values)
                {
                    timezoneCondition = condition as ITimezoneMacroCondition;
                    break;
                }
                if (timezoneCondition == null) continue;

                rules[automaticMode.Timezone] = rule;
            }

            return rules;
        }


        public void RemoveRulesForGroup(IList<object> owners)
        {
            if ((owners == null) || (owners.Count <= 0)) return;

            // Retries until a commit succeeds, nothing needs removing, or a different exception is
            // rethrown.
            while (true)
            {
                try
                {
                    // Forces a fresh fetch, then edits a separate SharedConfig so the cached
                    // instance stays unchanged until the commit succeeds.
                    ISharedConfig config = new SharedConfig(getSharedConfig(true));

                    IDictionary<System.Guid, IMacro> macroRules = config.NvrLogic.GetMacros();

                    int countBeforeDelete = macroRules.Count;

                    foreach (object owner in owners)
                    {
                        IMacro rule = findRulesFor(owner, config);
                        if (rule != null) macroRules.Remove(rule.Id);
                    }

                    // Commits only when at least one macro was actually removed.
                    if (macroRules.Count != countBeforeDelete)
                    {
                        config.NvrLogic.SetMacros(macroRules);
                        _domain.SetSharedConfig(config, true);

                        lock (_lockThis)
                        {
                            _config = config;
                        }
                    }
                }
                catch (System.ApplicationException ex)
                {
                    // A commit that loses to a concurrent change drops the cache so the next pass
                    // starts from the domain's current config.
                    if (ex.InnerException is XCurrentStateChanged)
                    {
                        lock (_lockThis)
                        {
                            _config = null;
                        }

                        Log.Debug("RulesPersistenceHelper.RemoveRulesForGroup(): failed to commit: ", ex);
                        continue;
                    }

                    Log.Debug("RulesPersistenceHelper.RemoveRulesForGroup(): exception: ", ex);
                    throw;
                }

                break;
            }
        }

        public void ReplaceRulesFor(object owner, IMacro macro)
        {
            // With a null owner and a non-null macro, findRulesFor returns null, so the macro is
            // simply added.
            if ((owner == null) && (macro == null)) return;

            while (true)
            {
                try
                {
                    // Unlike RemoveRulesForGroup, this starts from the cached config and relies on
                    // the retry if that copy is stale.
                    ISharedConfig config = new SharedConfig(getSharedConfig());
                    IMacro prev = findRulesFor(owner, config);

                    IDictionary<System.Guid, IMacro> macroRules = config.NvrLogic.GetMacros();

                    bool bRuleChanged = false;
                    if ((prev != null) && macroRules.ContainsKey(prev.Id))
                    {
                        macroRules.Remove(prev.Id);
                        bRuleChanged = true;
                    }

                    if (macro != null)
                    {
                        // Dictionary.Add throws ArgumentException if a macro with this Id remains.
                        // That is not an ApplicationException, so it leaves the method.
                        macroRules.Add(macro.Id, macro);
                        bRuleChanged = true;
                    }

                    if (bRuleChanged)
                    {
                        config.NvrLogic.SetMacros(macroRules);
                        _domain.SetSharedConfig(config, false);

                        lock (_lockThis)
                        {
                            _config = config;
                        }
                    }
                }
                catch (System.ApplicationException ex)
                {
                    if (ex.InnerException is XCurrentStateChanged)
                    {
                        lock (_lockThis)
                        {
                            _config = null;
                        }
                        continue;
                    }

                    Log.Debug("RulesPersistenceHelper.ReplaceRulesFor(): exception: ", ex);
                    throw;
                }

                break;
            }
        }

        private void onSharedConfigChanged(ISharedConfig conf)
        {
            if (conf == null) return;

            lock (_lockThis)
            {
                // Replaces the cache only when it is empty or its revision differs, so the event's
                // object is copied rather than stored.
                if ((_config == null) || (conf.Revision != _config.Revision))
                {
                    _config = new SharedConfig(conf);
                }
            }
        }

        /// <summary>
        /// Dispatches on the owner's runtime type. Any owner that is neither OfDetector nor
        /// OfTimezone yields null.
        /// </summary>
        private IMacro findRulesFor(object owner, ISharedConfig config)
        {
            if (owner == null) return null;

            AutomaticRulesTrigger.OfDetector detectorOwner = owner as AutomaticRulesTrigger.OfDetector;
            if (detectorOwner != null) return findRulesFor(detectorOwner, config);

            AutomaticRulesTrigger.OfTimezone timezoneOwner = owner as AutomaticRulesTrigger.OfTimezone;
            if (timezoneOwner != null) return findRulesFor(timezoneOwner, config);

            return null;
        }

        /// <summary>
        /// Returns the first rule in the dictionary's enumeration order whose first condition is a
        /// detector condition with the owner's Source.
        /// </summary>
        private IMacro findRulesFor(AutomaticRulesTrigger.OfDetector owner, ISharedConfig config)
        {
            foreach (IMacro rule in config.NvrLogic.GetMacros().Values)
            {
                IAutoruleMacroMode automaticMode = rule.Mode as IAutoruleMacroMode;
                if (automaticMode == null) continue;

                if (rule.Conditions.Count <= 0) continue;

                IDetectorMacroCondition detectorCondition = null;
                foreach (object condition in rule.Conditions.Values)
                {
                    detectorCondition = condition as IDetectorMacroCondition;
                    break;
                }
                if (detectorCondition == null) continue;

                if (detectorCondition.Source != owner.Source) continue;
                // An empty EventType on the condition matches any owner event type. For example, a
                // condition with "" matches an owner whose EventType is "motion".
                if ((detectorCondition.EventType != string.Empty) && (detectorCondition.EventType != owner.EventType)) continue;

                return rule;
            }

            return null;
        }

        /// <summary>
        /// A match needs the mode's Zone and Timezone and the first condition's TimezoneId all to
        /// agree with the owner.
        /// </summary>
        private IMacro findRulesFor(AutomaticRulesTrigger.OfTimezone owner, ISharedConfig config)
        {
            foreach (IMacro rule in config.NvrLogic.GetMacros().Values)
            {
                IAutoruleMacroMode automaticMode = rule.Mode as IAutoruleMacroMode;
                if (automaticMode == null) continue;

                if (automaticMode.Zone != owner.Zone) continue;
                if (automaticMode.Timezone != owner.Timezone) continue;

                if (rule.Conditions.Count <= 0) continue;

                ITimezoneMacroCondition timezoneCondition = null;
                foreach (object condition in rule.Conditions.Values)
                {
                    timezoneCondition = condition as ITimezoneMacroCondition;
                    break;
                }
                if (timezoneCondition == null) continue;

                if (timezoneCondition.TimezoneId != owner.Timezone) continue;

                return rule;
            }

            return null;
        }

        /// <summary>
        /// Returns the shared cached instance, not a copy, so callers that change it wrap it in a
        /// new SharedConfig first. Fetching under the lock stops concurrent callers from fetching
        /// twice.
        /// </summary>
        private ISharedConfig getSharedConfig(bool refreshConfig = false)
        {
            ISharedConfig config = null;

            lock (_lockThis)
            {
                if ((_config == null) || refreshConfig)
                {
                    try
                    {
                        _domain.GetSharedConfig(out config);
                        _config = config;
                    }
                    catch (System.ApplicationException ex)
                    {
                        Log.Debug("RulesPersistenceHelper.getSharedConfig(): exception: ", ex);
                        // On failure the exception is rethrown and _config keeps its previous
                        // value.
                        throw;
                    }
                }
                
                config = _config;
            }

            return config;
        }
    }

    /// <summary>
    /// Wraps a cached value with the time it was last read. CacheProvider's cleanup compares that
    /// idle time with its lifetime.
    /// </summary>
    internal class CacheData<T>
    {
        private DateTime _lastUsingTime;
        private T _value;

        internal TimeSpan NotUsingTime
        {
            // Measured against local DateTime.Now, and the clock restarts on every read of Value.
            get { return DateTime.Now - _lastUsingTime; }
        }

        internal T Value
        {
            get
            {
                _lastUsingTime = DateTime.Now;
                return _value;
            }

            private set { _value = value; }
        }

        public CacheData(T value)
        {
            // Going through the setter does not stamp the time, so the next line sets it
            // explicitly.
            Value = value;
            _lastUsingTime = DateTime.Now;
        }
    }
}
