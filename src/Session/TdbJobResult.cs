/*
 * Holds the outcome of one job as fixed values that only this assembly can set, exposed through
 * read-only properties. A result made from just a message and file name has no job behind it.
 */
using System;

namespace TelraNo.Trip.Obsaria.Session
{
    /// <summary>
    /// A job result contains the outcome of a job: its id, status, success, message and file name.
    /// </summary>
    [CLSCompliant(true)]
    public class TdbJobResult
    {
        private String m_message, m_filename;
        private int m_jobId, m_status;
        private bool m_success;

        internal TdbJobResult(int jobId, int status, bool success, String message, String filename)
        {
            m_message = message;
            m_filename = filename;
            m_jobId = jobId;
            m_status = status;
            m_success = success;
        }

        /// <summary>
        /// Builds a result with no job: job id 0, status 1 and success true.
        /// </summary>
        internal TdbJobResult(String message, String filename)
        {
            m_message = message;
            m_filename = filename;
            m_jobId = 0;
            m_status = 1;
            m_success = true;
        }

        public String Message
        {
            get { return m_message; }
        }

        public String Filename
        {
            get { return m_filename; }
        }

        /// <summary>
        /// True only for a positive job id, so a result from the two-argument constructor, with id
        /// 0, reports false.
        /// </summary>
        public bool HasStatus
        {
            get { return m_jobId > 0; }
        }

        public int JobId
        {
            get { return m_jobId; }
        }

        public int Status
        {
            get { return m_status; }
        }

        public bool Success
        {
            get { return m_success; }
        }
    }

}
