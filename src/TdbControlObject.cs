using System;
using System.Xml;

using TelraNo.Trip.Obsaria.Utils;

namespace TelraNo.Trip.Obsaria
{
  /// <summary>
  /// A handle on a control object of the server (database, thesaurus, cluster, form, user,
  /// group, procedure, field...): its name, type, owner, comment and, for forms, database.
  /// Two objects are equal when their names match, ignoring case, and their types match or
  /// either type is unknown.
  /// </summary>
  [CLSCompliant(true)]
  public class TdbControlObject : DOMSink
  {
    private string m_name = "";
    private string m_comment = "";
    private string m_database = "";
    private string m_owner = "";
    private TdbControlObjectType m_type = TdbControlObjectType.Unknown;

    public TdbControlObject()
    {
    }

    public TdbControlObject(string name, TdbControlObjectType type)
    {
      Name = name;
      m_type = type;
    }

    public TdbControlObject(TdbControlObject src)
    {
      m_name = src.m_name;
      m_comment = src.m_comment;
      m_database = src.m_database;
      m_owner = src.m_owner;
      m_type = src.m_type;
    }

    public string Name
    {
      get { return m_name; }
      set { m_name = value ?? ""; }
    }

    public string Comment
    {
      get { return m_comment; }
      set { m_comment = value ?? ""; }
    }

    /// <summary>
    /// The database a form belongs to; empty for other objects.
    /// </summary>
    public string Database
    {
      get { return m_database; }
      set { m_database = value ?? ""; }
    }

    public string Owner
    {
      get { return m_owner; }
      set { m_owner = value ?? ""; }
    }

    public TdbControlObjectType ObjectType
    {
      get { return m_type; }
      set { m_type = value; }
    }

    public bool IsDatabase
    {
      get { return m_type == TdbControlObjectType.Base; }
    }

    public bool IsThesaurus
    {
      get { return m_type == TdbControlObjectType.Thesaurus; }
    }

    public bool IsCluster
    {
      get { return m_type == TdbControlObjectType.Cluster; }
    }

    /// <summary>
    /// Fills the object from an OBJECT element; only the properties the element holds change.
    /// </summary>
    public void sinkNode(XmlNode node, object arg)
    {
      if (node.Name != XpiNames.ControlObject) return;
      string type = DOMUtils.getStringAttr(node, XpiNames.ControlObjectType);
      if (type != null)
        m_type = type.Length > 0 && Enum.IsDefined(typeof(TdbControlObjectType), (int)type[0])
          ? (TdbControlObjectType)type[0] : TdbControlObjectType.Unknown;
      string value = DOMUtils.getStringAttr(node, XpiNames.ControlObjectName);
      if (value != null) m_name = value;
      value = DOMUtils.getStringAttr(node, XpiNames.Database);
      if (value != null) m_database = value;
      value = DOMUtils.getStringAttr(node, XpiNames.ControlObjectCreator);
      if (value != null) m_owner = value;
      value = DOMUtils.getStringAttr(node, XpiNames.Comment);
      if (value != null) m_comment = value;
    }

    public override bool Equals(object obj)
    {
      TdbControlObject other = obj as TdbControlObject;
      if (other == null) return false;
      return string.Equals(m_name, other.m_name, StringComparison.InvariantCultureIgnoreCase)
        && (m_type == other.m_type || m_type == TdbControlObjectType.Unknown
          || other.m_type == TdbControlObjectType.Unknown);
    }

    public override int GetHashCode()
    {
      return m_name.ToUpperInvariant().GetHashCode();
    }

    public override string ToString()
    {
      return m_name;
    }
  }
}
