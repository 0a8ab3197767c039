using System;
using System.Windows.Forms;
using System.DirectoryServices;
using System.Net.NetworkInformation;
using System.ComponentModel;


namespace SyncMaster
{
    public partial class schedform : Form
    {

        #region Variable Declaration
        public ListViewSched schedview;
        private Label btnadd;
        private Label btnrefresh;
        private Label btnsave;
        private Label btnclose;
        public Label save;
        private BestFtp bftpform;
        /// <summary>
        /// Header line of the schedule file. It is static, so the value read by one form is reused
        /// on the next save unless a later read replaces it.
        /// </summary>
        public static string version;
        #endregion

          #region Designer generated code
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(schedform));
            this.btnadd = new System.Windows.Forms.Label();
            this.btnrefresh = new System.Windows.Forms.Label();
            this.btnsave = new System.Windows.Forms.Label();
            this.btnclose = new System.Windows.Forms.Label();
            this.save = new System.Windows.Forms.Label();
            this.schedview = new SyncMaster.ListViewSched();
            this.SuspendLayout();
            // 
            // btnadd
            // 
            this.btnadd.Image = global::SyncMaster.Properties.Resources.btnadd;
            this.btnadd.Location = new System.Drawing.Point(102, 298);
            this.btnadd.Name = "btnadd";
            this.btnadd.Size = new System.Drawing.Size(83, 39);
            this.btnadd.TabIndex = 5;
            this.btnadd.Click += new System.EventHandler(this.btnadd_Click);
            // 
            // btnrefresh
            // 
            this.btnrefresh.Image = global::SyncMaster.Properties.Resources.btnclear;
            this.btnrefresh.Location = new System.Drawing.Point(191, 297);
            this.btnrefresh.Name = "btnrefresh";
            this.btnrefresh.Size = new System.Drawing.Size(83, 39);
            this.btnrefresh.TabIndex = 6;
            this.btnrefresh.Click += new System.EventHandler(this.btnrefresh_Click);
            // 
            // btnsave
            // 
            this.btnsave.Image = global::SyncMaster.Properties.Resources.btnsave;
            this.btnsave.Location = new System.Drawing.Point(280, 297);
            this.btnsave.Name = "btnsave";
            this.btnsave.Size = new System.Drawing.Size(83, 39);
            this.btnsave.TabIndex = 7;
            this.btnsave.Click += new System.EventHandler(this.btnsave_Click);
            // 
            // btnclose
            // 
            this.btnclose.Image = global::SyncMaster.Properties.Resources.btnclose;
            this.btnclose.Location = new System.Drawing.Point(369, 297);
            this.btnclose.Name = "btnclose";
            this.btnclose.Size = new System.Drawing.Size(83, 39);
            this.btnclose.TabIndex = 8;
            this.btnclose.Click += new System.EventHandler(this.btnclose_Click);
            // 
            // save
            // 
            this.save.AutoSize = true;
            this.save.Font = new System.Drawing.Font("PMingLiU", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(136)));
            this.save.Location = new System.Drawing.Point(468, 310);
            this.save.Name = "save";
            this.save.Size = new System.Drawing.Size(38, 12);
            this.save.TabIndex = 9;
            this.save.Text = "Saved";
            // 
            // schedview
            // 
            this.schedview.CheckBoxes = true;
            this.schedview.FullRowSelect = true;
            this.schedview.GridLines = true;
            this.schedview.Location = new System.Drawing.Point(30, 11);
            this.schedview.Name = "schedview";
            this.schedview.Size = new System.Drawing.Size(481, 283);
            this.schedview.TabIndex = 0;
            this.schedview.UseCompatibleStateImageBehavior = false;
            this.schedview.View = System.Windows.Forms.View.Details;
            // 
            // schedform
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(537, 345);
            this.Controls.Add(this.save);
            this.Controls.Add(this.btnclose);
            this.Controls.Add(this.btnsave);
            this.Controls.Add(this.btnrefresh);
            this.Controls.Add(this.btnadd);
            this.Controls.Add(this.schedview);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.Name = "schedform";
            this.Text = "Schedule Profile";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.schedform_FormClosed);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private IContainer components=null;

        #endregion
        }

}
