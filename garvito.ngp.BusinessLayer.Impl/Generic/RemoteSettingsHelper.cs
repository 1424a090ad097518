/*
 * Fetches a device's dynamic parameters as a JSON string and writes them into a generic-properties
 * holder. It can do this on a thread-pool thread with a completion callback, or synchronously with
 * a returned result. Both entry points first reject units that are not generic devices and a null
 * holder. They then run AcquireDynamicParameters through the device information's ExecuteMethod,
 * map its code with GetErrorCode and turn any exception into Disconnected. The holder is updated
 * only when the mapped result is Success.
 */
using Drarerex.Ngp.BusinessLayer.Configuration.IpintImpl;
using Drarerex.Ngp.BusinessLayer.Configuration.IpintImpl.Generic;
using garvito.ngp.Common;
using garvito.ngp.Common.Logging;
using System;
using System.Threading;


namespace garvito.ngp.BusinessLayer.Impl.Generic
{
    static class RemoteSettingsHelper
    {
        public static void RequestRemoteSettings(string contextName, INamedComponent component, IpDevice device, IGenericPropertiesHolder holder, EventHandler<RequestRemoteSettingsCompletedEventArg> handler)
        {
            // The cast to NgpApplicationUnit throws if the unit value is of another type. A failed
            // check reports BadOperation to the handler on the caller's thread, before any work is
            // queued.
            if (!((NgpApplicationUnit)device.Unit.Value).IsGenericDevice())
            {
                Log.Error("RequestRemoteSettings failed - called for non-generic device {0}", component.Name);
                handler(component, new RequestRemoteSettingsCompletedEventArg(ERequestRemoteSettingsResult.BadOperation));
                return;
            }

            var devInfo = device.DeviceInformation;

            // A null holder is reported as Disconnected, and here too the handler runs
            // synchronously on the calling thread.
            if (holder == null)
            {
                Log.Error("RequestRemoteSettings failed - Unit doesn't extist for {0}", component.Name);
                handler(component, new RequestRemoteSettingsCompletedEventArg(ERequestRemoteSettingsResult.Disconnected));
                return;
            }

            // From this point the handler is invoked on a thread-pool thread, so callers must not
            // assume it runs on the thread that made the request.
            ThreadPool.QueueUserWorkItem(state =>
            {
                // Result starts as Success and is overwritten by whichever ExecuteMethod delegate
                // runs. The first delegate maps the device code; the second turns an exception
                // into Disconnected.
                var result = ERequestRemoteSettingsResult.Success;
                string jsonData = string.Empty;
                devInfo.ExecuteMethod(
                    delegate(garvito.ru.Equipment.DeviceInformation di)
                    {
                        result = GetErrorCode(di.AcquireDynamicParameters(contextName, out jsonData));
                    },
                    delegate(Exception ex)
                    {
                        Log.Error("RequestRemoteSettings for {0} failed - {1}", component.Name, ex);
                        result = ERequestRemoteSettingsResult.Disconnected;
                    });

                if (result == ERequestRemoteSettingsResult.Success)
                {
                    // The asynchronous path passes child id 0 to the holder, while the synchronous
                    // variant passes the caller's childId.
                    holder.UpdateGenericProperties(jsonData, 0);
                }

                handler(component, new RequestRemoteSettingsCompletedEventArg(result));
            }); 
        }

        public static ERequestRemoteSettingsResult RequestRemoteSettingsSync(string contextName, INamedComponent component, IpDevice device, IGenericPropertiesHolder holder, int childId)
        {
            if (!((NgpApplicationUnit)device.Unit.Value).IsGenericDevice())
            {
                Log.Error("RequestRemoteSettings failed - called for non-generic device {0}", component.Name);
                return ERequestRemoteSettingsResult.BadOperation;
            }

            var devInfo = device.DeviceInformation;

            if (holder == null)
            {
                Log.Error("RequestRemoteSettings failed - Unit doesn't extist for {0}", component.Name);
                return ERequestRemoteSettingsResult.Disconnected;
            }

            var result = ERequestRemoteSettingsResult.Success;
            string jsonData = string.Empty;
            devInfo.ExecuteMethod(
                delegate(garvito.ru.Equipment.DeviceInformation di)
                {
                    result = GetErrorCode(di.AcquireDynamicParameters(contextName, out jsonData)); 
                },
                delegate(Exception ex)
                {
                    Log.Error("RequestRemoteSettings for {0} failed - {1}", component.Name, ex);
                    result = ERequestRemoteSettingsResult.Disconnected;
                });

            // Unlike the asynchronous path, this one logs the outcome with the context name and
            // child id before the holder is touched.
            Log.Debug("Result <{0}> for <{1}>: childId<{2}>", result, contextName, childId);

            if (result == ERequestRemoteSettingsResult.Success)
            {
                holder.UpdateGenericProperties(jsonData, childId);
            }

            return result;
        }

        /// <summary>
        /// Only Success, BadOperation and InvalidArgumentValue have a direct counterpart. Every
        /// other device code is reported as Disconnected.
        /// </summary>
        public static ERequestRemoteSettingsResult GetErrorCode(garvito.ru.Equipment.EAcquiringDynamicParametersResult code)
        {
            switch (code)
            {
                case garvito.ru.Equipment.EAcquiringDynamicParametersResult.Success:
                    return ERequestRemoteSettingsResult.Success;

                case garvito.ru.Equipment.EAcquiringDynamicParametersResult.BadOperation:
                    return ERequestRemoteSettingsResult.BadOperation;

                case garvito.ru.Equipment.EAcquiringDynamicParametersResult.InvalidArgumentValue:
                    return ERequestRemoteSettingsResult.InvalidArgumentValue;

                default:
                    return ERequestRemoteSettingsResult.Disconnected;
            }
        }
    }
}
