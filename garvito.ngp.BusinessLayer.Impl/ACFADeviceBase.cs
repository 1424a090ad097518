/*
 * Adapts an ACFA device, reached through a Robust wrapper's ExecuteMethod, to IACFADevice by
 * sending it ids or small JSON requests and parsing its JSON replies into operations, states,
 * events and visualisations. Each query method runs one device call inside ExecuteMethod and walks
 * the reply with Newtonsoft's JObject. It turns any exception into a log entry and an empty or
 * default result. Display names from the device pass through correctString, and visualisation
 * icons are fetched through GetFile, whose decoded bytes sit in a static cache shared by every
 * instance.
 */
using Drarerex.Ngp.BusinessLayer.Configuration;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using garvito.ngp.Common;
using garvito.ngp.Common.Logging;
using garvito.ru.Acfa;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;

namespace garvito.ngp.BusinessLayer.Impl
{
	public class ACFADeviceBase : IACFADevice
	{
		public ACFADeviceBase(Robust<ACFADevice> acfaDevice, Domain domain)
		{
			_acfaDevice = acfaDevice;
			_domain = domain;
		}

		/// <summary>
		/// Unlike the query methods, RemoveUnits and LoadConfig have no try block, so an exception
		/// from the device call reaches the caller.
		/// </summary>
		public void RemoveUnits(string uids)
		{
			_acfaDevice.ExecuteMethod((acfaDevice) =>
			{
				acfaDevice.DestroyObjectFromBL(uids);
			});
		}

		public void LoadConfig(string guid)
		{
			_acfaDevice.ExecuteMethod((acfaDevice) =>
			{
				return acfaDevice.LoadConfigCalledFromBL(guid);
			});
		}

		/// <summary>
		/// Failures are only logged, so the caller gets no signal when the settings were not
		/// applied.
		/// </summary>
		public void ApplySettings(string jsonString)
		{
			try
			{
				_acfaDevice.ExecuteMethod((acfaDevice) =>
				{
					return acfaDevice.ApplySettings(jsonString);
				});
			}
			catch (Exception ex)
			{
				Log.Error(ex, "ApplySettings error");
			}
		}

		/// <summary>
		/// Takes each char as one byte (its low eight bits) and decodes the bytes as UTF-8, so text
		/// whose UTF-8 bytes arrived as separate chars is rebuilt: the chars U+00C3 U+00A9 become
		/// bytes C3 A9 and decode to "é". Null stays null.
		/// </summary>
		private string correctString(string badString)
		{
			if (badString != null)
			{
				byte[] bytes = new byte[badString.Length];

				for (int i = 0; i < badString.Length; i++)
				{
					bytes[i] = (byte)badString[i];
				}

				return System.Text.Encoding.UTF8.GetString(bytes);
			}

			return null;
		}

		/// <summary>
		/// Builds the {"uids":["&lt;id&gt;"]} body used by GetStates, GetEventsDetails and
		/// GetVisualisation, always with a single id.
		/// </summary>
		private string formUidsJson(string id)
		{
			return JsonConvert.SerializeObject(new { uids = new[] { id } });
		}

		/// <summary>
		/// Expects {"actions":[{"id","name","input":[{"id","name","type"}]}]}. Parameter types are
		/// looked up in _types, so only "string" and "integer" map to a Type and anything else
		/// gives null. An action without an input array gets a null parameter list. An exception,
		/// or a reply with no actions array, yields an empty list.
		/// </summary>
		public List<IDeviceNodeOperation> GetOperations(string id)
		{
			try
			{
				string result = null;

				_acfaDevice.ExecuteMethod((acfaDevice) =>
				{
					acfaDevice.AcquireMapActions(id, out result);
				});

				var json = JsonConvert.DeserializeObject(result) as JObject;
				if (json != null)
				{
					var actions = json["actions"] as JArray;
					if (actions != null)
					{
						return actions.Select(action =>
						{
							string actId = action["id"].ToString();

							string actName = correctString(action["name"]?.ToString());

							var actParams = (action["input"] as JArray)?.Select(p =>
							{
								string s = p["type"]?.ToString();

								Type type = s != null && _types.TryGetValue(s, out var _type) ? _type : null;

								return new DeviceNodeOperationParameter(p["id"].ToString(), correctString(p["name"]?.ToString()), type);
							}).ToList();

							return new DeviceNodeOperation(actId, actName, actParams) as IDeviceNodeOperation;
						}).ToList();
					}
				}
			}
			catch (Exception ex)
			{
				Log.Error(ex, "GetOperations error");
			}

			return new List<IDeviceNodeOperation>();
		}

