using System;
using System.Drawing;
using System.Security.Cryptography;
using System.Windows.Forms;

using TDC.Common;

namespace TDC
{
    /// <summary>
    /// End User License Agreement dialog that Program.Main shows before any collection. Accept
    /// closes it with DialogResult.Yes and records the acceptance in the TDC registry key as the
    /// EA value: "&lt;round-trip date&gt;U&lt;user name&gt;", RSA-encrypted with the public key, the
    /// form that Program.VerifyEA checks once the value is decrypted.
    /// </summary>
    public class EulaForm : Form
    {
        private readonly string m_PublicKey;
        private readonly LogManager m_Logger;

        private TextBox txtEula;
        private Button btnAccept;
        private Button btnDecline;

        public EulaForm(Version version, string title, string publicKey, LogManager log)
        {
            m_PublicKey = publicKey;
            m_Logger = log;
            InitializeComponent();

            this.Text = title + " v" + version.Major + "." + version.Minor + "." + version.Build + " - End User License Agreement";
            this.txtEula.Text = "END USER LICENSE AGREEMENT" + Environment.NewLine + Environment.NewLine
                + title + " collects information about this computer for Velledex Process Management: the environment "
                + "and DCOM settings, running tasks and system information, the local security policy, the event logs, "
                + "the network and firewall configuration, the installed software and updates, the logs and configuration "
                + "of Velledex software, and the data of any attached TREX device." + Environment.NewLine + Environment.NewLine
                + "The collected files are packed into a password-protected zip file in the TDC_Output folder, to be sent "
                + "to Velledex Process Management." + Environment.NewLine + Environment.NewLine
                + "Click Accept to accept this agreement and start the collection, or Decline to exit without collecting anything.";
        }

        private void btnAccept_Click(object sender, EventArgs e)
        {
            RSACryptoServiceProvider cipher = new RSACryptoServiceProvider();
            cipher.FromXmlString(m_PublicKey);
            string accepted = DateTime.Now.ToString("o") + "U" + Environment.UserName;
            // Encrypt gives null when it fails; nothing is stored then, so the EULA is asked for
            // again at the next start.
            string record = Helper.Encrypt(cipher, accepted, m_Logger);
            if (record != null)
                Program.m_TDCKey.SetValue("EA", record);
            m_Logger.Info("User accepted the EULA");
        }

        private void InitializeComponent()
        {
            this.txtEula = new TextBox();
            this.btnAccept = new Button();
            this.btnDecline = new Button();
            this.SuspendLayout();
            // 
            // txtEula
            // 
            this.txtEula.Location = new Point(12, 12);
            this.txtEula.Multiline = true;
            this.txtEula.ReadOnly = true;
            this.txtEula.ScrollBars = ScrollBars.Vertical;
            this.txtEula.Size = new Size(466, 200);
            this.txtEula.TabIndex = 2;
            // 
            // btnAccept
            // 
            this.btnAccept.DialogResult = DialogResult.Yes;
            this.btnAccept.Location = new Point(322, 222);
            this.btnAccept.Size = new Size(75, 23);
            this.btnAccept.TabIndex = 0;
            this.btnAccept.Text = "Accept";
            this.btnAccept.Click += new EventHandler(this.btnAccept_Click);
            // 
            // btnDecline
            // 
            this.btnDecline.DialogResult = DialogResult.No;
            this.btnDecline.Location = new Point(403, 222);
            this.btnDecline.Size = new Size(75, 23);
            this.btnDecline.TabIndex = 1;
            this.btnDecline.Text = "Decline";
            // 
            // EulaForm
            // 
            this.AcceptButton = this.btnAccept;
            this.CancelButton = this.btnDecline;
            this.ClientSize = new Size(490, 257);
            this.Controls.Add(this.txtEula);
            this.Controls.Add(this.btnAccept);
            this.Controls.Add(this.btnDecline);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.ResumeLayout(false);
        }
    }
}
