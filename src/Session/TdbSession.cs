using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Xml;

using TelraNo.Trip.Obsaria.Utils;

namespace TelraNo.Trip.Obsaria.Session
{
  //--------------------------------------------------------------------
  // Session with a TRIP server through a host interface
  //--------------------------------------------------------------------
  [CLSCompliant(true)]
  public class TdbSession : TdbMessageProvider
  {
    private TdbHostInterface m_host;
    private readonly object m_hostLock = new object();
    private readonly object m_cancelableTransactionLock = new object();
    private bool m_cancelableTransactionIsRunning;
    private TdbSessionObjectNotificationSink m_sessionObjectNotificationSink;
    private TdbNotificationSink m_notificationSink;
    private DateTime m_lastUsed;
    private TdbControlCacheManager m_controlCache;
    private TdbJobResultSink m_jobResultSink;
    private TdbUploadSink m_uploadSink;

    // Filled by the login reply
    private bool m_loggedIn;
    private string m_username;
    private string m_version = "";
    private TdbCharacterSet m_charset = TdbCharacterSet.UTF8;
    private string m_defaultQueue = "";
    private bool m_fileManager, m_systemManager;

    // Fetched from the server the first time they are asked for
    private HashSet<int> m_features;
    private HashSet<string> m_licenses;

    //--------------------------------------------------------------------
    // Constructor
    //--------------------------------------------------------------------
    //
    //	PARAMS:		host -
    //						Host interface the requests travel through
    //
    //--------------------------------------------------------------------
    protected internal TdbSession(TdbHostInterface host)
      : base(null, TdbInterfaceType.ANY)
    {
      if (host == null) throw new TdbException(TdbError.INVALID_ARGUMENT);
      m_host = host;
      useMySession(TdbInterfaceType.ANY);
      SetLastUsed();
    }

    #region Public interface

    public virtual void Login(string user, string password)
    {
      Login(user, password, TdbLanguage.DefaultLanguage, false);
    }

    //--------------------------------------------------------------------
    // Log in
    //--------------------------------------------------------------------
    //
    //	PARAMS:		user, password -
    //						Credentials
    //						language -
    //						Language of the server's messages
    //						restart -
    //						Is this a restart if disconnected
    //
    //--------------------------------------------------------------------
    public virtual void Login(string user, string password, TdbLanguage language, bool restart)
    {
      if (user == null || user.Length == 0 || password == null)
        throw new TdbException(TdbError.INVALID_ARGUMENT);
      if (!m_host.IsConnected) m_host.Reconnect();

      XmlDocument req = DOMUtils.createRequest(this, XpiNames.SessionRequest);
      XmlElement root = req.DocumentElement;
      root.SetAttribute(XpiNames.Operation, XpiNames.SessionOperationLogin);
      root.SetAttribute(XpiNames.SessionUsername, user);
      root.SetAttribute(XpiNames.SessionPassword, password);
      if (language != TdbLanguage.DefaultLanguage)
        DOMUtils.setIntegerAttr(root, XpiNames.SessionLanguage, (int)language);
      DOMUtils.setBooleanAttr(root, XpiNames.SessionRestart, restart);
      xmlTransaction(req, XpiNames.SessionResponse, this, new LoginSink(this), null, true);
      m_username = user;
      m_loggedIn = true;
      m_features = null;
      m_licenses = null;
    }

    public virtual void Logout()
    {
      Logout(false);
    }

    //--------------------------------------------------------------------
    // Log out and disconnect
    //--------------------------------------------------------------------
    //
    //	PARAMS:		save -
    //						Save transaction
    //
    //--------------------------------------------------------------------
    public virtual void Logout(bool save)
    {
      try
      {
        XmlDocument req = DOMUtils.createRequest(this, XpiNames.SessionRequest);
        req.DocumentElement.SetAttribute(XpiNames.Operation, XpiNames.SessionOperationLogout);
        DOMUtils.setBooleanAttr(req.DocumentElement, XpiNames.ProcedureOperationSave, save);
        xmlTransaction(req, XpiNames.SessionResponse, this);
      }
      finally
      {
        m_loggedIn = false;
        m_host.Close();
      }
    }

    /// <summary>
    /// Asks the server for a new access and refresh token pair for the logged-in user.
    /// </summary>
    public TdbTokenPair CreateTokenPair()
    {
      return tokenTransaction(XpiNames.SessionOperationCreateToken, null);
    }

