namespace garvito.ru.MMSS {
  using System;
  using System.Runtime.InteropServices;
  using Ch.Elca.Iiop.Idl;
  using omg.org.CORBA;
  
  /// <summary>IDL:garvito.ru/MMSS/UQoSRequest:1.0</summary>
  [Serializable()]
  [IdlUnionAttribute()]
  [RepositoryID("IDL:garvito.ru/MMSS/UQoSRequest:1.0")]
  [StructLayout(LayoutKind.Auto)]
  public struct UQoSRequest : Ch.Elca.Iiop.Idl.IIdlEntity, System.Runtime.Serialization.ISerializable {
    
    private Boolean m_initalized;
    
    private EQoSRequest m_discriminator;
    
    private garvito.ru.MMSS.QoSRequest.OnlyKeyFrames m_onlyKeyFrames;
    
    private garvito.ru.MMSS.QoSRequest.FrameRate m_frameRate;
    
    private garvito.ru.MMSS.QoSRequest.FrameGeometry m_frameGeometry;
    
    private garvito.ru.MMSS.QoSRequest.Buffer m_buffer;
    
    private garvito.ru.MMSS.QoSRequest.StartFrom m_startFrom;
    
    /// <summary>checks the initialization state of this union.
    /// A union must be initialized before it can be accessed.</summary>
    public Boolean IsInitalized {
      get {
        return m_initalized;
      }
    }
    
    public static System.Type s_type = typeof(UQoSRequest);
    
    /// <summary>returns the discriminator value of this union.</summary>
    public EQoSRequest Discriminator {
      get {
        return this.m_discriminator;
      }
    }
    
    /// <summary>returns an array containing the values covered by the explicit branches of the union.</summary>
    private static object[] GetCoveredDiscrValues() {
      object[] discrValueList = new object[5];
      discrValueList[0] = EQoSRequest.QOS_OnlyKeyFrames;
      discrValueList[1] = EQoSRequest.QOS_FrameRate;
      discrValueList[2] = EQoSRequest.QOS_FrameGeometry;
      discrValueList[3] = EQoSRequest.QOS_Buffer;
      discrValueList[4] = EQoSRequest.QOS_StartFrom;
      return discrValueList;
    }
    
    /// <summary>Returns the value which is stored in the variant part of this union.</summary>
    /// <exception cref="CORBA::BAD_OPERATION">if the union is not initialized.</exception>
    /// <exception cref="CORBA::BAD_OPERATION">if the accessor method does not match the discriminator value.</exception>
    public garvito.ru.MMSS.QoSRequest.OnlyKeyFrames GetonlyKeyFrames() {
      if ((this.m_initalized != true)) {
        throw new BAD_OPERATION(34, CompletionStatus.Completed_MayBe);
      }
      if ((this.m_discriminator != EQoSRequest.QOS_OnlyKeyFrames)) {
        throw new BAD_OPERATION(34, CompletionStatus.Completed_MayBe);
      }
      return this.m_onlyKeyFrames;
    }
    
    /// <summary>sets the variant part of this union, identified by branch (idl-point) onlyKeyFrames.</summary>
    public void SetonlyKeyFrames(garvito.ru.MMSS.QoSRequest.OnlyKeyFrames val) {
      this.m_initalized = true;
      this.m_onlyKeyFrames = val;
      this.m_discriminator = EQoSRequest.QOS_OnlyKeyFrames;
    }
    
    /// <summary>Returns the value which is stored in the variant part of this union.</summary>
    /// <exception cref="CORBA::BAD_OPERATION">if the union is not initialized.</exception>
    /// <exception cref="CORBA::BAD_OPERATION">if the accessor method does not match the discriminator value.</exception>
    public garvito.ru.MMSS.QoSRequest.FrameRate GetframeRate() {
      if ((this.m_initalized != true)) {
        throw new BAD_OPERATION(34, CompletionStatus.Completed_MayBe);
      }
      if ((this.m_discriminator != EQoSRequest.QOS_FrameRate)) {
        throw new BAD_OPERATION(34, CompletionStatus.Completed_MayBe);
      }
      return this.m_frameRate;
    }
    
    /// <summary>sets the variant part of this union, identified by branch (idl-point) frameRate.</summary>
    public void SetframeRate(garvito.ru.MMSS.QoSRequest.FrameRate val) {
      this.m_initalized = true;
      this.m_frameRate = val;
      this.m_discriminator = EQoSRequest.QOS_FrameRate;
    }
    
