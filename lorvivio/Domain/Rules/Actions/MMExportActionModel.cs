/*
 * Two-way model for an MM export action. The constructor copies its seven settings: agent, mode,
 * timezone id, span, offset, camera and archive. Build creates a fresh action with the same
 * values.
 */
using System;
using garvito.ngp.BusinessLayer.Impl;
using garvito.ngp.BusinessLayer.RuleAction;
using lorvivio.Core;
using lorvivio.Attributes;
using lorvivio.Interfaces;

namespace lorvivio.Domain.Rules.Actions
{
    [ModelObjectType(typeof(MMExportAction))]
    class MMExportActionModel : BaseModelObject
    {
        public MMExportActionModel()
        {
        }

        public MMExportActionModel(MMExportAction action)
        {
            ExportAgent = action.ExportAgent;
            ExportMode = action.ExportMode;
            Timezone = action.Timezone;
            Span = action.Span;
            Offset = action.Offset;
            Camera = action.Camera;
            Archive = action.Archive;
        }

        public string ExportAgent { get; set; }
        public MMExportMode ExportMode { get; set; }
        public Guid Timezone { get; set; }
        /// <summary>
        /// Span and Offset are TimeSpan values passed through unchanged in both directions.
        /// </summary>
        public TimeSpan Span { get; set; }
        public TimeSpan Offset { get; set; }
        public string Camera { get; set; }
        public string Archive { get; set; }

        /// <summary>
        /// Each call returns a new object, so changes made to the model after one Build do not
        /// reach actions already built.
        /// </summary>
        public override object Build()
        {
            var action = new MMExportAction
            {
                ExportAgent = ExportAgent,
                ExportMode = ExportMode,
                Timezone = Timezone,
                Span = Span,
                Offset = Offset,
                Camera = Camera,
                Archive = Archive
            };

            return action;
        }
    }
}
