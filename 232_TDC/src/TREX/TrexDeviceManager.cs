using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Threading;
using System.Windows.Forms;

using TDC.Common;
using TrexLink;

namespace TDC.TREX
{
    /// <summary>
    /// Collects the data of attached TREX handhelds: one background worker per model (TREX3,
    /// TREX4). When the last worker has finished, or has been cancelled, it calls the form's
    /// CompletedTrexDataAsyncCalls on the UI thread, which packages the output or closes.
    /// Each worker asks the device link for the attached devices of its model and copies each
    /// device's files into &lt;output&gt;\&lt;model&gt;\&lt;serial number&gt;.
    /// </summary>
    class TrexDeviceManager
    {
        private static readonly string[] MODELS = { "TREX3", "TREX4" };

        private MainForm m_Form;
        private LogManager m_Logger;
        private string m_OutputDir;
        private DeviceLink m_Link = new DeviceLink();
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
            BackgroundWorker worker = (BackgroundWorker)sender;
            if (worker.CancellationPending)
            {
                e.Cancel = true;
                return;
            }
            m_Logger.Info(String.Format("Looking for an attached {0} device...", model));
            IList<AttachedDevice> devices = m_Link.GetAttachedDevices(model);
            if (devices.Count == 0)
            {
                m_Logger.Info(String.Format("  -> No {0} device is attached.", model));
                return;
            }
            foreach (AttachedDevice device in devices)
            {
                string deviceDir = Path.Combine(Path.Combine(m_OutputDir, model), device.SerialNumber);
                m_Logger.Info(String.Format("Getting {0} {1} files...", model, device.SerialNumber));
                foreach (string file in device.GetFiles())
                {
                    // Checked between files, so a cancel stops the copy after the current file.
                    if (worker.CancellationPending)
                    {
                        e.Cancel = true;
                        return;
                    }
                    string destination = Path.Combine(deviceDir, file);
                    try
                    {
                        Directory.CreateDirectory(Path.GetDirectoryName(destination));
                        device.CopyFile(file, destination);
                        m_Logger.Info(file + " was successfully copied to " + destination);
                    }
                    catch (Exception exc)
                    {
                        m_Logger.Error("  -> Failed! " + exc.Message);
                        m_Logger.Error("  -> Exception: " + exc.GetBaseException().ToString());
                    }
                }
            }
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
