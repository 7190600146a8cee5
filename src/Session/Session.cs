/*
 * Runs XML request/response transactions against a session. A cancelable session object makes its
 * transactions queue one at a time on the session's CancelableTransactionLock, and Cancel can stop
 * a waiting transaction or signal the notification sink of a running one. TdbTokenPair checks an
 * access and refresh token pair and turns their lifetimes in seconds into absolute UTC expiry
 * times. TdbTripNetSession and TdbWebSession build a session over a TRIPnet or WebService
 * interface and report the server name they were given.
 */
using System;
using System.Threading;
using System.Xml;
using System.Xml.XPath;

using TelraNo.Trip.Obsaria.Comms;
using TelraNo.Trip.Obsaria.Grid;
using TelraNo.Trip.Obsaria.Logging;
using TelraNo.Trip.Obsaria.Control;
using TelraNo.Trip.Obsaria.Utils;

namespace TelraNo.Trip.Obsaria.Session
{
    //--------------------------------------------------------------------
    // Session object
    //--------------------------------------------------------------------
    [CLSCompliant(true)]
    public class TdbSessionObject
    {
        // Session object context
        private TdbSession m_session;
        /// <summary>
        /// Created when Cancelable becomes true and dropped when it becomes false; it is installed
        /// on the session only while a cancelable transaction runs.
        /// </summary>
        private TdbSessionObjectNotificationSink m_sessionObjectNotificationSink;
        /// <summary>
        /// Set by Cancel. It is cleared when a waiting transaction consumes it, or when a running
        /// transaction ends.
        /// </summary>
        private bool m_cancel;
        private bool m_cancelable;

        #region Public interface

        //--------------------------------------------------------------------
        // Gets the session object of the session
        //--------------------------------------------------------------------
        //
        //	RETURNS:	 The session object of the session
        //	NOTES:
        //
        //--------------------------------------------------------------------
        public TdbSession Session
        {
            get
            {
                return m_session;
            }
        }

