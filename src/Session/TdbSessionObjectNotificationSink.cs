/*
 * Adds a cancel flag to the base notification sink: after Cancel, every comforter override returns
 * false, until Reset clears the flag.
 */
using System;
using System.Xml;

using TelraNo.Trip.Obsaria.Graph;

namespace TelraNo.Trip.Obsaria.Session
{
    /// <summary>
    /// notification sink that can be cancelled.
    /// </summary>
    class TdbSessionObjectNotificationSink : TdbNotificationSink
    {
        /// <summary>
        /// Stays set across calls, so a sink reused for a new operation needs Reset, or each
        /// comforter keeps returning false.
        /// </summary>
        private bool m_cancel;

        public TdbSessionObjectNotificationSink(TdbSession session)
            : base(session)
        {
        }

        public override void Cancel()
        {
            m_cancel = true;
        }

        public void Reset()
        {
            m_cancel = false;
        }

        public override bool OnSearchComforter(String msg)
        {
            // Because of the short-circuit, the base handler is not called at all while cancelled;
            // otherwise its result is returned unchanged.
            return !m_cancel && base.OnSearchComforter(msg);
        }

        public override bool OnSortComforter(String msg)
        {
            return !m_cancel && base.OnSortComforter(msg);
        }

        internal override bool OnGraphComforter(XmlNodeList graphLists)
        {
            return !m_cancel && base.OnGraphComforter(graphLists);
        }

        public override bool OnGraphComforter(TdbGraphNotification notificationDetail)
        {
            return !m_cancel && base.OnGraphComforter(notificationDetail);
        }

    }
}
