using System;
using System.Collections.Generic;

using TelraNo.Trip.Obsaria.Utils;

namespace TelraNo.Trip.Obsaria.Session
{
    /// <summary>
    /// Operations such as import, publishing or database rebuild and a few others are background operations that may be scheduled
    /// to be run by the server at a later time. To learn when they complete (successfully or not) you may subclass this
    /// class for listening to background task completions. As the name of this class ('sink') may indicate, object of this class
    /// are not ment to be instantiated directly - they are to be defined and overriden, before being passed to other operations as
    /// parameters. 
    /// 
    /// As an example, this is what you should do to create a new background task sink:
    /// 
    /// public class MySink : TdbBackgroundTaskSink
    /// {
    ///   public MySink(TdbSession session) : base(session) { }
    ///
    ///   public override void TaskCompleted()
    ///   {
    ///     Console.WriteLine("A task has completed! Messages: ");
    ///     foreach (String message in this.Messages)
    ///     {
    ///       Console.WriteLine(" - " + message);
    ///     }
    ///   }
    /// }
    /// </summary>
    [CLSCompliant(true)]
    public abstract class TdbBackgroundTaskSink : TdbMessageProvider
    {
        /// <summary>
        /// Parallel lists: AddCompletion appends to both at once, so Messages[i] and Files[i]
        /// always describe the same completion.
        /// </summary>
        private List<String> m_msgs, m_files;

        /// <summary>
        /// Called when a task has completed - override this method to define your own behaviour.
        /// </summary>
        public abstract void TaskCompleted();

        protected TdbBackgroundTaskSink(TdbSession session)
            : base(session, TdbInterfaceType.ANY)
        {
            m_msgs = new List<String>();
            m_files = new List<String>();
        }

        /// <summary>
        /// The list of all completion messages, empty before task completes, and one item per task completion is appended after completion.
        /// </summary>
        public IList<String> Messages
        {
            // AsReadOnly wraps the live list instead of copying it, so a Messages value fetched
            // earlier also shows completions added later.
            get { return m_msgs.AsReadOnly(); }
        }

        /// <summary>
        /// The list of all files modified upon task completion, one item per task completion.
        /// </summary>
        public IList<String> Files
        {
            get { return m_files.AsReadOnly(); }
        }

        /// <summary>
        /// Always appends one entry to each list, even when msg or file is null, so the two lists
        /// stay the same length.
        /// </summary>
        internal void AddCompletion(String msg, String file)
        {
            m_msgs.Add(msg);
            m_files.Add(file);
        }

        public void Poll()
        {
            // Poll has no result of its own. Anything it gathers reaches the sink through this
            // transaction, which is given the sink as its argument.
            xmlTransaction(DOMUtils.createRequest(this.Session, "NULL_REQ"), "NULL_RES", this);
        }
    }
}
