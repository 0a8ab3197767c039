namespace SyncMaster
{
	partial class schedstatform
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(schedstatform));
			this.schstatview = new System.Windows.Forms.ListView();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader4 = new System.Windows.Forms.ColumnHeader();
			this.label1 = new System.Windows.Forms.Label();
			this.lblprofname = new System.Windows.Forms.Label();
			this.lblcurtime = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.btnclose = new System.Windows.Forms.Label();
			this.btnrefresh = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// schstatview
			// 
			this.schstatview.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
			this.columnHeader1,
			this.columnHeader2,
			this.columnHeader3,
			this.columnHeader4});
			resources.ApplyResources(this.schstatview, "schstatview");
			this.schstatview.MultiSelect = false;
			this.schstatview.Name = "schstatview";
			this.schstatview.UseCompatibleStateImageBehavior = false;
			this.schstatview.View = System.Windows.Forms.View.Details;
			// 
			// columnHeader1
			// 
			resources.ApplyResources(this.columnHeader1, "columnHeader1");
			// 
			// columnHeader2
			// 
			resources.ApplyResources(this.columnHeader2, "columnHeader2");
			// 
			// columnHeader3
			// 
			resources.ApplyResources(this.columnHeader3, "columnHeader3");
			// 
			// columnHeader4
			// 
			resources.ApplyResources(this.columnHeader4, "columnHeader4");
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// lblprofname
			// 
			resources.ApplyResources(this.lblprofname, "lblprofname");
			this.lblprofname.Name = "lblprofname";
			// 
			// lblcurtime
			// 
			resources.ApplyResources(this.lblcurtime, "lblcurtime");
			this.lblcurtime.Name = "lblcurtime";
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// btnclose
			// 
			this.btnclose.Image = global::SyncMaster.Properties.Resources.btnclose;
			resources.ApplyResources(this.btnclose, "btnclose");
			this.btnclose.Name = "btnclose";
			this.btnclose.Click += new System.EventHandler(this.btnclose_Click);
			// 
			// btnrefresh
			// 
			this.btnrefresh.Image = global::SyncMaster.Properties.Resources.btnrefresh;
			resources.ApplyResources(this.btnrefresh, "btnrefresh");
			this.btnrefresh.Name = "btnrefresh";
			this.btnrefresh.Click += new System.EventHandler(this.btnrefresh_Click);
			// 
			// schedstatform
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.btnclose);
			this.Controls.Add(this.btnrefresh);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.lblcurtime);
			this.Controls.Add(this.lblprofname);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.schstatview);
			this.MaximizeBox = false;
			this.Name = "schedstatform";
			this.Load += new System.EventHandler(this.schedstatform_Load);
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.schedstatform_FormClosing);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		private System.Windows.Forms.ColumnHeader columnHeader1;
		private System.Windows.Forms.ColumnHeader columnHeader2;
		private System.Windows.Forms.ColumnHeader columnHeader3;
		private System.Windows.Forms.ColumnHeader columnHeader4;
		private System.Windows.Forms.Label label1;
		public System.Windows.Forms.Label lblcurtime;
		private System.Windows.Forms.Label label2;
		public System.Windows.Forms.Label lblprofname;
		public System.Windows.Forms.ListView schstatview;
		private System.Windows.Forms.Label btnrefresh;
		private System.Windows.Forms.Label btnclose;
	}
}