    /// <summary>
    /// Trades the refresh token of <paramref name="pair"/> for a new token pair.
    /// </summary>
    public TdbTokenPair RefreshTokenPair(TdbTokenPair pair)
    {
      if (pair == null) throw new TdbException(TdbError.INVALID_ARGUMENT);
      return tokenTransaction(XpiNames.SessionOperationRefreshToken, pair.RefreshToken);
    }

    /// <summary>
    /// Does the server offer the feature?
    /// </summary>
    public bool SupportsFeature(TdbTripFeature feature)
    {
      if (m_features == null)
      {
        XmlDocument req = DOMUtils.createRequest(this, XpiNames.SessionRequest);
        req.DocumentElement.SetAttribute(XpiNames.Operation, XpiNames.SessionOperationServerCapabilities);
        HashSet<int> features = new HashSet<int>();
        xmlTransaction(req, XpiNames.SessionResponse, this, new ValueSink(XpiNames.SessionCapabilities, features, null));
        m_features = features;
      }
      return m_features.Contains((int)feature);
    }

    /// <summary>
    /// Does the server hold a licence for the product?
    /// </summary>
    public bool IsLicensedFor(TdbProduct product)
    {
      if (m_licenses == null)
      {
        XmlDocument req = DOMUtils.createRequest(this, XpiNames.SystemRequest);
        req.DocumentElement.SetAttribute(XpiNames.Operation, XpiNames.SystemOperationLicenses);
        HashSet<string> licenses = new HashSet<string>();
        xmlTransaction(req, XpiNames.SystemResponse, this, new ValueSink(XpiNames.SystemLicense, null, licenses));
        m_licenses = licenses;
      }
      return m_licenses.Contains(product.ToString());
    }

    public bool IsConnected
    {
      get { return m_loggedIn && m_host.IsConnected; }
    }

    /// <summary>
    /// Server version, as the login reported it.
    /// </summary>
    public string Version
    {
      get { return m_version; }
    }

    public TdbCharacterSet CharacterSet
    {
      get { return m_charset; }
    }

    public string Username
    {
      get { return m_username; }
    }

    public bool IsFileManager
    {
      get { return m_fileManager; }
    }

    public bool IsSystemManager
    {
      get { return m_systemManager; }
    }

    /// <summary>
    /// The queue that batch jobs go to when none is named.
    /// </summary>
    public string DefaultQueueName
    {
      get { return m_defaultQueue; }
    }

    /// <summary>
    /// The kind of host interface the session talks through.
    /// </summary>
    public TdbInterfaceType SessionType
    {
      get { return m_host.InterfaceType; }
    }

    /// <summary>
    /// Receives the server's progress notifications. Only TRIPnet and local sessions carry them.
    /// </summary>
    public TdbNotificationSink NotificationSink
    {
      get { return m_notificationSink; }
      set
      {
        m_host.NotificationSink = value;
        m_notificationSink = value;
      }
    }

    /// <summary>
    /// When the session last exchanged a message with the server.
    /// </summary>
    public DateTime LastUsed
    {
      get { return m_lastUsed; }
    }

    /// <summary>
    /// The session's cache of control objects, created empty the first time it is asked for.
    /// </summary>
    public TdbControlCacheManager ControlCacheManager
    {
      get
      {
        if (m_controlCache == null) m_controlCache = new TdbControlCacheManager(this);
        return m_controlCache;
      }
    }

    /// <summary>
    /// Receives the result of every background task the server reports as finished, whatever
    /// transaction the report came with. Null for none.
    /// </summary>
    public TdbJobResultSink JobResultSink
    {
      get { return m_jobResultSink; }
      set { m_jobResultSink = value; }
    }

    #endregion

    #region Internal interface

    internal virtual string ServerName
    {
      get { return ""; }
    }

    internal void SetLastUsed()
    {
      m_lastUsed = DateTime.Now;
    }

    internal object CancelableTransactionLock
    {
      get { return m_cancelableTransactionLock; }
    }

    internal bool CancelableTransactionIsRunning
    {
      get { return m_cancelableTransactionIsRunning; }
      set { m_cancelableTransactionIsRunning = value; }
    }

    internal TdbSessionObjectNotificationSink SessionObjectNotificationSink
    {
      get { return m_sessionObjectNotificationSink; }
      set { m_sessionObjectNotificationSink = value; }
    }

    internal Base64 Base64
    {
      get { return new Base64(TdbBase64Version.V510, textEncoding(m_charset)); }
    }

    internal StringCodec SessionCodec
    {
      get { return new StringCodec(textEncoding(m_charset)); }
    }

