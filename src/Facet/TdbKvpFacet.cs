using System;
using System.Xml;
using TelraNo.Trip.Obsaria.Session;
using TelraNo.Trip.Obsaria.Utils;

//VERSIONINSERT

namespace TelraNo.Trip.Obsaria.Facet {
	///	<summary>
	///	A facet object representing a set of Key-Value pairs. Use this class to specify which fields contain the keys
	///	and which contain the values. Trip key collation rules prevail when a KVP_SPEC is executed on the TRIP server.
	///	</summary>
	public class TdbKvpFacet : TdbFieldTermFacet {
        private string m_nameField = "";
        private string m_valueField = "";

        ///	<summary>
        ///	The &lt;KVP_SPEC&gt;
        ///	element is inserted into the FACET_SPEC element for KVP.
        ///	<code>
        ///	&lt;KVP_SPEC NAME_FIELD=" X_KWORD" VALUE_FIELD=" X_VVORD"/>
        ///	</code>
        ///	</summary>
        ///	<param name="namefield">name Field</param>
        ///	<param name="valuefield">value field</param>
        ///	<param name="facetName">The name of the KVP facet.</param>
        public TdbKvpFacet(string namefield, string valuefield, string facetName)
            : base(facetName, "#") {
            // The key and value field names are kept apart from the facet name, which goes to the
            // base class and also supplies the field in its command text.
            this.m_nameField = namefield;
            this.m_valueField = valuefield;
        }

        ///	<summary>
        ///	Constructor with mask.
        ///	The mask indicates to the server a pattern the terms must obey to be considered.
        ///	</summary>
        ///	<param name="namefield">name Field</param>
        ///	<param name="valuefield">value field</param>
        ///	<param name="facetName">The name of the KVP facet.</param>
        ///	<param name="mask">The Mask used e.g. #.#.#.#.#</param>
        public TdbKvpFacet(string namefield, string valuefield, string facetName, String mask)
            : base(facetName, mask) {
            this.m_nameField = namefield;
            this.m_valueField = valuefield;
        }

        ///	<summary>
        ///	The type of this facet as sent to the server.
        /// </summary>
        internal override string FacetType {
            get {
                return "KVP";
            }
        }

        ///	<summary>
        ///	This method specializes the request for this kind of facet to add the KVP_SPEC in the XML.
        ///
        ///	The KVP_SPEC is a child element of the facet spec element.
        ///	This is an example of a KVP_SPEC request for TRIP:
        ///	<code>
        ///	&lt;FACET>
        ///	 &lt;KVP_SPEC NAME_FIELD=" X_KWORD" VALUE_FIELD=" X_VVORD"/>
        ///	&lt;/FACET>
        /// </code>
        /// </summary>
        /// <param name="req">the XML document</param>
        ///	<param name="facetSpec">The XML request generated</param>
        internal override void CustomizeRequest(XmlDocument req, XmlElement facetSpec) {
            // NAME_FIELD and VALUE_FIELD are written exactly as given, with no check for empty
            // names.
            XmlElement KVPSpec = req.CreateElement("KVP_SPEC");
            KVPSpec.SetAttribute("NAME_FIELD", this.m_nameField);
            KVPSpec.SetAttribute("VALUE_FIELD", this.m_valueField);
            // The KVP_SPEC goes inside the facet spec element built by the caller, which must
            // already belong to req.
            facetSpec.AppendChild(KVPSpec);
        }
    }
}
