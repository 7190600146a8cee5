namespace TelraNo.Trip.Obsaria.Database
{
    using System;
    using System.Collections.Generic;
    using System.Xml;
    using TelraNo.Trip.Obsaria.Utils;

    /// <summary>
    /// A DOMSink that can be used with the trueTime UpdateRecords/DeleteRecords methods to extract
    /// the assigned job number after the requests have been accepted.
    /// </summary>
    internal class JobRequestSink:DOMSink
    {
        /// <summary>
        /// Stays 0 until a JOB_ID node is sunk, so 0 also means no job number was found in the
        /// reply.
        /// </summary>
        private Int32 job_id;

        /// <summary>
        /// Standard DOMsink interface
        /// </summary>
        /// <param name="node">List node</param>
        /// <param name="arg">(Optional) argument provided by DomUtils.SinkChildren</param>
        public void sinkNode(XmlNode node, object arg)
        {
            if (node.Name.Equals("JOB_ID"))
            {
                // Any other node name is ignored; a JOB_ID without a VALUE attribute yields 0.
                job_id = DOMUtils.getIntegerAttr(node, "VALUE", 0);
            }
        }

        /// <summary>
        /// The assigned job number.
        /// </summary>
        public Int32 JobId
        {
            get { return job_id; }
        }
    }
}
