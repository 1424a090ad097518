/*
 * Records the Start, Stop and Restart requests made for each service name, then reduces them to
 * the calls that are actually sent. AddOperation appends each request to that service's list in
 * arrival order. TryGetServiceStatus reads a list to predict the state it leaves the service in.
 * GetOperations passes every list through Consolidate and sorts the service names into start, stop
 * and restart lists. Clear empties everything.
 */
using System.Collections.Generic;
using System.Linq;
using garvito.ru.InfraServer;

namespace GuiClient
{
    internal class ExecMgrOperationQuene
    {
        #region Service status

        /// <summary>
        /// Keyed by service name. Each list keeps requests in arrival order, duplicates included,
        /// because Consolidate and TryGetServiceStatus both depend on that order.
        /// </summary>
        private Dictionary<string, List<ExecManagerOperation>> _servicesStatus = new Dictionary<string, List<ExecManagerOperation>>();

        #endregion

        #region API

        #region Add operations

        public void AddOperation( string serviceName, ExecManagerOperation status )
        {
            List<ExecManagerOperation> operations;
            // A list is created on the first request for a name, so every stored list has at least
            // one entry.
            if ( !_servicesStatus.TryGetValue( serviceName, out operations ) )
            {
                operations = new List<ExecManagerOperation>();
                _servicesStatus.Add( serviceName, operations );
            }

            operations.Add( status );
        }
        #endregion

        #region Cached status requests

        public bool TryGetServiceStatus( string name, out ServiceStatus status )
        {
            status = ServiceStatus.Unknown;

            List<ExecManagerOperation> queue;

            if ( !_servicesStatus.TryGetValue( name, out queue ) )
            { return false; }

            // Restart does not change the final running state, so only Start and Stop decide it.
            // For example, [Stop, Start, Restart] leaves [Stop, Start] and reports Started. A
            // service with only Restart requests returns false with Unknown.
            queue = queue.Where( x => x != ExecManagerOperation.Restart ).ToList();
            if ( queue.Count == 0 )
            { return false; }

            status = queue.LastOrDefault() == ExecManagerOperation.Start ?
                ServiceStatus.Started : ServiceStatus.Stopped;

            return true;
        }

        #endregion

        #region Helpers

        /// <summary>
        /// First collapses runs of equal requests, then drops everything before the last Stop, then
        /// removes repeats while keeping the first occurrence. Example: [Start, Stop, Stop,
        /// Restart, Start] collapses to [Start, Stop, Restart, Start]; the last Stop is at index 1,
        /// which gives [Stop, Restart, Start]. With no Stop the whole collapsed list is kept, so
        /// [Start, Restart, Start] yields [Start, Restart].
        /// </summary>
        public static List<ExecManagerOperation> Consolidate( List<ExecManagerOperation> input )
        {
            var output = new List<ExecManagerOperation>();
            foreach ( var item in input )
            {
                if ( output.Count == 0 || output[output.Count - 1] != item )
                { output.Add( item ); }
            }

            // get Stop operation position in list
            int startPos = output.LastIndexOf( ExecManagerOperation.Stop );
            if ( startPos < 0 )
            { startPos = 0; }

            return output.GetRange( startPos, output.Count - startPos ).Distinct().ToList();
        }


        #endregion

        #region Operation getter

        /// <summary>
        /// A service name is added to every list that matches one of its consolidated requests, so
        /// the same service can be both stopped and started.
        /// </summary>
        public Result GetOperations()
        {
            Result operationLists = new Result();

            foreach ( var operationsForService in _servicesStatus )
            {
                foreach ( var operation in Consolidate( operationsForService.Value ) )
                {
                    switch ( operation )
                    {
                        case ExecManagerOperation.Start:
                            operationLists.StartOperations.Add( operationsForService.Key );
                            break;
                        case ExecManagerOperation.Stop:
                            operationLists.StopOperations.Add( operationsForService.Key );
                            break;
                        case ExecManagerOperation.Restart:
                            operationLists.RestartOperations.Add( operationsForService.Key );
                            break;
                    }
                }
            }

            return operationLists;
        }

        #endregion

        public void Clear()
        {
            _servicesStatus.Clear();
        }

        #endregion

        #region Result Type

        /// <summary>
        /// Operations necessary to do with ExecutionManager
        /// </summary>
        public class Result
        {
            public List<string> StartOperations = new List<string>();
            public List<string> StopOperations = new List<string>();
            public List<string> RestartOperations = new List<string>();
        }

        #endregion
    }
}
