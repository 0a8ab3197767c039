/*
 * Shows the files of one transfer profile in a list, lets the user pick rows, and copies or
 * compares them on a worker thread. The constructor passes UploadView and this form to profproc
 * and keeps the returned command connection. The transfer and compare buttons call procxfer, which
 * builds the row-parallel lists files, dts and lens from the view, and then start dofgxfer on a
 * new thread. The worker walks those lists by index, writes one record line per file, and reports
 * to the UI thread by invoking statushandler. Pause sets TransferInfo.pause, which the worker
 * checks between files, and closing always goes through doclean.
 */
using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using System.Collections;
using System.Runtime.CompilerServices;

namespace SyncMaster {
	public class transferform : Form {
	public transferform(BestFtp pform, traninfo curti) {
		InitializeComponent();
		CreateHandle();		// the listing thread reports through Invoke
		now   = DateTime.Now;
		// Both counters start at zero, so the size label and progress bar begin empty for this
		// window.
		curti.tftp.total = curti.tftp.totalsent = 0;
		// Without a title-bar close button, the window is closed through btnclose or by the code.
		ControlBox = false;
		bftpform = pform;
		curti.tftp.xform = curti.xform = tform = this;
		TransferInfo = curti;
		string pname = TransferInfo.curpname;
		// The returned connection is stored before the null check further down, which decides
		// whether the window stays open.
		TransferInfo.tftp.cmdsocket = TransferInfo.profproc(pname, TransferInfo.tftp.SessionId, UploadView, this, null);
		TransferInfo.tftp.curidx = curidx;
		TransferInfo.tftp.thisform = this;

		bftpform.fglcpath.Text = TransferInfo.tftp.serverInfo.getlcpath();
		bftpform.fgrmpath.Text = TransferInfo.tftp.serverInfo.getrmpath();
		if (TransferInfo.dirtype == 'L') {
			lbllcpathlbl.Text = "To Path:";
			RemotePathLabel.Text  = "From Path:";
		}
		else {
			lbllcpathlbl.Text = "Local Path:";
			RemotePathLabel.Text  = "Remote Path:";
			// Without a command connection, a non-local profile cannot run, so the window closes
			// at once.
			if (TransferInfo.tftp.cmdsocket == null) {
				BestFtp.fgform = null;
				bftpform.profname.Enabled = true;
				Close();
			}
			// The remote box gets the server address in brackets in front of the path, for example
			// "[host] /data".
			bftpform.fgrmpath.Text = "[" + TransferInfo.tftp.serverInfo.getaddr() + "] " + bftpform.fgrmpath.Text;
		}

		if (TransferInfo.compress)	lblcompress.Visible = true;
		else				lblcompress.Visible = false;
		if (TransferInfo.backup)		lblbackup.Text = "Backup";
		else if (TransferInfo.filesync)	lblbackup.Text = "File Sync";
		else				lblbackup.Text = "Regular Transfer";
		this.Text = "Foreground " + this.Text;
		btnstop.Enabled  = false;
		btnabort.Enabled = false;
		// A "###" pattern prints nothing for zero, so a zero total shows as " bytes" here;
		// procxfer writes "0 byte" for that case.
		lblsize.Text = string.Format("{0:###,###,###}", TransferInfo.tftp.total) + " bytes";
		if (TransferInfo.dirtype == 'D') WindowState = FormWindowState.Minimized;
		// Subscribing goes through the event accessors below, so udstatus ends up in
		// statushandler, which the worker invokes.
		statusevent += new udstatustype(udstatus);
		TransferInfo.pause = false;
		// The 0..300 range must match the factor of 300 used in udstatus.
		ProgressBar.Maximum= 300;
		ProgressBar.Minimum= 0;
	}
	private void btnupload_Click(object sender, EventArgs e) {
		// Clearing compare makes the worker transfer files instead of comparing them.
		TransferInfo.compare = false;
		// A resume keeps the file list and total from the paused run.
		if (TransferInfo.pause == false) {
			TransferInfo.tftp.total = 0;
			// Session 5 is logged as a switch from background to foreground.
			if (TransferInfo.tftp.SessionId != 5) {
				BestFtp.log.LogInfo(2, "=============================================");
				BestFtp.log.LogInfo(2, "Start foreground " + TransferInfo.curpname + " profile processing!");
				BestFtp.log.LogInfo(2, "  UP=" + TransferInfo.Upload + ", All=" + TransferInfo.allfile + " Compress=" + TransferInfo.compress);
			}
			else {
				BestFtp.log.LogInfo(2, "=============================================");
				BestFtp.log.LogInfo(2, "Bg switch to foreground " + TransferInfo.curpname + " profile processing!");
			}
			procxfer();
		}
		// Runs on every start, including a resume.
		if (TransferInfo.compress) TransferInfo.setcmpenv();
		// The form has one worker at a time, and only stop and abort stay active while it runs.
		fgtransfer = new Thread(dofgxfer);
		fgtransfer.Start();

		btncompare.Enabled = btnupload.Enabled = btnclose.Enabled = false;
		btnstop.Enabled = btnabort.Enabled = true;
	}
	/// <summary>
	/// dts and lens hold each row's modify date and byte length, parallel to files. Only doclean
	/// clears them, so later runs reuse the values read on the first one.
	/// </summary>
	ArrayList dts  = new ArrayList();
	ArrayList lens = new ArrayList();
	/// <summary>
	/// The worker sets this after a compare run, and procxfer then skips rows marked Same.
	/// </summary>
	public bool compared = false;
	/// <summary>
	/// Builds files, and on the first pass dts and lens, from the view. It also adds the selected
	/// rows' sizes to TransferInfo.tftp.total for the size label and progress ratio.
	/// </summary>
	private void procxfer() {
		TransferInfo.curdir = "";
		if (TransferInfo.pause == true) return;
		ListViewItem lst;
		int nselected = UploadView.SelectedItems.Count;
		// Zero only before the first run after opening or doclean, which picks the branch that
		// reads dates and sizes from the view.
		int totalf= dts.Count;
		// files, dts and lens are kept parallel to the rows of UploadView. Unselected rows get an
		// empty name so that index i still addresses row i in status updates.
		for (int i = 0; i < UploadView.Items.Count; i++) {
			lst = UploadView.Items[i];
			// With nothing selected, every row counts as selected.
			if (nselected == 0 || lst.Selected) {
				int pos;
				long curlen = 0;
				// After a compare, rows whose status starts with 'S' ("Same") are skipped and
				// only the others are transferred, named as without a compare.
				if (compared && lst.SubItems[3].Text[0] == 'S') files.Add("");
				else if (totalf == 0) {
					DateTime dt = DateTime.Parse(lst.SubItems[2].Text);
					string tmp = lst.SubItems[1].Text;
		                	while ((pos = tmp.IndexOf(',')) >= 0) tmp = tmp.Remove(pos, 1);
		                	try {
		                		curlen = Convert.ToInt64(tmp);
		                		TransferInfo.tftp.total += curlen;
		                	}
		                	catch {}
					TransferInfo.bgstoreone(TransferInfo.tftp.cmdsocket, files, lst.Text);
					dts.Add(dt);
					lens.Add(curlen);
				}
				// A later run, the transfer after a compare included, keeps the dates and lengths
				// already read.
				else {
					// lens is indexed by row, so this depends on the view keeping the same rows as
					// on the first pass.
					TransferInfo.tftp.total += Convert.ToInt64(lens[i]);
					TransferInfo.bgstoreone(TransferInfo.tftp.cmdsocket, files, lst.Text);
				}
			}
			else {
				files.Add("");
				dts.Add(DateTime.Now);
				lens.Add(0);
			}
		}
		if (TransferInfo.tftp.total == 0) lblsize.Text = "0 byte";
		else lblsize.Text = string.Format("{0:###,###,###}", TransferInfo.tftp.total) + " bytes";
	}
	/// <summary>
	/// Runs on the UI thread through Invoke. An idx of -6 means the run is finished and restores
	/// the buttons, -5 refreshes progress, any other negative value sets the status text, and 0 or
	/// more is a row index whose Status column gets val.
	/// </summary>
	public void udstatus(object idx, string val) {
		int	pc;
		// After a compare the transfer button is enabled so the differing files can be sent next;
		// after a transfer only compare is offered.
		if ((int) idx == -6) {
			if (TransferInfo.compare) {
				btnupload.Enabled = true;
				btncompare.Enabled = false;
			}
			else {
				btnupload.Enabled = false;
				btncompare.Enabled = true;
			}
			btnclose.Enabled  = true;
			btnstop.Enabled = btnabort.Enabled  = false;
		}
		else if ((int) idx == -5) {
			// The bar runs from 0 to 300, so the ratio is scaled by 300: 150 of 600 bytes gives
			// 75. A result of 0 or less leaves the bar unchanged.
			if ((pc = (int)(((double)TransferInfo.tftp.totalsent / (double)TransferInfo.tftp.total) * 300D)) > 0)
				ProgressBar.Value = pc;
		}
		else if ((int) idx < 0) tform.lblstatus.Text = val;
		else {
			// Column 3 is Status, matching the column order set in InitializeComponent.
			tform.UploadView.Items[(int)idx].SubItems[3].Text = val;
			UploadView.EnsureVisible((int)idx);
		}
	}
	/// <summary>
	/// ppath is the record file written by the worker; curidx is the index of the file in progress,
	/// which stop and abort use to mark the row.
	/// </summary>
	string	ppath;
	public int curidx;
	DateTime now;
	/// <summary>
	/// Runs on a worker thread, so every UI change goes through tform.Invoke with the
	/// statushandler delegate.
	/// </summary>
	private void dofgxfer() {
		string		fname;
		bool		ret = true;

		StreamWriter	swrt;
		FileStream	tsfile;
		string          prevdir = ".";
		string          nextdir;
		char            upsep = '/';
		// With Update Timestamp checked, the record is named after the profile, for example
		// tspath\prof.fg, and checklist runs first; otherwise tspath\tmp is reused.
		if (chkuptime.Checked) {
			TransferInfo.checklist();
			ppath = configs.tspath + "\\" + TransferInfo.curpname + ".fg";
		}
		else ppath = configs.tspath + "\\tmp";

		int i;
		if (TransferInfo.pause == false) {
			TransferInfo.now = DateTime.Now;
			tsfile = new System.IO.FileStream(ppath, FileMode.OpenOrCreate, FileAccess.Write, FileShare.ReadWrite);
			// OpenOrCreate does not truncate, so a fresh run empties the old log here.
			tsfile.SetLength(0);
			TransferInfo.bgsw = swrt = new StreamWriter(tsfile);
			if (TransferInfo.Upload) swrt.WriteLine("Transfer from local to " + TransferInfo.tftp.serverInfo.getaddr() + " starting at " + string.Format("{0:yyyy-MM-dd HH:mm}", DateTime.Now));
			else if (TransferInfo.dirtype == 'L') {
				// Local-to-local copies use Windows separators in their relative paths.
				upsep  = '\\';
				swrt.WriteLine("Transfer from " + TransferInfo.tftp.rmname + " to " + TransferInfo.tftp.lcname + " starting at " + string.Format("{0:yyyy-MM-dd HH:mm}", DateTime.Now));
			}
			else swrt.WriteLine("Transfer from " + TransferInfo.tftp.serverInfo.getaddr() + " to local starting at " + string.Format("{0:yyyy-MM-dd HH:mm}", DateTime.Now));
			i = 0;
		}
		else {
	                tsfile = new System.IO.FileStream(ppath, FileMode.OpenOrCreate, FileAccess.Write, FileShare.ReadWrite);
	                TransferInfo.bgsw = swrt = new StreamWriter(tsfile);
			// A resume appends to the log left by the paused run and continues from the saved
			// position.
			swrt.BaseStream.Seek(0, SeekOrigin.End);
			i = TransferInfo.curpos;
			TransferInfo.pause = false;
		}

		while (i < files.Count) {
			fname = (string) files[i];
			// An empty name marks an unselected row.
			if (fname == "") { // not selected
				i++;
                                continue;
			}
                        // A pause is honoured only between files. The index is saved so the next
                        // start resumes at this file.
                        if (TransferInfo.pause == true) {
                                TransferInfo.curpos = i;
                                swrt.Close();
                                return;
                        }
			// Published before the file is handled, so a stop or abort click marks this row.
			TransferInfo.tftp.curidx = curidx = i;
			// For dirtype 'L' the two local trees are compared by joining lcname and rmname with
			// the name; other types use comparerlfile. Compare runs write no per-file record
			// lines.
			if (TransferInfo.compare) { // compare only
				try {
					if (TransferInfo.dirtype == 'L')
						ret = bftpform.comparefile(TransferInfo.tftp.lcname + "\\" + fname, TransferInfo.tftp.rmname + "\\" + fname);
					else ret = bftpform.comparerlfile(TransferInfo.tftp, fname);
					if (ret == false)
						tform.Invoke(statushandler, curidx, "Different");
					else tform.Invoke(statushandler, curidx, "Same");
				}
				catch { tform.Invoke(statushandler, curidx, "Different"); }
			}
			else {
				int pos;
				// The directory is the part before the last separator: "a/b/c.txt" gives "a/b",
				// and a bare name gives ".". The target directory is prepared only when it differs
				// from the previous file's, which relies on the list being sorted by name.
				if (TransferInfo.cmpdir == 'U') pos = fname.LastIndexOf('/');
				else		      pos = fname.LastIndexOf(upsep);
				if (pos < 0) nextdir = ".";
				else	     nextdir = fname.Substring(0, pos);
				if (nextdir != prevdir) {
					prevdir = nextdir;
					// For dirtype 'U' the remote directory is prepared unless compress is set, in
					// which case a local directory under lcname is prepared. Other types prepare a
					// local directory, except a non-'L' type with compress set.
					if (TransferInfo.dirtype == 'U') {		// to remote
						if (TransferInfo.compress == false)	// without compress
							TransferInfo.preparermdir(prevdir);
						else TransferInfo.preparelcdir(TransferInfo.tftp.lcname, prevdir);
					}					// from remote or lcl
					else if (TransferInfo.compress == false || TransferInfo.dirtype == 'L')
						TransferInfo.preparelcdir(TransferInfo.tftp.lcname, prevdir);
				}
				try {
					tform.Invoke(statushandler, i, "Starting");
				}
				catch {}
				// Upload and download also pass the row's modify date from dts; dirtype 'L' uses
				// putlcfile with the name only.
				if (TransferInfo.Upload)
					ret = TransferInfo.tftp.upload(TransferInfo.tftp, fname, (DateTime) dts[i]);
				else if (TransferInfo.dirtype == 'L')
					ret = TransferInfo.putlcfile(fname);
				else ret = TransferInfo.tftp.download(TransferInfo.tftp, fname, (DateTime) dts[i]);
				if (ret == false) {
					try {
						tform.Invoke(statushandler, i, "Failed");
						tform.Invoke(statushandler, -1, "Transfer Stopped with error !");
					}
					catch {}
					// Failed files are marked with "X " and completed ones with two spaces. The
					// first failure ends the run.
					swrt.WriteLine("X " + fname);
					break;
				}
				try {
					tform.Invoke(statushandler, i, "Completed");
					swrt.WriteLine("  " + fname);
					// totalsent grows by the row's length before the bar refresh. With lengths 200
					// and 400, the first file gives 200/600*300 = 100.
					TransferInfo.tftp.totalsent += (long) lens[i];
					tform.Invoke(statushandler, -5, "");
				}
				catch {}
			}
			i++;
		}
		// A true result from proccompress is treated as failure; a compare finding differences is none.
		if (!TransferInfo.compare && (ret == false || (TransferInfo.compress && TransferInfo.proccompress()))) {
			MessageBox.Show(TransferInfo.curpname + " compress and upload failed!", "Error", MessageBoxButtons.OK, MessageBoxIcon.Stop);
			try {
				tform.Invoke(statushandler, -5, "");
			}
			catch {}
		}
		// The total line is written on every path out of the loop, failures included, before the
		// record is closed.
		swrt.WriteLine("Total " + TransferInfo.tftp.total + " bytes finish at " + string.Format("{0:yyyy-MM-dd HH:mm}", DateTime.Now));
		swrt.Close();
		// The log takes the start time of the run as its timestamp. It is deleted on failure and
		// stored as the profile timestamp only on success with the checkbox set.
		System.IO.File.SetLastWriteTime(ppath, TransferInfo.now);
		if (ret == false) {
			try { System.IO.File.Delete(ppath); }
			catch {}
		}
		else {
			if (chkuptime.Checked) BestFtp.fgti.storets(ppath, TransferInfo.curpname);
			BestFtp.log.LogInfo(2, "Fg transfer completed !");
		}
		// -6 restores the buttons for the next step, as described in udstatus.
		try { tform.Invoke(statushandler, -6, ""); }
		catch {}

		// The after-program runs once per finished run, whether it compared, failed or succeeded,
		// and its result is only logged.
		if (TransferInfo.afprog != "") {
			string sret;
			if (TransferInfo.execprog(TransferInfo.afprog) == false) sret = " Failed!";
			else  sret = " Successful!";
			BestFtp.log.LogInfo(2, "Execute " + TransferInfo.afprog + sret);
		}
		if (TransferInfo.compare) compared = true;
		else		compared = false;
		// Only files is cleared; dts and lens stay, so the next procxfer takes its reuse branch.
		files.Clear();
	}
	public delegate void udstatustype(object idx, string val);
	/// <summary>
	/// Subscribers are stored in statushandler, which the worker thread invokes directly.
	/// </summary>
	public event udstatustype statusevent {
		// Synchronized locks on the instance, so concurrent add and remove calls do not lose a
		// subscriber.
		[MethodImpl(MethodImplOptions.Synchronized)]
		add { statushandler += value; }
		[MethodImpl(MethodImplOptions.Synchronized)]
		remove { statushandler -= value; }
	}
	/// <summary>
	/// Relative file names, one per view row, with "" for rows left out of the run.
	/// </summary>
	ArrayList files = new ArrayList();
	private void btnclose_Click(object sender, EventArgs e) {
		doclean();
		Close();
	}
	/// <summary>
	/// Clears an existing selection, or selects every row when none is selected.
	/// </summary>
	private void btnselect_Click(object sender, EventArgs e) {
		if (UploadView.SelectedItems.Count > 0) UploadView.SelectedItems.Clear();
		else for (int i = 0; i < UploadView.Items.Count; i++)
			UploadView.Items[i].Selected = true;
        }
	private void transferform_FormClosed(object sender, FormClosedEventArgs e) {
		doclean();
	}
	private void transferform_Load(object sender, EventArgs e) {}
	/// <summary>
	/// Only sets the flag, so the current file finishes and the worker stops before the next one.
	/// </summary>
	private void btnstop_Click(object sender, EventArgs e) {
		TransferInfo.pause = true;
		try { tform.Invoke(statushandler, curidx, "Pause"); }
		catch {}
		btnstop.Enabled = false;
		btnabort.Enabled = btnclose.Enabled = true;
		if (TransferInfo.compare) {
			btnupload.Enabled  = false;
			btncompare.Enabled = true;
		}
		else {
			btnupload.Enabled  = true;
			btncompare.Enabled = false;
		}
		// The worker overwrites curpos with its own index when it notices the pause, so that value
		// decides where a resume starts.
		TransferInfo.curpos = curidx;
	}
	IContainer components = null;
	protected override void Dispose(bool disposing) {
		if (disposing && (components != null)) {
			components.Dispose();
		}
		base.Dispose(disposing);
	}
	Label lblbackup;
	CheckBox chkuptime;
	/// <summary>
	/// Called from both the close button and FormClosed. It stops the worker, drops the connection
	/// and releases this form from the owner's references.
	/// </summary>
	private void doclean() {
		// If no run was ever started, fgtransfer is null and the exception is swallowed.
		try { fgtransfer.Abort(); }
		catch {}
		TransferInfo.tftp.disconnect(TransferInfo.tftp);
		TransferInfo.tftp.cmdsocket = null;
		// Session 5 windows are tracked in BestFtp.bgform, others in BestFtp.fgform, and only the
		// matching reference is released.
		if (TransferInfo.tftp.SessionId != 5) {
			bftpform.profname.Enabled = true;
			bftpform.fglblstatus.Text = "Server not available !";
			bftpform.fglcpath.Text    = "";
			bftpform.fgrmpath.Text    = "";
			BestFtp.fgform = null;
		}
		else {
			if (BestFtp.bgform == tform)
				BestFtp.bgform = null;
		}
		TransferInfo.tftp.xform = TransferInfo.xform = null;
		UploadView.Items.Clear();
		// Clearing dts and lens makes the next procxfer read dates and sizes from the view again.
		files.Clear(); dts.Clear(); lens.Clear();
	}
	public Label btnstop;
	public Label btnupload;
	public Label btnclose;
	public Label lblsize;
	private void upview_KeyPress(object sender, KeyPressEventArgs e) {
		int c = e.KeyChar;
		ListViewItem lst;

		// Character code 1 is Ctrl-A. The "." and ".." entries are never selected.
		if (c == 1) {		// ctrl-a for toggle select and deselect all files
			bool allselect = true;
			if (UploadView.SelectedItems.Count > 0) allselect = false;
			for (int i = 0; i < UploadView.Items.Count; i++) {
				lst = UploadView.Items[i];
				if (lst.Text == "." || lst.Text == "..") continue;
				lst.Selected   = allselect;
			}
		}
	}
	public ColumnHeader name;
	ColumnHeader size;
	public ColumnHeader date;
	ColumnHeader status;
	public  Label lbllocal;
	public ListView UploadView;
	Label lbllcpathlbl;
	public Label RemotePathLabel;
	public Label lblstatus;
	public Label lblremote;
	public Label lbldirect;
	private Label label3;
	private Label label4;
	private Label label1;
	public  Label btnabort;
	public ProgressBar ProgressBar;
	private BestFtp bftpform;       
	private transferform tform;
	public traninfo TransferInfo;
	private Label lblcompress;
	private transferform.udstatustype statushandler;	// event status notification
	private Thread fgtransfer;

