/*
 * Measures elapsed milliseconds from one shared start tick set by StartTimer, with each stop or
 * restart subtracting it from Environment.TickCount.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;

namespace Utils
{
    internal class Tester
    {
        /// <summary>
        /// All callers share this tick, so overlapping timings overwrite each other's start.
        /// </summary>
        static int m_relaTime = 0;

        [Conditional("DEBUG")]
        public static void StartTimer()
        {
            m_relaTime = Environment.TickCount;
        }

        /// <summary>
        /// Calls to this method are dropped outside DEBUG builds.
        /// </summary>
        [Conditional("DEBUG")]
        public static void StopTimer(string aTitle)
        {

            int time = Environment.TickCount - m_relaTime;
            MessageBox.Show(aTitle + time.ToString() + " ms");
    
        }
        public static int StopTimer()
        {

            int time = Environment.TickCount - m_relaTime;
            return time;
        }

        public static int RestartTimer()
        {

            int time = Environment.TickCount - m_relaTime;
            StartTimer();
            return time;
        }

    }
}
