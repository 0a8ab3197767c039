/*
 * Lets a user type raw FTP commands into a combo box and send them through one FtpSession, logging
 * each command and the server's reply as two-column rows in a list view. Saving writes the second
 * column of the chosen rows, one per line, to a file under configs.scpath. Choosing a name in the
 * script combo reloads that file into the view, asks the session to run it, and reports the result
 * in the status label. The constructor registers the form in BestFtp.fform and lists the files in
 * the script folder; closing sends QUIT on an open command socket and clears that registration.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Security.Cryptography;
using System.Management;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Net.Sockets;
using ICSharpCode.SharpZipLib.Zip;
using System.DirectoryServices;

namespace SyncMaster
{
    public class FtpForm : Form
    {
        private System.Windows.Forms.ComboBox ftpcommand;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ListView ftpview;
        private System.Windows.Forms.Label btnclose;
        private System.Windows.Forms.Label btnsave;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.ColumnHeader columnHeader1;
        private System.Windows.Forms.ColumnHeader columnHeader2;
        private System.Windows.Forms.ComboBox scname;
        private System.Windows.Forms.Label btnclear;
        private System.Windows.Forms.Label status;
        private System.Windows.Forms.Label btndelete;
        private System.Windows.Forms.Label save;

        public FtpForm()
        {
            InitializeComponent();
            // Shared slot for this instance; btnclose_Click sets it back to null.
            BestFtp.fform = this;
            // Hides the title-bar buttons, leaving btnclose_Click as the visible way to close,
            // which also sends QUIT and clears BestFtp.fform.
            ControlBox = false;
            // Only bare file names are listed; every later file operation rebuilds the full path
            // by joining configs.scpath and the name with a backslash.
            foreach (string s in System.IO.Directory.GetFiles(configs.scpath))
                scname.Items.Add(Path.GetFileName(s));
            status.Text = "";
        }
        private IContainer components = null;
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FtpForm));
            this.ftpcommand = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.ftpview = new System.Windows.Forms.ListView();
            this.columnHeader1 = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
            this.columnHeader2 = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
            this.label4 = new System.Windows.Forms.Label();
            this.btnsave = new System.Windows.Forms.Label();
            this.btnclose = new System.Windows.Forms.Label();
            this.scname = new System.Windows.Forms.ComboBox();
            this.btnclear = new System.Windows.Forms.Label();
            this.status = new System.Windows.Forms.Label();
            this.btndelete = new System.Windows.Forms.Label();
            this.save = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // ftpcommand
            // 
            this.ftpcommand.FormattingEnabled = true;
            this.ftpcommand.Location = new System.Drawing.Point(130, 39);
            this.ftpcommand.Name = "ftpcommand";
            this.ftpcommand.Size = new System.Drawing.Size(248, 20);
            this.ftpcommand.TabIndex = 0;
            this.ftpcommand.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.ftpcommand_KeyPress);
            this.ftpcommand.TextChanged += new System.EventHandler(this.ftpcommand_TextChanged);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(37, 42);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(87, 13);
            this.label1.TabIndex = 1;
            this.label1.Text = "Ftp Command:";
            // 
            // ftpview
            // 
            this.ftpview.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1,
            this.columnHeader2});
            this.ftpview.FullRowSelect = true;
            this.ftpview.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this.ftpview.Location = new System.Drawing.Point(40, 75);
            this.ftpview.Name = "ftpview";
            this.ftpview.Size = new System.Drawing.Size(489, 242);
            this.ftpview.TabIndex = 2;
            this.ftpview.UseCompatibleStateImageBehavior = false;
            this.ftpview.View = System.Windows.Forms.View.Details;
            this.ftpview.SizeChanged += new System.EventHandler(this.ftpview_SizeChanged);
            this.ftpview.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.ftpview_KeyPress);
            // 
            // columnHeader2
            // 
            this.columnHeader2.Width = 600;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label4.Location = new System.Drawing.Point(37, 10);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(80, 13);
            this.label4.TabIndex = 36;
            this.label4.Text = "Script Name:";
            // 
            // btnsave
            // 
            this.btnsave.Image = global::SyncMaster.Properties.Resources.btnsave;
            this.btnsave.Location = new System.Drawing.Point(214, 332);
            this.btnsave.Name = "btnsave";
            this.btnsave.Size = new System.Drawing.Size(70, 39);
            this.btnsave.TabIndex = 34;
            this.btnsave.Click += new System.EventHandler(this.btnsave_Click);
            // 
            // btnclose
            // 
            this.btnclose.Image = global::SyncMaster.Properties.Resources.btnclose;
            this.btnclose.Location = new System.Drawing.Point(366, 332);
            this.btnclose.Name = "btnclose";
            this.btnclose.Size = new System.Drawing.Size(70, 39);
            this.btnclose.TabIndex = 32;
            this.btnclose.Click += new System.EventHandler(this.btnclose_Click);
            // 
            // scname
            // 
            this.scname.FormattingEnabled = true;
            this.scname.Location = new System.Drawing.Point(130, 8);
            this.scname.Name = "scname";
            this.scname.Size = new System.Drawing.Size(118, 20);
            this.scname.TabIndex = 37;
            this.scname.SelectedIndexChanged += new System.EventHandler(this.scname_SelectedIndexChanged);
            this.scname.TextChanged += new System.EventHandler(this.scname_TextChanged);
            // 
            // btnclear
            // 
            this.btnclear.Image = global::SyncMaster.Properties.Resources.btnclear;
            this.btnclear.Location = new System.Drawing.Point(290, 332);
            this.btnclear.Name = "btnclear";
            this.btnclear.Size = new System.Drawing.Size(70, 39);
            this.btnclear.TabIndex = 38;
            this.btnclear.Click += new System.EventHandler(this.btnclear_Click);
            // 
            // status
            // 
            this.status.AutoSize = true;
            this.status.Font = new System.Drawing.Font("PMingLiU", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(136)));
            this.status.Location = new System.Drawing.Point(439, 28);
            this.status.Name = "status";
            this.status.Size = new System.Drawing.Size(0, 12);
            this.status.TabIndex = 39;
            // 
            // btndelete
            // 
            this.btndelete.Image = global::SyncMaster.Properties.Resources.btndelete;
            this.btndelete.Location = new System.Drawing.Point(138, 332);
            this.btndelete.Name = "btndelete";
            this.btndelete.Size = new System.Drawing.Size(70, 39);
            this.btndelete.TabIndex = 40;
            this.btndelete.Click += new System.EventHandler(this.btndelete_Click);
            // 
            // save
            // 
            this.save.AutoSize = true;
            this.save.Font = new System.Drawing.Font("PMingLiU", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(136)));
            this.save.Location = new System.Drawing.Point(471, 341);
            this.save.Name = "save";
            this.save.Size = new System.Drawing.Size(38, 12);
            this.save.TabIndex = 81;
            this.save.Text = "Saved";
            this.save.Visible = false;
            // 
            // FtpForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(575, 385);
            this.Controls.Add(this.save);
            this.Controls.Add(this.btndelete);
            this.Controls.Add(this.status);
            this.Controls.Add(this.btnclear);
            this.Controls.Add(this.scname);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.btnsave);
            this.Controls.Add(this.btnclose);
            this.Controls.Add(this.ftpview);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.ftpcommand);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.Name = "FtpForm";
            this.Text = "Raw Ftp Command / Script Builder";
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        /// <summary>
        /// One session serves every command typed here; its cmdsocket stays null until an open
        /// connects, and is set back to null before a reconnect.
        /// </summary>
        FtpSession rawftp = new FtpSession();
        /// <summary>
        /// Created anew on each save and closed once the rows are written.
        /// </summary>
        StreamWriter scsw = null;
        string script;
        private void btnclose_Click(object sender, EventArgs e)
        {
            if (rawftp.cmdsocket != null)
                rawftp.sendcmd(rawftp, "QUIT");
            BestFtp.fform = null;
            this.Close();
        }
        private void btnsave_Click(object sender, EventArgs e)
        {
            script = scname.Text;
            if (script == "")
            {
                MessageBox.Show("Please specify script name !");
                return;
            }
            // The overwrite prompt defaults to No, so pressing Enter keeps the existing file.
            if (System.IO.File.Exists(configs.scpath + "\\" + script) && MessageBox.Show(script + " exist ! Overwite ?", "Question", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.No)
                return;
            if (ftpview.Items.Count == 0)
            {
                MessageBox.Show("Please select ftp command/response set first !", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            try
            {
                scsw = new StreamWriter(configs.scpath + "\\" + script);
            }
            catch(Exception ex)
            {
                MessageBox.Show(ex.Message);
                return;
            }
            // Disabled while writing and enabled again together with the Saved label.
            btnsave.Enabled = false;
            ListViewItem li;
            int n = ftpview.SelectedItems.Count;
            for (int i = 0; i < ftpview.Items.Count; i++)
            {
                li = ftpview.Items[i];
                // With no selection, every row's second column is written, empty ones included.
                // With a selection, only selected rows with non-empty text are written. For
                // example, if rows read "Connecting host", "USER a" and the reply, and only "USER
                // a" is selected, the file gets that single line.
                if (n == 0 || (li.Selected && li.SubItems[1].Text != ""))
                {
                    scsw.WriteLine(li.SubItems[1].Text);
                }
            }
            scsw.Close();
            save.Visible = btnsave.Enabled = true;
            // A newly saved name becomes selectable without reopening the form.
            if(!scname.Items.Contains(script))
                scname.Items.Add(script);
        }
        private void ftpcommand_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Acts only on Enter; other keys just edit the text.
            if (e.KeyChar != '\r') return;
            bool ispass = false;
            ListViewItem li;
            // Only the command word is lowercased below; the arguments keep their case. Runs of
            // spaces collapse to one and leading spaces drop: "  OPEN  Host" becomes "OPEN Host". A
            // single trailing space survives, so Split yields an extra empty element.
            string line = ftpcommand.Text;
            if (line == "") return;
            string fcmd = "";
            for (int i = 0; i < line.Length; i++)
            {
                if (line[i] == ' ')
                {
                    if (fcmd.Length > 0 && fcmd[fcmd.Length-1] != ' ')
                        fcmd += ' ';
                }
                else fcmd += line[i];
            }
            string[] words = fcmd.Split(' ');
            // Lowercasing lets "OPEN" and "Open" reach the same case label.
            words[0] = words[0].ToLower();
            bool error = false;
            switch (words[0])
            {
                // open and recv share a tail that reads a reply straight from cmdsocket with
                // getrmsg instead of sending anything.
                case "open":
                case "recv":
                    if (words[0] == "open")
                    {
                        // Any live connection is closed with QUIT and dropped before the new one.
                        if (rawftp.cmdsocket != null)
                        {
                            rawftp.sendcmd(rawftp, "QUIT");
                            rawftp.cmdsocket = null;
                        }
                        // A bare "open" jumps to the error message in default, after the old
                        // socket has already been dropped.
                        if (words.Count() < 2)
                        {
                            error = true;
                            goto default;
                        }
                        else
                        {
                            // Port 21 is used only when no port is set, so an earlier "port"
                            // command takes effect here.
                            if (rawftp.serverInfo.getport() == null)
                                rawftp.serverInfo.setport("21");
                            rawftp.serverInfo.ftpaddr = words[1];
                            li = ftpview.Items.Add("");
                            li.SubItems.Add("Connecting " + words[1]);
                            rawftp.ftpconnect(rawftp);
                        }
                    }
                    else
                    {
                        // recv logs a marker row and then reads the next pending reply.
                        li = ftpview.Items.Add("");
                        li.SubItems.Add("recv");
                    }
                    li = ftpview.Items.Add("Response:");
                    li.SubItems.Add(rawftp.getrmsg(rawftp.cmdsocket));
                    li.BackColor = Color.AliceBlue;
                    // The normalized line, not the raw text, goes into the history, and only once.
                    if (!ftpcommand.Items.Contains(fcmd))
                        ftpcommand.Items.Add(fcmd);
                    ftpcommand.Text = "";
                    break;
                case "pass":
                    // ispass routes the password through the encrypting path in the default
                    // branch.
                    ispass = true;
                    if (words.Count() < 2) error = true;
                    goto default;
                // port is never sent to the server; it only stores the port a later open will use
                // and is logged without a Response row.
                case "port":
                    if (words.Count() < 2) error = true;
                    else
                    {
                        try
                        {
                            // The conversion only validates: non-numeric text or values outside
                            // the port range set the error flag, and the port is stored unchanged
                            // as text.
                            Convert.ToUInt16(words[1]);
                            rawftp.serverInfo.setport(words[1]);
                        }
                        catch
                        {
                            error = true;
                        }
                    }
                    if (error) goto default;
                    li = ftpview.Items.Add("");
                    li.SubItems.Add(fcmd);
                    if (!ftpcommand.Items.Contains(fcmd))
                        ftpcommand.Items.Add(fcmd);
                    ftpcommand.Text = "";
                    break;
                // Any other command word lands here and is sent as typed; pass, and an open or
                // port that failed, arrive by goto with their flags set.
                default:
                    if (error)
                    {
                        MessageBox.Show("Invalid ftp command : " + fcmd + " !", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return;
                    }
                    li = ftpview.Items.Add("Command:");
                    if (ispass)
                    {
                        // The plain password goes to the server; then the text after the five
                        // characters "pass " is replaced by BestFtp.bform.encrypt output. So "pass
                        // abc" is logged, kept in history and saved in scripts only in encrypted
                        // form.
                        rawftp.sendcmd(rawftp, fcmd, true);
                        fcmd = "pass " + BestFtp.bform.encrypt(fcmd.Substring(5));
                    }
                    else
                        rawftp.sendcmd(rawftp, fcmd);
                    li.SubItems.Add(fcmd);
                    li = ftpview.Items.Add("Response:");
                    // Shows the reply the session stored in ftpmsg after sendcmd.
                    li.SubItems.Add(rawftp.ftpmsg);
                    li.BackColor = Color.AliceBlue;
                    if (!ftpcommand.Items.Contains(fcmd))
                        ftpcommand.Items.Add(fcmd);
                    ftpcommand.Text = "";
                    break;
            }
        }
        private void ftpview_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Character 1 is Ctrl+A. It toggles the rows: if any row is selected, all rows are
            // deselected; otherwise all are selected.
            if (e.KeyChar != 1) return;
            bool check;
            if (ftpview.SelectedItems.Count > 0)
                check = false;
            else
                check = true;
            if (e.KeyChar == 1)
            {
                for (int i = 0; i < ftpview.Items.Count; i++)
                    ftpview.Items[i].Selected = check;
            }
        }
        private void scname_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Choosing a script first clears the log.
            ftpview.Items.Clear();
            status.Text = "";
            if (System.IO.File.Exists(configs.scpath + "\\" + scname.Text))
            {
                StreamReader sr = new StreamReader(configs.scpath + "\\" + scname.Text);
                // CRLF becomes LF before splitting so no line keeps a trailing carriage return;
                // blank lines are skipped below.
                string content = sr.ReadToEnd().Replace("\r\n", "\n");
                string[] str = content.Split('\n');
                ListViewItem li;
                for (int i = 0; i < str.Count(); i++)
                {
                    if (str[i] == "")
                        continue;
                    li = ftpview.Items.Add("");
                    li.SubItems.Add(str[i]);
                }
                // Row colouring is applied only when there are at least two rows.
                if (ftpview.Items.Count > 1) BestFtp.bform.addcolors(ftpview);
                sr.Close();
            }
            // runscript is called whether or not the file was found, and its boolean result sets
            // the status text.
            if (rawftp.runscript(rawftp, scname.Text))
                status.Text = "Successful";
            else
                status.Text = "Failed";
        }
        private void btnclear_Click(object sender, EventArgs e)
        {
            // Only the view is cleared; the script file on disk is untouched.
            ftpview.Items.Clear();
        }
        private void btndelete_Click(object sender, EventArgs e)
        {
            // Uses the typed name, which may differ from the selected list entry.
            string scfile = configs.scpath + "\\" + scname.Text;
            if (!System.IO.File.Exists(scfile))
                return;
            // Defaults to No, so Enter cancels the delete.
            if (MessageBox.Show("Do you really want to delete" + scname.Text + " script file?", "Question", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.No)
            {
                return;
            }
            try
            {
                System.IO.File.Delete(scfile);
            }
            catch(Exception ex)
            {
                MessageBox.Show(ex.Message);
                return;
            }
            // The name leaves the list only after the delete succeeded.
            scname.Items.Remove(scname.Text);
        }
        private void scname_TextChanged(object sender, EventArgs e)
        {
            // Any edit to the name means the shown Saved mark no longer applies.
            save.Visible = false;
        }
        private void ftpcommand_TextChanged(object sender, EventArgs e)
        {
            save.Visible = false;
        }
        private void ftpview_SizeChanged(object sender, EventArgs e)
        {
            save.Visible = false;
        }
   }
}
