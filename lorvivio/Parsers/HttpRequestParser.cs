/*
 * Translates an HTTP method, URI and JSON body into a ParsedCommandResult through a route table
 * built in the constructor. Each constant in ObjectTypes, except the ignored ones, gets a CRUD
 * route at /lorvivio/{type}; dedicated routes cover POST /lorvivio actions, replication start, stop and
 * progress, and VMDA data cleanup. The query string supplies id, pid and host. Simple JSON body
 * values become parameters, and nested objects are flattened into dotted or indexed names. A
 * request that no route matches yields a command named "unknown".
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Reflection;
using System.Web;
using Newtonsoft.Json.Linq;
using garvito.ngp.Common.Logging;
using lorvivio.Utility;

namespace lorvivio.Parsers
{
    [Export]
    public class HttpRequestParser
    {
        private const string HTTP_POST = "POST";
        private const string HTTP_PUT = "PUT";
        private const string HTTP_GET = "GET";
        private const string HTTP_DELETE = "DELETE";

        private const string UPDATE_CACHE_PARAM = "updateCache";

        /// <summary>
        /// Keys are uppercase; getCommandFromHttpMethod uppercases the incoming method before
        /// looking it up.
        /// </summary>
        private static readonly Dictionary<string, string> METHODS_MAP = new Dictionary<string, string>
        {
            { "POST", "create" },
            { "PUT", "update" },
            { "GET", "list" },
            { "DELETE", "delete" }
        };

        /// <summary>
        /// These types get no generic CRUD route; vmdadata is reachable only through the DELETE
        /// /lorvivio/vmda/data route registered below.
        /// </summary>
        private static readonly string[] CRUD_IGNORED_OBJECT_TYPES = 
            new[]
            {
                "vmdadata", 
                "cloud"
            };

        private readonly HttpRequestRouter<ParsedCommandResult> _router =
            new HttpRequestRouter<ParsedCommandResult>();

        public HttpRequestParser()
        {
            var objectTypes = getObjectTypes().Except(CRUD_IGNORED_OBJECT_TYPES);
            foreach (var objectType in objectTypes)
            {
                // CRUD routes are registered with no method argument; the HTTP method is turned
                // into a command name by getCommandFromHttpMethod instead.
                _router.Register(string.Format("/lorvivio/{0}", objectType), parseCrudCommand);
            }
            _router.Register("/lorvivio", HTTP_POST, parseAction);
            _router.Register("/lorvivio/binding/replication", HTTP_POST, handleStartReplication);
            _router.Register("/lorvivio/binding/replication", HTTP_DELETE, handleStopReplication);
            _router.Register("/lorvivio/binding/replication", HTTP_GET, handleGetReplicationProgress);
            _router.Register("/lorvivio/vmda/data", HTTP_DELETE, handleCleanupVmdaData);
        }

        public ParsedCommandResult Parse(string httpMethod, Uri uri, string body)
        {
            ParsedCommandResult parseResult;
            if (_router.TryRoute(httpMethod, uri, body, out parseResult))
            {
                return parseResult;
            }

            parseResult = new ParsedCommandResult();
            parseResult.CommandName = "unknown";
            return parseResult;
        }

        private static IEnumerable<string> getObjectTypes()
        {
            // IsLiteral with !IsInitOnly keeps only const fields and drops static readonly ones,
            // and FlattenHierarchy adds inherited constants. Every constant is cast to string.
            return typeof(ObjectTypes).GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.FlattenHierarchy)
                .Where(fi => fi.IsLiteral && !fi.IsInitOnly)
                .Select(f => (string) f.GetRawConstantValue())
                .ToList();
        }

        private static ParsedCommandResult parseCrudCommand(string httpMethod, Uri uri, string body)
        {
            var result = new ParsedCommandResult();
            result.CommandName = getCommandFromHttpMethod(httpMethod);
            // For "/lorvivio/camera" the segments are "/", "lorvivio/" and "camera", so index 2 gives the
            // object type "camera".
            result.ObjectType = uri.Segments[2];
            fillObjectId(result, uri.Query);
            parseBody(body, result);

            return result;
        }

        private static ParsedCommandResult parseAction(string httpMethod, Uri uri, string body)
        {
            // Unlike parseBody, this route does not accept an empty body, because JObject.Parse
            // throws on it. The "action" key is matched ignoring case, and since it is a simple
            // value it is also added as a parameter by parseBody. Without it, CommandName is left
            // unset.
            JObject obj = JObject.Parse(body);
            var result = new ParsedCommandResult();
            JToken token;
            if (obj.TryGetValue("action", StringComparison.OrdinalIgnoreCase, out token))
            {
                result.CommandName = safeGetValue(token);
            }
            parseBody(body, result);
            return result;
        }

        private ParsedCommandResult handleStartReplication(string httpMethod, Uri uri, string body)
        {
            var result = new ParsedCommandResult();
            result.CommandName = "replication";
            result.Verb = "start";
            // Replication start reads its parameters from the body only; the query string is not
            // consulted.
            parseBody(body, result);
            return result;
        }

        private ParsedCommandResult handleStopReplication(string httpmethod, Uri uri, string body)
        {
            var result = new ParsedCommandResult
            {
                CommandName = "replication",
                Verb = "stop"
            };
            // Stop and progress identify their target only through the query's id, pid and host;
            // the body is ignored.
            fillObjectId(result, uri.Query);
            return result;
        }

        private ParsedCommandResult handleGetReplicationProgress(string httpmethod, Uri uri, string body)
        {
            var result = new ParsedCommandResult();
            result.CommandName = "replication";
            result.Verb = "progress";
            fillObjectId(result, uri.Query);

            // updateCache becomes a parameter only when the query supplies a non-empty value for
            // it.
            string updateProgressCache = HttpUtility.ParseQueryString(uri.Query).Get(UPDATE_CACHE_PARAM);
            if (!string.IsNullOrEmpty(updateProgressCache))
            {
                result.Parameters.Add(new ParameterDescriptor(new ParameterNameDescriptor(UPDATE_CACHE_PARAM), updateProgressCache));
            }

            return result;
        }

        private ParsedCommandResult handleCleanupVmdaData(string httpmethod, Uri uri, string body)
        {
            var result = new ParsedCommandResult
            {
                CommandName = "delete",
                ObjectType = "vmdadata"
            };

            fillObjectId(result, uri.Query);

            return result;
        }

        private static string getCommandFromHttpMethod(string httpMethod)
        {
            string answer;
            // A method outside POST, PUT, GET and DELETE gives the command name "unknown".
            if (METHODS_MAP.TryGetValue(httpMethod.ToUpper(), out answer))
            {
                return answer;
            }

            return "unknown";
        }

        /// <summary>
        /// A token that cannot be read as a string is logged, and null is returned in its place, so
        /// the caller stores a null value instead of failing.
        /// </summary>
        private static string safeGetValue(JToken token)
        {
            try
            {
                return token.Value<string>();
            }
            catch (Exception e)
            {
                Log.Error(e, "Can't get value from token");
            }

            return null;
        }

        /// <summary>
        /// Missing keys come back as null: "?id=5&amp;pid=2" gives ObjectId "5", ParentId "2" and
        /// Host null.
        /// </summary>
        private static void fillObjectId(ParsedCommandResult result, string query)
        {
            var collection = HttpUtility.ParseQueryString(query);

            result.ObjectId = collection.Get("id");
            result.ParentId = collection.Get("pid");
            result.Host = collection.Get("host");
        }

        /// <summary>
        /// Only top-level simple values and objects are used; arrays and nulls are skipped. A null
        /// or empty body adds no parameters.
        /// </summary>
        private static void parseBody(string body, ParsedCommandResult result)
        {
            if (String.IsNullOrEmpty(body))
            {
                return;
            }

            var obj = JObject.Parse(body);
            foreach (var property in obj)
            {
                if (property.Value.Type == JTokenType.Object)
                {
                    parseNestedProperties(property.Key, (JObject) property.Value, result);
                }
                else if (isSimpleType(property.Value))
                {
                    result.Parameters.Add(new ParameterDescriptor(new ParameterNameDescriptor(property.Key), safeGetValue(property.Value)));
                }
            }
        }

        /// <summary>
        /// Flattens at most two levels. Given {"a":{"b":1,"c":{"d":"x"}}}, "a.b" becomes elements a
        /// and b with value "1", and "c.d" becomes elements a and c[d] with value "x". Deeper
        /// objects and arrays are dropped. The dotted string goes through the splitting
        /// constructor, so a key that contains dots becomes several elements.
        /// </summary>
        private static void parseNestedProperties(string rootName, JObject token, ParsedCommandResult result)
        {
            foreach (var child in token)
            {
                if (isSimpleType(child.Value))
                {
                    var name = string.Format("{0}.{1}", rootName, child.Key);
                    result.Parameters.Add(new ParameterDescriptor(new ParameterNameDescriptor(name), safeGetValue(child.Value)));
                }
                else if (child.Value.Type == JTokenType.Object)
                {
                    var nestedObject = (JObject) child.Value;
                    foreach (var nestedChild in nestedObject)
                    {
                        if (isSimpleType(nestedChild.Value))
                        {
                            var descriptor = new ParameterNameDescriptor();
                            descriptor.ParsedName.Add(new ParameterNameElement(rootName));
                            descriptor.ParsedName.Add(new ParameterNameElement(child.Key, nestedChild.Key));
                            result.Parameters.Add(new ParameterDescriptor(descriptor, safeGetValue(nestedChild.Value)));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Null, array, date and every other token type count as not simple, and callers skip them.
        /// </summary>
        private static bool isSimpleType(JToken token)
        {
            return token.Type == JTokenType.Integer ||
                   token.Type == JTokenType.Boolean ||
                   token.Type == JTokenType.Float ||
                   token.Type == JTokenType.String;
        }
            
    }
}
