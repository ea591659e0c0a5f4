using System.Diagnostics;

namespace Utils
{
    /// <summary>
    /// This helper class is used for performance measuring for e.g. drawing.
    /// </summary>
    class Tester
    {
        /// <summary>
        /// This is a single shared start time, so timings that overlap on different threads or call
        /// sites overwrite each other.
        /// </summary>
        private static int m_relaTime;

        /// <summary>
        /// Start timer
        /// </summary>
        [Conditional("DEBUG")]
        public static void StartTimer()
        {
            m_relaTime = System.Environment.TickCount;
        }

        /// <summary>
        /// Stop timer and display ellapsed time with aTitle
        /// </summary>
        /// <param name="aTitle">Title to prepend to message box</param>
        [Conditional("DEBUG")]
        public static void StopTimer(string aTitle)
        {
            // TickCount wraps around, but the int subtraction still gives the right delta for
            // spans shorter than about 24.8 days.
            int deltaTime = System.Environment.TickCount - m_relaTime;
            System.Windows.Forms.MessageBox.Show(aTitle + deltaTime.ToString() + " ms");
        }
        
        /// <summary>
        /// Stop timer and return elapsed time
        /// </summary>
        public static int StopTimer()
        {
            int deltaTime = System.Environment.TickCount - m_relaTime;

            return deltaTime;
        }

        /// <summary>
        /// Returns the time since the last start and begins a new measurement. The restart only
        /// happens in DEBUG builds.
        /// </summary>
        public static int RestartTimer()
        {
            int deltaTime = System.Environment.TickCount - m_relaTime;
            StartTimer();

            return deltaTime;
        }
    }
}
