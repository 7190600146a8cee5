using System;
using System.Collections.Generic;
using System.Threading;
using TelraNo.Trip.Obsaria.Logging;

namespace TelraNo.Trip.Obsaria.Pool
{
    /// <summary>
    /// This class implements an abstract base of a connection pool. It could be used to 
    /// implement custom connection pool logic. Implementing classes need not to be thread safe
    /// since all methods inside this class provides thread safety.
    /// </summary>
    /// <seealso cref="TdbPoolBuilder.BuildSessionPool()"/>
    [System.CLSCompliant(true)]
    public abstract class TdbConnectionPool
    {
        private readonly List<TdbPooledSession> m_available = new List<TdbPooledSession>();

        private readonly List<TdbPooledSession> m_inuse = new List<TdbPooledSession>();

        /// <summary>
        /// Supplied user information
        /// </summary>
        private string m_username = null;
        private string m_password = null;

        // if pool is closed, Close() have been called
        private bool m_closed = false;

        // maximum pool size
        private int m_limit = 0;

        // number of pooled connections
        private int m_size = 0;

        // for how many connections to create borrow/replenish pool, 5 will still
        // work reasonably well on high volume apps 
        private int m_stepping = 5;

        /// <summary>
        /// Language for all sessions obtained from this pool
        /// </summary>
        private TdbLanguage m_language = TdbLanguage.English;

        /// <summary>
        /// Is session isolate support enabled for sessions obtained from this pool
        /// </summary>
        private bool m_isolateSessions = true;

        /// <summary>
        /// A timer that periodically checks if sessions "are dead"
        /// </summary>
        private Timer m_purgeTimer = null;
        private int m_purgeInterval = 0;
        private int m_idleTimeout = 0;
        private int m_minIdle = 0;

        /// <summary>
        /// The retry parameters for session restore retries.
        /// </summary>
        private int m_retries = 10;
        private int m_retryDelay = 500;

        private TdbPoolInitializer m_initializer = null;

        private TdbActivityLogger m_log;

        protected internal TdbConnectionPool(string username, string password, TdbLanguage lang, int stepping)
        {
            // An empty password is accepted; only the user name must be non-empty.
            if (username == null || password == null || username.Length == 0)
                throw new TdbException(TdbError.INVALID_ARGUMENT);
            m_username = username;
            m_password = password;
            m_language = lang;

            if (stepping < 1)
                throw new TdbException(TdbError.INVALID_ARGUMENT);
            m_stepping = stepping;
        }

        /// <summary>
        /// Close takes the lock on this pool, so the finalizer may wait for it.
        /// </summary>
        ~TdbConnectionPool()
        {
            Close();
        }

        public TdbPoolInitializer PoolInitializer
        {
            get { return m_initializer; }
            set { m_initializer = value; }
        }

        /// <summary>
        /// Get or set maximum allowed size of this connection pool.
        /// </summary>
        public int Limit
        {
            get 
	{
		return m_limit;
	}
            set 
	{
		// Values below 1 are stored as 0, which Reserve treats as no size limit.
		if (value < 1)
			m_limit = 0;
		else
			m_limit = value;
	}
        }

        /// <summary>
        /// Get current size of this pool, which means how many sessions could be obtained from it.
        /// </summary>
        public int Size
        {
            get { return m_size; }
        }

        /// <summary>
        /// Maximum number of attempts ReplaceSession makes to get a working session.
        /// </summary>
        public int RestoreRetries
        {
            get { return m_retries; }
            set { m_retries = value; }
        }

        /// <summary>
        /// Delay in milliseconds between replacement attempts.
        /// </summary>
        public int RestoreDelay
        {
            get { return m_retryDelay; }
            set { m_retryDelay = value; }
        }

        /// <summary>
        /// Get or set interval for pool sessions purge,
        /// in seconds.
        /// </summary>
        public int PurgeInterval
        {
            get { return m_purgeInterval; }
            set
            {
                m_purgeInterval = value < 0 ? 0 : value;
                SetupPurgeTimer();
            }
        }

