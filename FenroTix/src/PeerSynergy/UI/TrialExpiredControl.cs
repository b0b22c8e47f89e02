/*
 * A fixed-size panel with two top-anchored labels: a bold heading whose text SetApplicationName
 * rebuilds, and a static explanation telling the user the trial period is over.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace PeerSynergy.UI
{
	/// <summary>
	/// User control that is displayed when the trial period has expired.
	/// </summary>
	public class TrialExpiredControl : System.Windows.Forms.UserControl
	{
		private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label labelThanks;
		private System.ComponentModel.Container components = null;

		public TrialExpiredControl()
		{
			InitializeComponent();
		}

		public void SetApplicationName(string applicationName)
		{
			// Replaces the whole heading rather than appending, so repeated calls do not pile up
			// names; a null name gives a heading with nothing before the exclamation mark.
			labelThanks.Text = "Thanks for trying out " + applicationName + "!";
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.label1 = new System.Windows.Forms.Label();
			this.labelThanks = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Anchor = System.Windows.Forms.AnchorStyles.Top;
			this.label1.Font = new System.Drawing.Font("Verdana", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.label1.Location = new System.Drawing.Point(40, 80);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(312, 96);
			this.label1.TabIndex = 0;
			this.label1.Text = "Your trial period has expired. Please click the \"Buy Now\" button below to unlock" +
				" the full version. If a new version is released, you will be given another valid" +
				" trial period.";
			// 
			// labelThanks
			// 
			this.labelThanks.Anchor = System.Windows.Forms.AnchorStyles.Top;
			this.labelThanks.Font = new System.Drawing.Font("Verdana", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.labelThanks.Location = new System.Drawing.Point(48, 24);
			this.labelThanks.Name = "labelThanks";
			this.labelThanks.Size = new System.Drawing.Size(284, 32);
			this.labelThanks.TabIndex = 1;
			this.labelThanks.Text = "Thanks for trying out";
			this.labelThanks.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// TrialExpiredControl
			// 
			this.Controls.Add(this.labelThanks);
			this.Controls.Add(this.label1);
			this.Name = "TrialExpiredControl";
			this.Size = new System.Drawing.Size(384, 256);
			this.ResumeLayout(false);
		}
		#endregion
	}
}