		/// <summary>
		/// Sends {"uid","action","input":[{"n","v"},...]}; a null parameters dictionary serialises
		/// input as null. The reply placed in result is not read.
		/// </summary>
		public void ExecuteOperation(string id, string action, IDictionary<string, object> parameters)
		{
			try
			{
				string request = JsonConvert.SerializeObject(new
				{
					uid = id,
					action = action,
					input = parameters?.Select(getJsonObject)
				});

				string result = null;
				_acfaDevice.ExecuteMethod((acfaDevice) =>
				{
					acfaDevice.PerformAction(request, out result);
				});
			}
			catch (Exception ex)
			{
				Log.Error(ex, "ExecuteOperation error");
			}
		}

		/// <summary>
		/// Keeps int values as JSON numbers and sends every other value as its ToString text:
		/// ("count",5) gives {"n":"count","v":5}, while ("flag",true) gives
		/// {"n":"flag","v":"True"}.
		/// </summary>
		private object getJsonObject(KeyValuePair<string, object> parameter)
		{
			if (parameter.Value is int i)
			{
				return new { n = parameter.Key, v = i };
			}

			return new { n = parameter.Key, v = parameter.Value.ToString() };
		}

		/// <summary>
		/// Parses case-insensitively; a null or unknown name falls back to Normal.
		/// </summary>
		private EProcessingTypes getProcessingType(string s)
		{
			return Enum.TryParse(s, true, out EProcessingTypes type) ? type : EProcessingTypes.Normal;
		}

