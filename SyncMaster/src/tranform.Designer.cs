namespace SyncMaster
{
	partial class tranform
	{
		private System.ComponentModel.IContainer components = null;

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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(tranform));
			this.profname = new System.Windows.Forms.ComboBox();
			this.label1 = new System.Windows.Forms.Label();
			this.tranlist = new System.Windows.Forms.ListView();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.label2 = new System.Windows.Forms.Label();
			this.tranview = new System.Windows.Forms.ListView();
			this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
			this.btndel = new System.Windows.Forms.Label();
			this.ofdbufiles = new System.Windows.Forms.OpenFileDialog();
			this.plxfer = new System.Windows.Forms.Panel();
			this.plbackup = new System.Windows.Forms.Panel();
			this.lbltodir = new System.Windows.Forms.Label();
			this.lblxtype = new System.Windows.Forms.Label();
			this.lblfromdir = new System.Windows.Forms.Label();
			this.cbcompress = new System.Windows.Forms.CheckBox();
			this.label5 = new System.Windows.Forms.Label();
			this.lbltolbl = new System.Windows.Forms.Label();
			this.lblfromlbl = new System.Windows.Forms.Label();
			this.dsbackup = new System.DirectoryServices.DirectorySearcher();
			this.directoryEntry1 = new System.DirectoryServices.DirectoryEntry();
			this.plxfer.SuspendLayout();
			this.plbackup.SuspendLayout();
			this.SuspendLayout();
			// 
			// profname
			// 
			this.profname.FormattingEnabled = true;
			this.profname.Location = new System.Drawing.Point(126, 11);
			this.profname.Name = "profname";
			this.profname.Size = new System.Drawing.Size(137, 20);
			this.profname.Sorted = true;
			this.profname.TabIndex = 0;
			this.profname.SelectedIndexChanged += new System.EventHandler(this.profname_SelectedIndexChanged);
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.label1.Location = new System.Drawing.Point(20, 14);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(87, 13);
			this.label1.TabIndex = 1;
			this.label1.Text = "Profile Name: ";
			// 
			// tranlist
			// 
			this.tranlist.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
			this.columnHeader1});
			this.tranlist.FullRowSelect = true;
			this.tranlist.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
			this.tranlist.Location = new System.Drawing.Point(114, 19);
			this.tranlist.MultiSelect = false;
			this.tranlist.Name = "tranlist";
			this.tranlist.Size = new System.Drawing.Size(156, 90);
			this.tranlist.TabIndex = 2;
			this.tranlist.UseCompatibleStateImageBehavior = false;
			this.tranlist.View = System.Windows.Forms.View.Details;
			this.tranlist.SelectedIndexChanged += new System.EventHandler(this.tranlist_SelectedIndexChanged);
			// 
			// columnHeader1
			// 
			this.columnHeader1.Width = 140;
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.label2.Location = new System.Drawing.Point(5, 19);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(103, 13);
			this.label2.TabIndex = 3;
			this.label2.Text = "Transfer Record:";
			// 
			// tranview
			// 
			this.tranview.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
			this.columnHeader2});
			this.tranview.FullRowSelect = true;
			this.tranview.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
			this.tranview.Location = new System.Drawing.Point(20, 154);
			this.tranview.Name = "tranview";
			this.tranview.Size = new System.Drawing.Size(545, 224);
			this.tranview.TabIndex = 5;
			this.tranview.UseCompatibleStateImageBehavior = false;
			this.tranview.View = System.Windows.Forms.View.Details;
			// 
			// columnHeader2
			// 
			this.columnHeader2.Width = 899;
			// 
			// btndel
			// 
			this.btndel.Image = global::SyncMaster.Properties.Resources.btndelete;
			this.btndel.Location = new System.Drawing.Point(317, 42);
			this.btndel.Name = "btndel";
			this.btndel.Size = new System.Drawing.Size(83, 39);
			this.btndel.TabIndex = 6;
			this.btndel.Click += new System.EventHandler(this.btndel_Click);
			// 
			// plxfer
			// 
			this.plxfer.Controls.Add(this.btndel);
			this.plxfer.Controls.Add(this.tranlist);
			this.plxfer.Controls.Add(this.label2);
			this.plxfer.Location = new System.Drawing.Point(12, 31);
			this.plxfer.Name = "plxfer";
			this.plxfer.Size = new System.Drawing.Size(553, 117);
			this.plxfer.TabIndex = 7;
			this.plxfer.Visible = false;
			// 
			// plbackup
			// 
			this.plbackup.Controls.Add(this.lbltodir);
			this.plbackup.Controls.Add(this.lblxtype);
			this.plbackup.Controls.Add(this.lblfromdir);
			this.plbackup.Controls.Add(this.cbcompress);
			this.plbackup.Controls.Add(this.label5);
			this.plbackup.Controls.Add(this.lbltolbl);
			this.plbackup.Controls.Add(this.lblfromlbl);
			this.plbackup.Location = new System.Drawing.Point(9, 31);
			this.plbackup.Name = "plbackup";
			this.plbackup.Size = new System.Drawing.Size(556, 117);
			this.plbackup.TabIndex = 8;
			// 
			// lbltodir
			// 
			this.lbltodir.AutoSize = true;
			this.lbltodir.Location = new System.Drawing.Point(118, 31);
			this.lbltodir.Name = "lbltodir";
			this.lbltodir.Size = new System.Drawing.Size(0, 12);
			this.lbltodir.TabIndex = 6;
			// 
			// lblxtype
			// 
			this.lblxtype.AutoSize = true;
			this.lblxtype.Location = new System.Drawing.Point(118, 58);
			this.lblxtype.Name = "lblxtype";
			this.lblxtype.Size = new System.Drawing.Size(0, 12);
			this.lblxtype.TabIndex = 5;
			// 
			// lblfromdir
			// 
			this.lblfromdir.AutoSize = true;
			this.lblfromdir.Location = new System.Drawing.Point(118, 8);
			this.lblfromdir.Name = "lblfromdir";
			this.lblfromdir.Size = new System.Drawing.Size(0, 12);
			this.lblfromdir.TabIndex = 4;
			// 
			// cbcompress
			// 
			this.cbcompress.AutoSize = true;
			this.cbcompress.Enabled = false;
			this.cbcompress.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.cbcompress.Location = new System.Drawing.Point(17, 84);
			this.cbcompress.Name = "cbcompress";
			this.cbcompress.Size = new System.Drawing.Size(94, 17);
			this.cbcompress.TabIndex = 3;
			this.cbcompress.Text = "Compressed";
			this.cbcompress.UseVisualStyleBackColor = true;
			// 
			// label5
			// 
			this.label5.AutoSize = true;
			this.label5.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.label5.Location = new System.Drawing.Point(14, 58);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(90, 13);
			this.label5.TabIndex = 2;
			this.label5.Text = "Transfer Type:";
			// 
			// lbltolbl
			// 
			this.lbltolbl.AutoSize = true;
			this.lbltolbl.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lbltolbl.Location = new System.Drawing.Point(14, 31);
			this.lbltolbl.Name = "lbltolbl";
			this.lbltolbl.Size = new System.Drawing.Size(81, 13);
			this.lbltolbl.TabIndex = 1;
			this.lbltolbl.Text = "To Directory:";
			// 
			// lblfromlbl
			// 
			this.lblfromlbl.AutoSize = true;
			this.lblfromlbl.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblfromlbl.Location = new System.Drawing.Point(15, 8);
			this.lblfromlbl.Name = "lblfromlbl";
			this.lblfromlbl.Size = new System.Drawing.Size(93, 13);
			this.lblfromlbl.TabIndex = 0;
			this.lblfromlbl.Text = "From Directory:";
			// 
			// dsbackup
			// 
			this.dsbackup.ClientTimeout = System.TimeSpan.Parse("-00:00:01");
			this.dsbackup.SearchScope = System.DirectoryServices.SearchScope.OneLevel;
			this.dsbackup.ServerPageTimeLimit = System.TimeSpan.Parse("-00:00:01");
			this.dsbackup.ServerTimeLimit = System.TimeSpan.Parse("-00:00:01");
			// 
			// tranform
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(577, 415);
			this.Controls.Add(this.plbackup);
			this.Controls.Add(this.plxfer);
			this.Controls.Add(this.tranview);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.profname);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.Name = "tranform";
			this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.tranform_FormClosed);
			this.plxfer.ResumeLayout(false);
			this.plxfer.PerformLayout();
			this.plbackup.ResumeLayout(false);
			this.plbackup.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		private System.Windows.Forms.ComboBox profname;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.ColumnHeader columnHeader1;
		private System.Windows.Forms.ColumnHeader columnHeader2;
		public System.Windows.Forms.ListView tranview;
		public System.Windows.Forms.ListView tranlist;
		private System.Windows.Forms.Label btndel;
		private System.Windows.Forms.OpenFileDialog ofdbufiles;
		private System.Windows.Forms.Panel plxfer;
		private System.Windows.Forms.Panel plbackup;
		private System.Windows.Forms.Label lbltolbl;
		private System.Windows.Forms.Label lblfromlbl;
		private System.Windows.Forms.CheckBox cbcompress;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Label lbltodir;
		private System.Windows.Forms.Label lblxtype;
		private System.Windows.Forms.Label lblfromdir;
		private System.DirectoryServices.DirectorySearcher dsbackup;
		private System.DirectoryServices.DirectoryEntry directoryEntry1;
	}
}
