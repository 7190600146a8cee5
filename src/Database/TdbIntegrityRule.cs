/*
 * Holds one foreign-key integrity rule: the key name, the linked database and field, the actions
 * taken on delete and on update, and whether the relation is outgoing. A static table, built once,
 * converts between action names and TdbIntegrityType values in both directions. Two rules are
 * treated as the same when their keys match ignoring case and their directions match.
 */
namespace TelraNo.Trip.Obsaria.Database
{
    using System;
    using TelraNo.Trip.Obsaria.Session;
    using TelraNo.Trip.Obsaria.Utils;

    /// <summary>
    /// Data structure to hold a TRIP database integrity constraint.
    /// </summary>
    ///
    [CLSCompliant(true)]
    public class TdbIntegrityRule
    {
        /// <summary>
        /// Shared by every instance; filled only by the static constructor and read by ActionType
        /// and ActionName.
        /// </summary>
        private static NameTypeMap m_map;
        private TdbIntegrityType m_deleteAction;
        private TdbIntegrityType m_updateAction;
        private String m_key;
        private String m_linkdb;
        private String m_linkfld;
        private Boolean m_outgoing;

        static TdbIntegrityRule()
        {
            m_map = new NameTypeMap();
            m_map.Add("RESTRICT", (int) TdbIntegrityType.Restrict);
            m_map.Add("CASCADE", (int) TdbIntegrityType.Cascade);
            m_map.Add("NO_ACTION", (int) TdbIntegrityType.NoAction);
            m_map.Add("SET_NULL", (int) TdbIntegrityType.SetNull);
            m_map.Add("SET_DEFAULT", (int) TdbIntegrityType.SetDefault);
        }
        public static TdbIntegrityType ActionType(String name)
        {
            // Looks up the name's integer and casts it to the enum, so "CASCADE" yields
            // TdbIntegrityType.Cascade.
            return (TdbIntegrityType) m_map[name];
        }
        public static String ActionName(TdbIntegrityType id)
        {
            // The enum is cast to Int32 so the integer-keyed lookup returns the name, such as
            // SetNull giving "SET_NULL".
            return m_map[(Int32) id];
        }
        /// <summary>
        /// A new rule has empty names, Restrict for both actions and is incoming.
        /// </summary>
        public TdbIntegrityRule()
        {
            m_key = "";
            m_linkdb = "";
            m_linkfld = "";
            m_deleteAction = TdbIntegrityType.Restrict;
            m_updateAction = TdbIntegrityType.Restrict;
            m_outgoing = false;
        }
        /// <summary>
        /// Copies every field; a null src throws NullReferenceException.
        /// </summary>
        public TdbIntegrityRule(TdbIntegrityRule src)
        {
            m_key = src.m_key;
            m_linkdb = src.m_linkdb;
            m_linkfld = src.m_linkfld;
            m_deleteAction = src.m_deleteAction;
            m_updateAction = src.m_updateAction;
            m_outgoing = src.m_outgoing;
        }

        /// <summary>
        /// Name of the foreign key.
        /// </summary>
        public String Key
        {
            get { return m_key; }
            set { m_key = value; }
        }

        /// <summary>
        /// The reference database
        /// </summary>
        ///
        public String LinkDatabase
        {
            get { return m_linkdb; }
            set { m_linkdb = value; }
        }

        /// <summary>
        /// The reference field
        /// </summary>
        public String LinkField
        {
            get { return m_linkfld; }
            set { m_linkfld = value; }
        }

        /// <summary>
        /// Delete operation action
        /// </summary>
        public TdbIntegrityType OnDelete
        {
            get { return m_deleteAction; }
            set { m_deleteAction = value; }
        }

        /// <summary>
        /// Update operation action
        /// </summary>
        public TdbIntegrityType OnUpdate
        {
            get { return m_updateAction; }
            set { m_updateAction = value; }
        }

        /// <summary>
        /// Indicates whether the relation is an outgoing one
        /// </summary>
        public Boolean IsOutgoing
        {
            get { return m_outgoing; }
            set { m_outgoing = value; }
        }
        public override bool Equals(object obj)
        {
            if (obj is TdbIntegrityRule)
            {
                TdbIntegrityRule rhs = (TdbIntegrityRule) obj;
                // Link database, link field and actions are ignored, so "fk_a" and "FK_A" in the
                // same direction are equal; two null keys also match.
                if (m_outgoing == rhs.m_outgoing && string.Equals(m_key?.ToUpper(), rhs.m_key?.ToUpper()))
                    return true;
            }
            return false;
        }
        public override int GetHashCode()
        {
            // Upper-cases the key as Equals does, so equal rules get equal hashes; a null key
            // contributes 0.
            return (m_key == null ? 0 : m_key.ToUpper().GetHashCode()) ^ m_outgoing.GetHashCode();
        }
    }
}
