using System;
using System.IO;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using System.Collections;
using System.Linq;
using ICSharpCode.SharpZipLib.Zip;
using System.Timers;
using System.Net.Mail;
using System.Net;
using System.Net.Sockets;
using System.Diagnostics;

namespace SyncMaster
{
	// transfer information to run in background and foreground.
	public class traninfo
	{
		// traninfo member variables and methods for Scheduler
		public class sched : IComparable
		{
			public string pname; // profile name
			public string freq;  // how often
			public TimeSpan ts;  // time to start

			//implemented interface for Comparable
			public int CompareTo(Object x)
			{
				// Queue entries are ordered by time until start, so Sort puts the soonest first.
				sched y = (sched) x;
				
				int ret = ts.CompareTo(y.ts);
				if (ret == 0)
					ret = this.ts.CompareTo(y.ts);

				return ret;
			}
		}
		
		// to update background bform ui
		public delegate void bgupstattype(char stype, string pname, string status, string lcname, string rmname);
		// to update backgroun prb from Bestftp
		private delegate void udbgprbeventtype(int val);
		// to update transfer view from the threads
		private delegate void udupviewtype(string name, string len, string wtime);
		// to update synchronize view from the threads
		private delegate void SyncViewHandler(string name, string len, string wtime);

		public event bgupstattype bgupstatevent;
		private event udbgprbeventtype udbgprbevent;
		private event udupviewtype udupviewevent;
		private event SyncViewHandler udsyncviewevent;

		public struct SyncItem
		{
			public string fname; // filename
			public long   mlen;  // manchine file size 
			public DateTime mdt; // manchine file date/time
			public long   slen;  // server file size 
			public DateTime sdt; // server file date/time
		}

		public bool pause = false; // pause file transfer
		public int curpos = 0;   // current position for prb
		public int waitpos = 0;  // wait position for prb

		public FtpSession tftp = new FtpSession();
		public string curpname;
		public string curcname;
		public bool Upload;		 // true for upload, false for download
		public bool allfile;	 // true for all files
		public bool syncall;	// true for synchronize everything
		public DateTime lastupdate;// the last transfer time
		public long bgtotal;
		public string curdir;
		private bool first = true;
		public string cwd;
		public string bfprog;	// program to execute before transfer
		public string afprog;	// program to execute after transfer

		public transferform xform;
		public syncform sform;
		public ListView lv;
		public char dirtype;	// D for download, U for upload, L for local to local

		public bool backup;	// true for need to back up
		public bool filesync;	// true for synchronize dir
		public char sep = '\n';	// for parse char, backup it up for efficiency
		public bool compress;	// true for compress the transferring files
		public int  errcnt;		// error count for this transfer
		public int  filecnt;	// file count for this transfer
		public DateTime now;		// saved current time
		public TimeSpan curts;	// the least interval for job start time in scheds
		public System.Timers.Timer stimer = new System.Timers.Timer();
		public bool inclist = false;
		private schedstatform schsform;
		public string mailto;
		public char cmpdir = '\0';
		public TimeSpan chkts = new TimeSpan(30, 0, 0, 0);
		public bool compare = false;
		public ArrayList tranfiles = new ArrayList();
		public bool execerr = false;
		public StreamWriter bgsw;
		public string cmpsavepath = "";
		public string zipdir = "";
		public string lcurdir = "";
		public string rcurdir = "";
		public ArrayList rmpaths = new ArrayList();
		TimeSpan tickts = new TimeSpan(0, 1, 0); // 1 minute tick

		bool bgerror = false;

		ArrayList rpdirs = new ArrayList();
		ArrayList rmdirs = new ArrayList();
		ArrayList pdirs = new ArrayList();
		ArrayList mdirs = new ArrayList();
		ArrayList pfiles = new ArrayList();
		ArrayList mfiles = new ArrayList();

		bool collect;           // the sync info is collected in one time, not feedback any time
		char fsep;
		char tsep;              // we may need to transfer / to \
		long mtotal;
		long stotal;
		long mgtotal;
		long sgtotal;
		ArrayList syncfiles = new ArrayList();
		bool firsttime = true;

