/*
 * Shows a read-only block of text that the user copies into a license request. The text box starts
 * empty, so the caller must call SetInfo before showing the dialog.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using FenroTix;

namespace FenroTix.UI
{
	/// <summary>
	/// Shows the information needed to request a license.
	/// </summary>
	public class LicenseRequestForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox textBoxEmailContent;
		private System.Windows.Forms.Button buttonClose;
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Constructs a LicenseRequestForm.
		/// </summary>
		public LicenseRequestForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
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
			this.label1 = new System.Windows.Forms.Label();
			this.textBoxEmailContent = new System.Windows.Forms.TextBox();
			this.buttonClose = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(16, 16);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(344, 40);
			this.label1.TabIndex = 0;
			this.label1.Text = "To request a license, send the following information in an email to 'info@softwarevendor" +
				".example'.";
			// 
			// textBoxEmailContent
			// 
			this.textBoxEmailContent.BackColor = System.Drawing.Color.White;
			this.textBoxEmailContent.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.textBoxEmailContent.Location = new System.Drawing.Point(16, 56);
			this.textBoxEmailContent.Multiline = true;
			this.textBoxEmailContent.Name = "textBoxEmailContent";
			this.textBoxEmailContent.ReadOnly = true;
			this.textBoxEmailContent.Size = new System.Drawing.Size(344, 120);
			this.textBoxEmailContent.TabIndex = 1;
			this.textBoxEmailContent.Text = "";
			// 
			// buttonClose
			// 
			this.buttonClose.Location = new System.Drawing.Point(280, 184);
			this.buttonClose.Name = "buttonClose";
			this.buttonClose.Size = new System.Drawing.Size(80, 23);
			this.buttonClose.TabIndex = 2;
			this.buttonClose.Text = "Close";
			this.buttonClose.Click += new System.EventHandler(this.buttonClose_Click);
			// 
			// LicenseRequestForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(376, 222);
			this.ControlBox = false;
			this.Controls.Add(this.buttonClose);
			this.Controls.Add(this.textBoxEmailContent);
			this.Controls.Add(this.label1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Name = "LicenseRequestForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "LicenseRequestForm";
			this.ResumeLayout(false);
		}
		#endregion

		private void buttonClose_Click(object sender, System.EventArgs e)
		{
			Close();
		}

		/// <summary>
		/// Embeds the machine fingerprint that ValidateCustomLicense combines with the application
		/// ID, so an issued key matches only this computer. Lines are joined with CRLF because a
		/// multiline TextBox needs it to break lines.
		/// </summary>
		public void SetInfo(string appName, string appUniqueID)
		{
			string computerID = CustomLicense.GetMachineFingerprint();

			textBoxEmailContent.Text = "LICENSE REQUEST\r\nApplication: " +
				appName + "\r\n" +
				"Application ID: " + appUniqueID +
				"\r\n" +
				"Computer ID: " + computerID +
				"\r\n";
		}
	}
}
