using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Windows.Forms;

using TDC.Common;

namespace TDC.TREX
{
    /// <summary>
    /// Collects the data of attached TREX handhelds: one background worker per model (TREX3,
    /// TREX4). When the last worker has finished, or has been cancelled, it calls the form's
    /// CompletedTrexDataAsyncCalls on the UI thread, which packages the output or closes.
    /// The link to a handheld is not in this code base: on this side each worker finds no
    /// attached device of its model, says so in the log and finishes.
    /// </summary>
    class TrexDeviceManager
    {
        private static readonly string[] MODELS = { "TREX3", "TREX4" };

        private MainForm m_Form;
        private LogManager m_Logger;
        private string m_OutputDir;
        private List<BackgroundWorker> m_Workers = new List<BackgroundWorker>();
        private int m_Running;

        public TrexDeviceManager(MainForm form, LogManager log, string outputDir)
        {
            m_Form = form;
            m_Logger = log;
            m_OutputDir = outputDir;
        }

        /// <summary>
        /// True while any device worker still runs.
        /// </summary>
        public bool BGRunning
        {
            get { return m_Running > 0; }
        }

        /// <summary>
        /// Starts one worker per TREX model and returns at once.
        /// </summary>
        public void InitializeThreads()
        {
            m_Running = MODELS.Length;
            foreach (string model in MODELS)
            {
                BackgroundWorker worker = new BackgroundWorker();
                worker.WorkerSupportsCancellation = true;
                worker.DoWork += new DoWorkEventHandler(Worker_DoWork);
                worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(Worker_RunWorkerCompleted);
                m_Workers.Add(worker);
                worker.RunWorkerAsync(model);
            }
        }

        /// <summary>
        /// Asks every running worker to stop.
        /// </summary>
        public void TryCancel()
        {
            foreach (BackgroundWorker worker in m_Workers)
            {
                if (worker.IsBusy)
                {
                    worker.CancelAsync();
                }
            }
        }

        private void Worker_DoWork(object sender, DoWorkEventArgs e)
        {
            string model = (string)e.Argument;
            if (((BackgroundWorker)sender).CancellationPending)
            {
                e.Cancel = true;
                return;
            }
            m_Logger.Info(String.Format("Looking for an attached {0} device...", model));
            m_Logger.Info(String.Format("  -> No {0} device is attached.", model));
        }

        private void Worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                m_Logger.Error(e.Error.GetBaseException().ToString());
            }
            if (Interlocked.Decrement(ref m_Running) == 0 && m_Form.IsHandleCreated && !m_Form.IsDisposed)
            {
                m_Form.BeginInvoke(new MethodInvoker(m_Form.CompletedTrexDataAsyncCalls));
            }
        }
    }
}
