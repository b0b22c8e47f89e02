/*
 * Stores a typed serial number through a FenroTixManager and tries to validate it, falling back to
 * manual activation. SetFenroTixManager must be called before the Activate button is clicked.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using FenroTix;

namespace FenroTix.UI
{
	/// <summary>
	/// Lets the user enter a serial number and activate it manually.
	/// </summary>
	public class ManualActivationForm : System.Windows.Forms.Form
	{
		private FenroTixManager fenroTixManager;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox textBoxSerialNumber;
		private System.Windows.Forms.Button buttonActivate;
		private System.Windows.Forms.Button buttonCancel;
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Constructs a ManualActivationForm.
		/// </summary>
		public ManualActivationForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		public void SetFenroTixManager(FenroTixManager fenroTixManager)
		{
			this.fenroTixManager = fenroTixManager;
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
			this.textBoxSerialNumber = new System.Windows.Forms.TextBox();
			this.buttonActivate = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(16, 16);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(112, 23);
			this.label1.TabIndex = 0;
			this.label1.Text = "Your Serial Number";
			this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// textBoxSerialNumber
			// 
			this.textBoxSerialNumber.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			this.textBoxSerialNumber.Location = new System.Drawing.Point(128, 16);
			this.textBoxSerialNumber.Name = "textBoxSerialNumber";
			this.textBoxSerialNumber.Size = new System.Drawing.Size(272, 20);
			this.textBoxSerialNumber.TabIndex = 1;
			this.textBoxSerialNumber.Text = "";
			// 
			// buttonActivate
			// 
			this.buttonActivate.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonActivate.Location = new System.Drawing.Point(240, 48);
			this.buttonActivate.Name = "buttonActivate";
			this.buttonActivate.Size = new System.Drawing.Size(80, 23);
			this.buttonActivate.TabIndex = 2;
			this.buttonActivate.Text = "Activate";
			this.buttonActivate.Click += new System.EventHandler(this.buttonActivate_Click);
			// 
			// buttonCancel
			// 
			this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonCancel.Location = new System.Drawing.Point(328, 48);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new System.Drawing.Size(72, 23);
			this.buttonCancel.TabIndex = 3;
			this.buttonCancel.Text = "Cancel";
			this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
			// 
			// ManualActivationForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(416, 86);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonActivate);
			this.Controls.Add(this.textBoxSerialNumber);
			this.Controls.Add(this.label1);
			this.MinimumSize = new System.Drawing.Size(424, 120);
			this.Name = "ManualActivationForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Activate Manually";
			this.ResumeLayout(false);
		}
		#endregion

		private void buttonActivate_Click(object sender, System.EventArgs e)
		{
			// The serial number is written to the store first, because Validate and ManualActivate
			// read it back from there rather than taking it as an argument.
			fenroTixManager.SerialNumber = this.textBoxSerialNumber.Text;
			if (fenroTixManager.CheckInstall())
			{
				if (!fenroTixManager.Validate())
				{
					fenroTixManager.ManualActivate();
				}
			}

			// OK is returned even when the install check, validation or activation fails, so the
			// caller must check the license again itself.
			this.DialogResult = DialogResult.OK;
			Close();
		}

		private void buttonCancel_Click(object sender, System.EventArgs e)
		{
			this.DialogResult = DialogResult.Cancel;
			Close();
		}
	}
}
