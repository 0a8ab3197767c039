/*
 * Shows the scheduled profile runs stored in the tab-separated "sched" file under
 * configs.progpath, lets the user add or edit rows, and rewrites that file on save. The
 * constructor fills the list's combo choices, then dsp_sched loads the saved rows. Saving writes
 * the version line first and then one line per row that passes its checks, and calls
 * BestFtp.bgti.schedinit so the new schedule is picked up. Refresh clears the list and reloads it
 * from the file, and closing clears BestFtp.sform.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.DirectoryServices;
using System.IO;
using System.Net.NetworkInformation;
using System.Management;

namespace SyncMaster
{
      public partial class schedform : Form
    {

      #region Initialization

        public schedform( BestFtp bform)
        {
            InitializeComponent();
            bftpform = bform;
       
            // Each top-level file in configs.profpath becomes a profile choice, after the built-in
            // "System Cleanup"; save accepts only these names.
            DirectoryInfo dinfo = new DirectoryInfo(configs.profpath);
            FileInfo[] finfo=dinfo.GetFiles();
            schedview.pname.Items.Add("System Cleanup");
            foreach (FileInfo fi in finfo)
                schedview.pname.Items.Add(fi.Name);
            schedview.frequencyCombo.Items.Add("Monthly");
            schedview.frequencyCombo.Items.Add("Every nnn days");
            schedview.frequencyCombo.Items.Add("Every hh:mm");
            schedview.ppause.Items.Add("No");
            schedview.ppause.Items.Add("Yes");
            save.Visible = false;
            // Rows are loaded only after the combos are filled.
            dsp_sched();
            WindowState = FormWindowState.Normal;

        }
        #endregion

        #region Display Profile Schedule

        /// <summary>
        /// The first line of the file goes into the static version field, and each later line is
        /// split on tabs into profile, time, frequency and pause. The first column of each row is
        /// left empty for the checkbox, so the four fields land in subitems 1 to 4, which are the
        /// indices save reads.
        /// </summary>
        private void dsp_sched()
        {
            string cpath = configs.progpath + @"\sched";
            if (File.Exists(cpath))
            {
                FileStream fs = File.Open(cpath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                StreamReader sr = new StreamReader(fs);
                version = sr.ReadLine();
                while (!sr.EndOfStream)
                {
                    string[] str = sr.ReadLine().Split('\t');
                    ListViewItem lvi = schedview.Items.Add("");
                    lvi.SubItems.Add(str[0]);
                    lvi.SubItems.Add(str[1]);
                    lvi.SubItems.Add(str[2]);
                    lvi.SubItems.Add(str[3]);
                } 
                sr.Close();
            }
            }
        #endregion

        #region Button Clicks
        /// <summary>
        /// FileMode.Create truncates the file, so it holds only the rows written in this pass. A
        /// row that fails a check is reported and left out of the file but stays in the list.
        /// </summary>
        private void btnsave_Click(object sender, EventArgs e)
        {

            btnsave.Enabled = false;
            string cpath = configs.progpath + @"\sched";
            FileStream fs= File.Open(cpath,FileMode.Create,FileAccess.Write, FileShare.ReadWrite);
            StreamWriter sw = new StreamWriter(fs);
            // If no file was read, the version comes from BestFtp.version.
            if (version == "" || version == null) version = BestFtp.version;
            sw.WriteLine(version);
            for(int i=0;i<schedview.Items.Count;i++){
                // j is the one-based row number shown in the messages.
                int j = i + 1;
                ListViewItem lvi = schedview.Items[i];
                // Checked rows are deleted rather than saved. The i-- is needed because removing a
                // row shifts the next one into index i.
                if (lvi.Checked)
                {
                    lvi.Remove();
                    i--;
                    continue;
                }
                string pname = lvi.SubItems[1].Text;
                if (pname == "")
                {
                    lvi.Selected = true;
                    MessageBox.Show("Column " + j + " missing profile name field!", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    continue;
                }
                // "System Cleanup" needs no profile file.
                if (pname != "System Cleanup" && !File.Exists(configs.profpath + @"\" + pname))
                {
                    MessageBox.Show("Column " +  j + " " +  pname +" does not exist!", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    continue;
                }
                string time = lvi.SubItems[2].Text;
                bool err;
                try
                {
                    err = false;
                    // Any text DateTime.Parse accepts passes. The parsed value is discarded and
                    // the text is saved as typed.
                    DateTime.Parse(time);
                }
                catch { err = true; }
                if (err)
                {
                    lvi.Selected = true;
                    MessageBox.Show("Column " + j + " " + pname + " contains invalid time!", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    continue;
                }
                string freq = lvi.SubItems[3].Text;
                if (freq != "Monthly")
                {
                        // Skips the six characters of "Every ". For example, "Every 30 days"
                        // becomes "30 days" and then "30", while "Every 02:30" keeps "02:30". A
                        // number with no word after it, as in "Every 30", leaves nothing, which is
                        // invalid.
                        string frq = freq.Substring(6);
                        // A colon marks the hh:mm form. Otherwise the word after the last space is
                        // cut off, leaving only the number.
                        bool hasdp = frq.Contains(":");
                        if (!hasdp)
                            frq = frq.Substring(0, Math.Max(frq.LastIndexOf(" "), 0));
                        int k = 0;
                        // The scan stops at the first non-digit, except index 2 in the hh:mm form.
                        // For example, "02:30" passes, but "2:30" stops at k=1, which is less than
                        // its length of 4, so it is rejected.
                        for (; k < frq.Length; k++)
                        {
                            char c = frq[k];
                            if (c >= '0' && c <= '9') continue;
                            if (hasdp && k == 2) continue;
                            break;
                        }
                        if (k < frq.Length || frq == "")
                        {
                            lvi.Selected = true;
                            MessageBox.Show("Column " + j + " " + pname + " has invalid frequency field!", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            continue;
                        }
                 }
                string pause = lvi.SubItems[4].Text;
                sw.WriteLine(pname+ "\t" +time+"\t"+freq+"\t"+pause);

            }
            sw.Close();
            // schedinit runs after the file is closed, so it reads the rewritten schedule.
            BestFtp.bgti.schedinit();
            save.Visible = true;
            btnsave.Enabled = true;


            
        }

        private void btnadd_Click(object sender, EventArgs e)
        {
            btnadd.Enabled = false;
            int ecnt = schedview.Items.Count;
            ListViewItem lvi = new ListViewItem();
            DateTime dt = DateTime.Now;
            save.Visible = false;
            lvi.SubItems.Add("");
            // A new row has no profile name, so save rejects it until one is chosen. Its time is
            // the current minute, its frequency is Monthly and pause is No.
            string time=string.Format("{0:yyyy-MM-dd HH:mm}", dt);
            lvi.SubItems.Add(time);
            lvi.SubItems.Add("Monthly");
            lvi.SubItems.Add("No");
            schedview.Items.Add(lvi);
            btnadd.Enabled = true;
        }
        

           

        private void schedview_SelectedIndexChanged(object sender, EventArgs e)
        {
        }



        /// <summary>
        /// Unsaved edits are lost, because the rows are rebuilt from the file.
        /// </summary>
        private void btnrefresh_Click(object sender, EventArgs e)
        {
            btnrefresh.Enabled = false;
            schedview.Items.Clear();
            BestFtp.bgti.schedinit();
            dsp_sched();
            btnrefresh.Enabled = true;
        }

        private void btnclose_Click(object sender, EventArgs e)
        {
            // FormClosed clears BestFtp.sform as well, which covers closing through the window
            // frame.
            BestFtp.sform = null;
            Close();
        }
        #endregion
    


      
        private void schedform_FormClosed(object sender, FormClosedEventArgs e)
        {
            BestFtp.sform = null;
        }

        
      

    }
}
