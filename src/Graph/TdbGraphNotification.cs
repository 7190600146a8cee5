namespace TelraNo.Trip.Obsaria.Graph
{
    /// <summary>
    /// Holds the paths and counts of a graph notification; any property may be left unset.
    /// </summary>
    public class TdbGraphNotification
    {
        private TdbGraphPath[] m_workingPaths;
        private TdbGraphPath[] m_resultPaths;
        /// <summary>
        /// Kept apart from the array, because the total may be larger than the number of paths
        /// held.
        /// </summary>
        private int m_totalWorkingCount;
        private int m_totalResultCount;

        public 
        TdbGraphNotification()
        {
        }

        /// <summary>
        /// Gets the working paths.
        /// Can be null 
        /// </summary>
        public TdbGraphPath[] WorkingPaths
        {
            get
            {
                return m_workingPaths;
            }
            set
            {
                m_workingPaths = value;
            }
        }

        /// <summary>
        /// Gets the result paths.
        /// Can be null
        /// </summary>
        public TdbGraphPath[] ResultPaths
        {
            get
            {
                return m_resultPaths;
            }
            set
            {
                m_resultPaths = value;
            }
        }

        /// <summary>
        /// Gets total working count.
        /// </summary>
        public int TotalWorkingCount
        {
            get
            {
                return m_totalWorkingCount;
            }
            set
            {
                m_totalWorkingCount = value;
            }
        }

        /// <summary>
        /// Gets total result count.
        /// </summary>
        public int TotalResultCount
        {
            get
            {
                return m_totalResultCount;
            }
            set
            {
                m_totalResultCount = value;
            }
        }
    }
}