    /// <summary>
    /// The streams that a commit uploads through server callbacks instead of inline.
    /// </summary>
    internal TdbUploadSink UploadSink
    {
      get
      {
        if (m_uploadSink == null) m_uploadSink = new TdbUploadSink();
        return m_uploadSink;
      }
    }

    //--------------------------------------------------------------------
    // Hands the background-task completions of a reply on and takes them out of it
    //--------------------------------------------------------------------
    //
    //	PARAMS:		root -
    //						Reply root
    //						msg -
    //						Message provider of the transaction; a background task sink
    //						gets the completions
    //
    //--------------------------------------------------------------------
    internal void deliverCompletions(XmlElement root, TdbMessageProvider msg)
    {
      List<XmlElement> completions = new List<XmlElement>();
      foreach (XmlNode node in root.ChildNodes)
        if (node.NodeType == XmlNodeType.Element && node.Name == XpiNames.QueuedMessage)
          completions.Add((XmlElement)node);

      TdbBackgroundTaskSink tasks = msg as TdbBackgroundTaskSink;
      foreach (XmlElement completion in completions)
      {
        root.RemoveChild(completion);
        XmlElement text = completion[XpiNames.QueuedMessageDescription];
        XmlElement file = completion[XpiNames.QueuedMessageFile];
        string message = text != null ? DOMUtils.getField(text) : "";
        string filename = file != null ? DOMUtils.getField(file) : "";
        if (tasks != null)
        {
          tasks.AddCompletion(message, filename);
          tasks.TaskCompleted();
        }
        if (m_jobResultSink == null) continue;
        // A completion without a job id has no status of its own.
        if (completion.HasAttribute(XpiNames.QueuedMessageJobId))
          m_jobResultSink.CompletedJob(new TdbJobResult(
            DOMUtils.getIntegerAttr(completion, XpiNames.QueuedMessageJobId, 0),
            DOMUtils.getIntegerAttr(completion, XpiNames.QueuedMessageStatus, 0),
            DOMUtils.getBooleanAttr(completion, XpiNames.QueuedMessageSuccess, false),
            message, filename));
        else
          m_jobResultSink.CompletedJob(new TdbJobResult(message, filename));
      }
    }

    //--------------------------------------------------------------------
    // Throws unless the host is of one of the given interface types
    //--------------------------------------------------------------------
    internal void validate(TdbInterfaceType type)
    {
      if ((m_host.InterfaceType & type) == 0)
        throw new TdbException(TdbError.UNSUPPORTED,
          "Not supported for " + m_host.InterfaceType + " sessions.");
    }

    //--------------------------------------------------------------------
    // XML transaction with the host
    //--------------------------------------------------------------------
    //
    //	PARAMS:		request -
    //						Request document
    //						expected -
    //						Expected response tag
    //						msg -
    //						Message provider that gets the server's messages
    //						sink -
    //						DOM node sink, fed with the root's children
    //						arg -
    //						Optional DOM sink argument
    //						wantroot -
    //						Feed the sink with the root itself
    //
    //--------------------------------------------------------------------
    internal new void xmlTransaction(XmlDocument request, string expected,
      TdbMessageProvider msg, DOMSink sink, Object arg, bool wantroot)
    {
      XmlDocument response;
      lock (m_hostLock)
      {
        TdbHostInterface host = m_host;
        if ((host.InterfaceType & (TdbInterfaceType.NET | TdbInterfaceType.LOCAL)) != 0)
          // Some sink always: through its Session the host answers GET_FIELD_DATA from the upload sink.
          host.NotificationSink = m_sessionObjectNotificationSink != null
            ? m_sessionObjectNotificationSink : m_notificationSink ?? new TdbNotificationSink(this);
        response = host.XmlApi(request);
        SetLastUsed();
      }

      XmlElement root = response.DocumentElement;
      if (root == null) throw new TdbException(TdbError.MALFORMED_RESPONSE);
      deliverCompletions(root, msg);
      int rc = DOMUtils.getIntegerAttr(root, XpiNames.StatusCode, 0);
      string error = null;
      foreach (XmlNode node in root.ChildNodes)
      {
        if (node.Name != XpiNames.Messages) continue;
        foreach (XmlNode m in node.ChildNodes)
        {
          if (m.Name != XpiNames.Message) continue;
          if (rc != 0)
          {
            if (error == null) error = m.InnerText;
          }
          else if (msg != null)
          {
            msg.addMsg(DOMUtils.getIntegerAttr(m, XpiNames.Number, 0), m.InnerText);
          }
        }
      }
      if (rc != 0) throw new TdbException(rc, error != null ? error : "Server error " + rc);
      if (root.Name != expected)
        throw new TdbException(TdbError.UNEXPECTED_RESPONSE,
          "Expected " + expected + " from the server but received " + root.Name);

      if (sink == null) return;
      if (wantroot)
        sink.sinkNode(root, arg);
      else
        foreach (XmlNode node in root.ChildNodes)
          if (node.NodeType == XmlNodeType.Element && node.Name != XpiNames.Messages)
            sink.sinkNode(node, arg);
    }

