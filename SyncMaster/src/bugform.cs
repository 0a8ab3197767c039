/*
 * Bug report dialog that collects a sender, subject, body and chosen files, and mails them as
 * attachments through the configured SMTP server. The constructor fills the config, profile and
 * script lists from their folders. The send handler checks the sender and subject, then takes a
 * numbered folder under the temp directory using the bugnum counter file. It copies every chosen
 * file into that folder, can blank the user and password lines in the config copy, and attaches
 * the copies rather than the originals. The exit handler clears BestFtp.ldbform before closing.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using System.IO;
using System.Net.Mail;
using System.Linq;
using System.Net;

namespace SyncMaster
{
	/// <summary>
	/// Bug report dialog. Each combo list starts with an empty entry, which means "attach nothing"
	/// when sending.
	/// </summary>
	public class bugform : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox subject;
		private System.Windows.Forms.TextBox from;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.CheckBox loginc;
		/// <summary>
		/// btnexit and btnmail are image Labels whose Click handlers act as the dialog's buttons.
		/// </summary>
		private System.Windows.Forms.Label btnexit;
		private System.Windows.Forms.Label btnmail;
		private System.Windows.Forms.TextBox attach;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.PictureBox pbattach;
		private System.Windows.Forms.OpenFileDialog ofdattach;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.ComboBox profile;
		private System.Windows.Forms.ComboBox config;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.TextBox mailview;
		private System.Windows.Forms.ComboBox script;
		private System.Windows.Forms.Label label6;
		/// <summary>
		/// Filled from BestFtp.version in the constructor, shown after the log checkbox text and
		/// appended to the mail subject.
		/// </summary>
		private System.Windows.Forms.Label version;
		private System.Windows.Forms.NotifyIcon notifyIcon1;
		private System.ComponentModel.IContainer components = null;

		public bugform()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			profile.Items.Add("");

			string fn;
			// Directory.GetFiles lists only the top level of each folder, so files in subfolders
			// are never offered.
			string[] files = Directory.GetFiles(configs.profpath);
			foreach (string s in files) 
			{
				// Only the file name is listed. Sending rebuilds the full path from the matching
				// folder.
				fn = Path.GetFileName(s);
				// The "current" profile file is never offered.
				if (fn != "current") profile.Items.Add(fn);
			}

			config.Items.Add("");

			files = Directory.GetFiles(configs.configpath);
			foreach (string s in files) 
			{
				config.Items.Add(Path.GetFileName(s));
			}

			script.Items.Add("");

			files = Directory.GetFiles(configs.scpath);
			foreach (string s in files) 
			{
				script.Items.Add(Path.GetFileName(s));
			}


			// With no control box there is no title-bar close button, so btnexit is the intended
			// way out.
			ControlBox = false;
			version.Text = BestFtp.version;
			from.Focus();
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
		/// <summary>
		/// notifyIcon1 is created inside the components container, so Dispose releases it along
		/// with that container.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(bugform));
			this.label1 = new System.Windows.Forms.Label();
			this.subject = new System.Windows.Forms.TextBox();
			this.from = new System.Windows.Forms.TextBox();
			this.label2 = new System.Windows.Forms.Label();
			this.loginc = new System.Windows.Forms.CheckBox();
			this.btnmail = new System.Windows.Forms.Label();
			this.btnexit = new System.Windows.Forms.Label();
			this.attach = new System.Windows.Forms.TextBox();
			this.label3 = new System.Windows.Forms.Label();
			this.pbattach = new System.Windows.Forms.PictureBox();
			this.ofdattach = new System.Windows.Forms.OpenFileDialog();
			this.label4 = new System.Windows.Forms.Label();
			this.profile = new System.Windows.Forms.ComboBox();
			this.config = new System.Windows.Forms.ComboBox();
			this.label5 = new System.Windows.Forms.Label();
			this.mailview = new System.Windows.Forms.TextBox();
			this.script = new System.Windows.Forms.ComboBox();
			this.label6 = new System.Windows.Forms.Label();
			this.version = new System.Windows.Forms.Label();
			this.notifyIcon1 = new System.Windows.Forms.NotifyIcon(this.components);
			((System.ComponentModel.ISupportInitialize)(this.pbattach)).BeginInit();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Font = new System.Drawing.Font("PMingLiU", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(136)));
			this.label1.Location = new System.Drawing.Point(32, 49);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(50, 12);
			this.label1.TabIndex = 1;
			this.label1.Text = "Subject:";
			// 
			// subject
			// 
			this.subject.Location = new System.Drawing.Point(110, 46);
			this.subject.Name = "subject";
			this.subject.Size = new System.Drawing.Size(379, 22);
			this.subject.TabIndex = 4;
			// 
			// from
			// 
			this.from.Location = new System.Drawing.Point(110, 18);
			this.from.Name = "from";
			this.from.Size = new System.Drawing.Size(379, 22);
			this.from.TabIndex = 2;
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Font = new System.Drawing.Font("PMingLiU", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(136)));
			this.label2.Location = new System.Drawing.Point(32, 21);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(38, 12);
			this.label2.TabIndex = 3;
			this.label2.Text = "From:";
			// 
			// loginc
			// 
			this.loginc.AutoSize = true;
			this.loginc.Font = new System.Drawing.Font("PMingLiU", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(136)));
			this.loginc.Location = new System.Drawing.Point(32, 343);
			this.loginc.Name = "loginc";
			this.loginc.Size = new System.Drawing.Size(158, 16);
			this.loginc.TabIndex = 63;
			this.loginc.Text = "Attach Log for Version ";
			this.loginc.UseVisualStyleBackColor = true;
			// 
			// btnmail
			// 
			this.btnmail.Image = global::SyncMaster.Properties.Resources.mail;
			this.btnmail.Location = new System.Drawing.Point(418, 381);
			this.btnmail.Name = "btnmail";
			this.btnmail.Size = new System.Drawing.Size(51, 28);
			this.btnmail.TabIndex = 34;
			this.btnmail.Click += new System.EventHandler(this.btnmail_Click);
			// 
			// btnexit
			// 
			this.btnexit.Image = global::SyncMaster.Properties.Resources.exit;
			this.btnexit.Location = new System.Drawing.Point(334, 381);
			this.btnexit.Name = "btnexit";
			this.btnexit.Size = new System.Drawing.Size(61, 28);
			this.btnexit.TabIndex = 33;
			this.btnexit.Click += new System.EventHandler(this.btnexit_Click);
			// 
			// attach
			// 
			this.attach.Location = new System.Drawing.Point(110, 74);
			this.attach.Name = "attach";
			this.attach.Size = new System.Drawing.Size(324, 22);
			this.attach.TabIndex = 36;
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.Font = new System.Drawing.Font("PMingLiU", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(136)));
			this.label3.Location = new System.Drawing.Point(32, 77);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(72, 12);
			this.label3.TabIndex = 35;
			this.label3.Text = "Attachment:";
			// 
			// pbattach
			// 
			this.pbattach.Image = global::SyncMaster.Properties.Resources.opendir32;
			this.pbattach.Location = new System.Drawing.Point(456, 66);
			this.pbattach.Name = "pbattach";
			this.pbattach.Size = new System.Drawing.Size(33, 43);
			this.pbattach.TabIndex = 61;
			this.pbattach.TabStop = false;
			this.pbattach.Click += new System.EventHandler(this.pbattach_Click);
			// 
			// label4
			// 
			this.label4.AutoSize = true;
			this.label4.Font = new System.Drawing.Font("PMingLiU", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(136)));
			this.label4.Location = new System.Drawing.Point(30, 397);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(83, 12);
			this.label4.TabIndex = 62;
			this.label4.Text = "Attach Profile";
			// 
			// profile
			// 
			this.profile.FormattingEnabled = true;
			this.profile.Location = new System.Drawing.Point(119, 394);
			this.profile.Name = "profile";
			this.profile.Size = new System.Drawing.Size(160, 20);
			this.profile.TabIndex = 66;
			// 
			// config
			// 
			this.config.FormattingEnabled = true;
			this.config.Location = new System.Drawing.Point(119, 365);
			this.config.Name = "config";
			this.config.Size = new System.Drawing.Size(160, 20);
			this.config.TabIndex = 65;
			// 
			// label5
			// 
			this.label5.AutoSize = true;
			this.label5.Font = new System.Drawing.Font("PMingLiU", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(136)));
			this.label5.Location = new System.Drawing.Point(30, 368);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(84, 12);
			this.label5.TabIndex = 64;
			this.label5.Text = "Attach Config";
			// 
			// mailview
			// 
			this.mailview.Location = new System.Drawing.Point(34, 115);
			this.mailview.Multiline = true;
			this.mailview.Name = "mailview";
			this.mailview.Size = new System.Drawing.Size(455, 208);
			this.mailview.TabIndex = 5;
			// 
			// script
			// 
			this.script.FormattingEnabled = true;
			this.script.Location = new System.Drawing.Point(119, 424);
			this.script.Name = "script";
			this.script.Size = new System.Drawing.Size(160, 20);
			this.script.TabIndex = 68;
			// 
			// label6
			// 
			this.label6.AutoSize = true;
			this.label6.Font = new System.Drawing.Font("PMingLiU", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(136)));
			this.label6.Location = new System.Drawing.Point(30, 427);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(82, 12);
			this.label6.TabIndex = 67;
			this.label6.Text = "Attach Script:";
			// 
			// version
			// 
			this.version.AutoSize = true;
			this.version.Font = new System.Drawing.Font("PMingLiU", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(136)));
			this.version.Location = new System.Drawing.Point(184, 344);
			this.version.Name = "version";
			this.version.Size = new System.Drawing.Size(0, 12);
			this.version.TabIndex = 69;
			// 
			// notifyIcon1
			// 
			this.notifyIcon1.Text = "notifyIcon1";
			this.notifyIcon1.Visible = true;
			// 
			// bugform
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(516, 454);
			this.Controls.Add(this.version);
			this.Controls.Add(this.script);
			this.Controls.Add(this.label6);
			this.Controls.Add(this.mailview);
			this.Controls.Add(this.config);
			this.Controls.Add(this.label5);
			this.Controls.Add(this.profile);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.pbattach);
			this.Controls.Add(this.attach);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.btnmail);
			this.Controls.Add(this.btnexit);
			this.Controls.Add(this.loginc);
			this.Controls.Add(this.from);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.subject);
			this.Controls.Add(this.label1);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.Name = "bugform";
			this.Text = "Bug Report";
			((System.ComponentModel.ISupportInitialize)(this.pbattach)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		private void pbattach_Click(object sender, System.EventArgs e)
		{
			if (ofdattach.ShowDialog() == DialogResult.OK)
			{
				// Each pick is appended after ", ", so several files can be attached.
				if (attach.Text == "")
					attach.Text = ofdattach.FileName;
				else
					attach.Text += ", " + ofdattach.FileName;
			}
		}

		/// <summary>
		/// Clears the shared BestFtp.ldbform reference, then closes the dialog.
		/// </summary>
		private void btnexit_Click(object sender, System.EventArgs e)
		{
			BestFtp.ldbform = null;
			this.Close();
		}

		private void btnmail_Click(object sender, System.EventArgs e)
		{
			if (from.Text == "" || !Regex.IsMatch(from.Text, @"(\w+)@(\w+)\.(\w+)"))
			{
				MessageBox.Show("Invalid from mail address !", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}

			if (subject.Text == "")
			{
				MessageBox.Show("Please specify subject !", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}

			string fname,f;

			f = fname = BestFtp.tempdir+"\\bugnum";

			string nums = "";
					
			// bugnum holds the number of the next report folder. With no file, bug0 is used and 2
			// is stored. The next report then uses bug2 and stores 3.
			if (File.Exists(f))
			{
				StreamReader sr = new StreamReader(f);
				nums = sr.ReadLine().Trim();

				f = BestFtp.tempdir+"\\bug" + nums;
				sr.Dispose();
			}
			else
				f = BestFtp.tempdir+"\\bug0";

			StreamWriter sw = new StreamWriter(fname);
			sw.WriteLine(nums == "" ? "2" : (Convert.ToInt16(nums) + 1).ToString());
			sw.Dispose();

			SmtpClient client = null;
			MailMessage msg = null;

			// The counter is already advanced at this point, so a failed send still uses up its
			// number.
			try
			{
				// File.Copy does not overwrite, so any folder left over with the same number is
				// removed first.
				if (Directory.Exists(f)) BestFtp.fgti.rmtree(f);
				System.IO.Directory.CreateDirectory(f);

				msg = new MailMessage(new MailAddress(from.Text), new MailAddress("bugreport@support.example"));
				msg.Subject = subject.Text + " on Version " + version.Text;

				if (attach.Text != "")
				{
					// Splitting on commas and trimming undoes the ", " separator that
					// pbattach_Click puts between picks.
					string[] files = attach.Text.Split(',').Select(n => n.Trim()).ToArray();
					for (int i = 0; i < files.Count(); i++) 
					{
						// Only the file name is kept, so two picks with the same name collide in
						// the folder and the second File.Copy throws into the catch.
						string fn = f + "\\" + Path.GetFileName(files[i]);
						System.IO.File.Copy(files[i], fn);
						msg.Attachments.Add(new Attachment(fn));
					}
				}

				if (loginc.Checked)
				{
					// The current log is always stored under the fixed name "log" in the report
					// folder.
					System.IO.File.Copy(configs.logpath+"\\current log", f+"\\log");
					msg.Attachments.Add(new Attachment(f+"\\log"));
				}

				if (config.Text != "")
				{
					// The "config." prefix keeps this copy from clashing with a profile or script
					// of the same name in the shared folder.
					System.IO.File.Copy(configs.configpath+"\\"+config.Text, f+"\\config."+config.Text);

					if (MessageBox.Show("Erase User, Password information in config file ?","Question",MessageBoxButtons.YesNo,MessageBoxIcon.Question) == DialogResult.Yes)
					{
						// The whole file is read. The fourth and fifth lines, user and password, are
						// overwritten with spaces, and the byte count stays the same so the other
						// lines keep their positions.
						byte[] fb = new byte[new FileInfo(f+"\\config."+config.Text).Length];
						FileStream fs = new FileStream(f+"\\config."+config.Text, FileMode.Open, FileAccess.ReadWrite);
						int nread = fs.Read(fb, 0, fb.Length);
						// ASCII decoding turns each byte into exactly one char, so an index in ss
						// is also a byte index in fb.
						string ss = System.Text.Encoding.ASCII.GetString(fb, 0, nread);

						// After three searches p is the index of the third newline, so the fourth
						// line begins at p+1.
						int p = ss.IndexOf('\n');
						p = ss.IndexOf('\n',p+1);
						p = ss.IndexOf('\n',p+1);
	
						int i;
						// Worked example: for "h\np\nd\nbob\nsecret\n", p is 5. Bytes 6 to 8
						// ("bob") become spaces and i stops at the newline at 9. The next loop
						// starts at 10 and blanks "secret" (10 to 15). A '\r' before a newline is
						// blanked as well.
						for (i = p+1; i < nread && ss[i] != '\n'; i++) fb[i] = 32;
						for (i++; i < nread && ss[i] != '\n'; i++) fb[i] = 32;

						// SetLength(0) also moves the position to 0, so the write starts at the
						// beginning of the file.
						fs.SetLength(0);
						fs.Write(fb, 0, nread);
						fs.Close();
					}

					// The copy is attached after any blanking, so the mail carries the edited
					// bytes.
					msg.Attachments.Add(new Attachment(f+"\\config."+config.Text));
				}				

				if (profile.Text != "")
				{
					System.IO.File.Copy(configs.profpath+"\\"+profile.Text, f+"\\profile."+profile.Text);
					msg.Attachments.Add(new Attachment(f+"\\profile."+profile.Text));
				}

				if (script.Text != "")
				{
					System.IO.File.Copy(configs.scpath+"\\"+script.Text, f+"\\script."+script.Text);
					msg.Attachments.Add(new Attachment(f+"\\script."+script.Text));
				}

				msg.Body = mailview.Text;
				// Only the host is given, so SmtpClient uses its default port.
				client = new SmtpClient(BestFtp.smtpsvr);

				// With no SMTP user set, the Windows default credentials are sent.
				if (BestFtp.smtpuser != "")
				{
					NetworkCredential cred = new NetworkCredential(BestFtp.smtpuser, BestFtp.smtppword);
					client.UseDefaultCredentials = false;
					client.Credentials = cred;
				}
				else
					client.Credentials = CredentialCache.DefaultNetworkCredentials;

				// Send runs on the UI thread and blocks it until it finishes. On success no
				// message appears and the dialog stays open.
				client.Send(msg);
			}
			catch (Exception ex)
			{
				// Any failure from folder setup through Send is reported here, and the dialog
				// stays open.
				MessageBox.Show(ex.Message+"\r\nSend bug report failed !");
			}
			finally
			{
				// The attachments are disposed on their own too, so their files are let go on Mono.
				if (msg != null) { msg.Attachments.Dispose(); msg.Dispose(); }
				if (client != null) client.Dispose();
			}


		}
	}
}
