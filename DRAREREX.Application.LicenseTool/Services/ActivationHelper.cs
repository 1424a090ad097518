/*
 * Runs online activation. An activation request string comes from the business-layer facade and
 * goes to the sale service for key generation. The returned key goes back to the facade to be
 * distributed, and each outcome becomes an IState for the caller to move to. An instance is bound
 * to one current state, facade and StatesFactory at construction. Paths that show an error box
 * during request preparation or key generation return that current state, while failed request
 * preparation and finished distribution return an operation-result state from the factory.
 */
using System;
using System.IO;
using System.Net;
using DRAREREX.Application.LicenseTool.BusinessLayer;
using DRAREREX.Application.LicenseTool.Contracts;
using DRAREREX.Application.LicenseTool.Factory;
using DRAREREX.Application.LicenseTool.Services.Client;
using DRAREREX.Application.LicenseTool.States;
using DRAREREX.Framework.BaseUtils;
using DRAREREX.Framework.UI.LocalizableResources;
using DRAREREX.Framework.UI.Utility;
using DRAREREX.Framework.Utility;

namespace DRAREREX.Application.LicenseTool.Services
{
    public class ActivationHelper
    {
        /// <summary>
        /// Fixed file name, placed in the user's temp directory by SaveActivationRequest.
        /// </summary>
        private const string REQUEST_FILE_NAME = "Activationrequest.txt";
        public StatesFactory StatesFactory { get; private set; }
        private readonly ISaleService _saleService;
        private readonly ILicenseBusinessLayerFacade _blFacade;
        /// <summary>
        /// State handed back when key generation fails, so the caller stays where it was instead of
        /// advancing.
        /// </summary>
        private readonly IState _currentState;

        public ActivationHelper(IState currentState, ILicenseBusinessLayerFacade blFacade, StatesFactory statesFactory)
        {
            _blFacade = Guard.ArgumentNotNull(blFacade, "blFacade");
            // The sale service is created here with its own exception builder rather than passed
            // in, so every helper instance talks to the service through its own SaleService.
            _saleService = new SaleService(new SaleServiceExceptionBuilder());
            _currentState = Guard.ArgumentNotNull(currentState, "currentState");
            // statesFactory is stored without a Guard check; it is first dereferenced only when a
            // result state is built.
            StatesFactory = statesFactory;
        }

        public bool IsAutomaticActivationAvailable()
        {
            // Availability means a live test call to the sale service through NetworkHelper, so
            // this call waits for that round trip to finish or fail.
            return NetworkHelper.IsNetConnected();
        }

        public IState PerformAutomaticActivation(bool isObvetixStartActivation)
        {
            // GetActivationRequest already logs failures and shows a message box, leaving an empty
            // string, so an empty or null request here means preparation did not produce anything
            // usable.
            string activationRequest = GetActivationRequest();
            
            if (string.IsNullOrEmpty(activationRequest))
            {
                // A failure result state is returned here instead of the current state; the third
                // argument false is the same flag DistributeActivationKey sets to true only for
                // the OK status text.
                var operationResultState = StatesFactory.GetOperationResultState();
                operationResultState.SetStatus(StringResources.LicenseTool_ErrorWhilePreparingActivationRequest, 
                    StringResources.LicenseTool_AutoActivationFailed, false);
                
                return operationResultState;
            }

            // Automatic activation sends an empty product id; the request and the start-activation
            // flag decide what the service generates.
            return ProcessOnlineActivation(string.Empty, isObvetixStartActivation, activationRequest);
        }

