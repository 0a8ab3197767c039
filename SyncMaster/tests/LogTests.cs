using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace SyncMaster.Tests
{
	public class LogTests
	{
		/// <summary>
		/// RemoveEmptyEntries drops the blank piece after the final newline.
		/// </summary>
		static string[] FileLines()
		{
			return TestHelper.ReadLog().Split(new string[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
		}

		static string[] Shown(logform f)
		{
			return f.logview.Items.Cast<ListViewItem>().Select(i => i.SubItems[2].Text).ToArray();
		}

		static logform Open(BestFtp w)
		{
			TestHelper.Click(w, "mnulog_Click");
			return BestFtp.lform;
		}

		/// <summary>
		/// For Write(0, 250) the level "1" lines are 7, 57, 107, 157 and 207.
		/// </summary>
		static void Write(int from, int count)
		{
			for (int i = from; i < from + count; i++)
				BestFtp.log.WriteLog(i % 50 == 7 ? "1" : "3", "line " + i + (i == 33 ? " MARK" : ""));
		}

		[Fact]
		public void LogWindowPagesShowsLevelsAndOpensAtTheFirstUnseenEntry()
		{
			BestFtp w = TestHelper.StartMainWindow();
			string home = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
			Write(0, 250);
			logform f = Open(w);
			string[] lines = FileLines();
			// Page count is the line count rounded up to whole pages of 100; 250 lines give (250 +
			// 99) / 100 = 3.
			int pages = (lines.Length + 99) / 100;
			Assert.Equal(pages.ToString(), f.lblcurpage.Text);
			Assert.Equal("1", f.curpage.Text);
			Assert.Equal(1, f.logview.Items.Cast<ListViewItem>().First(i => i.SubItems[2].Text == "line 7").ImageIndex);
			Assert.Equal(3, f.logview.Items.Cast<ListViewItem>().First(i => i.SubItems[2].Text == "line 8").ImageIndex);

			TestHelper.Click(f, "vfor_Click");
			Assert.Equal("2", f.curpage.Text);
			Assert.Equal(lines.Skip(100).Take(100).Select(l => l.Split('\t')[2]).ToArray(), Shown(f));
			TestHelper.Click(f, "vend_Click");
			Assert.Equal(pages.ToString(), f.curpage.Text);
			Assert.Equal(lines.Skip(100 * (pages - 1)).Select(l => l.Split('\t')[2]).ToArray(), Shown(f));
			// lines written since count on from the last page's start
			for (int i = 0; i < 150; i++)
				BestFtp.log.WriteLog("3", "more " + i);
			lines = FileLines();
			// The count is taken again because 150 lines were added after the window last paged.
			pages = (lines.Length + 99) / 100;
			TestHelper.Click(f, "vend_Click");
			Assert.Equal(pages.ToString(), f.lblcurpage.Text);
			Assert.Equal(lines.Skip(100 * (pages - 1)).Select(l => l.Split('\t')[2]).ToArray(), Shown(f));
			TestHelper.Click(f, "vback_Click");
			Assert.Equal((pages - 1).ToString(), f.curpage.Text);
			TestHelper.Click(f, "vfirst_Click");
			Assert.Equal("1", f.curpage.Text);
			// a line written while the reader stands on page 1 is appended
			BestFtp.log.viewcurrent = false;
			BestFtp.log.getlog(f.logview);
			BestFtp.log.WriteLog("3", "appended");
			BestFtp.log.viewcurrent = true;
			// The added line carries a level and time prefix, so it is reduced to its text; the
			// compare then checks that exactly one line was added, at the end.
			Assert.Equal(lines.Concat(new string[] { "appended" }).ToArray(), FileLines().Select(l => l.EndsWith("\tappended") ? "appended" : l).ToArray());
			lines = FileLines();
			f.setcurpage.Text = "2";
			TestHelper.Click(f, "setpage_Click");
			Assert.Equal("2", f.curpage.Text);

			// a view level of Error shows the errors alone
			f.vlevel.SelectedIndex = 1;
			Assert.True(Shown(f).All(t => t.EndsWith("7") || t.StartsWith("Possible")));
			Assert.Equal(5, f.logview.Items.Count);
			f.vlevel.SelectedIndex = 0;

			// lines per page
			f.loglpp.Text = "50";
			// Paging by 50 rounds up the same way; 401 lines would give 9 pages.
			Assert.Equal(((lines.Length + 49) / 50).ToString(), f.lblcurpage.Text);

			TestHelper.Click(f, "btnclose_Click");
			Assert.Null(BestFtp.lform);
			// Closing records the last look in log.ts.
			Assert.True(File.Exists(configs.progpath + "\\log.ts"));

			// entries written after the last look open first at the next start, at their page
			System.Threading.Thread.Sleep(1100);
			BestFtp.log.WriteLog("3", "unseen");
			Write(300, 150);
			BestFtp again = TestHelper.StartMainWindow(home);
			BestFtp.log.loglpp = 100;
			BestFtp.log.savelog = true;
			f = Open(again);
			// The expected page is the line's index over 100 plus one; index 430 gives page 5.
			int page = Array.FindIndex(FileLines(), l => l.EndsWith("\tunseen")) / 100 + 1;
			Assert.Equal(page.ToString(), f.curpage.Text);
			Assert.Contains("unseen", Shown(f));
			TestHelper.Click(f, "btnclose_Click");
			// Switches off the log saving set after the restart.
			BestFtp.log.savelog = false;
		}

		[Fact]
		public void SearchStepsThroughMatchesAndWraps()
		{
			BestFtp w = TestHelper.StartMainWindow();
			BestFtp.log.loglpp = 100;
			Write(0, 250);
			logform f = Open(w);
			// searchlog takes a pattern and a starting line and returns the index of the matching
			// file line.
			int mark = Array.FindIndex(FileLines(), l => l.Contains("MARK"));
			// from the last page the search starts again at the top
			Assert.Equal(mark, BestFtp.log.searchlog("MARK", 200));
			// from page 2 the wrap pass finds a lower-case match before it
			Assert.Equal(mark, BestFtp.log.searchlog("LINE 33", 100));
			Assert.Equal("1", f.curpage.Text);
			int firsterror = Array.FindIndex(FileLines(), l => l[0] == '1');
			Assert.Equal(firsterror, BestFtp.log.searchlog("1", 0));
			using (TestHelper.BoxCloser boxes = new TestHelper.BoxCloser())
			{
				// -1 means no line matched.
				Assert.Equal(-1, BestFtp.log.searchlog("NOWHERE", 0));
				// the window's second Go for a word found nowhere says so and stays on the page
				TextBox spattern = new TextBox { Text = "nosuchword" };
				// The private spattern field is swapped for a TextBox the test holds, so it can
				// set the search text.
				f.GetType().GetField("spattern", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(f, spattern);
				TestHelper.Click(f, "btnsearch_Click");
				TestHelper.Click(f, "btnsearch_Click");
				Assert.Equal(1, boxes.Closed);
				Assert.Equal("1", f.curpage.Text);
				// the window's search by level letter marks the matches on the page
				spattern.Text = "e";
				TestHelper.Click(f, "btnsearch_Click");
				Assert.Equal(Color.Gold, f.logview.Items.Cast<ListViewItem>().First(i => i.SubItems[2].Text == "line 7").BackColor);
				TestHelper.Click(f, "btnsearch_Click");
				Assert.Equal(Color.Gold, f.logview.Items.Cast<ListViewItem>().First(i => i.SubItems[2].Text == "line 57").BackColor);
				// a new text search on the same page clears the marks of the one before
				spattern.Text = "line 8";
				TestHelper.Click(f, "btnsearch_Click");
				spattern.Text = "line 9";
				TestHelper.Click(f, "btnsearch_Click");
				Assert.Equal(Color.White, f.logview.Items.Cast<ListViewItem>().First(i => i.SubItems[2].Text == "line 8").SubItems[2].BackColor);
			}
			TestHelper.Click(f, "btnclose_Click");
		}

		[Fact]
		public void ClearlogDropsALevelOrTheLinesBefore()
		{
			BestFtp w = TestHelper.StartMainWindow();
			Write(0, 120);
			logform f = Open(w);
			// Level '1' with row -1 removes every line of that level and keeps the rest.
			BestFtp.log.clearlog('1', -1);
			Assert.DoesNotContain(FileLines(), l => l[0] == '1');
			Assert.Contains(FileLines(), l => l.EndsWith("\tline 8"));
			int before = FileLines().Length;
			// curpage 0 and getptrs rebuild the page pointers from the file's start, so row 10
			// lies at file index 10.
			BestFtp.log.curpage = 0;
			BestFtp.log.getptrs();
			// Level '0' with a row removes the lines before that row, here the first ten.
			BestFtp.log.clearlog('0', 10);
			Assert.Equal(before - 10, FileLines().Length);

			// "All" before a row selected on page 2 drops the lines before that row
			Write(120, 120);
			BestFtp.log.loglpp = 100;
			BestFtp.log.getptrs();
			BestFtp.log.getlog(f.logview);
			f.curpage.Text = "2";
			string[] lines = FileLines();
			// Row 5 on page 2 is file index 105 with 100 lines per page.
			f.logview.Items[5].Selected = true;
			using (new TestHelper.BoxCloser("Yes"))
				TestHelper.Get<ComboBox>(f, "clearlevel").SelectedIndex = 0;
			// Choosing index 0 in clearlevel and answering Yes leaves the file starting at that
			// row.
			Assert.Equal(lines.Skip(105).ToArray(), FileLines());
			// the pages follow the new file
			Assert.Equal(((lines.Length - 105 + 99) / 100).ToString(), f.lblcurpage.Text);
			Assert.Equal(lines[105].Split('\t')[2], Shown(f)[0]);
			TestHelper.Click(f, "btnclose_Click");
		}

		[Fact]
		public void FirstLineFromAWorkerThreadIsLogged()
		{
			BestFtp w = TestHelper.StartMainWindow();
			// Sets the private field ft to true before logging from a thread other than the UI
			// thread.
			typeof(ActivityLog).GetField("ft", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(BestFtp.log, true);
			System.Threading.Thread t = new System.Threading.Thread(() => BestFtp.log.LogInfo(2, "from a worker"));
			t.Start();
			t.Join();
			Assert.Contains("from a worker", TestHelper.ReadLog());
		}

		[Fact]
		public void OldEntriesMoveToMonthlyArchivesAtStart()
		{
			string home = TestHelper.NewDir("home"), data = home + "/SyncMaster";
			Directory.CreateDirectory(data + "/system");
			Directory.CreateDirectory(data + "/log");
			// A ready-made sysconfig for a fresh home, so the start reads it without running the
			// configuration window.
			File.WriteAllLines(data + "/system/sysconfig", new string[] { "1.3", "1.3", "0", data + "/temp", "", "False", "False", "True", "10", "3", "0", "100", "", "", "" });
			// Two entries are over a month old and one is recent; each archive file is named by
			// its entry's month as yyyy-MM.
			DateTime old1 = DateTime.Now.AddDays(-70), old2 = DateTime.Now.AddDays(-40), recent = DateTime.Now.AddDays(-2);
			Func<DateTime, string, string> entry = (d, m) => "3\t" + string.Format("{0:yyyy-MM-dd HH:mm:ss}", d) + "\t" + m;
			File.WriteAllLines(data + "/log/Current log", new string[] { entry(old1, "very old"), entry(old2, "old"), entry(recent, "recent") });

			BestFtp w = TestHelper.StartMainWindow(home);
			Assert.Contains("very old", File.ReadAllText(data + "/log/" + string.Format("{0:yyyy-MM}", old1)));
			Assert.Contains("old", File.ReadAllText(data + "/log/" + string.Format("{0:yyyy-MM}", old2)));
			// No line containing "old" stays in the current log, which covers "very old" too.
			Assert.DoesNotContain("old", TestHelper.ReadLog());
			Assert.Contains("recent", TestHelper.ReadLog());

			// an archive can be chosen as the source and deleted
			logform f = Open(w);
			ComboBox src = TestHelper.Get<ComboBox>(f, "logsrc");
			string month = string.Format("{0:yyyy-MM}", old2);
			// Choosing a month as the source fills the list from that archive.
			src.SelectedItem = month;
			Assert.Contains("old", Shown(f));
			using (new TestHelper.BoxCloser("Yes"))
				TestHelper.Click(f, "btndelete_Click");
			// After the archive is deleted, the source falls back to the current log.
			Assert.False(File.Exists(data + "/log/" + month));
			Assert.Equal("Current log", src.Text);
			TestHelper.Click(f, "btnclose_Click");
		}
	}
}
