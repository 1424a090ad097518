using System;

namespace garvito.ngp.BusinessLayer.RuleAction
{
    /// <summary>
    /// Аргументы действия
    /// </summary>
    public struct GuiAction
    {
        /// <summary>
        /// Id действия
        /// </summary>
        public Guid Id;
        /// <summary>
        /// Время начала действия
        /// </summary>
        public string Data;
    }
}