        //--------------------------------------------------------------------
        // Is cancelable
        //--------------------------------------------------------------------
        //
        //	PARAMS:		value -
        //						Is cancelable?
        //  RETURNS:  Returns cancel mode of the session
        //
        //--------------------------------------------------------------------
        public virtual bool Cancelable
        {
            // Both accessors lock this instance, as Cancel does, so the sink cannot be swapped
            // while a cancel is in progress.
            [System.Runtime.CompilerServices.MethodImpl(
                System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            get { return m_cancelable; }
            [System.Runtime.CompilerServices.MethodImpl(
                System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            set
            {
                m_cancelable = value;
                // Setting true again keeps the existing sink; setting false discards it, so a
                // later true creates a new one.
                if (m_cancelable && m_sessionObjectNotificationSink == null)
                    m_sessionObjectNotificationSink =
                        new TdbSessionObjectNotificationSink(m_session);
                else if (!m_cancelable)
                    m_sessionObjectNotificationSink = null;
            }
        }

        //--------------------------------------------------------------------
        // Cancel transaction
        //--------------------------------------------------------------------
        [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        public virtual void Cancel()
        {
            // Cancel transaction if cancelable is on and transaction is active
            if (!m_cancelable) throw new TdbException(TdbError.INTERNAL_ERROR);
            // The sink is told to cancel before the flag is set, then all waiters are woken. If no
            // transaction is waiting or running, the flag stays set and the next cancelable
            // xmlTransaction throws CANCELLED at once.
            lock (m_session.CancelableTransactionLock)
            {
                m_sessionObjectNotificationSink.Cancel();
                m_cancel = true;
                Monitor.PulseAll(m_session.CancelableTransactionLock);
            }
        }
        #endregion

        #region Implementation
        /// <summary>
        /// Internal implementation
        /// </summary>
        /// <param name="type">interface type for check</param>
        internal TdbSessionObject(TdbSession session, TdbInterfaceType type)
        {
            // A null session is accepted here and skips validation; xmlTransaction then rejects it
            // with INVALID_ARGUMENT.
            if (session != null) session.validate(type);
            m_session = session;
        }

        //--------------------------------------------------------------------
        // Use session internally as session object
        //--------------------------------------------------------------------
        //
        //	PARAMS:		type -
        //						Interface type
        //
        //--------------------------------------------------------------------
        internal void useMySession(TdbInterfaceType type)
        {
            // Works only when this object is itself a TdbSession, which then acts as its own
            // session after validation against the type.
            var mySession = this as TdbSession;
            if (mySession != null)
            {
                m_session = mySession;
                m_session.validate(type);
            }
            else
            {
                throw new TdbException(TdbError.INVALID_ARGUMENT);
            }
        }

        //--------------------------------------------------------------------
        // Thread safe XML transaction
        //--------------------------------------------------------------------
        //
        //	PARAMS:		request -
        //						Request document
        //						expected -
        //						Expected response tag
        //						msg -
        //						Message provider
        //						sink -
        //						DOM node sink
        //						arg -
        //						Optional DOM sink argument
        //						wantroot -
        //						Do we want the root element or not?
        //	NOTES:		Lock used to prevent concurrent access from multiple threads
        //						Since SessionObject is not thread safe
        //
        //--------------------------------------------------------------------
        internal void xmlTransaction(XmlDocument request, string expected,
            TdbMessageProvider msg, DOMSink sink, Object arg, bool wantroot)
        {
            if (m_session == null) throw new TdbException(TdbError.INVALID_ARGUMENT);
            // The non-cancelable path goes straight to the session, with no locking or waiting.
            if (!m_cancelable)
                m_session.xmlTransaction(request, expected, msg, sink, arg, wantroot);
            else
            {
                lock (m_session.CancelableTransactionLock)
                {
                    // Waits while another cancelable transaction on the same session is running. A
                    // Cancel pulse with the flag set ends the wait early.
                    while (m_session.CancelableTransactionIsRunning && !m_cancel)
                        try
                        {
                            Monitor.Wait(m_session.CancelableTransactionLock);
                        }
                        catch (ThreadInterruptedException)
                        {
                            // An interrupt during the wait is reported as a cancellation, not as a
                            // thread error.
                            throw new TdbException(TdbError.CANCELLED);
                        }
                    //reset notification callback.
                    m_sessionObjectNotificationSink.Reset();
                    //is transaction canceled
                    if (m_cancel)
                    {
                        // The flag is cleared before throwing, so one Cancel rejects only one
                        // transaction.
                        m_cancel = false;
                        throw new TdbException(TdbError.CANCELLED);
                    }
                    // Checked and claimed under the same lock, so two waiters woken together
                    // cannot both start.
                    m_session.CancelableTransactionIsRunning = true;
                } //unlock

                try
                {
                    // The sink is visible to the session only for this call, so a Cancel can reach
                    // the transaction while it is in progress.
                    m_session.SessionObjectNotificationSink = m_sessionObjectNotificationSink;
                    m_session.xmlTransaction(request, expected, msg, sink, arg, wantroot);
                }
                finally
                {
                    // Always runs, even if the transaction throws. It releases the running flag,
                    // drops any Cancel that arrived during the call so it does not hit the next
                    // transaction, and wakes every waiter.
                    m_session.SessionObjectNotificationSink = null;
                    lock (m_session.CancelableTransactionLock)
                    {
                        m_session.CancelableTransactionIsRunning = false;
                        m_cancel = false;
                        Monitor.PulseAll(m_session.CancelableTransactionLock);
                    } //unlock
                }
            }
        }

        /// <summary>
        /// These overloads fill in a null sink, a null argument and no root element.
        /// </summary>
        internal void xmlTransaction(XmlDocument request, string expected, TdbMessageProvider msg)
        {
            this.xmlTransaction(request, expected, msg, null, null, false);
        }

        internal void xmlTransaction(
            XmlDocument request, string expected, TdbMessageProvider msg, DOMSink sink)
        {
            this.xmlTransaction(request, expected, msg, sink, null, false);
        }

        internal void xmlTransaction(XmlDocument request, string expected,
            TdbMessageProvider msg, DOMSink sink, Object arg)
        {
            this.xmlTransaction(request, expected, msg, sink, arg, false);
        }
        #endregion

    } // TdbSessionObject

    /// <summary>
    /// Represents a pair of tokens: access and refresh.
    /// </summary>
    public class TdbTokenPair
    {
        private readonly String accessToken;
        private readonly string refreshToken;

        private readonly DateTime accessExpiresAt;
        private readonly DateTime refreshExpiresAt;


        internal TdbTokenPair(String accessToken, long accessExpiresIn, string refreshToken, long refreshExpiresIn)
        {
            // Each check throws TdbException with code -6. Null or empty tokens are rejected, and
            // so is a lifetime below one second: 0 is rejected, 1 is accepted.
            if (accessToken == null || accessToken.Length == 0)
                throw new TdbException(-6, "No access token received");

            if (refreshToken == null || refreshToken.Length == 0)
                throw new TdbException(-6, "No refresh token received");

            if (accessExpiresIn < 1)
                throw new TdbException(-6, "Expired access token received");

            if (refreshExpiresIn < 1)
                throw new TdbException(-6, "Expired refresh token received");

            this.accessToken = accessToken;
            this.refreshToken = refreshToken;

            // The expiry arguments are the seconds the server gives each token to live.
            this.accessExpiresAt = DateTime.UtcNow.AddSeconds(accessExpiresIn);
            // The current UTC time is read separately for each token. For example,
            // refreshExpiresIn 3600 gives an expiry one hour after construction.
            this.refreshExpiresAt = DateTime.UtcNow.AddSeconds(refreshExpiresIn);
        }

        //--------------------------------------------------------------------
        // The access token.  
        //--------------------------------------------------------------------
        public String AccessToken
        {
            get
            {
                return accessToken;
            }
        }

        //--------------------------------------------------------------------
        // The refresh token.  
        //--------------------------------------------------------------------
        public String RefreshToken
        {
            get
            {
                return refreshToken;
            }
        }

        /// <summary>
        /// When access token is expired
        /// </summary>
        public DateTime AccessExpiresAt
        {
            get
            {
                return accessExpiresAt;
            }
        }

        /// <summary>
        /// When refresh token is expired
        /// </summary>
        public DateTime RefreshExpiresAt
        {
            get
            {
                return refreshExpiresAt;
            }
        }

    }

    //--------------------------------------------------------------------
    // TRIP server-based session implementation
    //--------------------------------------------------------------------
    [CLSCompliant(true)]
    public class TdbTripNetSession : TdbSession
    {
        /// <summary>
        /// Only the server name is kept, for ServerName; the port and other connection settings go
        /// to the TRIPnet interface.
        /// </summary>
        private string m_strHost;

        //--------------------------------------------------------------------
        // Constructor
        //--------------------------------------------------------------------
        //
        //	PARAMS:		server -
        //						Server name
        //						port -
        //						Server connection port
        //
        //--------------------------------------------------------------------
        public TdbTripNetSession(string server, int port)
            : base(new TRIPnet(server, port))
        {
            m_strHost = server;
        }

        /// <summary>
        /// Each constructor passes its arguments unchanged to the matching TRIPnet constructor and
        /// records only the server name.
        /// </summary>
        public TdbTripNetSession(string server, int port, bool encrypt)
            : base(new TRIPnet(server, port, encrypt))
        {
            m_strHost = server;
        }

        public TdbTripNetSession(string server, int port, string inifile, int timeout)
            : base(new TRIPnet(server, port, inifile, timeout))
        {
            m_strHost = server;
        }

        public TdbTripNetSession(string server, int port, string inifile, int timeout, bool encrypt)
            : base(new TRIPnet(server, port, inifile, timeout, encrypt))
        {
            m_strHost = server;
        }

        public TdbTripNetSession(string server, int port, string inifile, int timeout, bool encrypt, int keepaliveTime, int keepaliveInterval)
            : base(new TRIPnet(server, port, inifile, timeout, encrypt, keepaliveTime, keepaliveInterval))
        {
            m_strHost = server;
        }


        #region Internal Interface

        internal override string ServerName { get { return m_strHost; } }

        #endregion

    } // TdbTripNetSession

    //--------------------------------------------------------------------
    // TRIP web service session implementation
    //--------------------------------------------------------------------
    [CLSCompliant(true)]
    public class TdbWebSession : TdbSession
    {
        /// <summary>
        /// Holds the server name exactly as given, whichever constructor is used, and the port is
        /// not stored here.
        /// </summary>
        private string m_strHost;

        //--------------------------------------------------------------------
        // Constructor
        //--------------------------------------------------------------------
        //
        //	PARAMS:		server -
        //						Server name
        //
        //--------------------------------------------------------------------
        public TdbWebSession(string server)
            : base(new WebService(server))
        {
            m_strHost = server;
        }

        //--------------------------------------------------------------------
        // Constructor
        //--------------------------------------------------------------------
        //
        //	PARAMS:		server -
        //						Server name
        //						port -
        //						HTTP/HTTPS port
        //
        //--------------------------------------------------------------------
        public TdbWebSession(string server, int port)
            : base(new WebService(server, port))
        {
            m_strHost = server;
        }



        #region Internal Interface

        /// <summary>
        /// Server name given at construction
        /// </summary>
        /// <returns>Server name</returns>
        internal override string ServerName { get { return m_strHost; } }

        #endregion

    } // TdbWebSession

}
