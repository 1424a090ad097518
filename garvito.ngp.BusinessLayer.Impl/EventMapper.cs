/*
 * Builds objects from event data by reflection, driven by attributes on the classes nested under
 * EventList. On first use, _mappers walks that tree and makes a Mapper from each leaf class to
 * itself and to every class-level MapAttribute target. A Mapper pairs Getters, which read and
 * convert values by source field name, with Setters, which write along a field path in the target.
 * Create<T> picks the Mapper by target type. GetEvent, GetAllFields and the localization helpers
 * read the same tree without building objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using garvito.ru.ORM;
using garvito.ru.Notification;
using Castle.Core.Internal;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using garvito.ngp.Common;
using DateTime = System.DateTime;

namespace garvito.ngp.BusinessLayer.Impl
{
    /// <summary>
    /// Resource names are resolved in the constructor, so the texts follow Resources.Culture at the
    /// moment reflection reads the attribute. A name with no resource gives a null entry. One name
    /// marks a display name; several mark value labels.
    /// </summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public class LocalizedAttribute : Attribute
    {
        public LocalizedAttribute(params string[] names)
        {
            Text = names.Select(name => Resources.ResourceManager.GetString(name, Resources.Culture))
                        .ToArray();
        }

        public string[] Text;
    }

    /// <summary>
    /// GetEvent matches this against the exact runtime type of a MacroCondition.
    /// </summary>
    public class ConditionAttribute : Attribute
    {
        public ConditionAttribute(Type type)
        {
            Type = type;
        }

        public Type Type { get; }
    }

    /// <summary>
    /// GetEvent compares this against DetectorMacroCondition.EventType. The attribute is
    /// repeatable, so one class can answer several event types.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class EventTypeAttribute : Attribute
    {
        public EventTypeAttribute(string type)
        {
            Type = type;
        }

        public string Type { get; }
    }

    public class LinkAttribute : Attribute
    {
        public LinkAttribute() { }
    }

    /// <summary>
    /// On a class, it names an extra target type for createMappers. On a field, Members gives the
    /// path in that target to write to, instead of the field with the same name.
    /// </summary>
    class MapAttribute : Attribute
    {
        public MapAttribute(Type type, params string[] members)
        {
            Type = type;
            Members = members;
        }

        public Type Type { get; }
        public string[] Members { get; }
    }

    public static class EventMapper
    {
        /// <summary>
        /// Resolves a chain of public field names once, each looked up on the type of the previous
        /// field. For example, {"A","B"} on target T takes field A of T, then field B of A's type.
        /// Every name must exist.
        /// </summary>
        class Setter
        {
            private readonly System.Reflection.FieldInfo[] _fields;

            public Setter(Type type, params string[] members)
            {
                _fields = members.Select(name =>
                {
                    var field = type.GetField(name);
                    type = field.FieldType;
                    return field;
                }).ToArray();
            }

            public Type Type => _fields[_fields.Length - 1].FieldType;

            /// <summary>
            /// Reads all but the last field to reach the owner of the last one, then assigns there.
            /// Intermediate fields must already hold objects, because nothing here creates them.
            /// </summary>
            public void Set(object obj, object value)
            {
                for (int i = 0; i < _fields.Length - 1; i++) obj = _fields[i].GetValue(obj);

                _fields[_fields.Length - 1].SetValue(obj, value);
            }
        }
        class Getter
        {
            private readonly string _name;
            /// <summary>
            /// The converter is Lazy because list converters read _mappers, which is still being
            /// built while Getters are constructed. Choosing on first conversion waits until it is
            /// complete.
            /// </summary>
            private System.Lazy<Func<object, object>> _converter;

            public Type Type { get; }
            public Getter(string name, Type type)
            {
                _name = name;
                Type = type;
                // Enums use Enum.ToObject. Lists go through the Mapper of their first generic
                // argument. Other types use the Converters table. With no mapper or no table
                // entry, the converter is null and values pass through unconverted.
                if (Type.IsEnum)
                {
                    _converter = new System.Lazy<Func<object, object>>(() => value => Enum.ToObject(Type, value));
                }
                else if (typeof(System.Collections.IList).IsAssignableFrom(type))
                {
                    var valueType = Type.GetGenericArguments()[0];
                    _converter = new System.Lazy<Func<object, object>>(() =>
                    {
                        Mapper mapper;
                        if (_mappers.Value.TryGetValue(valueType, out mapper)) return (value) =>
                        {
                            // Expects a JArray; each token becomes a new element via
                            // Mapper.Create(JToken).
                            var jarray = (JArray)value;
                            var result = Activator.CreateInstance(Type);
                            foreach (var token in jarray)
                            {
                                (result as System.Collections.IList).Add(mapper.Create(token));
                            }
                            return result;
                        };
                        return null;
                    });
                }
                else
                {
                    _converter = new System.Lazy<Func<object, object>>(() =>
                    {
                        Func<object, object> result;
                        return Mapper.Converters.TryGetValue(Type, out result) ? result : null;
                    });
                }
            }

            private object convert(object value)
            {
                return (_converter.Value == null || value == null) ? value : _converter.Value.Invoke(value);
            }

            /// <summary>
            /// A present key counts as found even when its value is null, so null is written. An
            /// absent key leaves the target field untouched.
            /// </summary>
            public bool Get(JsonEvent je, Dictionary<string, object> values, out object result)
            {
                if (values.ContainsKey(_name))
                {
                    result = convert(values[_name]);
                    return true;
                }
                else
                {
                    result = null;
                    return false;
                }
            }

            /// <summary>
            /// _name is used as a JSON path; a missing path reports not found.
            /// </summary>
            public bool Get(JToken token, out object result)
            {
                result = convert(token.SelectToken(_name));
                return result != null;
            }
        }

        class Mapper
        {
            private Type _type;
            private List<Tuple<Getter, Setter>> _setters = new List<Tuple<Getter, Setter>>();

            /// <summary>
            /// A source field is mapped when it has a MapAttribute for this target or the target
            /// has a field with the same name. Values are converted to the source field's type
            /// before they are assigned.
            /// </summary>
            public Mapper(Type from, Type to)
            {
                _type = to;
                foreach (var field in from.GetFields())
                {
                    var mapAttribute = field.GetAttributes<MapAttribute>().FirstOrDefault(attr => attr.Type == to);
                    if (mapAttribute != null || to.GetField(field.Name) != null)
                    {
                        _setters.Add(Tuple.Create(new Getter(field.Name, field.FieldType),
                                                  new Setter(to, mapAttribute?.Members ?? new[] { field.Name })));
                    }
                }
            }

            /// <summary>
            /// DateTime values are parsed as POSIX time strings, and Rectangle needs a JToken.
            /// </summary>
            public static Dictionary<Type, Func<object, object>> Converters =
                new Dictionary<Type, Func<object, object>>
                {
                    {typeof(System.Guid), (o) => System.Guid.Parse(o.ToString())},
                    {typeof(Int32), (o) => Convert.ToInt32(o)},
                    {typeof(DateTime),(o) => Utils.ParsePosixTime(o.ToString())},
                    {typeof(float), (o) => Convert.ToSingle(o)},
                    {typeof(double), (o) => toDouble(o)},
                    {typeof(string), (o) => o.ToString()},
                    {typeof(DetectorEventDetails.Rectangle), (o) => toRectangle(o) }
                };

            /// <summary>
            /// "1.5" parses in the invariant culture first. "1,5" only succeeds where the current
            /// culture uses a comma decimal separator; otherwise double.Parse throws.
            /// </summary>
            static double toDouble(object o)
            {
                double result;
                if (!double.TryParse(o.ToString(), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out result)) result = double.Parse(o.ToString());
                return result;
            }

            /// <summary>
            /// Accepts either an object with Index, Left, Top, Right and Bottom, or a four-element
            /// array read by position.
            /// </summary>
            static DetectorEventDetails.Rectangle toRectangle(object o)
            {
                var jt = o as JToken;
                if (jt.SelectToken("Index") != null) // it looks like Left-Top-Right-Bottom
                    return new DetectorEventDetails.Rectangle((int)jt["Index"], (double)jt["Left"], (double)jt["Top"], (double)jt["Right"], (double)jt["Bottom"]);
                else
                    return new DetectorEventDetails.Rectangle((double)jt[0], (double)jt[1], (double)jt[2], (double)jt[3]);
            }

            /// <summary>
            /// Uses the parameterless constructor; fields with no key in anyValues keep their
            /// defaults.
            /// </summary>
            public object Create(JsonEvent je, Dictionary<string, object> anyValues)
            {
                var result = Activator.CreateInstance(_type);
                foreach (var pair in _setters)
                {
                    object val;
                    if (pair.Item1.Get(je, anyValues, out val)) pair.Item2.Set(result, val);
                }
                return result;
            }
            public object Create(JToken token)
            {
                var result = Activator.CreateInstance(_type);
                foreach (var pair in _setters)
                {
                    object val;
                    if (pair.Item1.Get(token, out val)) pair.Item2.Set(result, val);
                }
                return result;
            }
        }
        /// <summary>
        /// A class with nested classes is treated as a container and gets no mapper itself. If two
        /// leaves name the same target, the one processed later replaces the earlier one.
        /// </summary>
        static void createMappers(Type type, Dictionary<Type, Mapper> result)
        {
            var nestedTypes = type.GetNestedTypes();
            if (nestedTypes.Any()) createMappers(nestedTypes, result);
            else
            {
                type.GetAttributes<MapAttribute>().ForEach(attr => result[attr.Type] = new Mapper(type, attr.Type));
                result[type] = new Mapper(type, type);
            }
        }
        static void createMappers(Type[] types, Dictionary<Type, Mapper> result)
        {
            types.ForEach(type => createMappers(type, result));
        }

        static Dictionary<Type, Mapper> createMappers()
        {
            var result = new Dictionary<Type, Mapper>();
            createMappers(typeof(EventList), result);
            return result;
        }
        static System.Lazy<Dictionary<Type, Mapper>> _mappers = new System.Lazy<Dictionary<Type, Mapper>>(createMappers);
        static object _mappersLock = new object();

        /// <summary>
        /// Returns default(T), which is null for classes, when no mapper targets T.
        /// </summary>
        public static T Create<T>(JsonEvent je, Dictionary<string, object> anyValues)
            where T : new()
        {
            Mapper mapper;
            if (_mappers.Value.TryGetValue(typeof(T), out mapper)) return (T)mapper.Create(je, anyValues);
            return default(T);
        }

        /// <summary>
        /// Searches depth-first for the first nested class whose ConditionAttribute names exactly
        /// the condition's runtime type; subclasses do not match. For a detector condition, a
        /// nested class tagged with its EventType wins, with the matched class as fallback. A
        /// matched class is not searched further. An unmatched class is recursed into. The result
        /// is null if nothing matches.
        /// </summary>
        public static Type GetEvent(MacroCondition condition, Type externalType = null)
        {
            foreach (var type in (externalType ?? typeof(EventList)).GetNestedTypes())
            {
                var conditionAttribute = type.GetAttribute<ConditionAttribute>();
                if (conditionAttribute != null && conditionAttribute.Type == condition.GetType())
                {
                    var detectorCondition = condition as DetectorMacroCondition;
                    if (detectorCondition != null)
                    {
                        var detectorEvent = type.GetNestedTypes().FirstOrDefault(nestedType =>
                            nestedType.GetAttributes <EventTypeAttribute>().Any(etAttr => etAttr.Type == detectorCondition.EventType));
                        if (detectorEvent != null) return detectorEvent;

                    }
                    return type;
                }
                var nestedResult = GetEvent(condition, type);
                if (nestedResult != null) return nestedResult;
            }
            return null;
        }

        /// <summary>
        /// Nested classes' fields come before the container's own. Enumeration is deferred.
        /// </summary>
        public static IEnumerable<System.Reflection.FieldInfo> GetAllFields(Type externalType = null)
        {
            externalType = externalType ?? typeof(EventList);
            return externalType.GetNestedTypes().SelectMany(type => GetAllFields(type)).Concat(externalType.GetFields());
        }

        /// <summary>
        /// Uses the first one-text Localized attribute, or an empty string if there is none.
        /// </summary>
        public static string GetLocalizedName(System.Reflection.FieldInfo field)
        {
            return field.GetAttributes<LocalizedAttribute>().FirstOrDefault(a => a.Text.Length == 1)?.Text[0] ?? String.Empty;
        }

        /// <summary>
        /// Uses the first Localized attribute with two or more texts, or an empty array if there is
        /// none.
        /// </summary>
        public static string[] GetLocalizedValues(System.Reflection.FieldInfo field)
        {
            return field.GetAttributes<LocalizedAttribute>().FirstOrDefault(a => a.Text.Length > 1)?.Text ?? new string[0];
        }

        public static bool IsLink(System.Reflection.FieldInfo field)
        {
            return field.HasAttribute<LinkAttribute>();
        }
    }
}
