/*
 * Drives the transfer, group and sync windows through their private click handlers while they copy
 * many small files from one local folder to another. Each test pauses or aborts part way, then
 * checks how many files arrived and which buttons are enabled. Files builds the source folder, and
 * Pump keeps the window message loop turning while copying goes on. TestHelper and TransferTests
 * supply window start-up, profile writing and clicking.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace SyncMaster.Tests
{
	// pause between files, resume where it stopped, abort
	public class PauseTests
	{
		/// <summary>
		/// Creates a folder named many inside a new test folder with n files of 2000 bytes each,
		/// named f000.txt, f001.txt and so on. There are enough files that a run lasts long enough
		/// to be stopped part way. The three-digit counter keeps the names in order for up to 1000
		/// files.
		/// </summary>
		static string Files(int n)
		{
			string d = TestHelper.NewDir("p") + "/many";
			Directory.CreateDirectory(d);
			for (int i = 0; i < n; i++)
				File.WriteAllText(d + "/f" + i.ToString("000") + ".txt", new string('x', 2000));
			return d;
		}

		/// <summary>
		/// Handles pending window messages every 10 ms until ms milliseconds have passed. Unlike a
		/// bare Sleep, this lets the button and label changes queued during the wait take effect
		/// before the asserts read them.
		/// </summary>
		static void Pump(int ms)
		{
			DateTime end = DateTime.Now.AddMilliseconds(ms);
			while (DateTime.Now < end)
			{
				Application.DoEvents();
				System.Threading.Thread.Sleep(10);
			}
		}

		[Fact]
		public void TransferWindowPausesResumesAndAborts()
		{
			string from = Files(400), to = TestHelper.NewDir("to");
			BestFtp w = TestHelper.StartMainWindow();
			TransferTests.Profile("many", "", to, from, "L", "A", "R", "False", "", "");
			transferform x = TransferTests.Run(w, "many");
			TestHelper.Click(x, "btnupload_Click");
			TestHelper.WaitFor(() => Directory.GetFiles(to).Length > 0, 10);
			TestHelper.Click(x, "btnstop_Click");
			Pump(500);
			// Stop was clicked only after the first file arrived, so the run was under way. The
			// range allows any count short of all 400.
			int done = Directory.GetFiles(to).Length;
			Assert.InRange(done, 0, 399);
			// Clicking upload again resumes the run, and the count of 400 afterwards shows the
			// rest of the files were filled in.
			TransferTests.Transfer(x, "btnupload_Click");
			Assert.Equal(400, Directory.GetFiles(to).Length);
			TestHelper.Click(x, "btnclose_Click");

			// an abort during the first file stops the run too
			string first = TestHelper.NewDir("to");
			TransferTests.Profile("many1", "", first, from, "L", "A", "R", "False", "", "");
			x = TransferTests.Run(w, "many1");
			TestHelper.Click(x, "btnupload_Click");
			// Abort follows upload with no wait, so it can land during the first file; close must
			// come back enabled either way.
			TestHelper.Click(x, "btnabort_Click");
			Pump(300);
			Assert.True(x.btnclose.Enabled);
			Assert.InRange(Directory.GetFiles(first).Length, 0, 399);
			TestHelper.Click(x, "btnclose_Click");

			string again = TestHelper.NewDir("to");
			TransferTests.Profile("many2", "", again, from, "L", "A", "R", "False", "", "");
			x = TransferTests.Run(w, "many2");
			TestHelper.Click(x, "btnupload_Click");
			Pump(30);
			// This time abort waits until the session reports bytes sent. So at least one file is
			// expected in the target, and upload stays disabled once the run is aborted.
			TestHelper.WaitFor(() => x.TransferInfo.tftp.totalsent > 0, 10);
			TestHelper.Click(x, "btnabort_Click");
			Pump(300);
			Assert.True(x.btnclose.Enabled);
			Assert.False(x.btnupload.Enabled);
			Assert.InRange(Directory.GetFiles(again).Length, 1, 399);
			TestHelper.Click(x, "btnclose_Click");
		}

		[Fact]
		public void GroupWindowPausesAndResumes()
		{
			string from = Files(40), to = TestHelper.NewDir("to");
			BestFtp w = TestHelper.StartMainWindow();
			// The group window is reached from the main window. Both panes point at local folders,
			// the Local protocol is connected, and the many folder is selected in the local list
			// before upload is clicked.
			w.lcpath.Text = Path.GetDirectoryName(from);
			w.rmpath.Text = to;
			TestHelper.Get<ComboBox>(w, "cbprotocol").Text = "Local";
			TestHelper.Click(w, "ftpconn_Click");
			w.refresh_lcdir();
			w.lcview.Items.Cast<ListViewItem>().First(i => i.Text == Path.GetFileName(from)).Selected = true;
			TestHelper.Click(w, "btnup_Click");
			groupform g = BestFtp.gform;
			Label ok = TestHelper.Get<Label>(g, "btnok"), close = TestHelper.Get<Label>(g, "btnclose");
			// Ok becomes enabled once the group window is ready. Clicking it starts the copy, and
			// pause follows right away so the copy is stopped part way.
			TestHelper.WaitFor(() => ok.Enabled, 30);
			TestHelper.Click(g, "btnok_Click");
			TestHelper.Click(g, "btnpause_Click");
			Pump(500);
			Assert.InRange(Directory.GetFiles(to + "/" + Path.GetFileName(from)).Length, 0, 39);
			Assert.True(ok.Enabled);
			TestHelper.Click(g, "btnok_Click");
			TestHelper.WaitFor(() => close.Enabled && Directory.GetFiles(to + "/" + Path.GetFileName(from)).Length == 40, 30);

			// a compare paused and resumed with its own button gives the upload back
			Func<char> action = () => (char)typeof(groupform).GetField("action", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null);
			// action is a private static field read by reflection. The loop spins until it reads
			// 'c', so pause lands while the compare runs.
			TestHelper.Click(g, "btncompare_Click");
			while (action() != 'c')
				System.Threading.Thread.Sleep(1);
			TestHelper.Click(g, "btnpause_Click");
			Pump(500);
			Assert.True(TestHelper.Get<Label>(g, "btncompare").Enabled);
			TestHelper.Click(g, "btncompare_Click");
			TestHelper.WaitFor(() => close.Enabled && ok.Enabled, 30);
			Assert.Equal('u', action());
			TestHelper.Click(g, "btnclose_Click");
			// protocol is static, so it is set back to 'F' rather than leaving Local for later
			// tests in the same process.
			BestFtp.protocol = 'F';
		}

		[Fact]
		public void SyncWindowPausesResumesAndAborts()
		{
			string from = Files(40), to = TestHelper.NewDir("to");
			BestFtp w = TestHelper.StartMainWindow();
			// Picking profile s in the main window's profile list opens the sync window held by
			// BestFtp.fgti. Its ok button is awaited before the run starts.
			TransferTests.Profile("s", "", to, from, "L", "A", "F", "False", "", "");
			TestHelper.Click(w, "profname_DropDown");
			w.profname.SelectedItem = "s";
			syncform sf = BestFtp.fgti.sform;
			TestHelper.WaitFor(() => sf.btnok.Enabled, 30);
			TestHelper.Click(sf, "btnok_Click");
			TestHelper.Click(sf, "btnpause_Click");
			Pump(500);
			Assert.InRange(Directory.GetFiles(to).Length, 0, 39);
			Assert.True(sf.btnok.Enabled);
			TestHelper.Click(sf, "btnok_Click");
			TestHelper.WaitFor(() => sf.btnclose.Enabled && Directory.GetFiles(to).Length == 40, 30);
			// All 40 rows must read Completed in column 7. Rows with eight sub-items or fewer are
			// left out of the count instead of throwing.
			Assert.Equal(40, sf.syncview.Items.Cast<ListViewItem>().Count(i => i.SubItems.Count > 7 && i.SubItems[7].Text == "Completed"));
			TestHelper.Click(sf, "btnclose_Click");
			Assert.True(w.profname.Enabled);
		}
	}
}
