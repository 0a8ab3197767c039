/*
 * Shows the queue in BestFtp.scheds as a list view, one row per entry, with its record file's
 * last-write time, its frequency and its next run time. Loading the form draws the view and starts
 * a one-minute System.Timers.Timer. Each tick runs on a pool thread and hands the redraw to the UI
 * thread by invoking OnviewupdateEvent. Clearing BestFtp.schsform, which both the close button and
 * FormClosing do, makes the next tick disable the timer.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Timers;

namespace SyncMaster
{
	public partial class schedstatform : Form
	{
		public delegate void viewupdate(object sender);
		public event viewupdate OnviewupdateEvent;
		private BestFtp bftpform;
		TimeSpan tickts = new TimeSpan(0, 1, 0);
		System.Timers.Timer schedtr = new System.Timers.Timer();


		public schedstatform(BestFtp bform)
		{
			InitializeComponent();
			bftpform = bform;
		}
		/// <summary>
		/// event when form is loaded
		/// </summary>
		private void schedstatform_Load(object sender, EventArgs e)
		{
			// The handler is attached before the first timer start so that the Invoke in
			// dsp_schedevent has a delegate to call.
			OnviewupdateEvent += new viewupdate(threadviewupdate);
			schedrefresh();
		}
		/// <summary>
		/// 새로고침 기능을 수행한다.
		/// </summary>
		public void schedrefresh()
		{
			dsp_sched();
			timerinit();

		}
		private void threadviewupdate(object sender)
		{
			dsp_sched();
		}
		/// <summary>
		/// 표시영역을 새로고친다.
		/// </summary>
		private void btnrefresh_Click(object sender, EventArgs e)
		{
			btnrefresh.Enabled = false;
			dsp_sched();
			btnrefresh.Enabled = true;
		}
		private void dsp_sched()
		{
			// Calls from another thread draw nothing; the timer path reaches this method through
			// Invoke, so it is already on the UI thread.
			if (this.InvokeRequired)
			{
				return;
			}
			schstatview.Items.Clear();
			traninfo.sched sd;
			ListViewItem lt;
			string sname, path;
			if (BestFtp.scheds.Count <= 0)
			{
				// An empty queue names no profile, and the clock is still brought up to date.
				lblprofname.Text = "";
				lblcurtime.Text = DateTime.Now.ToString();
				return;
			}
			int i;
			DateTime dt;
			for (i = 0; i < BestFtp.scheds.Count; i++)
			{
				sd = (traninfo.sched)BestFtp.scheds[i];
				sname = sd.pname;
				// With no record file yet, the current time stands in as the last-run time.
				path = configs.tspath + "\\" + sname;
				if (File.Exists(path))
					dt = File.GetLastWriteTime(path);
				else
					dt = DateTime.Now;
				lt = schstatview.Items.Add(sname);
				lt.SubItems.Add(getdtime(dt));
				lt.SubItems.Add(sd.freq);
				// The next run is the shared clock BestFtp.bgti.now plus the entry's offset, e.g.
				// 10:00 plus 90 minutes shows 11:30.
				dt = BestFtp.bgti.now + sd.ts;
				lt.SubItems.Add(getdtime(dt));
				// Only the first entry sets the status line. A zero countdown means it is running;
				// otherwise the minutes are rounded by Convert.ToInt32, e.g. 90 seconds gives 1.5
				// and then 2.
				if (i == 0)
				{
					TimeSpan ts = BestFtp.bgti.curts;
					if (ts == new TimeSpan(0))
						lblprofname.Text = sname + " is transferring now .....";
					else
						lblprofname.Text = sname + " will start in " + Convert.ToInt32(ts.TotalMinutes) + " minutes";
				}
			}
			lblcurtime.Text = DateTime.Now.ToString();
			bftpform.addcolors(schstatview);
		}
		private void btnclose_Click(object sender, EventArgs e)
		{
			BestFtp.schsform = null;
			Close();
		}
		/// <summary>
		/// Builds "MM-dd HH:mm", zero-padding each part below 10, e.g. 3 March 09:05 gives "03-03
		/// 09:05"; the year and seconds are dropped.
		/// </summary>
		private string getdtime(DateTime dt)
		{
			string s;
			if (dt.Month < 10)
				s = "0" + dt.Month + "-";
			else
				s = dt.Month + "-";
			if (dt.Day < 10)
				s = s + "0" + dt.Day + " ";
			else
				s = s + dt.Day + " ";
			if (dt.Hour < 10)
				s = s + "0" + dt.Hour + ":";
			else
				s = s + dt.Hour + ":";
			if (dt.Minute < 10)
				s = s + "0" + dt.Minute;
			else
				s = s + dt.Minute;
			return s;
		}
		/// <summary>
		/// Runs on a pool thread and stops the timer once the form reference is cleared; while the
		/// form is open, each tick redraws the view on the UI thread.
		/// </summary>
		private void dsp_schedevent(object sender, ElapsedEventArgs e)
		{
			if (BestFtp.schsform == null)
			{
				schedtr.Enabled = false;
			}
			else
			{
				schedtr.Enabled = true;
				// Invoke blocks this pool thread until the UI thread has finished the redraw.
				Invoke(OnviewupdateEvent, (object)this);
			}
		}
		private void timerinit()
		{
			// tickts is one minute, so the interval is 60000 ms.
			schedtr.Interval = tickts.TotalMilliseconds;
			schedtr.Elapsed += new ElapsedEventHandler(dsp_schedevent);
			schedtr.Enabled = true;
		}

		private void schedstatform_FormClosing(object sender, FormClosingEventArgs e)
		{
			BestFtp.schsform = null;
		}
	}
}
