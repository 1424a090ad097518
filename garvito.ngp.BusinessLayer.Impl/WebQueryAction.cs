/*
 * Rule action holding web request settings: method, protocol, host, port, path, body, login,
 * password and authentication mode. Enums are stored through integer Xml properties and the
 * password through a Base64 property, so ActionHolder writes only plain strings and numbers. The
 * copy constructor and Equals cover all nine values.
 */
using garvito.ngp.BusinessLayer.RuleAction;
using garvito.ru.ORM;
using System;
using System.Xml.Serialization;

namespace garvito.ngp.BusinessLayer.Impl
{
  public class WebQueryAction : Action, IWebQueryAction
  {
    /// <summary>
    /// Strings start empty rather than null, and the copy constructor also turns null into empty.
    /// </summary>
    private string _host = "";
    private string _path = "";
    private string _body = "";
    private string _login = "";
    private string _password = "";

    private EQueryMethod _method;

    [XmlIgnore]
    public EQueryMethod Method
    {
      get { return _method; }
      set { _method = value; }
    }


    /// <summary>
    /// The enum value is stored as its integer; any integer read back is cast without a range
    /// check.
    /// </summary>
    [XmlElement(ElementName = "Method")]
    public int XmlMethod
    {
      get { return (int)_method; }
      set { _method = (EQueryMethod)value; }
    }

    private EQueryProto _proto;

    [XmlIgnore]
    public EQueryProto Proto
    {
      get { return _proto; }
      set { _proto = value; }
    }

    [XmlElement(ElementName = "Proto")]
    public int XmlProto
    {
      get { return (int)_proto; }
      set { _proto = (EQueryProto)value; }
    }


    public string Host
    {
      get { return _host; }
      set { _host = value; }
    }

    private UInt16 _port;

    /// <summary>
    /// Port is 16-bit unsigned, so values run from 0 to 65535.
    /// </summary>
    public UInt16 Port
    {
      get { return _port; }
      set { _port = value; }
    }

    public string Path
    {
      get { return _path; }
      set { _path = value; }
    }

    public string Body
    {
      get { return _body; }
      set { _body = value; }
    }


    public string Login
    {
      get { return _login; }
      set { _login = value; }
    }


    [XmlIgnore]
    public string Password
    {
      get { return _password; }
      set { _password = value; }
    }

    /// <summary>
    /// The password is written as Base64 of its UTF-8 bytes and decoded on read; for example, abc
    /// becomes YWJj. Null or empty maps to an empty string in both directions, and text that is not
    /// valid Base64 makes reading fail.
    /// </summary>
    [XmlElement("Password")]
    public string XmlPassword
    {
      get
      {
        if (string.IsNullOrEmpty(Password))
          return "";
        return System.Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(Password));
      }
      set
      {
        if (string.IsNullOrEmpty(value))
        {
          Password = "";
          return;
        }
        Password = System.Text.Encoding.UTF8.GetString(System.Convert.FromBase64String(value));
      }
    }

    private EAuthMethod _auth;

    [XmlIgnore]
    public EAuthMethod Auth
    {
      get { return _auth; }
      set { _auth = value; }
    }


    [XmlElement(ElementName = "Auth")]
    public int XmlAuth
    {
      get { return (int)_auth; }
      set { _auth = (EAuthMethod)value; }
    }


    public WebQueryAction()
    {
    }

    /// <summary>
    /// Copies another IWebQueryAction and turns null strings into empty strings.
    /// </summary>
    public WebQueryAction(IWebQueryAction a)
    {
      _method = a.Method;
      _proto = a.Proto;
      _host = a.Host != null ? (string)a.Host.Clone() : "";
      _port = a.Port;
      _path = a.Path != null ? (string)a.Path.Clone() : "";
      _body = a.Body != null ? (string)a.Body.Clone() : "";
      _login = a.Login != null ? (string)a.Login.Clone() : "";
      _password = a.Password != null ? (string)a.Password.Clone() : "";
      _auth = a.Auth;
    }

    public override RuleActionType ActionType()
    {
      return RuleActionType.ACTION_WEB_QUERY;
    }

    public override bool Equals(object other)
    {
      var otherAction = other as WebQueryAction;
      if (null == otherAction)
        return false;

      // Equal only when all nine values match; strings compare by value.
      return _method == otherAction._method && _proto == otherAction._proto && _host.Equals(otherAction._host) &&
        _port == otherAction._port && _path.Equals(otherAction._path) && _body.Equals(otherAction._body) &&
        _login.Equals(otherAction._login) && _password.Equals(otherAction._password) && _auth == otherAction._auth;
    }

    public override int GetHashCode()
    {
      return base.GetHashCode();
    }

    public override object Clone()
    {
      return new WebQueryAction(this);
    }
  }
}