        /// <summary>
        /// Get or set pooled session idle timeout, 
        /// in seconds.
        /// </summary>
        public int IdleTimeout
        {
            get { return m_idleTimeout; }
            set
            {
                m_idleTimeout = value;
                SetupPurgeTimer();
            }
        }

        /// <summary>
        /// Get or set minimum amount of idle sessions in the pool.
        /// </summary>
        public int MinIdle
        {
            get { return m_minIdle; }
            set { m_minIdle = value < 0 ? 0 : value; }
        }

        /// <summary>
        /// Get or set if session isolation is enabled for sessions obtained from this pool.
        /// </summary>
        public bool IsolateSessions
        {
            get { return m_isolateSessions; }
            set { m_isolateSessions = value; }
        }

        /// <summary>
        /// Get or set an activity log where all pool activity is recorded.
        /// </summary>
        public TdbActivityLogger ActivityLog
        {
            get { return m_log; }
            set { m_log = value; }
        }

        /// <summary>
        /// Acquire a pooled session from the pool. In case the pool is exhausted
        /// and cannot expand, an exception is thrown.
        /// Always remember to return the session to the pool when no longer needed.
        /// </summary>
        /// <returns>pooled session connected to TRIPnxp server</returns>
        /// <exception cref="TdbException">if pool is shut down or
        /// there is a problem connecting to the server</exception>
        /// <seealso cref="Acquire(long)"/>
        public TdbPooledSession Acquire()
        {
            if (m_closed) throw new TdbException(TdbError.UNSUPPORTED, 
		"Session pool is closed."); 
	    return AcquireImpl();
        }

        /// <summary>
        /// Acquire a pooled session but wait for it until timeout occurs first.
        /// Parameter <c>timeout</c> determines how long to wait.
        /// </summary>
        /// <param name="timeout">How long to wait if no session is available. 
        /// Negative value means wait forever, 0 means non-blocking semantics, 
        /// positive wait if the latter does not succeed in given time in
        /// milliseconds</param>
        /// <returns>a pooled session or <c>null</c> if timeout occurs</returns>
        /// <exception cref="TdbException">if pool is shut down or
        /// there is a problem connecting to the server
        /// </exception>
        /// <seealso cref="Acquire()"/>
        public TdbPooledSession Acquire(long timeout)
        {
            TdbPooledSession session = null;
            long start = 0;
            long now = 0;

            if (m_closed)
                throw new TdbException(TdbError.UNSUPPORTED, "Session pool is closed.");

            // The clock is read only for a positive timeout; otherwise start and now stay 0 and
            // the loop condition does not use them.
            if (timeout > 0)
                start = CurrentTime.MilliSeconds;

            // A timeout of 0 makes one attempt, a negative one keeps trying until a session is
            // got, and a positive one stops once more than timeout ms have passed since start and
            // returns null. Attempts are 1 ms apart.
            do
            {
                try
                {
                    session = AcquireImpl();
                }
                catch (TdbException ex) 
                {
                    // Reserve reports a reached size limit with UNSUPPORTED, so only that code
                    // means try again; connection and other errors go straight to the caller.
                    if (ex.Code != TdbError.UNSUPPORTED)
                        throw ex;

                    session = null;
                }
                if (session != null)
                    break;
                Thread.Sleep(1);
                if (timeout > 0)
                    now = CurrentTime.MilliSeconds;
            }
            while (timeout != 0 && (timeout < 0 || now - start <= timeout));

            return session;
        }

