/*
 * Wraps an object together with an ISettings view of it and applies string key/value updates to
 * that view. The constructor picks the settings source and can refresh persistent settings.
 * UpdateSettings tries, for each key, a registered custom delegate first, then a settings property
 * found by exact name or by "/" suffix search. Values are converted through an index-to-name enum
 * mapping or a TypeDescriptor converter. Save runs once after all keys, and it calls the supplied
 * saver instead of the settings' own persistence when one was given.
 */
namespace lorvivio.Utility
{
    using garvito.ngp.Common.Configuration;
    using System.Collections.Generic;
    using System;
    using Drarerex.Ngp.BusinessLayer.Configuration;
    using System.ComponentModel;
    using System.Linq;
    using garvito.ngp.Common.Logging;
    using garvito.ngp.BusinessLayer.Common.Configuration;
    
    

    internal class SettingsWrapper<TType> : ISettingsWrapper
    {
        // typedef for any method with same signature 
        public delegate void CustomParameterDelegate(TType configurable, string value);

        /// <summary>
        /// Because delegates are looked up before settings properties, a custom parameter shadows
        /// any property that has the same name.
        /// </summary>
        private readonly Dictionary<string, CustomParameterDelegate> _customParameterMap = new Dictionary<string, CustomParameterDelegate>();

        private readonly TType _object;
        private readonly Action _saver;
        
        public SettingsWrapper(TType obj, bool update, Action saver = null)
        {
            _object = obj;
            _saver = saver;

            // The checks run in order, so an object that is both IConfigurable and ISettings is
            // read through GetSettings. Any other object is wrapped in a new Settings instance.
            if (_object is IConfigurable)
            {
                Settings = (_object as IConfigurable).GetSettings();
            }
            else if (_object is ISettings)
            {
                Settings = _object as ISettings;
            }
            else
            {
                Settings = new Drarerex.Ngp.BusinessLayer.Configuration.IpintImpl.Settings(_object);
            }

            // Update is skipped unless the caller asks for it and the settings are persistent.
            if (update && Settings.IsPersistent)
            {
                Settings.Update();
            }
        }

        public ISettings Settings
        {
            get;
            private set;
        }

        public void RegisterCustomParameter(string name, CustomParameterDelegate action)
        {
            // Registering an existing name replaces the earlier delegate.
            _customParameterMap[name] = action;
        }

        public void Save()
        {
            // A supplied saver fully replaces Settings.Save. With no saver and non-persistent
            // settings, Save does nothing.
            if (_saver == null && Settings.IsPersistent)
            {
                Settings.Save();
                return;
            }
            if (_saver != null)
            {
                _saver();
            }
        }

        /// <summary>
        /// Устанавливает значения свойств заданные парметрами dictionary
        /// если ignoreErrors = true то в случае ошибки обновлени просто фиксирует ее в лог
        /// если ignoreErrors = false то все ошибки выбрасываются
        /// </summary>
        /// <param name="paramsForUpdate">Словарь заданные в формате key - value</param>
        /// <param name="ignoreErrors">Игнорировать ошибки</param>
        /// <returns>Обновлены ли параметры</returns>
        public bool UpdateSettings(Dictionary<string, string> paramsForUpdate, bool ignoreErrors = false)
        {
            // needSave only reports whether some value was applied; Save at the end of the method
            // runs either way.
            bool needSave = false;
            foreach (var kvp in paramsForUpdate)
            {
                CustomParameterDelegate applyDelegate;
                if (_customParameterMap.TryGetValue(kvp.Key, out applyDelegate))
                {
                    try
                    {
                        // The delegate receives the wrapped object rather than Settings. On
                        // success, continue skips the property lookup for this key.
                        applyDelegate(_object, kvp.Value);
                        needSave = true;
                        continue;
                    }
                    catch (Exception e)
                    {
                        Log.Error(e, "Can't set parameter '{0}' with value '{1}'", kvp.Key, kvp.Value);
                        if (ignoreErrors)
                        {
                            continue;
                        }

                        // The original exception is only logged; the thrown BadCommandException
                        // carries just the key and the value.
                        throw new BadCommandException(string.Format("Can't set parameter '{0}' with value '{1}'", kvp.Key, kvp.Value));
                    }
                }

                // Keys that start with "/" go through the suffix search over descriptor names, and
                // all other keys go through an exact lookup.
                ISettingsPropertyValue property = kvp.Key.StartsWith("/") ?
                    getActiveSettingWithPrefix(Settings, kvp.Key) : SettingsUtility.GetProperty(Settings, kvp.Key);
                if (property != null)
                {
                    // A read-only property only produces a warning; the assignment below is still
                    // attempted.
                    if (property.SettingsProperty.IsReadOnly)
                    {
                       Log.Warn("Trying to set readonly property '{0}'", kvp.Key);
                    }

                    Log.Debug("Setting property={0} to value={1}", kvp.Key, kvp.Value);
                    try
                    {
                        var converter = TypeDescriptor.GetConverter(property.SettingsProperty.PropertyType);
                        // The enum mapping is tried first. A null result falls back to converting
                        // the raw string with the invariant culture.
                        object value = convertEnumParameterValue(Settings, property, kvp.Key, kvp.Value);
                        property.Value = value ?? converter.ConvertFromInvariantString(kvp.Value);
                        needSave = true;
                    }
                    catch (Exception e)
                    {
                        Log.Warn("Property '{0}' was not converted, reason {1}", kvp.Key, e);
                        if (ignoreErrors)
                        {
                            continue;
                        }

                        // Conversion or assignment failures are rethrown unchanged here, unlike
                        // the wrapped exception used for custom parameters.
                        throw;
                    }
                }
                else
                {
                    // Unknown keys are only logged and never fail the call, even when ignoreErrors
                    // is false.
                    Log.Warn("Property '{0}' not found", kvp.Key);
                }
            }

            // If an exception leaves the loop early, Save is not reached, so values already
            // applied in this call are not persisted.
            Save();
            return needSave;
        }

