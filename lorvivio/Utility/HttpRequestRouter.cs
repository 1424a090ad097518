/*
 * Maps a path and an optional HTTP method to a handler, and calls the matching handler for an
 * incoming request. Register prefixes the path with a fixed local host, and TryRoute builds a key
 * from the request. RoutingKey equality decides the match: only scheme and path are compared,
 * ignoring case, host and query, and an empty method matches any method.
 */
using System;
using System.Collections.Generic;

namespace lorvivio.Utility
{
    internal class RoutingKey
    {
        public RoutingKey(string httpMethod, Uri uri)
        {
            HttpMethod = httpMethod;
            Uri = uri;
        }

        public string HttpMethod { get; private set; }
        public Uri Uri { get; private set; }

        public override bool Equals(object obj)
        {
            var o = obj as RoutingKey;
            if (o == null)
            {
                return false;
            }

            if (Uri.Compare(Uri, o.Uri, UriComponents.Scheme | UriComponents.Path, UriFormat.SafeUnescaped, StringComparison.OrdinalIgnoreCase) != 0)
            {
                return false;
            }

            // An empty method on either side acts as a wildcard, so a handler registered without a
            // method serves GET, POST and any other method.
            return string.IsNullOrEmpty(o.HttpMethod) || string.IsNullOrEmpty(HttpMethod) || HttpMethod.Equals(o.HttpMethod, StringComparison.OrdinalIgnoreCase);
        }

        public override int GetHashCode()
        {
            // A constant hash stays consistent with the loose Equals; every lookup then compares
            // against each stored key through Equals.
            return 0;
        }
    }

    internal class HttpRequestRouter<TResult> 
    {
        public delegate TResult UriHandler(string httpMethod, Uri uri, string body);
        private readonly Dictionary<RoutingKey, UriHandler> _handlerMap = new Dictionary<RoutingKey, UriHandler>();

        public void Register(string uri, UriHandler handler)
        {
            Register(uri, string.Empty, handler);
        }

        public void Register(string uri, string httpMethod, UriHandler handler)
        {
            var fullUri = new Uri(string.Format("http://localhost{0}", uri));
            // Keys equal under RoutingKey.Equals replace each other's handler, so registering a
            // path both with and without a method keeps only the later handler.
            _handlerMap[new RoutingKey(httpMethod.ToLower(), fullUri)] = handler;
        }

        public bool TryRoute(string httpMethod, Uri uri, string body, out TResult result)
        {
            // httpMethod must not be null here; the handler still receives the method exactly as
            // given.
            var key = new RoutingKey(httpMethod.ToLower(), uri);
            UriHandler handler;
            if (_handlerMap.TryGetValue(key, out handler))
            {
                result = handler(httpMethod, uri, body);
                return true;
            }

            result = default(TResult);
            return false;
        }
    }
}
