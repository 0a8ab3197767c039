/*
 * Lists the local and remote files of one profile side by side and either transfers the marked
 * rows or compares their contents, doing the work on a separate thread. The constructor resets the
 * shared traninfo state and has profproc fill syncview. OK and Compare gather rows with getrows
 * and pass dosync or docompare to startworker. The worker threads touch the window only through
 * Invoke on the ab delegate, which statusevent connects to udstatus. Pause sets a flag that the
 * loops check between files, Abort kills the thread, and Close or FormClosed release the
 * connection through doclean.
 */
using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using System.Collections;

namespace SyncMaster {
	/// <summary>
	/// Foreground File Sync window. traninfo lists both sides into syncview (name, length, time,
	/// direction, other side's name, length and time, message); OK transfers the rows marked
	/// "=>" or "<=".
	/// </summary>
	public class syncform : Form {
	public syncform(BestFtp pform, traninfo curti) {
		InitializeComponent();
		bftpform = pform;
		SyncInfo = curti;
		// These counters drive the progress bar in udstatus, so zeroing them keeps an earlier
		// run's counts out of the new bar.
		curti.tftp.total = curti.tftp.totalsent = 0;
		curti.tftp.sform = curti.sform = this;
		curti.tftp.xform = curti.xform = null;
		curti.pause = false;
		curti.curpos = curti.waitpos = 0;
		// The listing thread reports through Invoke, which needs the window handle.
		CreateHandle();
		curti.tftp.cmdsocket = curti.profproc(curti.curpname, curti.tftp.SessionId, syncview, null, this);
		curti.tftp.thisform = this;
		bftpform.profname.Enabled = false;
		bftpform.fglcpath.Text = curti.tftp.serverInfo.getlcpath();
		bftpform.fgrmpath.Text = curti.tftp.serverInfo.getrmpath();
		// Any dirtype other than 'L' needs a command connection, and for those the remote path is
		// shown prefixed with the server address.
		if (curti.dirtype != 'L') {
			// Without a command connection the profile cannot run, so the window closes at once.
			if (curti.tftp.cmdsocket == null) {
				curti.tftp.sform = curti.sform = null;
				bftpform.profname.Enabled = true;
				Close();
				return;
			}
			bftpform.fgrmpath.Text = "[" + curti.tftp.serverInfo.getaddr() + "] " + bftpform.fgrmpath.Text;
		}
		Text = "Foreground File Sync - " + curti.curpname;
		statusevent += new udstatustype(udstatus);
		// The 0–300 range matches the bar's 300-pixel width; udstatus scales bytes sent into it.
		prbsform.Maximum = 300;
		prbsform.Minimum = 0;
	}
	/// <summary>
	/// One row to process: its syncview index for status updates, the name on the sending side,
	/// xdir 1 for "=&gt;" or 2 for "&lt;=", and the sending side's time and length.
	/// </summary>
	struct syncrow {
		public int idx;
		public string name;
		public int xdir;
		public DateTime dt;
		public long len;
	}
	ArrayList rows = new ArrayList();
	/// <summary>
	/// Rows to work on: the selected ones, or all when none is selected. Total rows have fewer
	/// columns and are never taken.
	/// </summary>
	private void getrows(bool compare) {
		rows.Clear();
		int nselected = syncview.SelectedItems.Count;
		for (int i = 0; i < syncview.Items.Count; i++) {
			ListViewItem lvi = syncview.Items[i];
			if (lvi.SubItems.Count < 8 || (nselected > 0 && !lvi.Selected)) continue;
			syncrow r = new syncrow();
			r.idx = i;
			if (compare) {
				// Compare needs a time on both sides, so a file that is present on only one side
				// is left out.
				if (lvi.SubItems[2].Text == "" || lvi.SubItems[6].Text == "") continue;
				r.name = lvi.SubItems[0].Text;
			}
			else if (lvi.SubItems[3].Text == "=>") {
				r.xdir = 1;
				r.name = lvi.SubItems[0].Text;
				r.dt = DateTime.Parse(lvi.SubItems[2].Text);
				r.len = SyncInfo.ParseSize(lvi.SubItems[1].Text);
			}
			else if (lvi.SubItems[3].Text == "<=") {
				r.xdir = 2;
				r.name = lvi.SubItems[4].Text;
				r.dt = DateTime.Parse(lvi.SubItems[6].Text);
				r.len = SyncInfo.ParseSize(lvi.SubItems[5].Text);
			}
			else continue;
			rows.Add(r);
		}
	}
	private void btnok_Click(object sender, EventArgs e) {
		SyncInfo.compare = false;
		// Resume only applies when paused with rows still listed; otherwise a fresh run rebuilds
		// rows from the current view.
		if (SyncInfo.pause && rows.Count > 0) {
			// A resume skips the files already done, counted by curpos.
			SyncInfo.waitpos = SyncInfo.curpos;
			SyncInfo.pause = false;
		}
		else {
			SyncInfo.pause = false;
			SyncInfo.curpos = SyncInfo.waitpos = 0;
			getrows(false);
			BestFtp.log.LogInfo(2, "=============================================");
			BestFtp.log.LogInfo(2, "Start foreground " + SyncInfo.curpname + " file sync!");
		}
		startworker(new ThreadStart(dosync));
	}
	private void btncompare_Click(object sender, EventArgs e) {
		SyncInfo.pause = false;
		getrows(true);
		startworker(new ThreadStart(docompare));
	}
	private void startworker(ThreadStart ts) {
		// Disabling OK, Compare and Close while a worker runs keeps a single worker alive at a
		// time.
		btnok.Enabled = btncompare.Enabled = btnclose.Enabled = false;
		btnpause.Enabled = btnabort.Enabled = true;
		worker = new Thread(ts);
		worker.Start();
	}
	/// <summary>
	/// Runs on the UI thread through Invoke. An idx of -6 means the run is finished and restores
	/// the buttons, -5 refreshes progress, 0 or more is a row whose message column gets val.
	/// </summary>
	public void udstatus(object idx, string val) {
		if ((int) idx == -6) {
			btnok.Enabled = btncompare.Enabled = btnclose.Enabled = true;
			btnpause.Enabled = btnabort.Enabled = false;
		}
		else if ((int) idx == -5) {
			if (SyncInfo.tftp.total > 0)
				prbsform.Value = Math.Min(300, (int)((double)SyncInfo.tftp.totalsent / SyncInfo.tftp.total * 300D));
		}
		else {
			syncview.Items[(int)idx].SubItems[7].Text = val;
			syncview.EnsureVisible((int)idx);
		}
	}
	/// <summary>
	/// Runs on a worker thread; the record is written as transferform writes it and stored when
	/// every file went through.
	/// </summary>
	private void dosync() {
		string ppath = configs.tspath + "\\" + SyncInfo.curpname + ".fg";
		StreamWriter sw = null;
		bool ret = true;
		try {
			FileStream fs = new FileStream(ppath, FileMode.OpenOrCreate, FileAccess.Write, FileShare.ReadWrite);
			// A waitpos of 0 means a fresh run: the record is truncated, total becomes the sum of
			// all row lengths, and a header is written; otherwise the writer appends after what
			// the paused run wrote.
			if (SyncInfo.waitpos == 0) {
				fs.SetLength(0);
				sw = new StreamWriter(fs);
				SyncInfo.now = DateTime.Now;
				SyncInfo.tftp.total = SyncInfo.tftp.totalsent = 0;
				foreach (syncrow r in rows) SyncInfo.tftp.total += r.len;
				sw.WriteLine("File sync " + SyncInfo.tftp.rmname + " with " + SyncInfo.tftp.lcname + " starting at " + string.Format("{0:yyyy-MM-dd HH:mm}", DateTime.Now));
			}
			else {
				sw = new StreamWriter(fs);
				sw.BaseStream.Seek(0, SeekOrigin.End);
			}
			SyncInfo.bgsw = sw;
			foreach (syncrow r in rows) {
				// A pause is honoured only between files.
				if (SyncInfo.pause) {
					sw.Close();
					return;
				}
				// A row reached while waitpos is above zero still goes through transfersync, but
				// its result does not touch ret, the progress counters or the row's message.
				bool skip = SyncInfo.waitpos > 0;
				SyncInfo.tftp.curidx = r.idx;
				bool ok = SyncInfo.transfersync(sw, r.name, r.xdir, r.dt, r.len);
				if (skip) continue;
				if (!ok) ret = false;
				// Only transfers with a dirtype other than 'L' add to totalsent, so only those
				// move the bar.
				if (SyncInfo.dirtype != 'L') SyncInfo.tftp.totalsent += r.len;
				Invoke(ab, r.idx, ok ? "Completed" : "Failed");
				Invoke(ab, -5, "");
			}
			sw.WriteLine("Total " + SyncInfo.tftp.total + " bytes finish at " + string.Format("{0:yyyy-MM-dd HH:mm}", DateTime.Now));
			sw.Close();
			// The record gets the start time kept in SyncInfo.now, which a resumed run leaves as
			// the first run set it.
			File.SetLastWriteTime(ppath, SyncInfo.now);
			if (ret) {
				SyncInfo.storets(ppath, SyncInfo.curpname);
				BestFtp.log.LogInfo(2, "Fg file sync completed !");
			}
			else {
				// With any failed file the record is deleted rather than stored; afprog below
				// still runs in both cases.
				try { File.Delete(ppath); }
				catch {}
				BestFtp.log.LogError(2, "Fg file sync " + SyncInfo.curpname + " failed !");
			}
			if (SyncInfo.afprog != "") SyncInfo.execprog(SyncInfo.afprog);
			Invoke(ab, -6, "");
		}
		catch (ThreadAbortException) {
			if (sw != null) sw.Close();
		}
	}
	private void docompare() {
		bool ret;
		SyncInfo.compare = true;
		foreach (syncrow r in rows) {
			if (SyncInfo.pause) break;
			SyncInfo.tftp.curidx = r.idx;
			// 'L' compares two path strings through comparefile; other types compare over the
			// connection with comparerlfile.
			if (SyncInfo.dirtype == 'L')
				ret = bftpform.comparefile(SyncInfo.tftp.lcname + "\\" + r.name, SyncInfo.tftp.rmname + "\\" + r.name);
			else ret = bftpform.comparerlfile(SyncInfo.tftp, r.name);
			Invoke(ab, r.idx, ret ? "Same" : "Different");
		}
		SyncInfo.compare = false;
		Invoke(ab, -6, "");
	}
	private void btnpause_Click(object sender, EventArgs e) {
		// The worker stops only after its current file; OK is enabled so the run can be resumed,
		// while Compare stays disabled.
		SyncInfo.pause = true;
		btnpause.Enabled = false;
		btnok.Enabled = btnclose.Enabled = true;
	}
	private void btnabort_Click(object sender, EventArgs e) {
		// worker can be null if nothing was started, hence the swallowed exception; the status
		// call runs directly because this is the UI thread, and curidx marks the row that was in
		// progress.
		try { worker.Abort(); }
		catch {}
		try { udstatus(SyncInfo.tftp.curidx, "Aborted"); }
		catch {}
		rows.Clear();
		SyncInfo.pause = false;
		btnpause.Enabled = btnabort.Enabled = btnok.Enabled = btncompare.Enabled = false;
		btnclose.Enabled = true;
	}
	private void btnclose_Click(object sender, EventArgs e) {
		doclean();
		Close();
	}
	private void syncform_FormClosed(object sender, FormClosedEventArgs e) {
		doclean();
	}
	/// <summary>
	/// Stops the worker, drops the connection and gives the main window back its profile list.
	/// </summary>
	private void doclean() {
		// Close calls doclean and then FormClosed calls it again; the first call clears sform, so
		// the second returns here, as does a window the constructor closed early.
		if (SyncInfo.sform != this) return;
		try { worker.Abort(); }
		catch {}
		SyncInfo.tftp.disconnect(SyncInfo.tftp);
		SyncInfo.tftp.cmdsocket = null;
		SyncInfo.tftp.sform = SyncInfo.sform = null;
		SyncInfo.tftp.thisform = null;
		bftpform.profname.Enabled = true;
		bftpform.fglblstatus.Text = "Server not available !";
		bftpform.fglcpath.Text = "";
		bftpform.fgrmpath.Text = "";
	}
	public delegate void udstatustype(object idx, string val);
	/// <summary>
	/// Handlers land in the private ab delegate, which the worker threads pass to Invoke.
	/// </summary>
	public event udstatustype statusevent {
		add { ab += value; }
		remove { ab -= value; }
	}
	private udstatustype ab;
	private Thread worker;
	private BestFtp bftpform;
	public traninfo SyncInfo;
	IContainer components = null;
	protected override void Dispose(bool disposing) {
		if (disposing && (components != null)) {
			components.Dispose();
		}
		base.Dispose(disposing);
	}
	public ListView syncview;
	ColumnHeader mname;
	ColumnHeader mlen;
	ColumnHeader mtime;
	ColumnHeader direct;
	ColumnHeader sname;
	ColumnHeader slen;
	ColumnHeader stime;
	ColumnHeader message;
	public ProgressBar prbsform;
	public Label btnok;
	public Label btncompare;
	public Label btnpause;
	public Label btnabort;
	public Label btnclose;

