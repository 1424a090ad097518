using System;
using System.IO;
using System.Net;
using System.Text;
using garvito.ngp.Common.Logging;
using lorvivio.Interfaces;
using lorvivio.Parsers;
using lorvivio.Utility;

namespace lorvivio.Controllers
{
    /// <summary>
    /// The HTTP front end: connects to the node the connection info names, then answers requests under
    /// /lorvivio/... on the given port one at a time. Each request signs its user in with HTTP basic
    /// authentication; the method, path, query and JSON body become the command, and the result comes
    /// back as JSON {Result, Message, Data} with a status code after it. POST /lorvivio {"action":"exit"} ends it.
    /// </summary>
    public class HttpController : IController, IDisposable
    {
        private readonly ConnectionInfo _connectionInfo;
        private readonly HttpRequestParser _parser;
        private readonly UserSessionHolder _sessionHolder;
        private HttpListener _listener;

        public HttpController(ConnectionInfo connectionInfo, IBusinessLayerProvider businessLayerProvider, HttpRequestParser parser, UserSessionHolder sessionHolder)
        {
            _connectionInfo = connectionInfo;
            _parser = parser;
            _sessionHolder = sessionHolder;
        }

        public event EventHandler<CommandReceivedEventArgs> CommandReceived;

        public void Run()
        {
            var connect = new ParsedCommandResult { CommandName = CommandIds.CONNECT, Host = _connectionInfo.Host };
            if (!string.IsNullOrEmpty(_connectionInfo.IpAddress))
            {
                connect.Parameters.Add(new ParameterDescriptor("IpAddress", _connectionInfo.IpAddress));
            }
            var connected = execute(connect);
            if (connected.Result != ECommandResult.Success)
            {
                throw new InvalidOperationException(string.Format("Can't connect to host '{0}': {1}", _connectionInfo.Host, connected.Message));
            }

            _listener = new HttpListener();
            _listener.Prefixes.Add(string.Format("http://*:{0}/", _connectionInfo.HttpPort));
            _listener.AuthenticationSchemes = AuthenticationSchemes.Basic;
            _listener.Start();
            Log.Info("Listening on port {0}", _connectionInfo.HttpPort);
            Console.WriteLine("Listening on port {0}", _connectionInfo.HttpPort);

            var finished = false;
            while (!finished)
            {
                var context = _listener.GetContext();
                CommandResult result;
                try
                {
                    result = handle(context.Request, context.User == null ? null : context.User.Identity as HttpListenerBasicIdentity);
                }
                catch (Exception e)
                {
                    Log.Error(e, "Can't handle request {0} {1}", context.Request.HttpMethod, context.Request.Url);
                    result = new CommandResult(ECommandResult.Error, e.Message);
                }
                reply(context.Response, result);
                finished = result.Result == ECommandResult.Finished;
            }
        }

        public void Dispose()
        {
            if (_listener != null)
            {
                _listener.Close();
                _listener = null;
            }
            _sessionHolder.Dispose();
        }

        private CommandResult handle(HttpListenerRequest request, HttpListenerBasicIdentity identity)
        {
            if (identity == null || _sessionHolder.GetSession(identity.Name, identity.Password) == null)
            {
                return new CommandResult(ECommandResult.AuthenticationError, "Wrong login or password");
            }

            string body;
            using (var reader = new StreamReader(request.InputStream, request.ContentEncoding ?? Encoding.UTF8))
            {
                body = reader.ReadToEnd();
            }
            Log.Debug("Request {0} {1} '{2}'", request.HttpMethod, request.Url, body);
            return execute(_parser.Parse(request.HttpMethod, request.Url, body));
        }

        private CommandResult execute(ParsedCommandResult command)
        {
            var eventArgs = new CommandReceivedEventArgs(command);
            var handler = CommandReceived;
            if (handler != null)
            {
                handler(this, eventArgs);
            }
            return eventArgs.Result ?? new CommandResult(ECommandResult.CriticalError, "Command is not handled");
        }

        private static void reply(HttpListenerResponse response, CommandResult result)
        {
            response.StatusCode = (int)getStatusCode(result.Result);
            if (result.Result == ECommandResult.AuthenticationError)
            {
                response.AddHeader("WWW-Authenticate", "Basic realm=\"lorvivio\"");
            }
            var bytes = Encoding.UTF8.GetBytes(JsonSerializaion.Serialize(result));
            response.ContentType = "application/json; charset=utf-8";
            response.ContentLength64 = bytes.Length;
            response.OutputStream.Write(bytes, 0, bytes.Length);
            response.Close();
        }

        private static HttpStatusCode getStatusCode(ECommandResult result)
        {
            switch (result)
            {
                case ECommandResult.Success:
                case ECommandResult.Finished:
                    return HttpStatusCode.OK;
                case ECommandResult.NotFoundError:
                    return HttpStatusCode.NotFound;
                case ECommandResult.AuthenticationError:
                    return HttpStatusCode.Unauthorized;
                case ECommandResult.DuplicateImportJobError:
                    return HttpStatusCode.Conflict;
                case ECommandResult.CriticalError:
                    return HttpStatusCode.InternalServerError;
                default:
                    return HttpStatusCode.BadRequest;
            }
        }
    }
}
