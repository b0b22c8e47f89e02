using System;
using System.Windows.Forms;
using FenroTix.UI;

namespace SayTunes.UI
{
	/// <summary>
	/// Trial notice, shown when a trial copy is asked for a name outside a to l: offers to buy the
	/// full version or to activate a copy bought already.
	/// </summary>
	public class TrialNotificationForm : System.Windows.Forms.Form
	{
		private PeerSynergy.UI.TrialExpiredControl trialExpiredControl;
		private FenroTix.UI.BuyNowControl buyNowControl;
		private System.Windows.Forms.Button buttonClose;
		private System.ComponentModel.Container components = null;

		public TrialNotificationForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			trialExpiredControl.SetApplicationName(AppSettings.ApplicationName);
		}

		/// <summary>
		/// Shows the trial notice until the user closes it.
		/// </summary>
		public static void ShowTrialNotification()
		{
			using (TrialNotificationForm form = new TrialNotificationForm())
			{
				form.ShowDialog();
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.trialExpiredControl = new PeerSynergy.UI.TrialExpiredControl();
			this.buyNowControl = new FenroTix.UI.BuyNowControl();
			this.buttonClose = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// trialExpiredControl
			// 
			this.trialExpiredControl.Location = new System.Drawing.Point(16, 8);
			this.trialExpiredControl.Name = "trialExpiredControl";
			this.trialExpiredControl.Size = new System.Drawing.Size(384, 184);
			this.trialExpiredControl.TabIndex = 0;
			// 
			// buyNowControl
			// 
			this.buyNowControl.Location = new System.Drawing.Point(8, 200);
			this.buyNowControl.Name = "buyNowControl";
			this.buyNowControl.Size = new System.Drawing.Size(408, 80);
			this.buyNowControl.TabIndex = 1;
			this.buyNowControl.ButtonBuyNow.Click += new System.EventHandler(this.buttonBuyNow_Click);
			this.buyNowControl.LinkLabelAlreadyBought.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabelAlreadyBought_LinkClicked);
			// 
			// buttonClose
			// 
			this.buttonClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonClose.Location = new System.Drawing.Point(336, 288);
			this.buttonClose.Name = "buttonClose";
			this.buttonClose.Size = new System.Drawing.Size(80, 23);
			this.buttonClose.TabIndex = 2;
			this.buttonClose.Text = "Close";
			// 
			// TrialNotificationForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.buttonClose;
			this.ClientSize = new System.Drawing.Size(424, 320);
			this.Controls.Add(this.buttonClose);
			this.Controls.Add(this.buyNowControl);
			this.Controls.Add(this.trialExpiredControl);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "TrialNotificationForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "SayTunes Trial Version";
			this.ResumeLayout(false);
		}
		#endregion

		private void buttonBuyNow_Click(object sender, System.EventArgs e)
		{
			AppSettings.FenroTixManager.Purchase();
			AppSettings.CheckTrialStatus();
		}

		private void linkLabelAlreadyBought_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			using (ManualActivationForm form = new ManualActivationForm())
			{
				form.SetFenroTixManager(AppSettings.FenroTixManager);
				form.ShowDialog(this);
			}
			AppSettings.CheckTrialStatus();
		}
	}
}
