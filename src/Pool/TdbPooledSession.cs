using System;
using System.Xml;
using TelraNo.Trip.Obsaria.Session;
using TelraNo.Trip.Obsaria.Utils;

namespace TelraNo.Trip.Obsaria.Pool
{
    //--------------------------------------------------------------------
    // Pooled session implementation
    //--------------------------------------------------------------------
    [CLSCompliant(true)]
    public class TdbPooledSession : TdbSession
    {
        // Associated pool
        private TdbConnectionPool m_pool;
        // Is authenticated once?
        private Boolean m_auth;
        /// <summary>
        /// Isolation is on by default, so a session returned before Initialize still gets rolled
        /// back.
        /// </summary>
        private Boolean m_sessionIsolation = true;

        //--------------------------------------------------------------------
        // Constructor
        //--------------------------------------------------------------------
        //
        //	PARAMS:		pool -
        //						Connection pool to manage the connection
        //
        //--------------------------------------------------------------------
        protected internal TdbPooledSession(TdbConnectionPool pool,
            TdbHostInterface iface)
            : base(iface)
        {
            m_pool = pool;
            this.SetLastUsed();
        }

        //--------------------------------------------------------------------
        // Login
        //--------------------------------------------------------------------
        //
        //	PARAMS:		username -
        //						User name
        //						password -
        //						Password
        //	NOTES:
        //						Do not use, server connection is already active
        //
        //--------------------------------------------------------------------
        public override void Login(string username, string password)
        {
            throw new TdbException(TdbError.NOT_ALLOWED);
        }

        //--------------------------------------------------------------------
        // Login
        //--------------------------------------------------------------------
        //
        //	PARAMS:		username -
        //						User name
        //						password -
        //						Password
        //						lang -
        //						Login language
        //						restart? -
        //						Is this a restart if disconnected
        //	NOTES:
        //						Do not use, server connection is already active
        //
        //--------------------------------------------------------------------
        public override void Login(string username, string password,
                                    TdbLanguage language, bool restart)
        {
            throw new TdbException(TdbError.NOT_ALLOWED);
        }

        //--------------------------------------------------------------------
        // Logout
        //--------------------------------------------------------------------
        public override void Logout()
        {
            // Logout does not disconnect. It rolls back and returns the connection to the pool.
            this.retread();
        }

        //--------------------------------------------------------------------
        // Logout
        //--------------------------------------------------------------------
        //
        //	PARAMS:		save -
        //						Save transaction
        //
        //--------------------------------------------------------------------
        public override void Logout(bool save)
        {
            this.retread();
        }

        //--------------------------------------------------------------------
        // Initialize session used by the pool manager
        //--------------------------------------------------------------------
        //
        //	PARAMS:		username -
        //						User name
        //						password -
        //						Password
        //						lang -
        //						Login language
        //						isolate -
        //						Session isolation
        //
        //--------------------------------------------------------------------
        protected internal void Initialize(string username, string password, TdbLanguage lang, bool isolate)
        {
            // The login happens only once per pooled connection. Later reuse only updates
            // isolation and sets a new checkpoint.
            if (!m_auth)
            {
                base.Login(username, password, lang, false);
                m_auth = true;
                m_pool.InitializeSession(this);
            }
            m_sessionIsolation = isolate;
            // With isolation on, a checkpoint marks the state that retread's ROLLBACK returns to
            // when the session goes back to the pool.
            if (m_sessionIsolation)
            {
                XmlDocument request = DOMUtils.createRequest(this.Session, "QUERY_REQ");
                request.DocumentElement.SetAttribute("OP", "CHECKPOINT");
                this.xmlTransaction(request, "QUERY_RES", this);
            }
        }
        #region Implementation

        /// <summary>
        /// TRIP rollback / connection reset and return to pool
        /// </summary>
        private void retread()
        {
            try
            {
                // The rollback runs before ReturnToPool so the next borrower never sees
                // uncommitted work.
                if (m_sessionIsolation)
                {
                    XmlDocument request = DOMUtils.createRequest(this.Session, "QUERY_REQ");
                    request.DocumentElement.SetAttribute("OP", "ROLLBACK");
                    this.xmlTransaction(request, "QUERY_RES", this);
                }
                this.SetLastUsed();
                m_pool.ReturnToPool(this);
                m_pool.LogStatus("Retread");
            }
            catch (TdbException)
            {
                // A failed rollback or return leaves the connection in an unknown state, so it is
                // dropped instead of reused.
                Close();
            }
        }

        /// <summary>
        /// Close connection to server, remove from pool and ignore any errors
        /// </summary>
        protected internal void Close()
        {
            try
            {
                // Errors from the server logout are ignored so the session is always removed from
                // the pool.
                base.Logout(false);
            }
            catch (TdbException) { }
            m_pool.RemoveSession(this);
        }
        #endregion
    } // TdbPooledSession
}