		//Scheduler
		public void schedinit()
		{
			
			string tspath = configs.progpath + @"\sched";

			// Queued external profiles stay in the queue until they have run.
			for (int i = BestFtp.scheds.Count - 1; i >= 0; i--)
				if (((sched) BestFtp.scheds[i]).freq != "External")
					BestFtp.scheds.RemoveAt(i);

			if (bgupstatevent == null)
				bgupstatevent += new bgupstattype(bgupstat);

			// The timer handler is attached once (OnInit); later calls just stop the timer before
			// the queue is rebuilt.
			if (firsttime)
				OnInit();
			else
				OnStop();
			// One captured instant keeps every entry's interval relative to the same time.
			now = DateTime.Now; // we don't want to replace date time in loop

			//External Profiles has highest priority
			if (BestFtp.allowext)
			{
				string[] extfiles = Directory.GetFiles(configs.extpath);

				for (int i = 0; i < extfiles.Length; i++)
				{
					string s; // file name
					string extpname; // profile name
					sched sc;
					string extdnfile;

					s = extfiles[i];
					extpname = Path.GetFileName(s);

					if (!File.Exists(s))
					{
						BestFtp.log.LogError(2, "External - " + s + " profile does not exist!");
						File.Delete(s);
						continue;
					}

					sc = new sched();
					sc.pname = extpname;
					sc.freq = "External";
					// The countdown drops by one whole minute per tick, so this 30-second start
					// actually fires on the first tick.
					sc.ts = new TimeSpan(0, 0, 30); // start in 30 seconds
					BestFtp.scheds.Add(sc);

					BestFtp.log.LogInfo(2, "External: put " + s + " in the schedule queue!");
					//move the file to download
					try {
						extdnfile = configs.extdnpath + "\\" + extpname;
						if (File.Exists(extdnfile))
							File.Delete(extdnfile);
						// Moving the file out of the external folder stops it from being queued
						// again on the next scan.
						File.Move(s, extdnfile);
					} catch {
						BestFtp.log.LogError(2, "External: Cannot remove " + s + "! You NEED to run SyncMaster as Administrator!! You NEED to REMOVE it ASAP!!!");
					}

					// Only one external profile is queued per scan; the rest wait for the next
					// schedinit.
					break; // process one profile each time
				}
			}

			
			// Without a schedule file an external profile may still be queued.
			if (!File.Exists(tspath))
				goto queued;

			FileStream fs = new FileStream(tspath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
			StreamReader tssr = new StreamReader(fs);

			DateTime dt, tt;
			
			string pname;
			string freq;
			string line;
			string[] fields;
			int pos;
			string phour, pminute;

			// The first line is a header. The columns are: profile, start date/time, frequency,
			// and a disabled flag where "Yes" skips the entry.
			tssr.ReadLine(); // ignore title
			while(!tssr.EndOfStream)
			{
				line = tssr.ReadLine();
				fields = line.Split('\t');

				// get profile name and the schedule start date
				pname = fields[0];
				
				try {
					tt = DateTime.Parse(fields[1]);
				} catch {
					BestFtp.log.LogError(2, "Invalid time entry for " + pname + "!");
					continue;
				}
				freq  = fields[2]; // Get frequency

				if (fields[3] == "Yes") // disabled
					continue;

				sched sc = new sched();
				sc.pname = pname;
				sc.freq = freq;

				// Once the configured start has passed, the next run is counted from the last
				// successful run, which is the write time of the transfer record. Without a record
				// the base is 200 days back, so the result is in the past and the job runs at the
				// next tick.
				if (tt < now)   // job started before
				{
					string pspath = configs.tspath + "\\" + sc.pname; // modified profile save path

					if (File.Exists(pspath))
						dt = File.GetLastWriteTime(pspath); // file transfer time is latest transfer time
					else
						dt = now - new TimeSpan(200, 0, 0, 0); // normally not happen
				} else
					dt = tt;

				try {
					if (freq.Contains("Every"))
					{
						// Drops the 6-character "Every " prefix. "Every 2:30" adds 2 hours 30
						// minutes to the base time. "Every 3 days" becomes "3" after the last
						// space is cut, so the job falls 3 days after the base date, at the start
						// time of day.
						freq = freq.Substring(6);
						if (freq.Contains(":"))
						{	// every hh:mm
							pos = freq.IndexOf(':');
							phour = freq.Substring(0, pos);
							pminute = freq.Substring(pos + 1);
							dt = dt.AddHours(Convert.ToDouble(phour));
							dt = dt.AddMinutes(Convert.ToDouble(pminute));
						} else {
							freq = freq.Substring(0, freq.LastIndexOf(" "));
							// The date is rebuilt from the base date with the configured time of
							// day, so the drift of the last run's write time does not carry into
							// the next start.
							dt = new DateTime(dt.Year, dt.Month, dt.Day, tt.Hour, tt.Minute, tt.Second);
							dt = dt.AddDays(Convert.ToDouble(freq));
						}
					} else {
						// Any frequency without "Every" is monthly: the same day next month at the
						// configured time of day.
						dt = DateTime.Parse(dt.Year + "-" + dt.Month + "-" + dt.Day + " " + tt.Hour + ":" + tt.Minute + ":" + tt.Second);
						dt = dt.AddMonths(1);
					}

				} catch {
					BestFtp.log.LogError(2, "Invalid schedule entry - " + line);
					continue;
				}
				// A start still ahead runs at that start; the frequency counts from the last run.
				if (tt >= now)
					dt = tt;

				// Overdue jobs get one tick (1 minute) instead of a negative interval, because the
				// countdown only moves in whole ticks.
				if (dt < now)	// run immediately, there may be server cmd reset
					sc.ts = tickts;
				else
					sc.ts = dt - now;

				BestFtp.scheds.Add(sc);
			}
			tssr.Close();

			queued:
			if (BestFtp.scheds.Count > 0)
			{
				// Sorting by ts puts the soonest job first, and only that one is counted down by
				// the timer.
				BestFtp.scheds.Sort();
				sched os = (sched) BestFtp.scheds[0]; // only care about earliest thread

				curts = os.ts;
				curpname = os.pname;
				string ss = curpname + " starts at " + string.Format("{0:HH:mm} on {0:MM-dd}", now + curts);
				if (firsttime)
				{
					BestFtp.bform.bgprofname.Text = ss;
					BestFtp.bform.bglblstatus.Text = "Not connected !";
					BestFtp.bform.bgrmpath.Text = BestFtp.bform.bglcpath.Text = "Not Available";

					firsttime = false;
					BestFtp.bform.bglcpath.Text = "";
					BestFtp.bform.bgrmpath.Text = "";
					BestFtp.bform.lblbgprog.Text = "Not Available";
				} else {
					try {
						BestFtp.bform.Invoke(bgupstatevent, 'b', ss, "Not connected !", "", "");
					} catch {
					}
				}
				OnStart();
			} else {
				curpname = null; // no job to run
				if (firsttime)
				{
					BestFtp.bform.bgprofname.Text = "None";
					BestFtp.bform.bglblstatus.Text = "Not connected !";
				} else {
					BestFtp.bform.Invoke(bgupstatevent, 'b', "None", "Not connected !", "", "");
				}
			}

			if (BestFtp.schsform != null)
				BestFtp.schsform.schedrefresh();

		}

		//Direct transfer profile process
		public Socket profproc(string pname)
		{
			string tsname = configs.tspath + @"\" + pname + ".bg";
			Socket cmdsocket;
			string mmsg = "";
			string rpname = "";
			string mpname = "";

			tftp = BestFtp.bgti.tftp;
			bgtotal = 0;
			curdir = "";

			// waitpos above zero means a transfer is being resumed. The record is then appended to
			// instead of truncated, and the first waitpos files are skipped in
			// transferone/transfersync.
			if (waitpos <= 0)
			{ // do these only begning of new transfer
				if (!File.Exists(configs.profpath + "\\" + pname))
				{
					BestFtp.log.LogError(2, "Profile " + pname + " does not exist! Scheduled job abandoned!");
					return null;
				}

				now = DateTime.Now;

				mmsg = "  BG Profile:\t" + pname + "\r\n";
				checklist();

				FileStream fs = new FileStream(tsname, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite);
				// Truncating keeps only this run's items in the .bg record.
				fs.SetLength(0); // erase the last transfer items
				bgsw = new StreamWriter(fs);
				pause = false; // bypass pause
				bgerror = false; // bypass bgerror..

				cmdsocket = profproc(pname, 5, null, null, null);
				if (Upload || cmpdir == 'U')
				{
					rpname = "[" + tftp.serverInfo.getaddr() + "] " + tftp.serverInfo.getrmpath();
					mpname = tftp.serverInfo.getlcpath();
				} else if (dirtype == 'L')
				{
					mpname = tftp.serverInfo.getrmpath();
					rpname = tftp.serverInfo.getlcpath();
				} else
				{
					rpname = tftp.serverInfo.getlcpath();
					mpname = "[" + tftp.serverInfo.getaddr() + "] " + tftp.serverInfo.getrmpath();
				}
				if (filesync)
				{
					mmsg += "  Main Srouce: \t" + mpname + "\r\n";
					mmsg += "  Source:      \t" + rpname + "\r\n";
				} else {
					mmsg += "  From:      \t" + mpname + "\r\n";
					mmsg += "  To:        \t" + rpname + "\r\n";
				}
				mmsg += "  Start Time:\t" + now.ToString() + "\r\n";
			} else {
				FileStream fs = new FileStream(tsname, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite);
				bgsw = new StreamWriter(fs);
				bgsw.BaseStream.Seek(0, SeekOrigin.End); // go to end of file
				bgerror = false;

				cmdsocket = profproc(pname, 5, null, null, null);
			}

			if (bfprog != "")
			{
				if (File.Exists(bfprog))
				{
					if (execerr)
						mmsg += "  Execute:   \t" + bfprog + " Failed";
					else
						mmsg += "  Execute:   \t" + bfprog + " Successful";
				} else
					mmsg += "  Execute:     \t" + bfprog + " Not Available!\r\n";
			}
			
			mmsg += "  End Time: \t" + DateTime.Now.ToString() + "\r\n";

			if (compress && !bgerror)
			{
				tftp.totalsent = 0;
				bgerror = proccompress();
			}

			// Local-to-local transfers never open a socket, so a null socket means failure only
			// for server transfers.
			if ((dirtype != 'L' && cmdsocket == null) || bgerror)
			{
				mmsg += "  Status:   \tFailed\r\n";
				bgsw.WriteLine("Transfer failed!");
				BestFtp.log.LogError(2, "Transfer Failed!");
				bgsw.Close();
				if (mailto != "")
					BestFtp.log.LogWarning(2, "Send mail to " + mailto + " " + sendstatus(mmsg));
				return null;
			}

			// The "###,###,###" pattern prints nothing for 0, hence the explicit "0".
			string xbgtotal = string.Format("{0:###,###,###}", bgtotal);
			if (xbgtotal == "") xbgtotal = "0";
			string fcnt = string.Format("{0:###,###,###}", filecnt);
			if (fcnt == "") fcnt = "0";

			BestFtp.bform.Invoke(bgupstatevent, 'b', null, "Not connected !", null, null); // change "Transferring" to "Not connected !"

			bgsw.WriteLine("Total " + xbgtotal + " bytes " + fcnt + " files " + errcnt.ToString() + " errors\r\nFrom "
				+ mpname + " to " + rpname + " finish at " + string.Format("{0:MM-dd-yyyy HH:mm}", DateTime.Now));
			bgsw.Close();

			mmsg += "  Total Size: \t" + xbgtotal + " bytes\r\n";
			mmsg += "  File Count: \t" + fcnt + " files\r\n";
			mmsg += "  Error Count:\t" + errcnt.ToString() + " files\r\n";

			if (bgerror)
			{
				mmsg += "  Status:   \tFailed\r\n";
				BestFtp.log.LogError(2, "Fatal error: " + DateTime.Now.ToString());
			} else {
				// set the last transfer time
				File.SetLastWriteTime(tsname, now);

				// store the transfer record
				storets(tsname, pname);

				BestFtp.log.LogInfo(2, "Successful: Total " + xbgtotal + " bytes " + fcnt + " files " + errcnt.ToString() + " errors finished at " + DateTime.Now.ToString());

				mmsg += "  Status:   \tSuccessful\r\n";
			}

			if (afprog != "")
			{
				if (File.Exists(afprog))
				{
					if (!execprog(afprog))
						mmsg += "  Execute:     \t" + afprog + " Failed\r\n";
					else
						mmsg += "  Execute:     \t" + afprog + " Successful\r\n";
				} else
					mmsg += "  Execute:     \t" + afprog + " Not Available!\r\n";
			}

			if (mailto != "")
				BestFtp.log.LogWarning(2, "Send mail to " + mailto + " " + sendstatus(mmsg));

			// guarantee last transfer is visible
			BestFtp.bform.Invoke(bgupstatevent, 'b', "-1", null, null, null);

			// close the communication channel
			try {
				cmdsocket.Shutdown(SocketShutdown.Both);
				cmdsocket.Close();
			} catch {
			}
			cmpdir = '\0';
			return cmdsocket;
		}

		// process the synchronization/transfer a profile
		// it is the main working flow, with retrieved profile information
		public Socket profproc(string pname, int fid, ListView thislv, transferform thisform, syncform syform)
		{
			Socket cmdsocket = null;

			if (bgupstatevent == null)
				bgupstatevent += new bgupstattype(bgupstat);
			if (udbgprbevent == null)
				udbgprbevent += new udbgprbeventtype(udbgprb);
			curdir = "";
			cmpdir = '\0'; // no compress state from the last run

			lv = thislv;
			errcnt = filecnt = 0;

			BestFtp.log.LogInfo(2, "=================================================================");
			if (fid != 5)
			{
				BestFtp.log.LogInfo(2, "Start Fg " + pname + " profile process at " + DateTime.Now.ToString() + "!");
				tftp = BestFtp.fgti.tftp; // fg ftp handle
			} else {
				bgsw.WriteLine("Start " + pname + " process at " + now.ToString());
				BestFtp.log.LogInfo(2, "Start Bg scheduled " + pname + " profile process at " + now.ToString() + "!");
				tftp = BestFtp.bgti.tftp; // bg ftp handle
			}

			tftp.total = tftp.totalsent = 0;
			curpname = pname;

			// get the profile information
			getprof(pname, tftp);

			BestFtp.log.LogInfo(2, "  UP=" + Upload + ", Sync=" + filesync + ", Direction=" +
				dirtype + ", All=" + allfile + ", Compress=" + compress +
				", lastupdate=" + lastupdate.ToString() + ", timestamp=" + chkts.ToString());

			// Before transfer
			if (bfprog != "")
				execprog(bfprog, 30000);

			// set up the ui
			if (xform != null)
			{
				xform.lbllocal.Text = tftp.lcname;
				xform.lblremote.Text = tftp.rmname;

				if (dirtype == 'L')
				{
					BestFtp.bform.lbllcpathlbl.Text = "To Path:";
					BestFtp.bform.lblrmpathlbl.Text = "From Path:";

					try {
						xform.lbldirect.Text = "From local to local";
					} catch {
						;
					}
				} else
				{
					BestFtp.bform.lbllcpathlbl.Text = "Local Path:";
					BestFtp.bform.lblrmpathlbl.Text = "Remote Path:";

					try {
						if (Upload)
							xform.lbldirect.Text = "From local to " + tftp.serverInfo.getaddr();
						else
							xform.lbldirect.Text = "From " + tftp.serverInfo.getaddr() + " to local";
					} catch {
						;
					}
				}

			}

			// set current working directory
			if (dirtype == 'L')
				cwd = tftp.rmname;
			else
				cwd = tftp.lcname;

			if (fid != 5)
			{
				BestFtp.bform.fglcpath.Text = tftp.lcname;
				BestFtp.bform.fgrmpath.Text = "[" + tftp.serverInfo.getaddr() + "] " + tftp.rmname;

				if (dirtype != 'L')
					BestFtp.bform.fglblstatus.Text = "Connecting to " + tftp.serverInfo.getaddr() + " .....";
			}

			// initiate the communication channel.
			if (dirtype != 'L')
			{
				if ((cmdsocket = tftp.login(tftp)) == null)
				{
					string errmsg = pname + " connect to " + tftp.serverInfo.getaddr() + " failed! Please check configuration, modem connection, or try later!";

					BestFtp.log.LogError(tftp.SessionId, errmsg);
					if (fid != 5)
					{
						MessageBox.Show(errmsg, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);

						//change the status back
						BestFtp.bform.profname.Enabled = true;
					}
					return null;
				}

				if (dirtype == 'U')
					tftp.MakeRemoteDir(tftp, tftp.rmname); // create a remote dir. This dir will get created under login dir.

				string llog = "";

				if (!tftp.chrdir(tftp, tftp.rmname))
				{
					BestFtp.log.LogError(tftp.SessionId, "Change remote directory to " + tftp.rmname
						+ " failed!");
					if (fid != 5)
					{
						MessageBox.Show("Change remote directory to " + tftp.rmname + " failed!", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
					}
					return null;
				}
				llog = tftp.serverInfo.getaddr() + " connected !";

				if (xform != null || sform != null)
				{
					BestFtp.bform.fglblstatus.Text = llog;
				} else
				{
					BestFtp.bform.Invoke(bgupstatevent, 'b', pname, tftp.serverInfo.getaddr() + " connected !",
						tftp.lcname, tftp.rmname);
				}
			}
			if (xform != null)
			{
				xform.lblstatus.Text = BestFtp.bform.fglblstatus.Text;
				// button enabling
				xform.btnstop.Enabled = false;
				xform.btnabort.Enabled = false;

				if (dirtype == 'D')
				{
					xform.btnupload.Enabled = false;
					xform.btncompare.Enabled = false;
					xform.btnclose.Enabled = false;

					if (udupviewevent == null)
						udupviewevent += new udupviewtype(udupview);
					// Downloads list files on a separate thread, and rows reach the form through
					// Invoke. A row with empty name and "-" length tells the form that listing is
					// finished.
					Thread t = new Thread(new ThreadStart(procxfer));
					t.Start();
				} else
				{
					xform.btnupload.Enabled = true;
					xform.btncompare.Enabled = true;
					xform.btnclose.Enabled = true;

					procxfer();
				}
			} else if (sform != null)
			{ // special sync file ui process
				sform.btnpause.Enabled = false;
				sform.btnabort.Enabled = false;
				sform.btnok.Enabled = false;
				sform.btncompare.Enabled = false;
				sform.btnclose.Enabled = false;

				if (udsyncviewevent == null)
					udsyncviewevent += new SyncViewHandler(udsyncview);
				Thread t = new Thread(new ThreadStart(procsync));
				t.Start();
			} else if (filesync)
				procsync();
			else
				procxfer();

			return cmdsocket; // return tftp cmdsocket
		}

		void udupview(string name, string len, string wtime)
		{

			// The end-of-listing signal sent by procxfer; it re-enables the form's buttons.
			if (name == "" && len == "-")
			{ // this is a signal to close thread
				try {
					BestFtp.bform.fglblstatus.Text = tftp.serverInfo.getaddr() + " connected !";
					BestFtp.bform.addcolors(xform.UploadView);
				} catch {
				}
				xform.lblsize.Text = string.Format("{0:###,###,###}", tftp.total) + " bytes";
				xform.btnclose.Enabled = true;
				xform.btnupload.Enabled = true;
				xform.btnabort.Enabled = false;
				xform.btnstop.Enabled = false;

				BestFtp.bform.addcolors(xform.UploadView);
				xform.WindowState = FormWindowState.Normal;

			} else
			{
				ListViewItem lvi = xform.UploadView.Items.Add(name);
				lvi.SubItems.Add(len);
				lvi.SubItems.Add(wtime);
				lvi.SubItems.Add("");
			}
		}

		void udsyncview(string name, string len, string wtime)
		{

			try {
				if (name == "" && len == "-")
				{ // this is a signal to close thread

					sgtotal = mgtotal = stotal = mtotal = 0;
					ListViewItem lvi;
					int sret;
					// Subitem columns are: 0 name, 1 length, 2 time, 3 direction, 4 other-side
					// name, 5 other-side length, 6 other-side time, 7 message. An empty column 2
					// means the file exists only on the other side, and an empty column 4 means
					// only on this side.
					for (int x = 0; x < sform.syncview.Items.Count; x++)
					{ //connect non existent files. 
						lvi = sform.syncview.Items[x];

						if (lvi.SubItems[2].Text == "")
						{
							lvi.SubItems[0].Text = "";
							lvi.ImageIndex = 2;
							setaction(lvi, 2); //             >
						} else if (lvi.SubItems[4].Text == "")
						{
							lvi.ImageIndex = 1;
							setaction(lvi, 1); //             <
						} else
						{
							// Without an offset both times are "yyyy-MM-dd HH:mm" text, which
							// sorts in the same order as time, so a string comparison is enough.
							if (tftp.ServerTimeOffset == new TimeSpan(0))
								sret = String.Compare(lvi.SubItems[2].Text, lvi.SubItems[6].Text);
							else
								sret = comparetime(lvi.SubItems[2].Text, lvi.SubItems[6].Text);
							
							if (sret == 0)
							{
								if (String.Compare(lvi.SubItems[1].Text, lvi.SubItems[5].Text) != 0)
								{
									string mmsg = lvi.SubItems[0].Text + " has same timestamp, but different size ("
										+ lvi.SubItems[1].Text + " vs " + lvi.SubItems[5].Text
										+ "). No transfer for this file !";
									BestFtp.log.LogWarning(2, mmsg);
									MessageBox.Show(mmsg, "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
									lvi.ImageIndex = 4;
								} else
									lvi.ImageIndex = 3;

								setaction(lvi, 3); // ==
							} else if (sret > 0)
							{
								setaction(lvi, 1); // <
								lvi.ImageIndex = 1;
							} else
							{
								setaction(lvi, 2); // >
								lvi.ImageIndex = 2;
							}
						}

						//set total
						long mfilelen = ParseSize(lvi.SubItems[1].Text);
						long sfilelen = ParseSize(lvi.SubItems[5].Text);

						if (lvi.ImageIndex == 1)
							mtotal += mfilelen;
						else if (lvi.ImageIndex == 2)
							stotal += sfilelen;

						mgtotal += mfilelen;
						sgtotal += sfilelen;
					}
					addtotal("Grand Total Bytes:", mgtotal, sgtotal);

					addtotal("Total Transfer Bytes:", mtotal, stotal);

					sform.btnclose.Enabled = true;
					sform.btnok.Enabled = true;
					sform.btncompare.Enabled = true;
					sform.btnabort.Enabled = false;
					sform.btnpause.Enabled = false;

					sform.WindowState = FormWindowState.Normal;
				} else
				{
					ListViewItem lvi;

					if (collect)
					{
						//name
						lvi = sform.syncview.Items.Add(name);
						//len
						lvi.SubItems.Add(len);
						//wtime
						lvi.SubItems.Add(wtime);
						//direction
						lvi.SubItems.Add("");
						//Act Name
						lvi.SubItems.Add("");

						//Act Len
						lvi.SubItems.Add("");

						//Act Time
						lvi.SubItems.Add("");
						//Message 
						lvi.SubItems.Add("");
					} else
					{
						string fn = name; // for new item

						if (fsep != 0)
							name = name.Replace(fsep, tsep);

						// The name is converted to the first side's separator so it matches the
						// row the first pass created.
						lvi = sform.syncview.FindItemWithText(name);
						if (lvi == null)
						{
							//name
							lvi = sform.syncview.Items.Add(name);
							//len
							lvi.SubItems.Add("");
							//wtime
							lvi.SubItems.Add("");
							//direction
							lvi.SubItems.Add("");
							//Act Name
							lvi.SubItems.Add(fn);
							//Act Len
							lvi.SubItems.Add(len);
							//Act Time
							lvi.SubItems.Add(wtime);
							//Message 
							lvi.SubItems.Add("");
						} else
						{
							lvi.SubItems[4].Text = fn;
							lvi.SubItems[5].Text = len;
							lvi.SubItems[6].Text = wtime;
						}
					}
				}
			} catch (Exception e)
			{
				MessageBox.Show(e.Message);
			}
		}

		// which man or svr has latest version
		// -10 for error , 0 for equal, 2 if the first time is later, -2 otherwise
		public int comparetime(string t1, string t2)
		{
			try {
				// Only the first time is moved by the server offset. Parse errors give -10, which
				// the caller treats as "older".
				DateTime d1 = DateTime.Parse(t1) - tftp.ServerTimeOffset;
				DateTime d2 = DateTime.Parse(t2);

				if (d1 == d2)
					return 0;
				else if (d1 > d2)
					return 2;
				else
					return -2;
			} catch {
				return -10;
			}
		}

		public long ParseSize(string str)
		{
			if (str == "")
				return 0;
			else
				return Convert.ToInt64(str);
		}

		public void addtotal(string title, long mt, long st)
		{
			sform.syncview.Sorting = SortOrder.None;

			ListViewItem lvi = sform.syncview.Items.Add(title);
			string fsize = string.Format("{0:###,###,###}", mt);
			if (fsize == "") 
				lvi.SubItems.Add("0");
			else
				lvi.SubItems.Add(fsize);
			//direction
			lvi.SubItems.Add("");
			//Act Name
			lvi.SubItems.Add("");
			//Act Name
			lvi.SubItems.Add(title);
			//Act Len
			fsize = string.Format("{0:###,###,###}", st);
			if (fsize == "") 
				lvi.SubItems.Add("0");
			else
				lvi.SubItems.Add(fsize);
		}

		// get the saved profile information
		void getprof(string pname, FtpSession tftp)
		{
			string cname;

			rmpaths.Clear();
			tranfiles.Clear();

			rpdirs.Clear();
			pdirs.Clear();
			pfiles.Clear();

			rmdirs.Clear();
			mdirs.Clear();
			mfiles.Clear();
			tftp.clear();


			// get the profile information
			FileStream pro_fs = new FileStream(configs.profpath + @"\" + pname, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
			StreamReader profsr = new StreamReader(pro_fs);

			string proftext = profsr.ReadToEnd(); // read all text

			// Splitting on '\r' and '\n' separately leaves an empty entry between the two halves
			// of each CRLF, so profile values sit at even indexes. From 2 on they are: config,
			// local path, remote path, direction, all-files, days kept, type, compress, mail,
			// include list, compare, before program, after program, login script, and then the
			// items from 30.
			char[] ch = { '\r', '\n' };
			string[] arrs = proftext.Split(ch); // split to array

			cname = arrs[2];
			if (cname != "")
			{
				if (!tftp.serverInfo.retrievesvrinfo(configs.configpath + @"\" + cname))
				{
					profsr.Close();
					return;
				}
				// reset the user defined commands
				tftp.timeCommand = "";
			}

			tftp.lcname = arrs[4];
			tftp.rmname = arrs[6];
			if ((dirtype = arrs[8][0]) == 'U')
				Upload = true;
			else
				Upload = false;

			if (arrs[10][0] == 'A')
				allfile = true;
			else
				allfile = false;

			//manage the last transfer time
			string tsname = configs.tspath + @"\" + pname;
			// Without a record, or with all files requested, the 1900 date lets every file pass
			// the date filter in storerec.
			if (!allfile && File.Exists(tsname))
				lastupdate = new FileInfo(tsname).LastWriteTime;
			else
				lastupdate = new DateTime(1900, 1, 1);

			try {
				chkts = new TimeSpan(Convert.ToInt16(arrs[12]), 0, 0, 0);
			} catch {
				chkts = new TimeSpan(30, 0, 0, 0);
			}

			if (tftp.serverInfo.protocol == "Ftp")
			{
				//get way hours diff
				BestFtp.bform.setadjts(tftp);
				BestFtp.log.LogInfo(2, curpname + " Time Adjustment is set to " + tftp.ServerTimeOffset.Hours + " hours " + tftp.ServerTimeOffset.Minutes + " minutes");

				//for downloading files
				if (dirtype == 'D')
					lastupdate += tftp.ServerTimeOffset;
			}

			string ptype = arrs[14];
			if (ptype == null || ptype == "")
				ptype = "R";

			switch (ptype[0])
			{
				case 'R':
					backup = filesync = false;
					break;
				case 'B':
					backup = true;
					filesync = false;
					break;
				case 'F':
					backup = false;
					filesync = true;
					if (dirtype != 'L')
					{
						fsep = '\\';
						tsep = '/';
					} else
						fsep = '\0';
					break;
			}

			compress = arrs[16] == "True";
			mailto = arrs[18];

			inclist = arrs[20] == "True";
			string cmp = arrs[22];
			if (tftp.SessionId == 5 && filesync) // only added in Rev 1.3 for FileSync in background
				compare = (cmp == "True");
			
			bfprog = arrs[24];
			afprog = arrs[26];

			tftp.lgnscript = arrs[28];

			//check if the backup directory exist 
			string timeext = pname + "." + string.Format("{0:yyyy-MM-dd-HH}", DateTime.Now);

			if (backup) // do backup
			{
				if (!compress)
				{
					if (dirtype != 'U')
					{ // make a local directory
						// The backup folder is named per profile and hour. A second run in the
						// same hour wipes and reuses it.
						tftp.lcname = tftp.lcname + @"\" + timeext; // create the backup folder

						if (Directory.Exists(tftp.lcname)) // never happen unless same time tran
							rmtree(tftp.lcname);
						try {
							Directory.CreateDirectory(tftp.lcname);
						} catch {
						}
					} else
						tftp.rmname = tftp.rmname + @"/" + timeext;
				}
			}
			tftp.serverInfo.lcpath = tftp.lcname;
			tftp.serverInfo.rmpath = tftp.rmname;
			tftp.serverInfo.setlrmpath(tftp.rmname);

			syncall = true;

			// save the profile directories or files
			string fname;
			string fpath;

			// Items also step by 2. The last two entries are the empties left after the final line
			// break. syncall stays true only when no item is listed.
			for (int i = 30; i < arrs.Count() - 2; i += 2)
			{ // ignore blank lines, made last time by splite
				syncall = false; // something is specified
				fname = arrs[i];

				// An item line is a sign ('+' include, anything else exclude), then a kind ('r'
				// recursive dir, 'd' single dir, other = file), then one separator character, then
				// the path from index 3.
				fpath = fname.Substring(3);

				if (fname[1] == 'r')
				{ // is remote
					if (fname[0] == '+')
						rpdirs.Add(fpath);
					else
						rmdirs.Add(fpath);
				} else if (fname[1] == 'd')
				{ // is directory
					if (fname[0] == '+')
						pdirs.Add(fpath);
					else
						mdirs.Add(fpath);
				} else
				{ // is file
					if (fname[0] == '+')
						pfiles.Add(fpath);
					else
						mfiles.Add(fpath);
				}
			}
			profsr.Close();
		}

		void procsync()
		{
			string pfname;

			if (syncall)
			{ // it is the standard file transfer
				// Sync is two passes and the order matters. With collect true, the first side's
				// files are stored. With collect false, the second side is listed and each file is
				// matched against those stored entries.
				collect = true;

				if (dirtype == 'L')
					getldir(".", true);
				else
					getrdir(".", true, tftp);

				collect = false;
				getldir(".", true);

			} else
			{
				// get the profile to see what we have to transfer

				collect = true;
				// +r type
				for (int x = 0; x < rpdirs.Count; x++)
				{
					pfname = rpdirs[x].ToString();
					if (dirtype != 'D')
						getldir(pfname, true);
					else
						getrdir(pfname, true, tftp);
				}
				// +d type
				for (int x = 0; x < pdirs.Count; x++)
				{
					pfname = pdirs[x].ToString();

					if (dirtype != 'D')
						getldir(pfname, false);
					else
						getrdir(pfname, false, tftp);
				}
				// +f type
				for (int x = 0; x < pfiles.Count; x++)
				{
					pfname = pfiles[x].ToString();

					if (dirtype != 'D')
					{
						FileInfo fi = new FileInfo(cwd + @"\" + pfname);

						if (fi.Exists)
							storesync(pfname, fi.Length, fi.LastWriteTime);
					} else
					{
						string str;

						string listing = tftp.getrls(tftp, "LIST -aL " + pfname);
						string[] sl = listing.Split(sep);
						str = sl[0];

						if (str.Length > 4)
						{
							string[] fields = tftp.parse(str);
							// need to identify sub dir.. since we only get named dir from the server, it is ok
							if (!fields[3].Contains("DIR"))
								storesync(fields[0], ParseSize(fields[1]), DateTime.Parse(fields[2]));
						}
					}
				}
				collect = false;
				// the other side for +r type
				for (int x = 0; x < rpdirs.Count; x++)
				{
					pfname = rpdirs[x].ToString();
					// The second side may be a server, which uses '/'; fsep is '\0' for
					// local-to-local, so no replacement is made there.
					if (fsep != 0)
						pfname = pfname.Replace(fsep, tsep);
					if (dirtype == 'U')
						getrdir(pfname, true, tftp);
					else
						getldir(pfname, true);
				}
				// the other side for +d type
				for (int x = 0; x < pdirs.Count; x++)
				{
					pfname = pdirs[x].ToString();
					if (fsep != 0)
						pfname = pfname.Replace(fsep, tsep);

					if (dirtype == 'U')
						getrdir(pfname, false, tftp);
					else
						getldir(pfname, false);
				}

				// the other side for +f type
				for (int x = 0; x < pfiles.Count; x++)
				{
					pfname = pfiles[x].ToString();
					if (fsep != 0)
						pfname = pfname.Replace(fsep, tsep);

					if (dirtype != 'U')
					{
						FileInfo fi = new FileInfo(cwd + @"\" + pfname);

						if (fi.Exists)
							storesync(pfname, fi.Length, fi.LastWriteTime);
					} else
					{
						string str;

						string listing = tftp.getrls(tftp, "LIST -aL " + pfname);
						string[] sl = listing.Split(sep);
						str = sl[0];

						if (str.Length > 4)
						{
							string[] fields = tftp.parse(str);
							// need to identify sub dir.. since we only get named dir from the server, it is ok
							if (!fields[3].Contains("DIR"))
								storesync(fields[0], ParseSize(fields[1]), DateTime.Parse(fields[2]));
						}
					}
				}

			}
			//for filecompare, sync again
			if (sform != null)
				sform.Invoke(udsyncviewevent, "", "-", "");
			else
			{
				// Anything still not null was seen only in the first pass, so it is verified here
				// as a one-sided file. The list is cleared afterwards so the next run starts
				// empty.
				for (int x = 0; x < syncfiles.Count; x++)
				{
					if (syncfiles[x] == null)
						continue;
					SyncItem ss = (SyncItem)syncfiles[x];
					verifysync(ss); 
				}
				syncfiles.Clear();
			}
		}

		// process the transfer a profile
		void procxfer()
		{
			if (tftp.SessionId == 5 && compress)
			{
				setcmpenv();
			}

			if (syncall)
			{ // it is the standard file transfer
				if (dirtype != 'D')
					getldir(".", true);
				else
					getrdir(".", true, tftp);
			} else
			{
				// get the profile to see what we have to transfer

				// +r type
				for (int x = 0; x < rpdirs.Count; x++)
				{
					if (pause)
						return;

					string pfname = rpdirs[x].ToString();
					if (dirtype != 'D')
						getldir(pfname, true);
					else
						getrdir(pfname, true, tftp);
				}
				// +d type
				for (int x = 0; x < pdirs.Count; x++)
				{
					if (pause)
						return;

					string pfname = pdirs[x].ToString();

					if (dirtype != 'D')
						getldir(pfname, false);
					else
						getrdir(pfname, false, tftp);
				}
				// +f type
				for (int x = 0; x < pfiles.Count; x++)
				{
					if (pause)
						return;

					string pfname = pfiles[x].ToString();

					if (dirtype != 'D')
					{
						FileInfo fi = new FileInfo(cwd + @"\" + pfname);

						if (fi.Exists)
							storerec(pfname, fi.Length.ToString(), fi.LastWriteTime);
					} else
					{
						string str;

						string listing = tftp.getrls(tftp, "LIST -aL " + pfname);
						string[] sl = listing.Split(sep);
						str = sl[0];

						if (str.Length > 4)
						{
							string[] fields = tftp.parse(str);
							// need to identify sub dir.. since we only get named dir from the server, it is ok
							if (!fields[3].Contains("DIR"))
								storerec(fields[0], fields[1], DateTime.Parse(fields[2]));
						}
					}
				}
			}

			// end the thead with dummy parameters (length == "-" with empty name and wtime)
			if (xform != null && dirtype == 'D')
				xform.Invoke(udupviewevent, "", "-", "");
		}

		// get the local directories
		// recursive to iterate through directories
		bool getldir(string dname, bool recur)
		{
			DirectoryInfo di;

			string pdir;

			try {
				if (!filesync || collect)
				{
					if (dirtype == 'L')
					{
						if (dname == ".")
							pdir = tftp.rmname;
						else
							pdir = tftp.rmname + @"\" + dname;
						// For local-to-local the "remote" field holds the source folder, so
						// listing reads from rmname and copies go to lcname.
						di = new DirectoryInfo(pdir);
					} else
					{
						di = new DirectoryInfo(tftp.lcname + @"\" + dname);

						//make a remote directory
						if (!compress)
						{
							// Remote folders are created one level at a time, for example "a\b"
							// creates "a" and then "a\b", because a server may refuse to create
							// nested folders in one step.
							string[] arr = dname.Split('\\');
							string pname = "";

							for (int x = 0; x < arr.Count(); x++)
							{
								if (arr[x] == ".")
									continue;
								else if (pname == "")
									pname = arr[x];
								else
									pname = pname + @"\" + arr[x];

								tftp.MakeRemoteDir(tftp, pname);
							}
						}
					}
				} else
				{ // get remote directory for file sync
					if (dname == ".")
						pdir = tftp.lcname;
					else
						pdir = tftp.lcname + @"\" + dname;

					di = new DirectoryInfo(pdir);

				}
			} catch {
				return false;
			}

			if (recur)
			{
				try {

					DirectoryInfo[] dis = di.GetDirectories();

					string subdname;

					for (int x = 0; x < dis.Length; x++)
					{
						DirectoryInfo idi = dis[x];

						if (!BestFtp.hidden && (idi.Attributes & FileAttributes.Hidden) == FileAttributes.Hidden)
							continue;

						if (dname == ".")
							subdname = idi.Name;
						else
							subdname = dname + @"\" + idi.Name;

						// Excluded directories, and their whole subtree, are skipped.
						if (rmdirs.Contains(subdname) || mdirs.Contains(subdname))
							continue;

						getldir(subdname, true);
					}
					if (!mdirs.Contains(dname))
						getlfiles(dname, di);
				} catch (Exception e) {
					MessageBox.Show(e.Message);
				}
			} else
				getlfiles(dname, di);

			return true;
		}

		// get the files and store them
		void getlfiles(string dpath, DirectoryInfo di)
		{
			try {
				// Strips a leading "." or ".\" so stored names are relative to the base folder.
				if (dpath[0] == '.')
				{
					if (dpath.Length == 1)
						dpath = "";
					else if (dpath[1] == '\\')
						dpath = dpath.Substring(2);
				}

				string fname;
				FileInfo[] fis = di.GetFiles();

				//files
				foreach (FileInfo file in fis)
				{
					if (!BestFtp.hidden && (file.Attributes & FileAttributes.Hidden) == FileAttributes.Hidden)
						continue;

					if (dpath != "")
						fname = dpath + @"\" + file.Name;
					else
						fname = file.Name;

					if (!mfiles.Contains(fname)) // not in manual file list
					{
						if (filesync)
							storesync(fname, file.Length, file.LastWriteTime);
						else
							storerec(fname, file.Length.ToString(), file.LastWriteTime);
					}
				}
			} catch (Exception e) {
				BestFtp.log.LogError(2, "Failed to get local files [ " + e.Message + " ]"); 
				if (tftp.SessionId != 5)
					MessageBox.Show(e.Message);
			}
		}

		// get remote dir files and store them
		void getrdir(string bdir, bool recur, FtpSession tftp)
		{
			char[] ch = { '\n' };

			string listing = BestFtp.bftp.getrls(tftp, "LIST -aL " + bdir);
			string[] rls = listing.Split(ch);

			string ldir = tftp.lcname;
			if (bdir != ".")
				ldir = ldir + "\\" + bdir.Replace("/", "\\");

			try { // make the local directory in case it doesn't exist while local is not compress
				if (!Directory.Exists(ldir) && !compress)
					Directory.CreateDirectory(ldir);
			} catch (Exception e) {
				BestFtp.log.LogError(2, "Failed to get remote directory [ " + e.Message + " ]"); 
				if (tftp.SessionId != 5)
					MessageBox.Show(e.Message);
			}

			for (int i = 0; i < rls.Length; i++)
			{ // get each directory and file

				string str = rls[i]; // don't change the old string, will screw listing spliting
				string dname;

				// Skips blank and short listing lines such as totals; real entries are longer.
				if (str.Length <= 4) // modelist are 10, we check 4 in case windows nt
					continue;

				// The parsed fields are: 0 name, 1 size, 2 date, 3 type, where "DIR" marks a
				// directory.
				string[] fields = tftp.parse(str);

				if (fields[0] == "" || fields[0] == "." || fields[0] == "..")
					continue;

				// an entry of a listing names one item in this directory only
				if (fields[0].IndexOf('/') >= 0 || fields[0].IndexOf('\\') >= 0)
				{
					BestFtp.log.LogWarning(2, "Skipped remote entry " + fields[0] + " in " + bdir);
					continue;
				}

				dname = bdir + "/" + fields[0];

				if (!fields[3].Contains("DIR"))
				{  // File
					// Files are skipped when their directory is listed as excluded or the file
					// itself is.
					if (!mdirs.Contains(bdir) && !mfiles.Contains(dname)) // only save not in manual file list
					{
						if (filesync)
							storesync(dname, ParseSize(fields[1]), DateTime.Parse(fields[2]));
						else
							storerec(dname, fields[1], DateTime.Parse(fields[2]));
					}
				} else
				{		// Directory
					if (!recur)
						continue;

					if (rmdirs.Contains(dname))
						continue;

					//get subdir recursively and store them
					getrdir(dname, recur, tftp);
				}
			}
		}

		// save the record for the current transfer, for a future one
		public void storets(string tsname, string pname)
		{
			string tspath = configs.tspath + @"\" + pname;
			// The previous record is renamed with its own last write time as suffix, for example
			// "name.2020-01-31 0930". checklist later deletes such copies once they are older than
			// chkts.
			string sdate = tspath + "." + string.Format("{0:yyyy-MM-dd HHmm}", File.GetLastWriteTime(tspath)); // append sdate

			try {
				File.Delete(sdate); // this should not be necessary ..
			} catch {
			}

			try {
				if (File.Exists(tspath))
					File.Move(tspath, sdate); // save the last ts for another
			} catch {
				if (tftp.SessionId != 5)
					MessageBox.Show("Please close transfer list form now, or the transfer record will be lost !", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				try {
					File.Move(tspath, sdate);
				} catch {
				}
			}

			try {
				// A move keeps the write time set just before, which later calls depend on.
				File.Move(tsname, tspath); // dont't change the save as date time
			} catch {
			}
		}
		// update the background ui
		public void bgupstat(char stype, string profname, string status, string lcname, string rmname)
		{
			if (stype == 'b')
			{ // regular scheduled bg tran
				if (profname != null)
					BestFtp.bform.bgprofname.Text = profname;
				if (status != null)
					BestFtp.bform.bglblstatus.Text = status;

				if (lcname != null)
					BestFtp.bform.bglcpath.Text = lcname;

				if (rmname != null)
					BestFtp.bform.bgrmpath.Text = rmname;
			} else if (stype == 'f')
			{ // foreground tran
				if (status != null)
					BestFtp.bform.fglblstatus.Text = status;

				if (lcname != null)
					BestFtp.bform.fglcpath.Text = lcname;

				if (rmname != null)
					BestFtp.bform.fgrmpath.Text = rmname;

			} else if (stype == 's')
			{ // for the spcial case of ftp put filename scheduled at right time
				ListViewItem lvi;

				// For the 's' kind the profile argument carries a list index.
				int idx = System.Convert.ToInt16(profname);

				//update to delete last time transfer
				if (status != null)
				{ // to reset the flag
					if (idx >= BestFtp.bgform.UploadView.Items.Count) //only when there are files put..
						return;
					lvi = BestFtp.bgform.UploadView.Items[idx];

					lvi.SubItems.Add("");
					lvi.SubItems.Add("");
					lvi.SubItems.Add(status);
				} else
				{
					// first limits this fill of the view to a single time.
					if (first) //reset everyone
					{
						try {
							for (int x = 0; x < tranfiles.Count; x++)
							{
								lvi = BestFtp.bgform.UploadView.Items.Add(tranfiles[x].ToString());
								if (x < idx)
								{
									lvi.SubItems.Add("");
									lvi.SubItems.Add("");
									lvi.SubItems.Add("Completed");
								}
							}
							first = false;
						} catch {
						}
					}
				}
			}
		}

		// check the directory and remove some old ones
		public void checklist()
		{
			// first, check if there are some unexpected files
			DirectoryInfo ti = new DirectoryInfo(configs.tspath);
			FileInfo[] fis = ti.GetFiles();
			DateTime rdt;

			foreach (FileInfo file in fis)
			{
				// A file named the profile name, ".", then a record date is a dated copy. It is
				// deleted once its age exceeds the profile's day count (default 30).
				if (file.Name.StartsWith(curpname + ".") && DateTime.TryParseExact(file.Name.Substring(curpname.Length + 1), "yyyy-MM-dd HHmm", null, System.Globalization.DateTimeStyles.None, out rdt)
					&& (DateTime.Now.Subtract(file.LastWriteTime) > chkts))
				{
					File.Delete(configs.tspath + @"\" + file.Name);
				}
			}
		}

		// store transfer records.
		public void storerec(string name, string size, DateTime dt)
		{ // for download, actually store the upload
			if (pause)
				return;
			//checking last update
			if (!allfile && dt < lastupdate)
				return;

			ListViewItem lvi;

			long flen = ParseSize(size);
			if (tftp.SessionId == 5)
			{ // no ui needed in bg, but we need to verify size	
				tftp.total = flen;
				tftp.totalsent = 0;
				bgtotal += flen;

				// In the background each file is transferred as soon as it is listed. In the
				// foreground it is only added to the view.
				if (!transferone(tftp.cmdsocket, bgsw, name, dt))
					BestFtp.log.LogInfo(2, "Transfer " + name + " failed!");
			} else
			{
				string fsize, fdate;
				
				fdate = string.Format("{0:yyyy-MM-dd HH:mm}", dt);

				tftp.total += flen;

				if (flen == 0)
					fsize = "0";
				else
					fsize = string.Format("{0:###,###,###}", flen);

				if (xform.InvokeRequired)
					xform.Invoke(udupviewevent, name, fsize, fdate);
				else
				{ // impossible since xform thread is upview thread
					lvi = lv.Items.Add(name);
					lvi.SubItems.Add(fsize);
					lvi.SubItems.Add(fdate);
					lvi.SubItems.Add("");
				}
			}
		}

		// store synchronize records.
		public void storesync(string name, long len, DateTime dt)
		{
			if (name == "")
				return;

			if (name[0] == '.' && (name[1] == '\\' || name[1] == '/'))
				name = name.Substring(2);

			if (tftp.SessionId == 5)
			{
				if (collect)
				{ // no echo back feature for background tasks
					SyncItem s = new SyncItem();
					s.fname = name;
					s.mlen = len;
					s.mdt = dt;
					// slen -1 means "not yet seen on the other side"; the second pass fills it in,
					// or verifysync treats it as machine-only.
					s.slen = -1;
					syncfiles.Add(s);
				} else
				{ // ignore the rest part
					string bname = name;
					// Names from the first pass are compared in '/' form when a server is
					// involved. bname keeps the unconverted name for a file that is found only
					// here.
					if (dirtype != 'L')
						name = name.Replace('\\', '/'); //change it first
					// get the file handles
					int i;
					for (i = 0; i < syncfiles.Count; i++)
					{
						if (syncfiles[i] == null)
							continue;
						SyncItem ss = (SyncItem) syncfiles[i];

						if (ss.fname == name)
						{ // update the time
							ss.slen = len;
							ss.sdt = dt;
							verifysync(ss);
							// Matched entries are nulled rather than removed, so indexes stay
							// valid during the scan. Every loop over syncfiles skips nulls.
							syncfiles[i] = null;
							break;
						}
					}
					// The loop reached the end without a match, so the file exists only on the
					// second side; mlen -1 makes verifysync copy it back.
					if (i == syncfiles.Count)
					{
						SyncItem s = new SyncItem();
						s.fname = bname;
						s.mlen = -1;
						s.slen = len;
						s.sdt = dt;

						verifysync(s);
					}
				}
			} else
			{
				string fdate;

				fdate = string.Format("{0:yyyy-MM-dd HH:mm}", dt);

				if (sform != null && sform.InvokeRequired)
					sform.Invoke(udsyncviewevent, name, len.ToString(), fdate);
			}
		}

		public bool verifysync(SyncItem s)
		{
			/* 
			 * find which side is newer, then
			 *   if compare is asked, compare files
			 *     if matched do not transfer
			 *     else do transfer
			 *   else do transfer
			 */
			int xdir = 0;
			DateTime dt;
			long len;
			bool cmp = compare;
			
			// A negative length marks a side where the file was not found (see the -1 set in
			// storesync). Content comparison is turned off because there is nothing to compare
			// against, and the file is copied toward the missing side.
			if (s.mlen < 0)
			{
				if (cmp)
					cmp = false;
				xdir = 2;
			} else if (s.slen < 0)
			{
				if (cmp)
					cmp = false;
				xdir = 1;
			} else
			{
				TimeSpan barrel = new TimeSpan(0, 1, 0);  //1 min
				// The machine time is shifted by the server offset before comparing. Only a lead
				// of more than one minute counts as "machine newer". Example: mdt 10:05, offset 0,
				// sdt 10:03 gives 2 min, so the file goes machine to server. A lead between 0 and
				// 1 min leaves xdir 0 and nothing is transferred.
				TimeSpan ftsb = (s.mdt - tftp.ServerTimeOffset) - s.sdt;

				if (ftsb > barrel) // machine file is newer
					xdir = 1;
				else if (ftsb < new TimeSpan(0)) // server file is newer
					xdir = 2;
				else if (s.mlen != s.slen)
					bgsw.WriteLine(s.fname + " has same timestamp, but size is different. Not transferred !");
			}

			// When xdir is 0 the server length and date are used, so tftp.total still grows by the
			// server size for files that are not transferred.
			if (xdir == 1)
			{
				len = s.mlen;
				dt = s.mdt;
			} else
			{
				len = s.slen;
				dt = s.sdt;
			}
			tftp.total += len;
			bool ret = true;

			if (xdir > 0)
			{
				if (cmp)
				{
					if (dirtype == 'L')
						ret = BestFtp.bform.comparefile(tftp.lcname + @"\" + s.fname, tftp.rmname + @"\" + s.fname);
					else
						ret = BestFtp.bform.comparerlfile(tftp, s.fname);
				} else
					ret = false;
			}
			
			// ret stays true when no direction was chosen or when the content comparison matched;
			// only false causes a transfer.
			if (!ret) // need to transfer
				return transfersync(bgsw, s.fname, xdir, dt, len);
			return true;
		}

		void udbgprb(int val)
		{
			BestFtp.bform.prbmain.Value = val; //update bg prb 	
		}

		// xdir 1 or 2 gives the direction. return true/false
		public bool transfersync(StreamWriter sw, string fname, int xdir, DateTime dt, long len)
		{
			string direct;
			bool ret = true;

			filecnt++;

			if (fname[0] == '.')
			{
				if (dirtype == 'D')
				{ // local to local use '\'
					if (fname[1] == '\\')
						fname = fname.Substring(2);
				} else if (fname[1] == '/') //for ftp
					fname = fname.Substring(2);
			}

			if (tftp.SessionId != 5)
			{
				if (pause)
					return true;

				// When resuming, the first waitpos files were already done; they are counted down
				// and skipped without a transfer.
				if (waitpos > 0)
				{
					waitpos--;
					return true;
				}
				else
                    { // sync process finish when waitpos == 0
				curpos++;
			     }
			}

			if (xdir == 1)
				direct = "=>";
			else
				direct = "<=";

			if (tftp.SessionId == 5)
			{ // no ui needed in bg
				BestFtp.bform.Invoke(bgupstatevent, 'b', null, "Transferring " + fname + " " + direct + " ...", null, null);
				BestFtp.log.LogDebug(2, "Bg Transfer " + fname);
				bgtotal += len;
			} else
			{
				BestFtp.log.LogDebug(2, "Transfer " + fname);
			}

			direct = direct + " " + fname;	// for kept exception

			if (dirtype == 'L')
			{
				string topath;
				string frpath;
				int spos;
				string parr;

				frpath = tftp.rmname + @"\" + fname;
				topath = tftp.lcname + @"\" + fname;

				try {
					if (xdir == 1)
					{
					  //create the local path
						if (File.Exists(topath))
							File.Delete(topath);
						else if ((spos = fname.LastIndexOf('\\')) > 0)
						{
							parr = fname.Substring(0, spos);
							if (parr != lcurdir)
							{
								if ((spos = lcurdir.IndexOf(parr)) != 0 || lcurdir[spos + 1] != '\\')
									preparelcdir(tftp.lcname, parr);
								lcurdir = parr;
							}
						}

						File.Copy(frpath, topath, true);
						
						tftp.totalsent += len;
						// use invoke
						if (tftp.SessionId == 5)
						{
							// 300 is the full scale of the progress bar; getprbval scales the
							// sent/total ratio to 300.
							BestFtp.bform.Invoke(udbgprbevent, 300);
						} else if (sform != null)
						{
							try {
								sform.prbsform.Value = getprbval();
							} catch {
							}
						}

						File.SetLastWriteTime(topath, dt);
					} else
					{
					  //create the local path
						if (File.Exists(frpath))
							File.Delete(frpath);
						else if ((spos = fname.LastIndexOf('\\')) > 0)
						{
							parr = fname.Substring(0, spos);
							if (parr != rcurdir)
							{
								if ((spos = rcurdir.IndexOf(parr)) != 0 || rcurdir[spos + 1] != '\\')
									preparelcdir(tftp.rmname, parr);
								rcurdir = parr;
							}
						}

						File.Copy(topath, frpath, true);
						
						tftp.totalsent += len;
						if (tftp.SessionId == 5)
						{
							BestFtp.bform.Invoke(udbgprbevent, 300);
						} else if (sform != null)
						{
							try {
								sform.prbsform.Value = getprbval();
							} catch {
							}
						}

						File.SetLastWriteTime(frpath, dt);
					}
				} catch
				{
					ret = false;
				}
			} else
			{
				// Server paths use '/'; a leading "./" is dropped so names are relative to the
				// current server folder.
				fname = fname.Replace('\\', '/');
				if (fname[0] == '.' && fname[1] == '/')
					fname = fname.Substring(2);
				if (xdir == 2)
				{
					int spos;
					string parr;
					if ((spos = fname.LastIndexOf('/')) > 0)
					{
						parr = fname.Substring(0, spos);
						if (rcurdir != parr)
						{ // need to make new dir
							// Server folders are prepared only when the parent path changes from
							// the previous file's.
							preparermdir(parr);
							rcurdir = parr;
						}
					}
					ret = tftp.upload(tftp, fname, dt);
				} else
				{
					int spos;
					string parr;
					if ((spos = fname.LastIndexOf('/')) > 0)
					{
						parr = fname.Substring(0, spos);
						if (parr != lcurdir)
						{
							if (!(lcurdir != "" && (spos = lcurdir.IndexOf(parr)) == 0 && lcurdir[spos + 1] == '\\'))
								preparelcdir(tftp.lcname, parr);
							lcurdir = parr;
						}
					}
					ret = tftp.download(tftp, fname, dt);
				}
			}

			if (!ret)
			{
				errcnt++;
				direct += " *** transfer failed";
			}
			try {
				sw.WriteLine(direct);
			} catch
			{
			}

			return ret;
		}

		// for BG scheduled transfer one file
		public bool transferone(Socket cmdsock, StreamWriter sw, string fname, DateTime dt)
		{
			string cm;
			bool ret = true;

			filecnt++;

			if (pause)
				return true;

			if (waitpos > 0)
			{
				waitpos--;
				return true;
			}
			else { // transfer process finish when waitpos == 0
			curpos++;
		     }

			if (BestFtp.bform.InvokeRequired)
			{
				BestFtp.bform.Invoke(bgupstatevent, 'b', null, "Transferring " + fname + " ...", null, null);

				BestFtp.log.LogDebug(2, "Bg Transfer " + fname);
			} else
				BestFtp.log.LogDebug(2, "Transfer " + fname);

			cm = fname;
			//if it is upload, replacle it first
			if (Upload)
			{
				if (!compress)
				{
					cm = fname.Replace(@"\", "/");

					string parr;
					// A new server folder is prepared only when the parent part changes from the
					// previous file's.
					if (fname.Contains("/") && (parr = fname.Substring(0, fname.LastIndexOf("/"))) != curdir)
					{
						curdir = parr;
						preparermdir(curdir);
					}

					ret = tftp.upload(tftp, cm, dt);
				}
			} else
			{
				if (dirtype == 'L')
				{ // copy the local file to local
					if (tftp.SessionId == 5)
					{ // to update the file transfer view, we need to wait until refresh it
						BestFtp.bform.Invoke(udbgprbevent, 0);
					}
					if (tftp.SessionId == 5)
					{
						string parr;

						if (fname.Contains(@"\") && (parr = fname.Substring(0, fname.LastIndexOf(@"\"))) != curdir)
						{
							curdir = parr;
							preparelcdir(tftp.lcname, curdir);
						}
					}
					ret = putlcfile(fname);

					if (tftp.SessionId == 5)
						BestFtp.bform.Invoke(udbgprbevent, 300);
					else if (sform != null)
						sform.prbsform.Value = getprbval();
					else if (xform != null)
						xform.ProgressBar.Value = getprbval();
				} else
				{
					ret = tftp.download(tftp, cm, dt);
				}
			}

			if (!ret)
			{
				errcnt++;
				cm += " *** transfer failed";
			}
			try {
				sw.WriteLine(cm);
			} catch
			{
			}

			return ret;

		}

		public void preparelcdir(string bdir, string dir)
		{
			char delim;

			if (dir.Contains('/'))
				delim = '/';
			else
				delim = '\\';

			string[] parr = dir.Split(delim);

			dir = "";
			for (int i = 0; i < parr.Length; i++)
			{
				if (parr[i] == ".")
					continue;
				else if (dir == "")
					dir = parr[i];
				else
					dir = dir + @"\" + parr[i];

				try {
					Directory.CreateDirectory(bdir + @"\" + dir);
				} catch { // in case there is no right or folder exists..
					continue;
				}
			}
		}

		public void preparermdir(string dir)
		{
			char delim = '/';
			string[] parr = dir.Split(delim);

			dir = "";
			for (int i = 0; i < parr.Length; i++)
			{
				if (parr[i] == ".")
					continue;
				else if (dir == "")
					dir = parr[i];
				else
					dir = dir + @"/" + parr[i];

				// rmpaths remembers the folders already created this run, so each server folder is
				// requested once. getprof clears it.
				if (!rmpaths.Contains(dir))
				{
					rmpaths.Add(dir);
					tftp.MakeRemoteDir(tftp, dir);
				}
			}
		}

		public bool putlcfile(string fname)
		{
			string frpath;
			string topath;

			frpath = tftp.rmname + @"\" + fname;
			topath = tftp.lcname + @"\" + fname;

			try {
				File.Copy(frpath, topath, true);
				// A single local copy is reported as fully sent.
				tftp.totalsent = tftp.total;

				//also change the timestamp
				File.SetLastWriteTime(topath, File.GetLastWriteTime(frpath));
				return true;
			} catch (Exception e)
			{
				if (tftp.SessionId != 5)
					MessageBox.Show(e.Message);
				else
					bgerror = true;
				BestFtp.log.LogError(2, "copy - " + e.Message);
				return false;
			}
		}

		// collect the legal files and store them
		public void bgstoreone(Socket cmdsock, ArrayList al, string fname)
		{
			string cm;
			
			if (BestFtp.bform.InvokeRequired)
			{
				BestFtp.bform.Invoke(bgupstatevent, 'b', null, "Transferring " + fname + " ...", null, null);
			}

			if (Upload)
			{
				cm = fname.Replace(@"\", "/");
				al.Add(cm);
			}
			else{
				cm = fname;
				al.Add(cm);
			}
		}

		// firstly and recursively, delete the directory to get a empty folder
		public void rmtree(string treename)
		{
			try {
				//remove files
				string[] subfiles = Directory.GetFiles(treename);
				string subfile;

				for (int i = 0; i < subfiles.Length; i++)
				{
					subfile = subfiles[i];
					File.Delete(subfile);
				}
				//remove folder
				string[] subfolders = Directory.GetDirectories(treename);
				string subfolder;

				for (int i = 0; i < subfolders.Length; i++)
				{
					subfolder = subfolders[i];
					rmtree(subfolder);
				}
				Directory.Delete(treename);
			} catch (Exception e)
			{
				BestFtp.log.LogError(2, treename + " " + e.Message);
			}
		}

		// compress the collected files into a zip file
		public bool docompress()
		{
			bool ret;

			// The zip is named after the temporary folder and written to the original destination,
			// or to the temp directory before an upload.
			string zipfile = zipdir + ".zip";
			string savepath = cmpsavepath + @"\" + zipfile;

			FileInfo zf = new FileInfo(savepath);
			
			BestFtp.log.LogInfo(2, "Compressing " + zipdir + " to " + savepath);

			if (zf.Exists)
			{
				try {
					zf.Delete();
				} catch(Exception e) {
					BestFtp.log.LogError(2, e.Message); 
					return false;
				}
			}

			ret = true;
			string oripath = BestFtp.tempdir + @"\" + zipdir;

			try {
				using (ZipOutputStream s = new ZipOutputStream(zf.Create()))
				{
					s.SetLevel(9); // Deflater.BESTCOMPRESSION;
					ret = compressdir(oripath, oripath.Length, s);
					s.Close();
				}

			} catch (Exception e)
			{
				if (tftp.SessionId != 5)
					MessageBox.Show(e.Message);
				BestFtp.log.LogError(2, "Zip - " + e.Message);
				return false;
			}

			// The temporary folder is removed once its contents are in the zip.
			rmtree(oripath);

			if (!ret)
			{ // delete the file, it is erroroneous
				try {
					zf.Delete();
				} catch
				{
				}
			}
			return ret;
		}

		// send mail status
		public string sendstatus(string mmsg)
		{
			MailMessage m = null;
			try {
				// The status is sent from and to the same address. The transfer record is attached
				// only when inclist is set and the run had no error.
				m = new System.Net.Mail.MailMessage(
					new MailAddress(mailto),
					new MailAddress(mailto));

				m.Subject = "File Transfer Status";

				if (inclist && !bgerror)
					m.Attachments.Add(new Attachment(configs.tspath + @"\" + curpname));

				m.Body = mmsg;

				SmtpClient sc = new SmtpClient(BestFtp.smtpsvr);

				// With no SMTP user configured, the process's default credentials are used.
				if (BestFtp.smtpuser != "")
				{
					NetworkCredential nc = new NetworkCredential(BestFtp.smtpuser, BestFtp.smtppword);
					sc.UseDefaultCredentials = false;
					sc.Credentials = nc;
				} else
					sc.Credentials = CredentialCache.DefaultNetworkCredentials;

				sc.Send(m);
				return " Successful!";
			} catch (Exception e)
			{
				return e.Message;
			} finally {
				// The attachments are disposed on their own too, so the record is let go on Mono.
				if (m != null) { m.Attachments.Dispose(); m.Dispose(); }
			}
		}

		// recursively compress contents of directory
		private bool compressdir(string dname, int plen, ZipOutputStream zs)
		{
			string[] dnames = Directory.GetDirectories(dname);

			string subdname;
			FileStream fs = null;

			for (int d = 0; d < dnames.Length; d++)
			{
				subdname = dnames[d];
				if (!compressdir(subdname, plen, zs))
					return false;
			}

			try {
				string[] allnames = Directory.GetFiles(dname);

				string fpath;
				string entname;

				byte[] buffer;
				ZipEntry entry;
				int bytes_read;

				for (int f = 0; f < allnames.Length; f++)
				{
					fpath = allnames[f];

					// Entry names are relative to the zipped folder; plen+1 drops the separator,
					// and zip entries use '/'.
					entname = fpath.Substring(plen + 1).Replace('\\', '/');

					fs = System.IO.File.Open(fpath, FileMode.Open, FileAccess.Read, FileShare.Read);

					entry = new ZipEntry(entname);
					entry.DateTime = File.GetLastWriteTime(fpath);
					entry.Size = fs.Length;

					zs.PutNextEntry(entry);

					// Reads in blocks of at most 10240 bytes; a smaller file gets a buffer of its
					// exact size.
					if (fs.Length > 10240)
						buffer = new byte[10240];
					else
						buffer = new byte[fs.Length];

					do {
						bytes_read = fs.Read(buffer, 0, buffer.Length);
						zs.Write(buffer, 0, bytes_read);
					} while (bytes_read > 0);
					fs.Close();
				}
			} catch (Exception e)
			{
				if (fs != null) fs.Close();
				if (tftp.SessionId != 5)
					MessageBox.Show(e.Message);
				BestFtp.log.LogError(2, e.Message);
				return false;
			}
			return true;
		}

		public void setcmpenv()
		{
			if (backup)
				zipdir = curpname + "_" + string.Format("{0:yyyy-MM-dd-HH}", DateTime.Now);
			else if (tftp.SessionId == 5)
				zipdir = curpname + "_bg";
			else
				zipdir = curpname + "_fg";

			cmpdir = dirtype;

			if (dirtype != 'U')
			{ // compress the directory

				cmpsavepath = tftp.lcname;
				//change tftp.lcname..
				tftp.lcname = BestFtp.tempdir + @"\" + zipdir;

				try {
					Directory.CreateDirectory(tftp.lcname);
				} catch {
				}
			} else {
				cmpsavepath = tftp.rmname;
				// For upload, files are first copied locally from the real local folder into the
				// temporary folder, so the direction becomes local-to-local. The zip is uploaded
				// afterwards.
				tftp.rmname = tftp.lcname;
				tftp.lcname = BestFtp.tempdir + @"\" + zipdir;

				try {
					Directory.CreateDirectory(tftp.lcname);
				} catch {
				}

				//in this case, we need to traverse like download use lcurdir..
				dirtype = 'L';
				Upload = false;
			}
		}

		/// <summary>
		/// Returns true on error; profproc stores the result as bgerror. A failed zip counts as an
		/// error, and a successful upload returns false.
		/// </summary>
		public bool proccompress()
		{
			// Restores the direction saved by setcmpenv. '\0' means setcmpenv did not run.
			dirtype = cmpdir;

			if (dirtype == '\0')
				return true;

			string save;

			// get ready for compress
			save = cmpsavepath; // the save folder is in cmpsavepath
			if (dirtype == 'U')
			{
				tftp.lcname = tftp.lcname + ".zip";
				tftp.rmname = cmpsavepath;
				save = BestFtp.tempdir;

				Upload = true;
			} else
				tftp.lcname = cmpsavepath; // may as well the save path

			BestFtp.log.LogInfo(2, "Process " + dirtype + " type compression. From=" + cmpsavepath + " To=" + save);

			cmpsavepath = save;

			try { // would inform the ui view
				tftp.serverInfo.binary = true;
			} catch {
			}

			if (!docompress())
				return true;

			tftp.lcname = BestFtp.tempdir; // it is a good place to use temp directory as the local directory..
			tftp.totalsent = 0;

			bool ret = false;

			if (dirtype == 'U')
			{
				BestFtp.log.LogInfo(2, "Upload " + zipdir + ".zip to " + tftp.serverInfo.getaddr()); 
				string zipfile = BestFtp.tempdir + @"\" + zipdir + ".zip";

				if (File.Exists(zipfile))
					ret = tftp.upload(tftp, zipfile, zipdir + ".zip", false, DateTime.Now);

				if (ret)
				{ // delete the file, we don't need it now..
					ret = false;
					try {
						File.Delete(zipfile);
					} catch
					{
					}
				} else
					ret = true;
			} // else we are done

			return ret;
		}

		public void setaction(ListViewItem li, int idx)
		{
			li.UseItemStyleForSubItems = false;
			li.SubItems[3].ForeColor = Color.White;
			switch (idx)
			{

				case 1: //<= local to server
					li.SubItems[3].BackColor = Color.Red;
					li.SubItems[3].Text = "=>";
					break;

				case 2: //=> server to local
					li.SubItems[3].BackColor = Color.Green;
					li.SubItems[3].Text = "<=";
					break;

				default: //==  both the same
					li.SubItems[3].BackColor = Color.SteelBlue;
					li.SubItems[3].Text = "==";
					break;
			}
		}

		// calcuate progress bar position
		int getprbval()
		{
			int val;

			val = (int)((double)tftp.totalsent / tftp.total * 300);
			// Never returns 0; a zero result becomes 2.
			if (val == 0)
				val = 2;
			return val;
		}

		public bool execprog(string prog)
		{
			return execprog(prog, 0);
		}

		public bool execprog(string prog, int tmo)
		{
			execerr = false;

			Process pr = Process.Start(prog);
			BestFtp.log.LogInfo(2, "Execute " + prog);

			// A timeout of 0 waits without limit. The before-transfer program gets 30 seconds and
			// is killed if it is still running.
			if (tmo == 0)
				pr.WaitForExit();
			else
			{
				pr.WaitForExit(tmo);

				if (!pr.HasExited)
				{
					BestFtp.log.LogError(2, prog + " seems hung ! Forcing process to exit");
					pr.Kill();
					execerr = true;
					return false;
				}
			}
			return true;
		}

		//check schedule
		private void schedelapsed(Object source, System.Timers.ElapsedEventArgs e)
		{
			schsform = BestFtp.schsform;

			// curts counts down in 1-minute ticks, matching the timer interval set in OnInit.
			curts -= tickts;
			if (curts <= new TimeSpan(0))
			{
				// The timer is stopped while a job runs so ticks do not pile up during a long
				// transfer. schedinit rebuilds the queue, and restarts the timer when it holds a job.
				OnStop();
				BestFtp.scheds.RemoveAt(0); // the job that runs now leaves the queue
				if (curpname == "System Cleanup")
					BestFtp.bform.docleanup();
				else
					BestFtp.bgti.profproc(curpname);

				if(curpname != null)
				{
					BestFtp.bgti.schedinit();
				}
			}
		}

		public void OnInit()
		{
			stimer.Elapsed -= new System.Timers.ElapsedEventHandler(schedelapsed); // attached once
			stimer.Elapsed += new System.Timers.ElapsedEventHandler(schedelapsed);
			stimer.Interval = tickts.TotalMilliseconds;
		}

		public void OnStart()
		{
			stimer.Enabled = true;
		}
		public void OnStop()
		{
			stimer.Enabled = false;
		}
	}
}
