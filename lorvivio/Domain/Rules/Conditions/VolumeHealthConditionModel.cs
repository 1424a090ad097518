/*
 * Mirrors a VolumeHealthCondition as an editable model of a storage name, a volume name and a
 * VolumeHealthCase, copied in from a condition and into a new one by Build.
 */
using System;
using static garvito.ngp.BusinessLayer.Archive.VolumeInformation;
using garvito.ngp.BusinessLayer.Impl;
using lorvivio.Attributes;

namespace lorvivio.Domain.Rules.Conditions
{
    [ModelObjectType(typeof(VolumeHealthCondition))]
    internal class VolumeHealthConditionModel : BaseModelObject
    {
        public VolumeHealthConditionModel()
        {
        }

        /// <summary>
        /// Copies all three fields; a null condition throws NullReferenceException.
        /// </summary>
        public VolumeHealthConditionModel(VolumeHealthCondition macro)
        {
            Storage = macro.Storage;
            Volume = macro.Volume;
            Health = macro.Health;
        }
        
        public String Storage { get; set; }
        public String Volume { get; set; }
        public VolumeHealthCase Health { get; set; }
        
        public override object Build()
        {
            return new VolumeHealthCondition() { Storage = Storage, Volume = Volume, Health = Health};
        }
    }
}
