/*
 * One form serves two modes, chosen by the constructor flag. Backup mode reads a profile file from
 * configs.profpath, shows its directories, transfer type and compression flag, lists its trailing
 * lines, and opens the local target in Explorer. Record mode lists a profile's record files under
 * configs.tspath, shows the chosen one, and deletes the chosen ones. The profile combo drives both
 * modes. On close, the matching static slot on BestFtp, bkform or tform, is cleared.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using System.DirectoryServices;
using System.Net.Mime;

namespace SyncMaster
{
	public partial class tranform : Form
	{
		string tspath;
		string curplname;
		BestFtp bftpform;
		bool backup;

		public tranform(BestFtp bform, bool bu)
		{
			InitializeComponent();
			tspath = configs.tspath;
			// The assignment stores the mode and branches on it at once. The two panels cover the
			// same area, so only one is shown.
			if (backup = bu)
			{
				Text = "View and Restore Backup";
				plbackup.Visible = true;
				plxfer.Visible = false;
			}
			else
			{
				Text = "View Profile Transfer Record";
				plbackup.Visible = false;
				plxfer.Visible = true;
			}
			bftpform = bform;
			// Each file in the profile directory becomes a combo entry by its name; the combo
			// sorts them.
			DirectoryInfo d = new DirectoryInfo(configs.profpath);
			FileInfo[] fns = d.GetFiles();
			foreach (FileInfo f in fns)
				profname.Items.Add(f.Name);
			WindowState = FormWindowState.Normal;
		}
		private void profname_SelectedIndexChanged(object sender, EventArgs e)
		{
			tranview.Items.Clear();
			if (backup)
			{
				if (profname.Text == "")
					return;
				FileStream fs;
				StreamReader sr;
				string fromd, tod, profile;
				char xtype, xdir;
				try
				{
					// If the file cannot be opened, the view stays empty and nothing else changes.
					fs = new FileStream(configs.profpath + "\\" + profname.Text, FileMode.Open, FileAccess.Read, FileShare.Read);
					sr = new StreamReader(fs);
				}
				catch
				{
					return;
				}
				// Fields are read by line position: 2 is the profile, 3 the to directory, 4 the
				// from directory, the first character of 5 the direction, 8 the type, 9 the
				// compression flag, and 16 onward the listed entries.
				sr.ReadLine();
				profile = sr.ReadLine();
				tod = sr.ReadLine();
				fromd = sr.ReadLine();
				xdir = sr.ReadLine()[0];
				sr.ReadLine();
				sr.ReadLine();
				lblxtype.Text = sr.ReadLine();
				xtype = lblxtype.Text[0];
				// Only captions change here. lblfromlbl is the first row and lbltolbl the second.
				// Type 'F' reads Main then Sync, swapped for direction 'D'; other types read From
				// then To, swapped for 'U'.
				if (xtype == 'F')
				{
					if (xdir != 'D')
					{
						lbltolbl.Text = "Sync Directory:";
						lblfromlbl.Text = "Main Directory:";
					}
					else
					{
						lbltolbl.Text = "Main Directory:";
						lblfromlbl.Text = "Sync Directory:";
					}
				}
				else if (xdir == 'U')
				{
					lbltolbl.Text = "From Directory:";
					lblfromlbl.Text = "To Directory:";
				}
				else
				{
					lbltolbl.Text = "To Directory:";
					lblfromlbl.Text = "From Directory:";
				}
				// 'L' shows both paths as stored, and 'D' adds the profile to the from path. Any
				// other direction leaves the to path empty, which the check below treats as files
				// kept on the host.
				if (xdir == 'L')
				{
					lblfromdir.Text = fromd;
					lbltodir.Text = tod;
				}
				else if (xdir == 'D')
				{
					lblfromdir.Text = "Config [" + profile + "] Direcotory [" + fromd + "]";
					lbltodir.Text = tod;
				}
				else
				{
					lbltodir.Text = "";
					lblfromdir.Text = "Config [" + profile + "] Directory [" + fromd + "]";
				}
				// Only the exact text "True" checks the box.
				if (sr.ReadLine() == "True")
					cbcompress.Checked = true;
				else
					cbcompress.Checked = false;
				sr.ReadLine();
				sr.ReadLine();
				sr.ReadLine();
				sr.ReadLine();
				sr.ReadLine();
				sr.ReadLine();
				while (!sr.EndOfStream)
					tranview.Items.Add(sr.ReadLine());
				sr.Close();
				// When there is a local target, Explorer is started with it as the argument; a
				// start failure shows as an error box.
				if (lbltodir.Text == "")
					MessageBox.Show("Stored files are in Ftp host, not in PC!");
				else
				{
					try
					{
						ProcessStartInfo tstart;
						Process explorer = new Process();
						tstart = new ProcessStartInfo("c:\\windows\\explorer.exe");
						tstart.Arguments = lbltodir.Text;
						explorer.StartInfo = tstart;
						explorer.Start();
					}
					catch (Exception error)
					{
						MessageBox.Show(error.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
					}
				}

			}
			else
				dsp_tranlist();
		}
		private void dsp_tranlist()
		{
			// The bare profile file is the latest record; the older ones, named profile.date, list
			// their date, e.g. "daily.2026-01-02 0304" shows "2026-01-02 0304". Another profile's
			// files, such as "daily.x", are left out.
			string pn = profname.Text;
			DateTime rdt;
			tranlist.Items.Clear();
			DirectoryInfo d = new DirectoryInfo(tspath);
			FileInfo[] fns = d.GetFiles();
			// "Last transfer" is listed first, and only when the bare file exists. Its leading 'L'
			// is how dsp_tranview and btndel tell it from the dated entries, which begin with a
			// digit.
			if (File.Exists(tspath + "\\" + pn))
				tranlist.Items.Add("Last transfer");
			foreach (FileInfo f in fns)
			{
				if (f.Name.StartsWith(pn + ".") && DateTime.TryParseExact(f.Name.Substring(pn.Length + 1), "yyyy-MM-dd HHmm", null, System.Globalization.DateTimeStyles.None, out rdt))
					tranlist.Items.Add(f.Name.Substring(pn.Length + 1));
			}
		}
		private void tranlist_SelectedIndexChanged(object sender, EventArgs e)
		{
			// The event also fires when the selection is cleared; that case is ignored.
			if (tranlist.SelectedItems.Count == 0)
				return;
			curplname = tranlist.SelectedItems[0].Text;
			dsp_tranview();
		}
		private void dsp_tranview()
		{
			string tfn;
			ListViewItem lvt = tranlist.SelectedItems[0];
			// The entry maps back to a file: "Last transfer" gives the bare profile name, and a
			// dated entry gives profile.date, e.g. "daily.2026-01-02 0304".
			if (lvt.Text[0] == 'L')
				tfn = tspath + "\\" + profname.Text;
			else
				tfn = tspath + "\\" + profname.Text + "." + tranlist.SelectedItems[0].Text;
			FileStream rfs;
			try
			{
				// ReadWrite sharing lets the file open while another stream still has it open for
				// writing. If the open fails, the view shown before is kept.
				rfs = new FileStream(tfn, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
			}
			catch
			{
				return;
			}
			StreamReader reader = new StreamReader(rfs);
			tranview.Items.Clear();
			// The first line gets the file's last-write time appended.
			string line = reader.ReadLine() + " at " + File.GetLastWriteTime(tfn).ToString();
			tranview.Items.Add(line);
			while (!reader.EndOfStream)
			{
				line = reader.ReadLine();
				tranview.Items.Add(line);
			}
			reader.Close();
			bftpform.addcolors(tranview);
		}
		private void btndel_Click(object sender, EventArgs e)
		{
			if (tranlist.SelectedItems.Count <= 0)
				return;
			if (MessageBox.Show("Do you really want to delete selected files?", "Delete Transfer List", MessageBoxButtons.OKCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Cancel)
				return;
			string tname;
			// tranlist has MultiSelect off, so this loop sees at most one item.
			for (int i = 0; i < tranlist.SelectedItems.Count; i++)
			{
				tname = tranlist.SelectedItems[i].Text;
				// The detail view is emptied when it shows the entry being deleted.
				if (curplname == tname)
					tranview.Items.Clear();
				if (tname.IndexOf("Last ") == 0)
				{
					File.Delete(tspath + "\\" + profname.Text);
					tranlist.Items.Remove(tranlist.SelectedItems[i]);
				}
				else
				{
					try
					{
						File.Delete(tspath + "\\" + profname.Text + "." + tname);
						tranlist.Items.Remove(tranlist.SelectedItems[i]);
					}
					catch (Exception ex)
					{
						// A dated file that fails to delete is reported and stays listed.
						MessageBox.Show(ex.Message);
					}
				}
			}
		}

		private void tranform_FormClosed(object sender, FormClosedEventArgs e)
		{
			if (backup)
				BestFtp.bkform = null;
			else
				BestFtp.tform = null;
		}
	}
}