	/// <summary>
	/// Builds the eight-column detail list, the progress bar and five image labels that serve as
	/// the buttons.
	/// </summary>
	private void InitializeComponent() {
                System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(syncform));
                this.syncview = new System.Windows.Forms.ListView();
                this.mname = new System.Windows.Forms.ColumnHeader();
                this.mlen = new System.Windows.Forms.ColumnHeader();
                this.mtime = new System.Windows.Forms.ColumnHeader();
                this.direct = new System.Windows.Forms.ColumnHeader();
                this.sname = new System.Windows.Forms.ColumnHeader();
                this.slen = new System.Windows.Forms.ColumnHeader();
                this.stime = new System.Windows.Forms.ColumnHeader();
                this.message = new System.Windows.Forms.ColumnHeader();
                this.prbsform = new System.Windows.Forms.ProgressBar();
                this.btnok = new System.Windows.Forms.Label();
                this.btncompare = new System.Windows.Forms.Label();
                this.btnpause = new System.Windows.Forms.Label();
                this.btnabort = new System.Windows.Forms.Label();
                this.btnclose = new System.Windows.Forms.Label();
                this.SuspendLayout();
                this.syncview.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.mname,
            this.mlen,
            this.mtime,
            this.direct,
            this.sname,
            this.slen,
            this.stime,
            this.message});
                this.syncview.FullRowSelect = true;
                this.syncview.HideSelection = false;
                this.syncview.Location = new System.Drawing.Point(0, 0);
                this.syncview.Name = "syncview";
                this.syncview.Size = new System.Drawing.Size(800, 354);
                this.syncview.Sorting = System.Windows.Forms.SortOrder.Ascending;
                this.syncview.TabIndex = 0;
                this.syncview.UseCompatibleStateImageBehavior = false;
                this.syncview.View = System.Windows.Forms.View.Details;
                this.mname.Text = "File Name";
                this.mname.Width = 170;
                this.mlen.Text = "Length";
                this.mlen.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
                this.mlen.Width = 60;
                this.mtime.Text = "Modify Date";
                this.mtime.Width = 110;
                this.direct.Text = "";
                this.direct.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
                this.direct.Width = 30;
                this.sname.Text = "File Name";
                this.sname.Width = 170;
                this.slen.Text = "Length";
                this.slen.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
                this.slen.Width = 60;
                this.stime.Text = "Modify Date";
                this.stime.Width = 110;
                this.message.Text = "Message";
                this.message.Width = 80;
                this.prbsform.Location = new System.Drawing.Point(22, 373);
                this.prbsform.Name = "prbsform";
                this.prbsform.Size = new System.Drawing.Size(300, 15);
                this.prbsform.TabIndex = 1;
                this.btnok.Image = global::SyncMaster.Properties.Resources.btnok;
                this.btnok.Location = new System.Drawing.Point(345, 365);
                this.btnok.Name = "btnok";
                this.btnok.Size = new System.Drawing.Size(83, 39);
                this.btnok.TabIndex = 2;
                this.btnok.Click += new System.EventHandler(this.btnok_Click);
                this.btncompare.Image = global::SyncMaster.Properties.Resources.btncompare;
                this.btncompare.Location = new System.Drawing.Point(434, 362);
                this.btncompare.Name = "btncompare";
                this.btncompare.Size = new System.Drawing.Size(80, 46);
                this.btncompare.TabIndex = 3;
                this.btncompare.Click += new System.EventHandler(this.btncompare_Click);
                this.btnpause.Image = global::SyncMaster.Properties.Resources.btnpause;
                this.btnpause.Location = new System.Drawing.Point(520, 365);
                this.btnpause.Name = "btnpause";
                this.btnpause.Size = new System.Drawing.Size(83, 39);
                this.btnpause.TabIndex = 4;
                this.btnpause.Click += new System.EventHandler(this.btnpause_Click);
                this.btnabort.Image = global::SyncMaster.Properties.Resources.btnabort;
                this.btnabort.Location = new System.Drawing.Point(609, 365);
                this.btnabort.Name = "btnabort";
                this.btnabort.Size = new System.Drawing.Size(83, 39);
                this.btnabort.TabIndex = 5;
                this.btnabort.Click += new System.EventHandler(this.btnabort_Click);
                this.btnclose.Image = global::SyncMaster.Properties.Resources.btnclose;
                this.btnclose.Location = new System.Drawing.Point(698, 365);
                this.btnclose.Name = "btnclose";
                this.btnclose.Size = new System.Drawing.Size(83, 39);
                this.btnclose.TabIndex = 6;
                this.btnclose.Click += new System.EventHandler(this.btnclose_Click);
                this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
                this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
                this.BackColor = System.Drawing.SystemColors.ControlLightLight;
                this.ClientSize = new System.Drawing.Size(800, 420);
                this.ControlBox = false;
                this.Controls.Add(this.btnclose);
                this.Controls.Add(this.btnabort);
                this.Controls.Add(this.btnpause);
                this.Controls.Add(this.btncompare);
                this.Controls.Add(this.btnok);
                this.Controls.Add(this.prbsform);
                this.Controls.Add(this.syncview);
                this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
                this.MaximizeBox = false;
                this.Name = "syncform";
                this.Text = "Foreground File Sync";
                this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.syncform_FormClosed);
                this.ResumeLayout(false);
	}
	}
}
