/*
 * Constants holding dotted lower-case error key strings for the sale service's key-generation and
 * serial-number lookup outcomes. Because they are const, their values are compiled into every
 * referring assembly, so changing one requires rebuilding those assemblies.
 */
namespace DRAREREX.Application.LicenseTool.Services
{
    public class ErrorKeys
    {
        /// <summary>
        /// The keys from here to REQUEST_FILE_HAS_MORE_MODULES_THAN_IN_ORDER cover mismatches
        /// between the computers and modules in a request and those in the configuration or order.
        /// </summary>
        public const string ERROR_NOT_ENOUGH_MODULE_QUANTITY = "computer.from.request.contains.less.module.quantity.than.expected"; 
        public const string REQUEST_KEY_HAS_MORE_COMPUTERS = "request.key.has.more.computers";
        public const string COMPUTER_FROM_REQUEST_NOT_FOUND_IN_CONFIGURATION_EXCEPTION = "computer.from.request.not.found.in.configuration";
        public const string REQUEST_FILE_HAS_MODULE_WHICH_NOT_IN_ORDER = "request.file.has.module.which.not.in.order";
        public const string REQUEST_FILE_HAS_MORE_MODULES_THAN_IN_ORDER = "request.file.has.more.modules.then.in.order";
        public const string CONFIGURIATION_NOT_FOUND_BY_SERIAL_NUMBER = "configuriation.not.found.by.serial.number";
        public const string SERIAL_NUMBER_IS_EMPTY = "serial.number.is.empty";
        public const string NGP_ERROR_EXCEEDED_MODULE_QUANTITY_IN_CONFIGURATION = "ngp.error.exceeded.module.quantity.in.configuration";
        public const string SERIAL_NUMBER_NOT_FOUND = "serial.number.not.found";
        public const string SERIAL_NUMBER_IS_IN_HISTORY = "serial.number.is.in.history";
        public const string SERIAL_NUMBER_IS_EXPIRED = "serial.number.is.expired";
        public const string SERIAL_NUMBER_IS_NOT_ACTIVE_YET = "serial.number.is.not.active.yet";
        public const string ERROR_COMPUTER_NOT_FOUND_BY_HID = "error.computer.not.found.by.hid";
        public const string ERROR_NOT_UNIQUE_COMPUTERS_IN_FILE_REQUEST = "not.unique.computers.in.file.request";
        public const string CANT_INCREASE_MODULE_QUANTITY_MORE_THAN_IN_SYSTEM = "cant.increase.module.quantity.more.than.in.system";
    }
}
