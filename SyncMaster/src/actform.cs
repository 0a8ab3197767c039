/*
 * Collects an email address, phone number and activation code in a fixed, topmost dialog with no
 * control box, or takes a purchase or skip choice instead. Each of the three image labels that act
 * as buttons disables itself, calls into BestFtp.bform, then closes the dialog. The values entered
 * are copied to static fields, so other code can read them after the form is gone.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;

namespace SyncMaster
{
	public class actform : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox mailaddr;
		private System.Windows.Forms.TextBox phone;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TextBox code;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label btnactivate;
		private System.Windows.Forms.Label btnpurchase;
		private System.Windows.Forms.Label btnskip;

		public static string maddr;
		public static string fone;
		public static string key;
		/// <summary>
		/// Starts as the null character and is not assigned anywhere in this form.
		/// </summary>
		public static char cmd = '\0';
		private System.ComponentModel.IContainer components = null;

		public actform()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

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
		private void InitializeComponent()
		{
			this.label1 = new System.Windows.Forms.Label();
			this.mailaddr = new System.Windows.Forms.TextBox();
			this.phone = new System.Windows.Forms.TextBox();
			this.label2 = new System.Windows.Forms.Label();
			this.code = new System.Windows.Forms.TextBox();
			this.label3 = new System.Windows.Forms.Label();
			this.btnskip = new System.Windows.Forms.Label();
			this.btnpurchase = new System.Windows.Forms.Label();
			this.btnactivate = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Font = new System.Drawing.Font("PMingLiU", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(136)));
			this.label1.Location = new System.Drawing.Point(41, 24);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(89, 12);
			this.label1.TabIndex = 0;
			this.label1.Text = "Email Address:";
			// 
			// mailaddr
			// 
			this.mailaddr.Location = new System.Drawing.Point(147, 21);
			this.mailaddr.Name = "mailaddr";
			this.mailaddr.Size = new System.Drawing.Size(203, 22);
			this.mailaddr.TabIndex = 1;
			// 
			// phone
			// 
			this.phone.Location = new System.Drawing.Point(147, 64);
			this.phone.Name = "phone";
			this.phone.Size = new System.Drawing.Size(203, 22);
			this.phone.TabIndex = 3;
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Font = new System.Drawing.Font("PMingLiU", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(136)));
			this.label2.Location = new System.Drawing.Point(41, 67);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(91, 12);
			this.label2.TabIndex = 2;
			this.label2.Text = "Phone Number:";
			// 
			// code
			// 
			this.code.Location = new System.Drawing.Point(147, 108);
			this.code.Name = "code";
			this.code.Size = new System.Drawing.Size(203, 22);
			this.code.TabIndex = 5;
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.Font = new System.Drawing.Font("PMingLiU", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(136)));
			this.label3.Location = new System.Drawing.Point(41, 111);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(100, 12);
			this.label3.TabIndex = 4;
			this.label3.Text = "Activation Code:";
			// 
			// btnskip
			// 
			this.btnskip.Image = global::SyncMaster.Properties.Resources.btnskip;
			this.btnskip.Location = new System.Drawing.Point(287, 156);
			this.btnskip.Name = "btnskip";
			this.btnskip.Size = new System.Drawing.Size(63, 31);
			this.btnskip.TabIndex = 78;
			this.btnskip.Click += new System.EventHandler(this.btnskip_Click);
			// 
			// btnpurchase
			// 
			this.btnpurchase.Image = global::SyncMaster.Properties.Resources.btnpurchase1;
			this.btnpurchase.Location = new System.Drawing.Point(170, 156);
			this.btnpurchase.Name = "btnpurchase";
			this.btnpurchase.Size = new System.Drawing.Size(83, 31);
			this.btnpurchase.TabIndex = 77;
			this.btnpurchase.Click += new System.EventHandler(this.btnpurchase_Click);
			// 
			// btnactivate
			// 
			this.btnactivate.Image = global::SyncMaster.Properties.Resources.activate;
			this.btnactivate.Location = new System.Drawing.Point(56, 156);
			this.btnactivate.Name = "btnactivate";
			this.btnactivate.Size = new System.Drawing.Size(74, 31);
			this.btnactivate.TabIndex = 76;
			this.btnactivate.Click += new System.EventHandler(this.btnactivate_Click);
			// 
			// actform
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(397, 219);
			this.ControlBox = false;
			this.Controls.Add(this.btnskip);
			this.Controls.Add(this.btnpurchase);
			this.Controls.Add(this.btnactivate);
			this.Controls.Add(this.code);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.phone);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.mailaddr);
			this.Controls.Add(this.label1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "actform";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Purchased Version Activation";
			this.TopMost = true;
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		private void btnactivate_Click(object sender, System.EventArgs e)
		{
			btnactivate.Enabled = false;

			maddr = mailaddr.Text;
			fone = phone.Text;
			key = code.Text;

			// The three entered values become query parameters, and the returned string goes
			// straight to doactresult.
			string result = BestFtp.bform.checkwow('8', "test.php?maddr="+maddr+"&phone="+fone+"&key="+key+"&");

			BestFtp.bform.doactresult(result);
			this.Close();
		}

		private void btnpurchase_Click(object sender, System.EventArgs e)
		{
			btnpurchase.Enabled = false;
			BestFtp.bform.startpurchase();
			this.Close();
		}

		private void btnskip_Click(object sender, System.EventArgs e)
		{
			btnskip.Enabled = false;

			string result = BestFtp.bform.checkwow('2', "test.php");
			string fname = BestFtp.exepath+"\\check";

			// A non-empty reply creates a hidden file named check in BestFtp.exepath. An empty
			// reply deletes that file, and any failure to delete it is ignored.
			if (result.Length > 0)
			{
				System.IO.File.Create(fname);
				System.IO.File.SetAttributes(fname, FileAttributes.Hidden);
			}
			else
			{
				try
				{
					System.IO.File.Delete(fname);
				}
				catch {}
			}
				
			this.Close();
		}
	}
}