        public string GetActivationRequest()
        {
            // Starts empty so that when the facade throws, the method still returns a string and
            // the caller sees an empty request.
            string activationRequest = string.Empty;

            try
            {
                activationRequest = _blFacade.GetActivationRequestForObvetixStartActivation();
                // Only the request length is logged, never its content; a null result is logged as
                // length 0.
                Framework.BaseUtils.Logging.Log.Debug("[ActivationHelper] : PerformAutomaticActivation - " +
                    "LanriNixStart activation request generated successfully, request length - {0}.", 
                    activationRequest == null ? 0 : activationRequest.Length);
            }
            catch (Exception ex)
            {
                Guard.RegisterException(ex, "[ActivationHelper] : PerformAutomaticActivation - Error occurred while "
                    + "preparing activation request. Current state will be returned.");
                // The user is told here, so callers that get an empty string need not show a
                // second message.
                LocalizedMessageBox.Show(StringResources.LicenseTool_ErrorWhilePreparingActivationRequest, StringResources.Global_ErrorCaption);
            }

            return activationRequest;
        }

        public static string SaveActivationRequest(string activationRequest)
        {
            // Rejects null or empty requests before any file work, so an empty request file is
            // never written.
            Guard.ArgumentNotNullOrEmpty(activationRequest, "activationRequest");

            var filePath = string.Empty;
            try
            {
                filePath = Path.Combine(Path.GetTempPath(), REQUEST_FILE_NAME);

                // Append is false, so each call replaces the previous request file of the same
                // name instead of adding to it.
                using (var writer = new StreamWriter(filePath, false))
                {
                    writer.Write(activationRequest);
                }
            }
            catch (Exception ex)
            {
                Guard.RegisterException(ex, "[ActivationHelper] : SaveActivationRequest - An error occurred in attempt to save request file");
            }

            // The returned path always points at the fixed temp file name, whatever the outcome of
            // the write.
            return filePath;
        }

        public SystemInformation FindSystemInformationBySerialNumber(string serialNumber)
        {
            try
            {
                // The client wrapper converts the service's reply into the client-neutral
                // SystemInformation; any exception is logged and shown, and null is returned, so
                // callers must check for null.
                return _saleService.FindSystemInformationBySerialNumber(serialNumber);
            }
            catch (Exception ex)
            {
                Guard.RegisterException(ex, string.Format("[ActivationHelper] : Error while quering sale service " +
                    "for system information by serial number {0}.", serialNumber));
                LocalizedMessageBox.Show(StringResources.LicenseTool_ErrorWhilePreparingActivationRequest, StringResources.Global_ErrorCaption);
            }

            return null;
        }

        public IState ProcessOnlineActivation(string productId, bool isObvetixStartActivation, string activationRequest)
        {
            // Assigned only inside the try; both catch blocks return, so the value is definitely
            // assigned when distribution is reached.
            string activationKey; 
            try
            {
                Framework.BaseUtils.Logging.Log.Info("[ActivationHelper] : ProcessOnlineActivation -" +
                                                     "  Key generation started: ProductId - '{0}'," +
                                                     " IsObvetixStartActivation - {1}, ActivationRequest length - {2}.", 
                                                     productId, isObvetixStartActivation, 
                                                     activationRequest == null ? 0 : activationRequest.Length);
                // Only LocalizedException and WebException are caught below; any other exception
                // type from key generation propagates to the caller.
                activationKey = _saleService.GenerateKey(productId, isObvetixStartActivation, activationRequest);
                Framework.BaseUtils.Logging.Log.Info("[ActivationHelper] : ProcessOnlineActivation - " +
                                                     "Key generation finished. Length of generated key - {0}.", 
                                                     string.IsNullOrEmpty(activationKey) ? 0 : activationKey.Length);
            }
            catch (LocalizedException ex)
            {
                // LocalizedException already carries text ready for the user, so it is shown
                // unchanged.
                return showErrorMessageAndGetCurrentState(ex, ex.LocalizedMessage);                
            }
            catch (WebException ex)
            {
                // Network and HTTP failures get the generic online-activation error text instead
                // of the exception's own message.
                return showErrorMessageAndGetCurrentState(ex, StringResources.LicenseTool_OnlineActivationError);
            }

            return DistributeActivationKey(_currentState, activationKey, _blFacade, StatesFactory);
        }