    /// <summary>Returns the value which is stored in the variant part of this union.</summary>
    /// <exception cref="CORBA::BAD_OPERATION">if the union is not initialized.</exception>
    /// <exception cref="CORBA::BAD_OPERATION">if the accessor method does not match the discriminator value.</exception>
    public garvito.ru.MMSS.QoSRequest.FrameGeometry GetframeGeometry() {
      if ((this.m_initalized != true)) {
        throw new BAD_OPERATION(34, CompletionStatus.Completed_MayBe);
      }
      if ((this.m_discriminator != EQoSRequest.QOS_FrameGeometry)) {
        throw new BAD_OPERATION(34, CompletionStatus.Completed_MayBe);
      }
      return this.m_frameGeometry;
    }
    
    /// <summary>sets the variant part of this union, identified by branch (idl-point) frameGeometry.</summary>
    public void SetframeGeometry(garvito.ru.MMSS.QoSRequest.FrameGeometry val) {
      this.m_initalized = true;
      this.m_frameGeometry = val;
      this.m_discriminator = EQoSRequest.QOS_FrameGeometry;
    }
    
    /// <summary>Returns the value which is stored in the variant part of this union.</summary>
    /// <exception cref="CORBA::BAD_OPERATION">if the union is not initialized.</exception>
    /// <exception cref="CORBA::BAD_OPERATION">if the accessor method does not match the discriminator value.</exception>
    public garvito.ru.MMSS.QoSRequest.Buffer Getbuffer() {
      if ((this.m_initalized != true)) {
        throw new BAD_OPERATION(34, CompletionStatus.Completed_MayBe);
      }
      if ((this.m_discriminator != EQoSRequest.QOS_Buffer)) {
        throw new BAD_OPERATION(34, CompletionStatus.Completed_MayBe);
      }
      return this.m_buffer;
    }
    
    /// <summary>sets the variant part of this union, identified by branch (idl-point) buffer.</summary>
    public void Setbuffer(garvito.ru.MMSS.QoSRequest.Buffer val) {
      this.m_initalized = true;
      this.m_buffer = val;
      this.m_discriminator = EQoSRequest.QOS_Buffer;
    }
    
    /// <summary>Returns the value which is stored in the variant part of this union.</summary>
    /// <exception cref="CORBA::BAD_OPERATION">if the union is not initialized.</exception>
    /// <exception cref="CORBA::BAD_OPERATION">if the accessor method does not match the discriminator value.</exception>
    public garvito.ru.MMSS.QoSRequest.StartFrom GetstartFrom() {
      if ((this.m_initalized != true)) {
        throw new BAD_OPERATION(34, CompletionStatus.Completed_MayBe);
      }
      if ((this.m_discriminator != EQoSRequest.QOS_StartFrom)) {
        throw new BAD_OPERATION(34, CompletionStatus.Completed_MayBe);
      }
      return this.m_startFrom;
    }
    
    /// <summary>sets the variant part of this union, identified by branch (idl-point) startFrom.</summary>
    public void SetstartFrom(garvito.ru.MMSS.QoSRequest.StartFrom val) {
      this.m_initalized = true;
      this.m_startFrom = val;
      this.m_discriminator = EQoSRequest.QOS_StartFrom;
    }
    
    /// <summary>sets this union to the default value for a given discriminator value.
    /// This is either the value specified with the "default" modifier in the idl or the default
    /// value for the type if "default" is not used.</summary>
    /// <exception cref="CORBA::BAD_PARAM">if the discriminator value is covered by an explicit branch of the union.</exception>
    public void SetDefault(EQoSRequest discrVal) {
      this.m_initalized = true;
      this.m_discriminator = discrVal;
      if (((this.m_discriminator == EQoSRequest.QOS_OnlyKeyFrames) 
                  || ((this.m_discriminator == EQoSRequest.QOS_FrameRate) 
                  || ((this.m_discriminator == EQoSRequest.QOS_FrameGeometry) 
                  || ((this.m_discriminator == EQoSRequest.QOS_Buffer) 
                  || (this.m_discriminator == EQoSRequest.QOS_StartFrom)))))) {
        throw new BAD_PARAM(34, CompletionStatus.Completed_MayBe);
      }
    }
    
