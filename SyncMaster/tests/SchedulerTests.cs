/*
 * Tests the schedule editor, the schedule status window and the background scheduler held by
 * BestFtp.bgti. Sched writes the sched file directly: a version line, then one tab-separated row
 * per entry holding a profile name, a start, a frequency and a Yes/No column. schedinit loads that
 * file into BestFtp.scheds and sets curts. RunDue then makes the timer's handler act as if the
 * head entry were due now. Most tests then check the copied files, the record file under
 * configs.tspath, the log, or the wait counted until the next start.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace SyncMaster.Tests
{
	public class SchedulerTests
	{
		/// <summary>
		/// Seconds are dropped, so 14:07:59 becomes 14:07; this is the start form the rows and the
		/// editor use.
		/// </summary>
		static string When(DateTime t)
		{
			return string.Format("{0:yyyy-MM-dd HH:mm}", t);
		}

		/// <summary>
		/// Overwrites the sched file under configs.progpath with the version line and each row,
		/// each followed by a newline. With no rows, only the version line is written.
		/// </summary>
		static void Sched(params string[] rows)
		{
			File.WriteAllText(configs.progpath + "\\sched", BestFtp.version + "\n" + string.Join("", rows.Select(r => r + "\n")));
		}

		// the timer's tick once the first entry has come due; true when the timer goes on after it
		static bool RunDue()
		{
			// A zero curts makes the handler treat the head entry as due now instead of waiting
			// out its remaining time.
			BestFtp.bgti.curts = new TimeSpan(0);
			// schedelapsed is private, so it is invoked by reflection on this thread with a null
			// sender and null event args.
			typeof(traninfo).GetMethod("schedelapsed", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(BestFtp.bgti, new object[] { null, null });
			bool running = BestFtp.bgti.stimer.Enabled;
			// The timer's state is read before OnStop halts it, so the result reflects the tick
			// itself and no later tick can fire between tests.
			BestFtp.bgti.OnStop();
			return running;
		}

		/// <summary>
		/// First throws when no entry has that profile name, which fails the calling test.
		/// </summary>
		static traninfo.sched Entry(string name)
		{
			return BestFtp.scheds.Cast<traninfo.sched>().First(s => s.pname == name);
		}

		[Fact]
		public void ScheduleEditorSavesGoodRowsAndTheSchedulerReloads()
		{
			BestFtp w = TestHelper.StartMainWindow();
			// Profile p exists so rows naming it can pass the save; no profile named nosuch is
			// ever written.
			TransferTests.Profile("p", "", "/tmp", "/tmp", "L", "A", "R", "False", "", "");
			TestHelper.Click(w, "mnusched_Click");
			schedform f = BestFtp.sform;
			// There are seven rows. The save below closes four message boxes, and only rows 0 and
			// 4 reach the file. Row 5 is the one checked before saving.
			string[][] rows = { new string[] { "p", When(DateTime.Now.AddDays(1)), "Every 02:30", "No" },
				new string[] { "nosuch", When(DateTime.Now), "Monthly", "No" }, new string[] { "p", "not a time", "Monthly", "No" },
				new string[] { "p", When(DateTime.Now), "Every x days", "No" }, new string[] { "System Cleanup", When(DateTime.Now), "Monthly", "No" },
				new string[] { "p", When(DateTime.Now), "Monthly", "No" }, new string[] { "p", When(DateTime.Now), "Every 5", "No" } };
			foreach (string[] r in rows)
			{
				TestHelper.Click(f, "btnadd_Click");
				ListViewItem lvi = f.schedview.Items[f.schedview.Items.Count - 1];
				for (int i = 0; i < 4; i++)
					lvi.SubItems[i + 1].Text = r[i];
			}
			// the start time editor opened on row 0 writes into row 0
			ListViewSched v = f.schedview;
			v.Items[0].SubItems[2].Text = "";
			// The press lands 5 pixels past the combined width of columns 0 and 1, on row 0, so
			// the double-click opens the start-time editor. Its text is then set and committed
			// through ptime_KeyUp and pflush.
			v.ListViewMouseDown(v, new MouseEventArgs(MouseButtons.Left, 2, v.Columns[0].Width + v.Columns[1].Width + 5, v.Items[0].Bounds.Top + 2, 0));
			v.ListViewDoubleClick(v, EventArgs.Empty);
			v.ptime.Text = rows[0][1];
			v.GetType().GetMethod("ptime_KeyUp", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(v, new object[] { v, null });
			v.Items[0].Focused = true;
			v.pflush();
			// Row 1 must keep its own time, so the edit did not spill into the next row.
			Assert.Equal(new string[] { rows[0][1], rows[1][1] }, new string[] { v.Items[0].SubItems[2].Text, v.Items[1].SubItems[2].Text });
			f.schedview.Items[5].Checked = true;
			using (TestHelper.BoxCloser boxes = new TestHelper.BoxCloser())
			{
				TestHelper.Click(f, "btnsave_Click");
				Assert.Equal(4, boxes.Closed);
			}
			// The save reloads the queue, as the scheds check below shows. OnStop halts the
			// scheduler timer so it cannot fire during the checks.
			BestFtp.bgti.OnStop();
			string[] saved = File.ReadAllLines(configs.progpath + "\\sched");
			Assert.Equal(new string[] { BestFtp.version, string.Join("\t", rows[0]), string.Join("\t", rows[4]) }, saved);
			// Queue order differs from file order here: System Cleanup, whose start is now, comes
			// before p, whose start is a day later.
			Assert.Equal(new string[] { "System Cleanup", "p" }, BestFtp.scheds.Cast<traninfo.sched>().Select(s => s.pname).ToArray());
			Assert.True(f.save.Visible);

			// Refresh reloads the editor from the saved file, so only the two kept rows remain.
			TestHelper.Click(f, "btnrefresh_Click");
			BestFtp.bgti.OnStop();
			Assert.Equal(2, f.schedview.Items.Count);
			TestHelper.Click(f, "btnclose_Click");
			// Closing the editor clears the static sform.
			Assert.Null(BestFtp.sform);
		}

		[Fact]
		public void EditorsOpenOnTheClickedCellOfAScrolledList()
		{
			BestFtp w = TestHelper.StartMainWindow();
			TestHelper.Click(w, "mnusched_Click");
			schedform f = BestFtp.sform;
			ListViewSched v = f.schedview;
			// Forty rows make the list scroll, and each row's time is today plus r days so every
			// row shows a different time.
			for (int r = 0; r < 40; r++)
			{
				TestHelper.Click(f, "btnadd_Click");
				v.Items[r].SubItems[2].Text = When(DateTime.Today.AddDays(r));
			}
			// Presses at pixel x, 2 pixels below the top of the row's current Bounds, then
			// double-clicks. Because Bounds follow scrolling, a scrolled row is hit where it is
			// drawn.
			Action<int, int> doubleclick = (row, x) =>
			{
				v.ListViewMouseDown(v, new MouseEventArgs(MouseButtons.Left, 2, x, v.Items[row].Bounds.Top + 2, 0));
				v.ListViewDoubleClick(v, EventArgs.Empty);
			};
			// a resized column keeps the columns after it where they are
			v.Columns[2].Width = 200;
			doubleclick(0, 50 + 120 + 150);
			Assert.True(v.ptime.Visible);
			Assert.False(v.frequencyCombo.Visible);
			// the time editor shows the clicked row's time
			doubleclick(3, 50 + 120 + 150);
			Assert.Equal(When(DateTime.Today.AddDays(3)), v.ptime.Text);
			// the delete column toggles delete after another column was edited
			doubleclick(3, 20);
			Assert.True(v.pdel.Checked);
			// the frequency goes into the clicked row of a scrolled list
			v.EnsureVisible(39);
			// DoEvents lets the scroll from EnsureVisible take effect before row 39's bounds are
			// read.
			Application.DoEvents();
			doubleclick(39, 50 + 120 + 200 + 20);
			Assert.True(v.frequencyCombo.Visible);
			v.frequencyCombo.Text = "Every 2 days";
			// pfreqKeyUp is private and is invoked by reflection with the typed digit. pflush then
			// writes the combo text into row 39's frequency column.
			v.GetType().GetMethod("pfreqKeyUp", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(v, new object[] { v, new KeyEventArgs(Keys.D2) });
			v.Items[39].Focused = true;
			v.pflush();
			Assert.Equal("Every 2 days", v.Items[39].SubItems[3].Text);
			TestHelper.Click(f, "btnclose_Click");
		}

		[Fact]
		public void ScheduledDownloadRunsInTheBackgroundAndMailsItsStatus()
		{
			string root = TestHelper.NewDir("ftproot"), local = TestHelper.NewDir("local");
			Directory.CreateDirectory(root + "/data");
			File.WriteAllText(root + "/data/f.txt", "f");
			// A local FTP server serves root and a local SMTP server records mail. Both are
			// disposed when the block ends.
			using (FtpServer ftpd = new FtpServer(root))
			using (SmtpServer smtpd = new SmtpServer())
			{
				BestFtp w = TestHelper.StartMainWindow();
				// smtpsvr sends the status mail to the local SMTP server.
				BestFtp.smtpsvr = "127.0.0.1";
				ftpd.WriteConfig(configs.configpath + "\\srv");
				TransferTests.Profile("bgp", "srv", local, "./data", "D", "A", "R", "False", "", "");
				TransferTests.EditProfile("bgp", l => { l[9] = "me@example.org"; l[10] = "True"; });
				// A Monthly start three days back is already past. So after the run the next start
				// is counted about a month ahead, which the curts check over 27 days pins.
				Sched("bgp\t" + When(DateTime.Now.AddDays(-3)) + "\tMonthly\tNo");
				BestFtp.bgti.schedinit();
				// schedinit already writes the coming start into the main window's background
				// label.
				Assert.StartsWith("bgp starts at ", w.bgprofname.Text);

				RunDue();
				Assert.Equal("f", File.ReadAllText(local + "/f.txt"));
				Assert.Contains("./f.txt", File.ReadAllText(configs.tspath + "\\bgp"));
				Assert.Equal("Not connected !", w.bglblstatus.Text);
				// After the run, the label shows now plus curts in the form HH:mm on MM-dd.
				Assert.Equal("bgp starts at " + string.Format("{0:HH:mm} on {0:MM-dd}", BestFtp.bgti.now + BestFtp.bgti.curts), w.bgprofname.Text);
				Assert.True(BestFtp.bgti.curts > new TimeSpan(27, 0, 0, 0));
				// The mail goes out after the run returns, so the test waits for both the status
				// line and the end marker.
				TestHelper.WaitFor(() => smtpd.Text.Contains("Status:   \tSuccessful") && smtpd.Text.Contains("END MESSAGE"), 10);
				Assert.Contains("Subject: File Transfer Status", smtpd.Text);
				Assert.Contains("name=bgp", smtpd.Text);
				// the attached record is let go once the mail is sent
				System.Diagnostics.Process ls = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("ls",
					"-l /proc/" + System.Diagnostics.Process.GetCurrentProcess().Id + "/fd") { RedirectStandardOutput = true, UseShellExecute = false });
				// /proc/<pid>/fd lists this process's open files. No entry may end in
				// /transfer/bgp once the mail is sent.
				Assert.DoesNotContain(ls.StandardOutput.ReadToEnd().Split('\n'), l => l.EndsWith("/transfer/bgp"));

				// a refused login is logged and leaves no record
				File.WriteAllText(configs.configpath + "\\srv", File.ReadAllText(configs.configpath + "\\srv").Replace(w.encrypt("secret"), w.encrypt("wrong")));
				// The srv config's encrypted password was swapped for the encryption of another
				// word, so the server refuses the login. The record is deleted first, so its
				// absence afterwards shows the failed run wrote none.
				File.Delete(configs.tspath + "\\bgp");
				RunDue();
				Assert.Contains("bgp connect to 127.0.0.1 failed!", TestHelper.ReadLog());
				Assert.False(File.Exists(configs.tspath + "\\bgp"));
			}
		}

		[Fact]
		public void BackgroundFileSyncChoosesTheDirectionOfEachFile()
		{
			string from = TestHelper.NewDir("from"), to = TestHelper.NewDir("to");
			// t is on the hour, three hours before the current hour. If the current hour is 1,
			// AddHours(-2) lands at 22:00 on the previous day.
			DateTime t = DateTime.Today.AddHours(DateTime.Now.Hour - 3);
			Action<string, string, DateTime> put = (f, text, time) => { File.WriteAllText(f, text); File.SetLastWriteTime(f, time); };
			put(from + "/first.txt", "first newer", t.AddHours(1));
			put(to + "/first.txt", "first", t);
			put(from + "/second.txt", "second", t);
			put(to + "/second.txt", "second newer", t.AddHours(1));
			Directory.CreateDirectory(from + "/sub");
			put(from + "/sub/fromonly.txt", "from only", t);
			put(to + "/toonly.txt", "to only", t);
			put(from + "/size.txt", "short", t);
			put(to + "/size.txt", "much longer", t);
			put(from + "/samebytes.txt", "same", t.AddHours(1));
			put(to + "/samebytes.txt", "same", t);
			BestFtp w = TestHelper.StartMainWindow();
			TransferTests.Profile("bs", "", to, from, "L", "A", "F", "False", "", "");
			TransferTests.EditProfile("bs", l => { l[11] = "True"; });
			Sched("bs\t" + When(DateTime.Now.AddDays(-3)) + "\tEvery 1 days\tNo");
			BestFtp.bgti.schedinit();
			RunDue();

			// first.txt and second.txt each go toward the older side. size.txt has equal times but
			// different lengths, so neither copy changes and the record says so.
			Assert.Equal("first newer", File.ReadAllText(to + "/first.txt"));
			Assert.Equal("second newer", File.ReadAllText(from + "/second.txt"));
			Assert.Equal("from only", File.ReadAllText(to + "/sub/fromonly.txt"));
			Assert.Equal("to only", File.ReadAllText(from + "/toonly.txt"));
			Assert.Equal("short", File.ReadAllText(from + "/size.txt"));
			Assert.Equal("much longer", File.ReadAllText(to + "/size.txt"));
			// compare is on: the same bytes are not copied although one side is newer
			Assert.Equal(t, File.GetLastWriteTime(to + "/samebytes.txt"));
			string rec = File.ReadAllText(configs.tspath + "\\bs");
			Assert.Contains("size.txt has same timestamp, but size is different. Not transferred !", rec);
			// first.txt went from the from folder to the to folder and is marked =>. second.txt
			// went the other way and is marked <=.
			Assert.Contains("=> first.txt", rec);
			Assert.Contains("<= second.txt", rec);
		}

		[Fact]
		public void BackgroundCompressedBackupWritesOneZip()
		{
			string from = TestHelper.NewDir("from"), to = TestHelper.NewDir("to");
			Directory.CreateDirectory(from + "/d");
			File.WriteAllText(from + "/d/one.txt", "one");
			File.WriteAllText(from + "/two.txt", "two");
			BestFtp w = TestHelper.StartMainWindow();
			TransferTests.Profile("bz", "", to, from, "L", "A", "B", "True", "", "");
			Sched("bz\t" + When(DateTime.Now.AddDays(-3)) + "\tMonthly\tNo");
			BestFtp.bgti.schedinit();
			RunDue();
			// The name is the profile name, an underscore and the current time to the hour in
			// yyyy-MM-dd-HH form.
			string zip = to + "/bz_" + string.Format("{0:yyyy-MM-dd-HH}", DateTime.Now) + ".zip";
			// Entry names keep the path relative to the from folder, with forward slashes.
			Assert.Equal(new string[] { "d/one.txt", "two.txt" }, TestHelper.ZipNames(zip));
			Assert.True(File.Exists(configs.tspath + "\\bz"));
		}

		[Fact]
		public void StatusWindowListsTheQueue()
		{
			BestFtp w = TestHelper.StartMainWindow();
			DateTime soon = DateTime.Now.AddMinutes(90);
			// No profiles named a or b are written; the queue and the status window are built from
			// the sched rows alone.
			Sched("a\t" + When(soon) + "\tEvery 0:30\tNo", "b\t" + When(soon.AddDays(1)) + "\tMonthly\tNo");
			BestFtp.bgti.schedinit();
			BestFtp.bgti.OnStop();
			TestHelper.Click(w, "mnuschstat_Click");
			schedstatform s = BestFtp.schsform;
			Application.DoEvents();
			Assert.Equal(new string[] { "a", "b" }, s.schstatview.Items.Cast<ListViewItem>().Select(i => i.Text).ToArray());
			Assert.Equal("Every 0:30", s.schstatview.Items[0].SubItems[2].Text);
			// The next-start column is now plus the entry's ts, in the form MM-dd HH:mm.
			Assert.Equal(string.Format("{0:MM-dd HH:mm}", BestFtp.bgti.now + Entry("a").ts), s.schstatview.Items[0].SubItems[3].Text);
			// Convert.ToInt32 rounds ts to the nearest whole minute, so a wait of 89.6 minutes
			// reads as 90.
			Assert.Equal("a will start in " + Convert.ToInt32(Entry("a").ts.TotalMinutes) + " minutes", s.lblprofname.Text);
			TestHelper.Click(s, "btnclose_Click");
			Assert.Null(BestFtp.schsform);
		}

		[Fact]
		public void SystemCleanupEmptiesTheTempFolder()
		{
			BestFtp w = TestHelper.StartMainWindow();
			Directory.CreateDirectory(BestFtp.tempdir + "/left/over");
			File.WriteAllText(BestFtp.tempdir + "/left/over/x", "x");
			File.WriteAllText(BestFtp.tempdir + "/y", "y");
			Sched("System Cleanup\t" + When(DateTime.Now.AddDays(-3)) + "\tEvery 1 days\tNo");
			BestFtp.bgti.schedinit();
			RunDue();
			Assert.Empty(Directory.GetFileSystemEntries(BestFtp.tempdir));
			// After the run the entry is queued again with its next start more than 20 hours away,
			// as Every 1 days implies.
			Assert.True(Entry("System Cleanup").ts > new TimeSpan(20, 0, 0));
		}

		[Fact]
		public void ExternalProfilesDroppedTogetherAreQueuedMovedAndRunOnce()
		{
			string from = TestHelper.NewDir("from"), to = TestHelper.NewDir("to"), to2 = TestHelper.NewDir("to");
			File.WriteAllText(from + "/e.txt", "e");
			Directory.CreateDirectory(from + "/sub");
			File.WriteAllText(from + "/sub/s.txt", "s");
			BestFtp w = TestHelper.StartMainWindow();
			// allowext and setextwatch make the window watch configs.extpath for profile files.
			BestFtp.allowext = true;
			w.setextwatch();
			TransferTests.Profile("tmp", "", to, from, "L", "A", "R", "False", "", "");
			TransferTests.Profile("tmp2", "", to2, from, "L", "A", "R", "False", "", "");
			// Both files are moved in together. Each should be queued with frequency External and
			// moved back into profpath.
			File.Move(configs.profpath + "\\tmp", configs.extpath + "\\ext");
			File.Move(configs.profpath + "\\tmp2", configs.extpath + "\\ext2");
			TestHelper.WaitFor(() => BestFtp.scheds.Count == 2, 30);
			Assert.Equal("External", Entry("ext").freq);
			Assert.True(File.Exists(configs.profpath + "\\ext"));
			Assert.False(File.Exists(configs.extpath + "\\ext"));
			// The timer is still on after the first due tick and is off after the second. By then
			// both targets hold e.txt and the queue is empty.
			Assert.True(RunDue());
			// with the queue empty no job is left to run
			Assert.False(RunDue());
			Assert.Equal("e", File.ReadAllText(to + "/e.txt"));
			Assert.Equal("e", File.ReadAllText(to2 + "/e.txt"));
			// the background copy makes the sub-folder
			Assert.Equal("s", File.ReadAllText(to2 + "/sub/s.txt"));
			Assert.Empty(BestFtp.scheds);
			Assert.Null(BestFtp.bgti.curpname);
			// The watcher and allowext are switched off so later tests are not affected by files
			// dropped into extpath.
			w.extwatch.EnableRaisingEvents = false;
			BestFtp.allowext = false;
		}

		[Fact]
		public void StartedWithNoScheduleEachTickCountsOneMinute()
		{
			BestFtp w = TestHelper.StartMainWindow();
			// schedinit is called once before the sched file is written, and again after p is
			// written with a start ten minutes ahead.
			BestFtp.bgti.schedinit();
			Sched("p\t" + When(DateTime.Now.AddMinutes(10)) + "\tMonthly\tNo");
			BestFtp.bgti.schedinit();
			TimeSpan before = BestFtp.bgti.curts;
			// With AutoReset off and a 100 ms interval, the timer fires once within the 500 ms
			// sleep. That single tick takes exactly one minute off curts.
			BestFtp.bgti.stimer.AutoReset = false;
			BestFtp.bgti.stimer.Interval = 100;
			System.Threading.Thread.Sleep(500);
			Assert.Equal(before - new TimeSpan(0, 1, 0), BestFtp.bgti.curts);
			BestFtp.bgti.OnStop();
		}

		[Fact]
		public void SchedinitCountsEachNextStart()
		{
			BestFtp w = TestHelper.StartMainWindow();
			// tt is two days ahead at 09:15, and past is five days back at 06:00.
			DateTime tt = DateTime.Today.AddDays(2).AddHours(9).AddMinutes(15), past = DateTime.Today.AddDays(-5).AddHours(6);
			DateTime rec = DateTime.Now.AddHours(-2);
			// rec is two hours ago, cut to whole seconds. It becomes the write time of the record
			// files for withrec, hours and monthly; norec gets no record file.
			rec = rec.AddTicks(-(rec.Ticks % TimeSpan.TicksPerSecond));
			foreach (string r in new string[] { "withrec", "hours", "monthly" })
			{
				File.WriteAllText(configs.tspath + "\\" + r, "");
				File.SetLastWriteTime(configs.tspath + "\\" + r, rec);
			}
			// The rows cover a start still ahead, three passed starts with records, one without,
			// one with Yes in the last column, and one with an unreadable time.
			Sched("ahead\t" + When(tt) + "\tEvery 3 days\tNo", "monthly\t" + When(past) + "\tMonthly\tNo", "hours\t" + When(past) + "\tEvery 2:30\tNo",
				"off\t" + When(tt) + "\tMonthly\tYes", "bad\tno time\tMonthly\tNo", "withrec\t" + When(past) + "\tEvery 1 days\tNo",
				"norec\t" + When(past) + "\tMonthly\tNo");
			// a day/month culture counts the same
			System.Globalization.CultureInfo culture = System.Threading.Thread.CurrentThread.CurrentCulture;
			System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("en-GB");
			BestFtp.bgti.schedinit();
			// The culture is restored right after schedinit so the change does not reach other
			// code on this thread.
			System.Threading.Thread.CurrentThread.CurrentCulture = culture;
			BestFtp.bgti.OnStop();
			DateTime now = BestFtp.bgti.now;
			// a start still ahead runs at that start; a start passed counts from the last run
			Assert.Equal(tt - now, Entry("ahead").ts);
			// The counts differ by frequency. Monthly takes the record's date at the row's time of
			// day, 06:00, plus one month. Every 2:30 adds 2.5 hours to the record time itself.
			// Every 1 days takes the record's date at 06:00 plus one day.
			Assert.Equal(rec.Date.AddHours(6).AddMonths(1) - now, Entry("monthly").ts);
			Assert.Equal(rec.AddHours(2.5) - now, Entry("hours").ts);
			Assert.Equal(rec.Date.AddHours(6).AddDays(1) - now, Entry("withrec").ts);
			// norec has no record file and is given one minute, which also puts it first in the
			// queue.
			Assert.Equal(new TimeSpan(0, 1, 0), Entry("norec").ts);
			// Neither off, marked Yes, nor bad, with no readable time, is queued; only bad is
			// logged.
			Assert.DoesNotContain(BestFtp.scheds.Cast<traninfo.sched>(), s => s.pname == "off" || s.pname == "bad");
			Assert.Contains("Invalid time entry for bad!", TestHelper.ReadLog());
			Assert.Equal("norec", ((traninfo.sched)BestFtp.scheds[0]).pname);
		}
	}
}