        private IState showErrorMessageAndGetCurrentState(Exception exception, string localizedErrorMessage)
        {
            // Shared error exit for key generation: register the exception, show the message, then
            // return the stored current state so the flow does not move on.
            Guard.RegisterException(exception, "[ActivationHelper] : showErrorMessageAndGetCurrentState -" +
                                               " Error during key generation. Returning to current state.");
            LocalizedMessageBox.Show(localizedErrorMessage, StringResources.Global_ErrorCaption);

            return _currentState;
        }

        public static IState DistributeActivationKey(IState currentState, string activationKey, ILicenseBusinessLayerFacade businessLayerFacade, StatesFactory statesFactory)
        {
            // In system-upgrade mode distribution goes through processDistribution, which maps
            // outcomes to status text the same way as the block below, and that text is set on a
            // fresh operation-result state.
            if (businessLayerFacade.IsSystemUpgrade)
            {
                Framework.BaseUtils.Logging.Log.Info("[ActivationHelper] : DistributeActivationKey -" +
                                                     " SystemUpgrade mode -> switching to" +
                                                     " DistributeActivationKeyState.");
                var operationResultState = statesFactory.GetOperationResultState();
                operationResultState.SetStatus(processDistribution(businessLayerFacade, activationKey),
                    StringResources.LicenseTool_ActivationResultHeader, false);
                return operationResultState;
            }

            // Starts as the OK text; the catch blocks overwrite it, and success is later decided
            // by comparing against this same resource.
            var activationResult = StringResources.LicenseTool_ActivationStatusOk;
            try
            {
                Framework.BaseUtils.Logging.Log.Info("[ActivationHelper] : DistributeActivationKey -" +
                                                     " Key distribution started: " +
                                                     "Key length - {0}.", 
                                                     string.IsNullOrEmpty(activationKey) ? 0 : activationKey.Length);
                businessLayerFacade.DistributeActivationKey(activationKey);
                Framework.BaseUtils.Logging.Log.Info("[ActivationHelper] : DistributeActivationKey -" +
                                                     " Key distribution finished.");
            }
            catch (LicenseStatusException licenseStatusException)
            {
                // A LicenseStatusException's message is shown as the status as is; unless it
                // equals the OK text, the result is marked unsuccessful.
                activationResult = licenseStatusException.Message;
            }
            catch (Exception ex)
            {
                Guard.RegisterException(ex, "[ActivationHelper] : DistributeActivationKey - Cannot distribute activation key.");
                // Any other failure is registered and reduced to the generic error status.
                activationResult = StringResources.LicenseTool_ActivationStatusError;
            }

            var resultState = statesFactory.GetOperationResultState();
            // SetStatus goes through the page's UI-thread marshalling. The success flag is string
            // equality with the OK text: no exception gives the OK text and true, while a
            // LicenseStatusException with message "X" gives "X" and false.
            resultState.TypedPage.SyncMarshalToUIThreadIfRequired(() => resultState.SetStatus(activationResult,
                    StringResources.LicenseTool_ActivationResultHeader, activationResult == StringResources.LicenseTool_ActivationStatusOk));

            return resultState;
        }

        /// <summary>
        /// Distributes the key and returns the status text: the OK resource on success, the
        /// LicenseStatusException message, or the generic error resource after registering any
        /// other exception.
        /// </summary>
        private static string processDistribution(ILicenseBusinessLayerFacade blFacade, string activationKey)
        {
            var result = StringResources.LicenseTool_ActivationStatusOk;
            try
            {
                blFacade.DistributeActivationKey(activationKey);
            }
            catch (LicenseStatusException licenseStatusException)
            {
                result = licenseStatusException.Message;
            }
            catch (Exception ex)
            {
                Guard.RegisterException(ex, "[ActivationHelper] : processDistribution - Cannot " +
                    "distribute the activation key.");
                result = StringResources.LicenseTool_ActivationStatusError;
            }

            return result;
        }
    }
}