		/// <summary>
		/// Reads only the first element of "es". States are sorted by descending numeric
		/// EProcessingTypes value, so higher enum values come first.
		/// </summary>
		public IEnumerable<StateInfo> GetStates(string id)
		{
			try
			{
				string json = null;
				_acfaDevice.ExecuteMethod((acfaDevice) =>
				{
					acfaDevice.GetEventsAndStates(formUidsJson(id), out json);
				});

				if (json != null)
				{
					var jsonObj = JsonConvert.DeserializeObject(json) as JObject;
					if (jsonObj != null)
					{
						var ess = jsonObj["es"] as JArray;
						if (ess != null && ess.Count > 0)
						{
							var states = ess[0]["states"] as JArray;
							if (states != null)
							{
								// ToArray runs the projection inside the try, so a missing id or
								// type field is logged here and an empty array is returned, rather
								// than failing later when the caller enumerates.
								return states.Select(state =>
											 new StateInfo(
												 state["id"].ToString(),
												 correctString(state["name"]?.ToString()),
												 getProcessingType(state["type"].ToString())))
										 .OrderByDescending(state => state.ProcessingType).ToArray();
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				Log.Error(ex, "GetStates error");
			}

			return new StateInfo[0];
		}

		/// <summary>
		/// Unlike GetStates, the id first goes through CorbaHelpers.GetFullLocalName. Because
		/// eventDetails is filled in place, events parsed before an exception are still returned.
		/// </summary>
		public IEnumerable<ACFAEventDetail> GetEventsDetails(string id)
		{
			List<ACFAEventDetail> eventDetails = new List<ACFAEventDetail>();
			try
			{
				string json = null;
				_acfaDevice.ExecuteMethod((acfaDevice) =>
				{
					acfaDevice.GetEventsAndStates(formUidsJson(CorbaHelpers.GetFullLocalName(id)), out json);
				});

				if (json != null)
				{
					var jsonObj = JsonConvert.DeserializeObject(json) as JObject;
					if (jsonObj != null)
					{
						var ess = jsonObj["es"] as JArray;
						if (ess != null && ess.Count > 0)
						{
							var events = ess[0]["events"] as JArray;
							if (events != null)
							{
								foreach (JToken ev in events)
								{
									// DisplayName falls back to the raw id when the event has no
									// name.
									eventDetails.Add(new ACFAEventDetail
									{
										Name = ev["id"].ToString(),
										DisplayName = ev["name"] != null ? correctString(ev["name"].ToString()) : ev["id"].ToString(),
										Data = ev["data"].ToString()
									});
								}
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				Log.Error(ex, "GetEvents error");
			}

			return eventDetails;
		}

		/// <summary>
		/// Returns a lazy projection over the parsed array, so the ToString calls run when the
		/// caller enumerates, outside this try block.
		/// </summary>
		public IEnumerable<string> GetCurrentStates(string id)
		{
			try
			{
				string json = null;
				_acfaDevice.ExecuteMethod((acfaDevice) =>
				{
					acfaDevice.GetUnitStates(id, out json);
				});

				if (json != null)
				{
					var jsonObj = JsonConvert.DeserializeObject(json) as JObject;
					if (jsonObj != null)
					{
						var states = jsonObj["states"] as JArray;
						if (states != null && states.Count > 0)
						{
							return states.Select(state => state.ToString());
						}
					}
				}
			}
			catch (Exception ex)
			{
				Log.Error(ex, "GetCurrentStates error");
			}

			return new string[0];
		}

		/// <summary>
		/// Numbers visualisation entries that have no id. A new instance per GetVisualisation call
		/// means the numbers restart at "1", "2", ... on each call.
		/// </summary>
		private class IdGenerator
		{
			private int _id;

			public string NextId => (++_id).ToString();
		}

		/// <summary>
		/// From the first element of "visualisations", only entries with a "states" array count.
		/// "image" entries become icons, "line" and "area" entries become polylines, and other
		/// types are skipped. Whatever was collected before an exception is still returned.
		/// </summary>
		public VisualisationInfo GetVisualisation(string id)
		{
			var iconVisualisations = new List<Visualisation<IIconVisualisation>>();
			var polylineVisualisations = new List<Visualisation<PolylineVisualisation>>();

			var idGen = new IdGenerator();

			try
			{
				string json = null;
				_acfaDevice.ExecuteMethod((acfaDevice) =>
				{
					acfaDevice.GetVisualisations(formUidsJson(id), out json);
				});

				if (json != null)
				{
					var jsonObj = JsonConvert.DeserializeObject(json) as JObject;
					if (jsonObj != null)
					{
						var iss = jsonObj["visualisations"] as JArray;
						if (iss != null && iss.Count > 0)
						{
							var vis = iss[0]["vis"] as JArray;
							if (vis != null)
							{
								foreach (var vi in vis)
								{
									if (vi["states"] is JArray states)
									{
										string name = correctString(vi["name"]?.ToString());
										string type = vi["type"].ToString();
										string _id = vi["id"]?.ToString() ?? idGen.NextId;

										if (type == "image")
										{
											getVisualisation(iconVisualisations, _id, type, name, states, getIconVisualisation);
										}
										else if (type == "line" || type == "area")
										{
											getVisualisation(polylineVisualisations, _id, type, name, states, getLineVisualisation);
										}
									}
								}
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				Log.Error(ex, "GetVisualisation error");
			}

			return new VisualisationInfo(iconVisualisations, polylineVisualisations);
		}

		/// <summary>
		/// Passes each state to constructor and keeps the result under the state's id only when it
		/// is non-null. The visualisation joins list only if it does not then report IsEmpty.
		/// </summary>
		private void getVisualisation<T>(List<Visualisation<T>> list, string id, string type, string name, JArray states,
			Func<JToken, string, T> constructor) where T : class
		{
			var vis = new Visualisation<T>(id, name, type);

			foreach (var state in states)
			{
				if (constructor(state, type) is T res)
				{
					vis.Add(state["id"]?.ToString(), res);
				}
			}

			if (!vis.IsEmpty)
			{
				list.Add(vis);
			}
		}

		/// <summary>
		/// A state with no "image" name contributes nothing. Otherwise the stream comes from
		/// GetFile and is null if that fetch failed.
		/// </summary>
		private IIconVisualisation getIconVisualisation(JToken state, string type)
		{
			string file = state["image"]?.ToString();
			if (string.IsNullOrEmpty(file)) return null;

			return new AcfaIconVisualisation(GetFile(file));
		}

		/// <summary>
		/// A missing pattern gives Solid, a missing fillPattern reuses the line style, a missing
		/// fillColor uses the line color at alpha 192, and a missing width is 0. A fill style is
		/// set only for "area"; lines get Null. For example, {"color":"255:0:0","pattern":"dashed"}
		/// on an area gives a red dashed outline and a dashed fill in red at alpha 192.
		/// </summary>
		private PolylineVisualisation getLineVisualisation(JToken state, string type)
		{
			bool isArea = type == "area";

			EPolylineStyles style = _lineStyles.TryGetValue(state["pattern"]?.ToString() ?? string.Empty,
				out var _style) ? _style : EPolylineStyles.Solid;

			EPolylineStyles patternStyle = _lineStyles.TryGetValue(state["fillPattern"]?.ToString() ?? string.Empty,
				out var _patternStyle) ? _patternStyle : style;

			Color color = getColor(state["color"]?.ToString() ?? string.Empty);

			string s = state["fillColor"]?.ToString();
			Color patternColor = string.IsNullOrEmpty(s) ? Color.FromArgb(192, color) : getColor(s);

			return new PolylineVisualisation(state["width"]?.Value<int>() ?? 0, color, style, patternColor, isArea ? patternStyle : EPolylineStyles.Null);
		}

		/// <summary>
		/// Accepts decimal "r:g:b" or "r:g:b:a", with alpha defaulting to 255: "0:128:0" is opaque
		/// green and "0:0:255:64" is blue at alpha 64. Any other text, including a colon form with
		/// an unparsable part, goes whole to Color.FromName. A component outside 0 to 255 makes
		/// Color.FromArgb throw.
		/// </summary>
		private Color getColor(string name)
		{
			string[] ss = name.Split(':');
			if (ss.Length >= 3)
			{
				int alpha = 255;
				if (int.TryParse(ss[0], out int red) && int.TryParse(ss[1], out int green) && int.TryParse(ss[2], out int blue))
				{
					if (ss.Length == 3 || int.TryParse(ss[3], out alpha))
					{
						return Color.FromArgb(alpha, red, green, blue);
					}
				}
			}

			return Color.FromName(name);
		}

		/// <summary>
		/// The cache is keyed by the id as given, while the device is asked for correctedId.
		/// </summary>
		public Stream GetFile(string id)
		{
			Stream file = null;

			try
			{
				if (!_files.TryGetValue(id, out file))
				{
					string b64file = null;
					// Keeps the id when a dot is fourth or fifth from the end, so "door.png" and
					// "door.jpeg" pass unchanged while "door" becomes "door.ico".
					string correctedId =
						id.Length > 4 && ((id[id.Length - 4] == '.') || (id[id.Length - 5] == '.')) ?
							id :
							id + ".ico";

					_acfaDevice.ExecuteMethod((acfaDevice) =>
					{
						acfaDevice.GetFile(correctedId, out b64file);
					});

					file = new MemoryStream(
						Convert.FromBase64String(b64file));

					// TryAdd leaves an entry a concurrent caller added first; this call still
					// returns a copy of its own stream.
					_files.TryAdd(id, file);
				}

				// Each caller gets a new MemoryStream over a copy of the cached bytes, so readers
				// do not move the cached stream's position.
				if (file is MemoryStream cached)
				{
					file = new MemoryStream(cached.ToArray());
				}
			}
			catch (Exception ex)
			{
				Log.Error(ex, "GetFile error");
			}

			// When the device call or the Base64 decoding throws, the error is logged and null is
			// returned.
			return file;
		}

		private class AcfaIconVisualisation : IIconVisualisation
		{
			public AcfaIconVisualisation(Stream icon)
			{
				Icon = icon;
			}

			public Stream Icon { get; }
		}

		/// <summary>
		/// Static, so every instance shares it; this class only ever adds entries.
		/// </summary>
		private static ConcurrentDictionary<string, Stream> _files = new ConcurrentDictionary<string, Stream>();

		/// <summary>
		/// Maps the device's parameter type names to CLR types for GetOperations.
		/// </summary>
		private static Dictionary<string, Type> _types = new Dictionary<string, Type>
		{
			{ "string", typeof(string) },
			{ "integer" , typeof(int) }
		};

		/// <summary>
		/// Maps device pattern names to line styles; getLineVisualisation supplies defaults for
		/// names not listed.
		/// </summary>
		private static Dictionary<string, EPolylineStyles> _lineStyles = new Dictionary<string, EPolylineStyles>
		{
			{ "solid", EPolylineStyles.Solid },
			{ "dotted", EPolylineStyles.Dotted },
			{ "dashed", EPolylineStyles.Dashed }
		};

		private readonly Robust<ACFADevice> _acfaDevice;

		private Domain _domain;
	}
}
