/*
 * Wraps one NvrLogicConfig and a Revision string as the XML root of the shared configuration; the
 * settings serialize under the config element through XmlNvrLogic, while NvrLogic exposes the same
 * object read-only.
 */
using System;
using System.Xml.Serialization;
using garvito.ngp.Common.Config;
using garvito.ngp.BusinessLayer.Impl;

namespace garvito.ngp.BusinessLayer.Impl
{
    [XmlRoot]
    public class SharedConfig : BoostConfig, ISharedConfig, IVersionableConfig, ICloneable
    {
        private NvrLogicConfig _nvrLogicConfig = new NvrLogicConfig();

        public SharedConfig()
        {
            Revision = "";
        }

        public SharedConfig(ISharedConfig cfg)
        {
            _nvrLogicConfig = new NvrLogicConfig(cfg.NvrLogic);
            // cfg must also implement IVersionableConfig, or the cast throws InvalidCastException.
            Revision = ((IVersionableConfig)cfg).Revision;
        }

        [XmlIgnore]
        public INvrLogicConfig NvrLogic { get { return _nvrLogicConfig; } }

        [XmlIgnore]
        public string Revision { get; set; }

        [XmlElement(ElementName = "config")]
        public NvrLogicConfig XmlNvrLogic
        {
            get { return _nvrLogicConfig; }
            set { _nvrLogicConfig = value; }
        }

        public override bool Equals(object obj)
        {
            SharedConfig rhs = obj as SharedConfig;

            if (rhs == null)
            {
                return false;
            }
            // Revision.Equals needs a non-null Revision, which the default constructor provides.
            return (_nvrLogicConfig.Equals(rhs._nvrLogicConfig) && Revision.Equals(rhs.Revision));
        }

        public object Clone()
        {
            SharedConfig clonedCfg = new SharedConfig();
            clonedCfg._nvrLogicConfig = (NvrLogicConfig)_nvrLogicConfig.Clone();
            // string.Clone returns the same immutable instance.
            clonedCfg.Revision = (string)Revision.Clone();
            return clonedCfg;
        }
    }

}
