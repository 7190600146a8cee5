// Stand-in for the text-database server (not the real product): term lists (EXPAND, TERM_REQ),
// thesaurus lookups (RELATE) and XML fragment sets of search sets.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace XpiServer
{
    public partial class Dispatcher
    {
        partial void RegisterSearchTerms()
        {
        }

        private void ExpandTerms(ServerSession session, string rest, bool paged, XmlElement res)
        {
            throw new XpiError(ErrBadQuery, "EXPAND is not served yet");
        }

        private void RelateTerm(ServerSession session, string rest, XmlElement res)
        {
            throw new XpiError(ErrBadQuery, "RELATE is not served yet");
        }
    }
}
