/*
 * Chooses which controller the program runs from the parsed command-line arguments. An "http-port"
 * key gives an HTTP controller with a user session holder; otherwise a console controller is
 * built. The tokenizer factory and business layer provider come in through the MEF importing
 * constructor and are passed on to whichever controller is created.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using lorvivio.Controllers;
using lorvivio.Interfaces;
using lorvivio.Parsers;
using lorvivio.Utility;

namespace lorvivio.Factories
{
    [Export(typeof(IControllerFactory))]
    public class ControllerFactory : IControllerFactory
    {
        private readonly ITokenizerFactory _tokenizerFactory;
        private readonly IBusinessLayerProvider _businessLayerProvider;

        [ImportingConstructor]
        public ControllerFactory(ITokenizerFactory tokenizerFactory, IBusinessLayerProvider businessLayerProvider)
        {
            _tokenizerFactory = tokenizerFactory;
            _businessLayerProvider = businessLayerProvider;
        }

        public IController CreateController(Dictionary<string, string> args)
        {
            // Only the presence of the key is tested here; the whole argument dictionary is handed
            // to ConnectionInfo.
            if (args.ContainsKey("http-port"))
            {
                var sessionHolder = new UserSessionHolder(_businessLayerProvider, 30000d);
                return new HttpController(new ConnectionInfo(args), _businessLayerProvider, new HttpRequestParser(), sessionHolder);
            }

            // The flag is true whenever the key exists, whatever value it maps to.
            return new ConsoleController(new CommonCommandParser(), _tokenizerFactory, args.ContainsKey("ignore_err_during_update_params"));
        }
    }
}