        /// <summary>
        /// Some properties have different values within ComboBox control and in ngp configuration.
        /// They are continious numbers in ComboBox and can be non-continiuos in ngp settings.
        /// </summary>
        /// <param name="settings"></param>
        /// <param name="settingPropertyValue"></param>
        /// <param name="paramName"></param>
        /// <param name="paramValue"></param>
        /// <returns></returns>
        private static object convertEnumParameterValue(ISettings settings, 
            ISettingsPropertyValue settingPropertyValue, string paramName, string paramValue)
        {
            // Only these two parameter names use the index-to-name mapping; every other name
            // returns null, which selects the plain converter.
            if (!paramName.Equals("RepresentationStreamingName", StringComparison.Ordinal)
                && !paramName.Equals("RegistrationStreamingName", StringComparison.Ordinal))
            {
                return null;
            }

            int paramIdx;
            // A value that is not an integer, such as a name given directly, returns null and goes
            // through the normal converter.
            if (!int.TryParse(paramValue, out paramIdx))
            {
                return null;
            }

            // The attribute names a second settings property whose value holds the list of allowed
            // strings.
            var variableValueEnumAttr = 
                settingPropertyValue.SettingsProperty.Attributes.GetCustomAttribute(typeof(VariableValueEnumAttribute))
                as VariableValueEnumAttribute;
            if (variableValueEnumAttr == null)
            {
                Log.Warn("Can't find VariableValueEnumAttribute for property '{0}'", paramName);
                return null;
            }

            var enumValuesCollection = SettingsUtility.GetProperty(settings, variableValueEnumAttr.PropertyName);
            if (enumValuesCollection == null)
            {
                Log.Warn("Can't get enum values. Property '{0}' doesn't exist", variableValueEnumAttr.PropertyName);
                return null;
            }

            var enumValues = enumValuesCollection.Value as string[];
            // The index selects from that list; for example, with ["A","B","C"] the value "1"
            // returns "B", while "3" logs a warning and returns null.
            if (enumValues != null && paramIdx < enumValues.Count())
            {
                return enumValues[paramIdx];
            }

            Log.Warn("Can't get enum values by index. Wrong enum property or wrong index");
            return null;
        }

        private static ISettingsPropertyValue getActiveSettingWithPrefix(ISettings settings, string propName)
        {
            // propName keeps its leading slash, so EndsWith matches only a whole last path
            // segment; fullPropName, without the slash, matches a top-level key exactly. For
            // example, "/Bitrate" matches "Video/Bitrate" and "Bitrate" but not "MaxBitrate".
            var fullPropName = propName.Substring(1);
            var settingName = settings.SettingsDescriptor.Properties
                .Where(p => p.Key.EndsWith(propName) || fullPropName.Equals(p.Key))
                .Select(sp => sp.Value)
                .ToList()
                .FirstOrDefault(sp =>
                    {
                        // Among the matches, a property without VariableBrowsableAttribute is
                        // taken at once. Otherwise the boolean property it names must exist and be
                        // true, and a missing one rejects the candidate.
                        var browsableAttribute =
                            sp.Attributes.GetCustomAttribute(typeof (VariableBrowsableAttribute)) as
                                VariableBrowsableAttribute;
                        if (browsableAttribute == null)
                        {
                            return true;
                        }

                        var subPropertyValue = SettingsUtility.GetProperty(settings, browsableAttribute.PropertyName);
                        if (subPropertyValue == null)
                        {
                            return false;
                        }

                        return (bool) subPropertyValue.Value;
                    });

            // The chosen descriptor is used as the key into PropertiesValue; if nothing matched,
            // the result is null.
            return settingName != null ? settings.PropertiesValue[settingName] : null;
        }
    }
}