        /// <summary>
        /// Actual logic of Acquire()/Acquire(timeout), tries to borrow
        /// a session from the pool, reserving new one if pool has exhausted.
        /// </summary>
        /// <returns>pooled session</returns>
        private TdbPooledSession AcquireImpl()
        {
            // Taking a session and initializing it happen under one lock, so two callers cannot
            // pick the same entry.
            lock (this)
            {
                // Reserve throws UNSUPPORTED when no session can be added, so m_available[0] is
                // never read from an empty list. Near the limit fewer than the stepping may be
                // added: limit 12, size 10 and stepping 5 add 2.
                if (m_available.Count == 0)
                {	
				    // pool reservation is necessary
                    Reserve(m_stepping);
                }
                TdbPooledSession session = m_available[0];
                m_available.Remove(session);
                try
                {
                    session.Initialize(m_username, m_password, 
                                m_language, m_isolateSessions);
                }
                catch (TdbException ex)
                {
                    bool replaced = false;
                    // Only negative codes lead to a replacement attempt; other codes, or a
                    // replacement that yields null, rethrow the original exception.
                    if (ex.Code < 0)
                    {	// attempt to replace session if that fails
                        session = ReplaceSession(session);
                        if (session != null)
                        { // success, we have replaced a session!
                            replaced = true;
                        }
                    }
                    if (!replaced)
                    {
                        // A session that failed goes out of the pool; ReplaceSession closed it already.
                        if (session != null) session.Close();
                        throw ex;
                    }
                }
                m_inuse.Add(session);
                return session;
            }
        }

        /// <summary>
        /// Force pool to reserve a new session(s) for this pool. 
        /// </summary>
        /// <param name="reserve">How many sessions to reserve</param>
        /// <exception cref="TdbException">if pool has reached its maximum size
        /// </exception>
        public void Reserve(int reserve)
        {
            lock (this)
            {
                int resDelta = reserve;

                // we won't exceed pool size limit!
                if (m_limit > 0 && m_size + reserve > m_limit)
                {
                    resDelta = m_limit - m_size;
                }
                if (resDelta < 1)
                {
                    throw new TdbException(TdbError.UNSUPPORTED, 
                        string.Format("Session pool size limit ({0}) reached.", m_limit));
                }

                if (m_log != null)
                {
                    Log(string.Format("Reserve - requested {0} sessions to be added, reserving {1}", reserve, resDelta));
                }

                // m_size counts only the AddToPool calls that returned, so a throw partway leaves it
                // at the number already added.
                for (int i = 0; i < resDelta; i++)
                {
                    AddToPool();
                    m_size++;
                }

                if (m_log != null)
                {
                    LogStatus("Reserve");
                }
            }
        }

	/// <summary>
	/// Close this pool and disable this object. No connections can be further obtained when 
	/// the pool has been closed. It's automatically called by the destructor.
	/// </summary>
	public void Close()
	{
            lock (this)
            {
                if (m_purgeTimer != null)
                {
                    m_purgeTimer.Dispose();
                    m_purgeTimer = null;
                }
                m_closed = true;
                // This loop ends only when each session's Close takes it out of m_available.
                while (m_available.Count > 0)
                {
                    m_available[0].Close();
                }
                m_inuse.Clear();
            }
	}

        public bool IsClosed
        {
            get
            {
                return m_closed;
            }
        }

        /// <summary>
        /// Put the session back to the pool. If the pool has been closed, the session
        /// is closed instead. Call this method only after the session is not needed anymore.
        /// </summary>
        protected internal void ReturnToPool(TdbPooledSession sess)
        {
            lock (this)
            {
                // After Close the session is closed rather than kept, since the pool no longer hands
                // sessions out.
                if (m_closed)
                {
                    sess.Close();
                    return;
                }
                m_available.Add(sess);
                m_inuse.Remove(sess);

                if (m_log != null)
                {
                    LogStatus("ReturnToPool");
                }
            }
        }

        protected internal void InitializeSession(TdbPooledSession session)
        {
            if (m_initializer != null)
                m_initializer.Invoke(session);
        }

        protected internal TdbPooledSession ReplaceSession(TdbPooledSession sess)
        {
            TdbPooledSession newSess = null;
            // The broken session is closed even when no replacement can be made.
            sess.Close();
            // Each attempt needs room for one more session under Limit; with RestoreRetries 0 or
            // less, or the pool full, no attempt runs and null is returned.
            for (int i = 0; i < m_retries && (m_limit <= 0 || m_size + 1 <= m_limit); ++i)
            {
                try
                {
                    Reserve(1);
                    // The newly reserved session is taken from the end of m_available.
                    newSess = m_available[m_available.Count - 1];
                    m_available.Remove(newSess);
                    newSess.Initialize(m_username, m_password,
                            m_language, m_isolateSessions);
                }
                catch (Exception) 
                {
                    if (newSess != null) newSess.Close();
                    newSess = null;
                    // The delay is skipped after the last attempt, so a failed replacement waits
                    // at most (RestoreRetries - 1) times RestoreDelay: 10 retries at 500 ms wait
                    // 4.5 s.
                    if ((i + 1) < m_retries)
                        Thread.Sleep(m_retryDelay); 
                    continue;
                }
                break;
            }
            return newSess;
        }