	/// <summary>
	/// Builds the layout. The action buttons are image Labels with Click handlers. The columns are
	/// added in the order name, size, date, status, which matches the SubItems indexes used
	/// elsewhere. Ascending sorting keeps files in the same directory next to each other, as the
	/// worker's directory check needs.
	/// </summary>
	private void InitializeComponent() {
                System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(transferform));
                this.UploadView = new System.Windows.Forms.ListView();
                this.name = new System.Windows.Forms.ColumnHeader();
                this.size = new System.Windows.Forms.ColumnHeader();
                this.date = new System.Windows.Forms.ColumnHeader();
                this.status = new System.Windows.Forms.ColumnHeader();
                this.lbldirect = new System.Windows.Forms.Label();
                this.lbllocal = new System.Windows.Forms.Label();
                this.lblremote = new System.Windows.Forms.Label();
                this.lbllcpathlbl = new System.Windows.Forms.Label();
                this.RemotePathLabel = new System.Windows.Forms.Label();
                this.lblstatus = new System.Windows.Forms.Label();
                this.chkuptime = new System.Windows.Forms.CheckBox();
                this.label3 = new System.Windows.Forms.Label();
                this.label4 = new System.Windows.Forms.Label();
                this.lblsize = new System.Windows.Forms.Label();
                this.label1 = new System.Windows.Forms.Label();
                this.ProgressBar = new System.Windows.Forms.ProgressBar();
                this.lblcompress = new System.Windows.Forms.Label();
                this.lblbackup = new System.Windows.Forms.Label();
                this.btnabort = new System.Windows.Forms.Label();
                this.btnstop = new System.Windows.Forms.Label();
                this.btnclose = new System.Windows.Forms.Label();
                this.btnupload = new System.Windows.Forms.Label();
                this.btncompare = new System.Windows.Forms.Label();
                this.SuspendLayout();
                this.UploadView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.name,
            this.size,
            this.date,
            this.status});
                this.UploadView.FullRowSelect = true;
                this.UploadView.Location = new System.Drawing.Point(0, 74);
                this.UploadView.Name = "upview";
                this.UploadView.Size = new System.Drawing.Size(695, 280);
                this.UploadView.Sorting = System.Windows.Forms.SortOrder.Ascending;
                this.UploadView.TabIndex = 0;
                this.UploadView.UseCompatibleStateImageBehavior = false;
                this.UploadView.View = System.Windows.Forms.View.Details;
                this.UploadView.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.upview_KeyPress);
                this.name.Text = "File Name";
                this.name.Width = 311;
                this.size.Text = "File Size";
                this.size.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
                this.size.Width = 110;
                this.date.Text = "Modify Date";
                this.date.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
                this.date.Width = 120;
                this.status.Text = "Status";
                this.status.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
                this.status.Width = 120;
                this.lbldirect.AutoSize = true;
                this.lbldirect.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
                this.lbldirect.Location = new System.Drawing.Point(145, 6);
                this.lbldirect.Name = "lbldirect";
                this.lbldirect.Size = new System.Drawing.Size(30, 13);
                this.lbldirect.TabIndex = 6;
                this.lbldirect.Text = "From";
                this.lbllocal.AutoSize = true;
                this.lbllocal.Location = new System.Drawing.Point(102, 48);
                this.lbllocal.Name = "lbllocal";
                this.lbllocal.Size = new System.Drawing.Size(27, 12);
                this.lbllocal.TabIndex = 10;
                this.lbllocal.Text = "local";
                this.lblremote.AutoSize = true;
                this.lblremote.Location = new System.Drawing.Point(102, 28);
                this.lblremote.Name = "lblremote";
                this.lblremote.Size = new System.Drawing.Size(37, 12);
                this.lblremote.TabIndex = 11;
                this.lblremote.Text = "remote";
                this.lbllcpathlbl.AutoSize = true;
                this.lbllcpathlbl.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
                this.lbllcpathlbl.Location = new System.Drawing.Point(12, 48);
                this.lbllcpathlbl.Name = "lbllcpathlbl";
                this.lbllcpathlbl.Size = new System.Drawing.Size(71, 13);
                this.lbllcpathlbl.TabIndex = 12;
                this.lbllcpathlbl.Text = "Local path:";
                this.RemotePathLabel.AutoSize = true;
                this.RemotePathLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
                this.RemotePathLabel.Location = new System.Drawing.Point(13, 28);
                this.RemotePathLabel.Name = "lblrmpthlbl";
                this.RemotePathLabel.Size = new System.Drawing.Size(83, 13);
                this.RemotePathLabel.TabIndex = 13;
                this.RemotePathLabel.Text = "Remote path:";
                this.lblstatus.AutoSize = true;
                this.lblstatus.Location = new System.Drawing.Point(529, 6);
                this.lblstatus.Name = "lblstatus";
                this.lblstatus.Size = new System.Drawing.Size(79, 12);
                this.lblstatus.TabIndex = 14;
                this.lblstatus.Text = "Not connected !";
                this.chkuptime.AutoSize = true;
                this.chkuptime.Location = new System.Drawing.Point(23, 404);
                this.chkuptime.Name = "chkuptime";
                this.chkuptime.Size = new System.Drawing.Size(111, 16);
                this.chkuptime.TabIndex = 17;
                this.chkuptime.Text = "Update Timestamp";
                this.chkuptime.UseVisualStyleBackColor = true;
                this.label3.AutoSize = true;
                this.label3.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
                this.label3.Location = new System.Drawing.Point(476, 6);
                this.label3.Name = "label3";
                this.label3.Size = new System.Drawing.Size(47, 13);
                this.label3.TabIndex = 18;
                this.label3.Text = "Status:";
                this.label4.AutoSize = true;
                this.label4.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
                this.label4.Location = new System.Drawing.Point(13, 6);
                this.label4.Name = "label4";
                this.label4.Size = new System.Drawing.Size(35, 13);
                this.label4.TabIndex = 19;
                this.label4.Text = "Size:";
                this.lblsize.AutoSize = true;
                this.lblsize.Location = new System.Drawing.Point(45, 6);
                this.lblsize.Name = "lblsize";
                this.lblsize.Size = new System.Drawing.Size(38, 12);
                this.lblsize.TabIndex = 20;
                this.lblsize.Text = "0 bytes";
                this.label1.AutoSize = true;
                this.label1.Location = new System.Drawing.Point(541, 394);
                this.label1.Name = "label1";
                this.label1.Size = new System.Drawing.Size(0, 12);
                this.label1.TabIndex = 25;
                this.ProgressBar.Location = new System.Drawing.Point(22, 373);
                this.ProgressBar.Name = "prbfgform";
                this.ProgressBar.Size = new System.Drawing.Size(200, 15);
                this.ProgressBar.TabIndex = 27;
                this.lblcompress.AutoSize = true;
                this.lblcompress.Location = new System.Drawing.Point(327, 6);
                this.lblcompress.Name = "lblcompress";
                this.lblcompress.Size = new System.Drawing.Size(51, 12);
                this.lblcompress.TabIndex = 28;
                this.lblcompress.Text = "Compress";
                this.lblbackup.AutoSize = true;
                this.lblbackup.Location = new System.Drawing.Point(386, 6);
                this.lblbackup.Name = "lblbackup";
                this.lblbackup.Size = new System.Drawing.Size(41, 12);
                this.lblbackup.TabIndex = 29;
                this.lblbackup.Text = "Backup";
                this.btnabort.Image = global::SyncMaster.Properties.Resources.btnabort;
                this.btnabort.Location = new System.Drawing.Point(574, 373);
                this.btnabort.Name = "btnabort";
                this.btnabort.Size = new System.Drawing.Size(83, 39);
                this.btnabort.TabIndex = 26;
                this.btnabort.Click += new System.EventHandler(this.btnabort_Click);
                this.btnstop.Image = global::SyncMaster.Properties.Resources.btnpause;
                this.btnstop.Location = new System.Drawing.Point(505, 373);
                this.btnstop.Name = "btnstop";
                this.btnstop.Size = new System.Drawing.Size(83, 39);
                this.btnstop.TabIndex = 24;
                this.btnstop.Click += new System.EventHandler(this.btnstop_Click);
                this.btnclose.Image = global::SyncMaster.Properties.Resources.btnclose;
                this.btnclose.Location = new System.Drawing.Point(437, 373);
                this.btnclose.Name = "btnclose";
                this.btnclose.Size = new System.Drawing.Size(83, 39);
                this.btnclose.TabIndex = 23;
                this.btnclose.Click += new System.EventHandler(this.btnclose_Click);
                this.btnupload.Image = global::SyncMaster.Properties.Resources.btntransfer;
                this.btnupload.Location = new System.Drawing.Point(272, 373);
                this.btnupload.Name = "btnupload";
                this.btnupload.Size = new System.Drawing.Size(85, 37);
                this.btnupload.TabIndex = 22;
                this.btnupload.Click += new System.EventHandler(this.btnupload_Click);
                this.btncompare.Image = global::SyncMaster.Properties.Resources.btncompare;
                this.btncompare.Location = new System.Drawing.Point(363, 375);
                this.btncompare.Name = "btncompare";
                this.btncompare.Size = new System.Drawing.Size(80, 34);
                this.btncompare.TabIndex = 39;
                this.btncompare.Click += new System.EventHandler(this.btncompare_Click);
                this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
                this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
                this.BackColor = System.Drawing.SystemColors.ControlLightLight;
                this.ClientSize = new System.Drawing.Size(691, 428);
                this.Controls.Add(this.btncompare);
                this.Controls.Add(this.lblbackup);
                this.Controls.Add(this.lblcompress);
                this.Controls.Add(this.ProgressBar);
                this.Controls.Add(this.btnabort);
                this.Controls.Add(this.label1);
                this.Controls.Add(this.btnstop);
                this.Controls.Add(this.btnclose);
                this.Controls.Add(this.btnupload);
                this.Controls.Add(this.lblsize);
                this.Controls.Add(this.label4);
                this.Controls.Add(this.label3);
                this.Controls.Add(this.chkuptime);
                this.Controls.Add(this.lblstatus);
                this.Controls.Add(this.RemotePathLabel);
                this.Controls.Add(this.lbllcpathlbl);
                this.Controls.Add(this.lblremote);
                this.Controls.Add(this.lbllocal);
                this.Controls.Add(this.lbldirect);
                this.Controls.Add(this.UploadView);
                this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
                this.MaximizeBox = false;
                this.Name = "transferform";
                this.Text = "Transfer Files & Directories";
                this.Load += new System.EventHandler(this.transferform_Load);
                this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.transferform_FormClosed);
                this.ResumeLayout(false);
                this.PerformLayout();
	}
	/// <summary>
	/// Marks the current row, stops the worker at once rather than between files, and leaves only
	/// the close button usable.
	/// </summary>
	private void btnabort_Click(object sender, EventArgs e) {
		try { tform.Invoke(statushandler, curidx, "Aborted"); }
		catch {}
		// With no run started, there is nothing to abort and the buttons stay as they are.
		if (fgtransfer == null) return;
		try { fgtransfer.Abort(); }
		catch {}
		// The aborted run's record is closed here, since the worker does not get to close it.
		try { TransferInfo.bgsw.Close(); }
		catch {}
		// Transfer and compare stay disabled after an abort, so the window has to be closed before
		// another run.
		btnstop.Enabled = btnabort.Enabled = btnupload.Enabled = btncompare.Enabled = false;
		btnclose.Enabled = true;
	}
	public Label btncompare;
	/// <summary>
	/// Starts a compare run over the selected rows. If a pause is pending, procxfer returns without
	/// rebuilding and the worker resumes at curpos.
	/// </summary>
	private void btncompare_Click(object sender, EventArgs e) {
		TransferInfo.compare = true;
		// Cleared so procxfer lists every selected row, including those marked Same by an earlier
		// compare.
		compared   = false;
		TransferInfo.tftp.total = 0;
		procxfer();			// get selected items from view to procsslist
		fgtransfer = new Thread(dofgxfer);
		fgtransfer.Start();
		btncompare.Enabled = btnupload.Enabled = btnclose.Enabled = false;
		btnstop.Enabled = btnabort.Enabled = true;
	}
	}
}