    #endregion

    #region Implementation

    private TdbTokenPair tokenTransaction(string op, string refreshToken)
    {
      XmlDocument req = DOMUtils.createRequest(this, XpiNames.SessionRequest);
      req.DocumentElement.SetAttribute(XpiNames.Operation, op);
      if (refreshToken != null) DOMUtils.appendField(req.DocumentElement, XpiNames.TokenRefresh, refreshToken);
      TokenSink tokens = new TokenSink();
      xmlTransaction(req, XpiNames.SessionResponse, this, tokens);
      return new TdbTokenPair(tokens.Access, tokens.AccessExpiresIn, tokens.Refresh, tokens.RefreshExpiresIn);
    }

    private static Encoding textEncoding(TdbCharacterSet charset)
    {
      switch (charset)
      {
        case TdbCharacterSet.ISOLatin1: return Encoding.Latin1;
        default: return Encoding.UTF8;
      }
    }

    /// <summary>
    /// Reads the login reply: version, character set, default queue and the user's rights.
    /// </summary>
    private class LoginSink : DOMSink
    {
      private TdbSession m_session;

      internal LoginSink(TdbSession session)
      {
        m_session = session;
      }

      public void sinkNode(XmlNode node, object arg)
      {
        if (node.Name == XpiNames.SessionRights)
        {
          m_session.m_fileManager = DOMUtils.getBooleanAttr(node, XpiNames.SessionFileManagerRights, false);
          m_session.m_systemManager = DOMUtils.getBooleanAttr(node, XpiNames.SessionSysManagerRights, false);
          return;
        }
        if (node.Name != XpiNames.SessionResponse) return;
        string version = DOMUtils.getStringAttr(node, XpiNames.SessionVersion);
        if (version != null) m_session.m_version = version;
        string queue = DOMUtils.getStringAttr(node, XpiNames.SessionDefaultQueueName);
        if (queue != null) m_session.m_defaultQueue = queue;
        TdbCharacterSet charset;
        if (Enum.TryParse(DOMUtils.getStringAttr(node, XpiNames.SessionCharacterSet), out charset))
          m_session.m_charset = charset;
        DOMUtils.sinkChildren(node, this, arg);
      }
    }

    /// <summary>
    /// Collects the VALUE texts of a CAPS element as numbers, or the PRODUCT of each LICENSE.
    /// </summary>
    private class ValueSink : DOMSink
    {
      private string m_element;
      private HashSet<int> m_numbers;
      private HashSet<string> m_names;

      internal ValueSink(string element, HashSet<int> numbers, HashSet<string> names)
      {
        m_element = element;
        m_numbers = numbers;
        m_names = names;
      }

      public void sinkNode(XmlNode node, object arg)
      {
        if (node.Name != m_element) return;
        if (m_names != null)
        {
          m_names.Add(DOMUtils.getStringAttr(node, XpiNames.SystemLicenseProduct));
          return;
        }
        foreach (XmlNode value in node.ChildNodes)
          if (value.Name == XpiNames.Value) m_numbers.Add(DOMUtils.getIntegerField(value));
      }
    }

    /// <summary>
    /// Reads the TOKEN_ACCESS and TOKEN_REFRESH elements of a token reply.
    /// </summary>
    private class TokenSink : DOMSink
    {
      internal string Access, Refresh;
      internal long AccessExpiresIn, RefreshExpiresIn;

      public void sinkNode(XmlNode node, object arg)
      {
        if (node.Name == XpiNames.TokenAccess)
        {
          Access = DOMUtils.getField(node);
          AccessExpiresIn = DOMUtils.getLongAttr(node, XpiNames.ExpiresIn, 0);
        }
        else if (node.Name == XpiNames.TokenRefresh)
        {
          Refresh = DOMUtils.getField(node);
          RefreshExpiresIn = DOMUtils.getLongAttr(node, XpiNames.ExpiresIn, 0);
        }
      }
    }

    #endregion
  }
}
