using System;
using System.Collections.Generic;


namespace garvito.ngp.BusinessLayer{
    public interface INvrLogicConfig
    {
        /// <summary>
        /// Accessor only to the list.
        /// Setting will not have any effect.
        /// </summary>
        /// <remarks>
        /// Set using SetMacroACL method
        /// </remarks>

        IDictionary<Guid, List<Tuple<Guid, Guid>>> MacroACL { get; }

        /// <remarks>
        /// Default or initial setting; actual setting may be tuned via the admin client
        /// </remarks>

        TimeSpan UserAlertTTL { get; set; }

        /// <remarks>
        /// Default or initial setting; actual setting may be tuned via the admin client
        /// </remarks>

        TimeSpan RuleAlertTTL { get; set; }

        /// <remarks>
        /// Default or initial setting; actual setting may be tuned via the admin client
        /// </remarks>

        TimeSpan ConditionalTTL { get; set; }

        /// <remarks>
        /// Default or initial setting; actual setting may be tuned via the admin client
        /// </remarks>

        TimeSpan UnconditionalTTL { get; set; }


        /// <remarks>
        /// Default or initial setting; actual setting may be tuned via the admin client
        /// </remarks>

        TimeSpan MaxEventAge { get; set; }

        /// <remarks>
        /// Default or initial setting; actual setting may be tuned via the admin client
        /// </remarks>

        TimeSpan EventCleanupPeriod { get; set; }

        string AlertProcessingMode { get; set; }

        IDictionary<Guid, IMacro> GetMacros();

        IMacro GetMacro(Guid id);

	    void SetMacros(IDictionary<Guid,IMacro> macros);

        IList<ICounter> GetCounters();

        void SetCounters(IList<ICounter> counters);

        List<Tuple<Guid, Guid>> GetMacroACL(Guid roleID);

        void SetMacroACL(Guid roleID, List<Tuple<Guid, Guid>> macroIDs);
    }
}
