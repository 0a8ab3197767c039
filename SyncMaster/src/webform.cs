using System;
using System.IO;
using System.Windows.Forms;

namespace SyncMaster
{
    public class webform : Form
    {
        private WebBrowser wbwow;
        private string info;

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(webform));
            this.wbwow = new System.Windows.Forms.WebBrowser();
            this.SuspendLayout();
            this.wbwow.Dock = System.Windows.Forms.DockStyle.Fill;
            this.wbwow.Location = new System.Drawing.Point(0, 0);
            this.wbwow.MinimumSize = new System.Drawing.Size(20, 20);
            this.wbwow.Name = "wbwow";
            this.wbwow.Size = new System.Drawing.Size(916, 690);
            this.wbwow.TabIndex = 0;
            this.wbwow.DocumentCompleted += new System.Windows.Forms.WebBrowserDocumentCompletedEventHandler(this.wbwow_DocumentCompleted);
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(916, 690);
            this.Controls.Add(this.wbwow);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "webform";
            this.Text = "WOW.vendor.example !";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.webform_FormClosing);
            this.ResumeLayout(false);

        }

        private System.ComponentModel.IContainer components = null;

        public webform()
        {
            InitializeComponent();
            this.info = BestFtp.bform.checkwow('3', null);
            // info is appended to the query string without escaping.
            this.wbwow.Navigate(new Uri("http://wow.vendor.example/purchase.php?info=" + this.info), false);
            string path = BestFtp.exepath + "\\activate";
            // A failure to create or hide the marker file is ignored, and the form still opens.
            try
            {
                // Dispose releases the handle File.Create opens, so SetAttributes is not blocked
                // by it. An existing file is emptied.
                File.Create(path).Dispose();
                File.SetAttributes(path, FileAttributes.Hidden);
            }
            catch
            {
            }
        }

        private void webform_FormClosing(object sender, FormClosingEventArgs e)
        {
            BestFtp.wform = null;
        }

        private void wbwow_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
        }
    }
}