        protected internal void RemoveSession(TdbPooledSession sess)
        {
            lock (this)
            {
                if (m_available.Contains(sess))
                    m_available.Remove(sess);

                if (m_inuse.Contains(sess))
                    m_inuse.Remove(sess);

                // Size never goes below 0 here.
                if (m_size > 0)
                    m_size--;
            }
        }

        private void SetupPurgeTimer()
        {
            lock (this)
            {
                // Purging needs both IdleTimeout and PurgeInterval above 0; otherwise the timer is
                // disposed. Both setters call this, so they may be set in either order.
                if (m_idleTimeout > 0 && m_purgeInterval > 0)
                {
                    // Seconds to milliseconds for the timer: a PurgeInterval of 30 gives 30000.
                    // The due time of 0 runs a first purge right away.
                    long purgeInterval = 1000 * m_purgeInterval;
                    if (m_purgeTimer == null)
                    {
                        m_purgeTimer = new Timer(PurgeCallback, this, 0,  purgeInterval);
                    }
                    else
                    {
                        m_purgeTimer.Change(0, purgeInterval);
                    }
                }
                else
                {
                    if (m_purgeTimer != null)
                    {
                        m_purgeTimer.Dispose();
                        m_purgeTimer = null;
                    }
                }
            }
        }

        protected internal void PurgeCallback(object state)
        {
            lock (this)
            {
                DateTimeOffset now = DateTimeOffset.Now;
                LogStatus("PurgeTask/Start");
                // The count is rechecked on every pass, so once closed sessions leave the list,
                // closing stops at MinIdle: with 8 available, MinIdle 3 and all expired, 5 are
                // closed. Walking from the end keeps lower indexes valid as entries go.
                for (int i = m_available.Count - 1; i >= 0 && m_available.Count > m_minIdle; --i)
                { // iterate the queue backwards while it's above minimum size
                    TdbPooledSession session = m_available[i];
                    // Every session is compared against the same now for the whole pass; one idle
                    // for exactly IdleTimeout seconds counts as expired.
                    if (now.Subtract(session.LastUsed).TotalSeconds >= m_idleTimeout)
                    {
                        session.Close();
                    }
                }
                LogStatus("PurgeTask/Stop");
            }
        }

        internal static class CurrentTime
        {
            private readonly static DateTime Jan1St1970 = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

            internal static long MilliSeconds
            {
                get 
                {
                    // Milliseconds since the Unix epoch in UTC; only differences between two
                    // readings are used.
                    return (long)(DateTime.UtcNow - Jan1St1970).TotalMilliseconds;
                }
            }
        }

        internal void Log(string msg)
        {
            try
            {
                // Logging failures are swallowed so that writing the log can never break a pool
                // operation.
                if (m_log != null)
                {
                    m_log.WriteLog("CONNECTION POOL: " + msg + "\n", null);
                }
            }
            catch (Exception) { }
        }

        internal void LogStatus(string context)
        {
            if (m_log == null)
            {
                return;
            }

            // Locked so the three counts come from one moment; the lock is reentrant, so callers
            // already holding it do not block.
            lock (this)
            {
                Log(string.Format("{0}; Available={1}, InUse={2}, Size={3}",
                    context, m_available.Count, m_inuse.Count, m_size));
            }
        }

        /// <summary>
        /// Matches the negative-value meaning of Acquire(long): wait until a session is got.
        /// </summary>
        public static readonly long INFINITE_TIMEOUT = -1;

        protected internal abstract void AddToPool();
    } // TdbConnectionPool
}
