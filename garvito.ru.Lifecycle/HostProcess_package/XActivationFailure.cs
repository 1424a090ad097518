/*
 * Defines the user exception that ActivateService raises, carrying one explanation string. The
 * string is sent over IIOP and is also written and read by name for .NET serialization.
 */
#pragma warning disable 1591

namespace garvito.ru.Lifecycle.HostProcess_package {

  [Ch.Elca.Iiop.Idl.ExplicitSerializationOrdered]
  [global::System.Serializable, Ch.Elca.Iiop.Idl.RepositoryIDAttribute("IDL:garvito.ru/Lifecycle/HostProcess/XActivationFailure:1.0")]
  public class XActivationFailure : Ch.Elca.Iiop.AbstractUserException, Ch.Elca.Iiop.Idl.IIdlEntity {
    /// <summary>
    /// This is the first and only field sent, as a narrow string.
    /// </summary>
    [Ch.Elca.Iiop.Idl.StringValueAttribute]
    [Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(0)]
    [Ch.Elca.Iiop.Idl.WideCharAttribute(false)]
    public string sExplanation; 

    #region Constructors
    public XActivationFailure() {
    }
    #endregion

    #region System.Runtime.Serialization related
    /// <summary>
    /// Adds the explanation after the base exception data, under the same key the protected
    /// constructor reads back.
    /// </summary>
    public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) {
      base.GetObjectData(info, context);
      info.AddValue("sExplanation", this.sExplanation, typeof(string));
    }
    /// <summary>
    /// Restores the explanation by that key; a null explanation comes back as null.
    /// </summary>
    protected XActivationFailure(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base (info, context) {
      this.sExplanation = (string) info.GetValue("sExplanation", typeof(string));
    }
    #endregion
  }
}
#pragma warning restore 1591
