/*
 * Defines the exception that Start raises for a configuration problem, carrying the configuration
 * URL, an EXReason code and an explanation. The three fields are sent over IIOP in order-number
 * order. They are also written and read by name for .NET serialization, so the keys in both
 * serialization members must stay in step.
 */
#pragma warning disable 1591

namespace garvito.ru.Lifecycle.ServiceControl_package {

  [Ch.Elca.Iiop.Idl.ExplicitSerializationOrdered]
  [global::System.Serializable, Ch.Elca.Iiop.Idl.RepositoryIDAttribute("IDL:garvito.ru/Lifecycle/ServiceControl/XBadConfiguration:1.0")]
  public class XBadConfiguration : Ch.Elca.Iiop.AbstractUserException, Ch.Elca.Iiop.Idl.IIdlEntity {
    [Ch.Elca.Iiop.Idl.StringValueAttribute]
    [Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(0)]
    [Ch.Elca.Iiop.Idl.WideCharAttribute(false)]
    public string sConfigURL; 
    /// <summary>
    /// Left unset, this field holds EXBadConfigDocument, the zero value.
    /// </summary>
    [Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(1)]
    public garvito.ru.Lifecycle.ServiceControl_package.EXReason eReason; 
    [Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(2)]
    [Ch.Elca.Iiop.Idl.WideCharAttribute(false)]
    [Ch.Elca.Iiop.Idl.StringValueAttribute]
    public string sExplanation; 

    #region Constructors
    public XBadConfiguration() {
    }
    #endregion

    #region System.Runtime.Serialization related
    /// <summary>
    /// Stores eReason with its enum type, so the constructor can cast the boxed value straight
    /// back.
    /// </summary>
    public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) {
      base.GetObjectData(info, context);
      info.AddValue("sConfigURL", this.sConfigURL, typeof(string));
      info.AddValue("eReason", this.eReason, typeof(garvito.ru.Lifecycle.ServiceControl_package.EXReason));
      info.AddValue("sExplanation", this.sExplanation, typeof(string));
    }
    /// <summary>
    /// Reads back the three keys that GetObjectData wrote; a missing key makes GetValue throw.
    /// </summary>
    protected XBadConfiguration(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base (info, context) {
      this.sConfigURL = (string) info.GetValue("sConfigURL", typeof(string));
      this.eReason = (garvito.ru.Lifecycle.ServiceControl_package.EXReason) info.GetValue("eReason", typeof(garvito.ru.Lifecycle.ServiceControl_package.EXReason));
      this.sExplanation = (string) info.GetValue("sExplanation", typeof(string));
    }
    #endregion
  }
}
#pragma warning restore 1591