    private static System.Reflection.FieldInfo GetFieldForDiscriminator(EQoSRequest discrVal) {
      System.Reflection.FieldInfo resultField;
      switch (discrVal) {
        case EQoSRequest.QOS_OnlyKeyFrames:
          resultField = s_type.GetField("m_onlyKeyFrames", (System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance));
          break;
        case EQoSRequest.QOS_FrameRate:
          resultField = s_type.GetField("m_frameRate", (System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance));
          break;
        case EQoSRequest.QOS_FrameGeometry:
          resultField = s_type.GetField("m_frameGeometry", (System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance));
          break;
        case EQoSRequest.QOS_Buffer:
          resultField = s_type.GetField("m_buffer", (System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance));
          break;
        case EQoSRequest.QOS_StartFrom:
          resultField = s_type.GetField("m_startFrom", (System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance));
          break;
        default:
          resultField = null;
          break;
      }
      return resultField;
    }
    
    private static System.Reflection.FieldInfo GetDefaultField() {
      return null;
    }
    
    public void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) {
      info.AddValue("m_initalized", m_initalized, typeof(bool));
      if (this.m_initalized) {
        info.AddValue("m_discriminator", m_discriminator, typeof(EQoSRequest));
        if ((this.m_discriminator == EQoSRequest.QOS_OnlyKeyFrames)) {
          info.AddValue("m_onlyKeyFrames", m_onlyKeyFrames, typeof(garvito.ru.MMSS.QoSRequest.OnlyKeyFrames));
        }
        else {
          if ((this.m_discriminator == EQoSRequest.QOS_FrameRate)) {
            info.AddValue("m_frameRate", m_frameRate, typeof(garvito.ru.MMSS.QoSRequest.FrameRate));
          }
          else {
            if ((this.m_discriminator == EQoSRequest.QOS_FrameGeometry)) {
              info.AddValue("m_frameGeometry", m_frameGeometry, typeof(garvito.ru.MMSS.QoSRequest.FrameGeometry));
            }
            else {
              if ((this.m_discriminator == EQoSRequest.QOS_Buffer)) {
                info.AddValue("m_buffer", m_buffer, typeof(garvito.ru.MMSS.QoSRequest.Buffer));
              }
              else {
                if ((this.m_discriminator == EQoSRequest.QOS_StartFrom)) {
                  info.AddValue("m_startFrom", m_startFrom, typeof(garvito.ru.MMSS.QoSRequest.StartFrom));
                }
              }
            }
          }
        }
      }
    }
    
    private UQoSRequest(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : this() {
      this.m_initalized = ((bool)(info.GetValue("m_initalized", typeof(bool))));
      if (this.m_initalized) {
        this.m_discriminator = ((EQoSRequest)(info.GetValue("m_discriminator", typeof(EQoSRequest))));
        if ((this.m_discriminator == EQoSRequest.QOS_OnlyKeyFrames)) {
          this.m_onlyKeyFrames = ((garvito.ru.MMSS.QoSRequest.OnlyKeyFrames)(info.GetValue("m_onlyKeyFrames", typeof(garvito.ru.MMSS.QoSRequest.OnlyKeyFrames))));
        }
        else {
          if ((this.m_discriminator == EQoSRequest.QOS_FrameRate)) {
            this.m_frameRate = ((garvito.ru.MMSS.QoSRequest.FrameRate)(info.GetValue("m_frameRate", typeof(garvito.ru.MMSS.QoSRequest.FrameRate))));
          }
          else {
            if ((this.m_discriminator == EQoSRequest.QOS_FrameGeometry)) {
              this.m_frameGeometry = ((garvito.ru.MMSS.QoSRequest.FrameGeometry)(info.GetValue("m_frameGeometry", typeof(garvito.ru.MMSS.QoSRequest.FrameGeometry))));
            }
            else {
              if ((this.m_discriminator == EQoSRequest.QOS_Buffer)) {
                this.m_buffer = ((garvito.ru.MMSS.QoSRequest.Buffer)(info.GetValue("m_buffer", typeof(garvito.ru.MMSS.QoSRequest.Buffer))));
              }
              else {
                if ((this.m_discriminator == EQoSRequest.QOS_StartFrom)) {
                  this.m_startFrom = ((garvito.ru.MMSS.QoSRequest.StartFrom)(info.GetValue("m_startFrom", typeof(garvito.ru.MMSS.QoSRequest.StartFrom))));
                }
              }
            }
          }
        }
      }
    }
  }
}
