using System;
using TelraNo.Trip.Obsaria.Session;

namespace TelraNo.Trip.Obsaria.Data {
    /// <summary>
    /// A record of an XML-enabled database, as a record set reads it through a template made for
    /// such a database.
    /// </summary>
    [CLSCompliant(true)]
    public class TdbXmlRecord : TdbRecord {
        /// <summary>
        /// The record takes the template's design, and with it the name, part name and record
        /// number fields, before its fields are read.
        /// </summary>
        internal TdbXmlRecord(TdbSession session, TdbRecord template, bool deleted) : base(session, deleted) {
            WriteableTemplate = template;
            if (template.DatabaseDesign != null) {
                readDesign(template.DatabaseDesign, false);
            }
        }
    }
}
