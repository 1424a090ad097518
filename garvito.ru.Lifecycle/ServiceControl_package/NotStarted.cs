/*
 * Defines the exception that Start raises, carrying a Reason string. The field is sent over IIOP
 * and also written and read by key for .NET serialization.
 */
#pragma warning disable 1591

namespace garvito.ru.Lifecycle.ServiceControl_package {

  [Ch.Elca.Iiop.Idl.ExplicitSerializationOrdered]
  [global::System.Serializable, Ch.Elca.Iiop.Idl.RepositoryIDAttribute("IDL:garvito.ru/Lifecycle/ServiceControl/NotStarted:1.0")]
  public class NotStarted : Ch.Elca.Iiop.AbstractUserException, Ch.Elca.Iiop.Idl.IIdlEntity {
    [Ch.Elca.Iiop.Idl.StringValueAttribute]
    [Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(0)]
    [Ch.Elca.Iiop.Idl.WideCharAttribute(false)]
    public string Reason; 

    #region Constructors
    public NotStarted() {
    }
    #endregion

    #region System.Runtime.Serialization related
    /// <summary>
    /// Writes the base exception state first, then Reason under the key that the protected
    /// constructor reads back.
    /// </summary>
    public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) {
      base.GetObjectData(info, context);
      info.AddValue("Reason", this.Reason, typeof(string));
    }
    /// <summary>
    /// Restores Reason by that key; a null Reason comes back as null.
    /// </summary>
    protected NotStarted(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base (info, context) {
      this.Reason = (string) info.GetValue("Reason", typeof(string));
    }
    #endregion
  }
}
#pragma warning restore 1591
