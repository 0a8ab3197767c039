/*
 * Runs the sync window in two setups and checks the direction it picks for each file: an FTP
 * profile against a local FTP server, then a local-to-local profile. Put writes a file with a
 * chosen modification time, and Row finds the list row whose column col holds a given name.
 * Profiles are written straight into configs.profpath as a version line plus fields joined by
 * CRLF. Choosing a profile in the main window's profile list opens the sync window, whose ok
 * button starts the copy.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace SyncMaster.Tests
{
	public class SyncTests
	{
		static void Put(string file, string text, DateTime time)
		{
			File.WriteAllText(file, text);
			File.SetLastWriteTime(file, time);
		}

		/// <summary>
		/// First throws when no row matches, which fails the test. Rows with too few sub-items for
		/// col are skipped.
		/// </summary>
		static ListViewItem Row(syncform sf, int col, string name)
		{
			return sf.syncview.Items.Cast<ListViewItem>().First(i => i.SubItems.Count > col && i.SubItems[col].Text == name);
		}

		[Fact]
		public void FileSyncProfileCopiesTheNewerFileEachWay()
		{
			string root = TestHelper.NewDir("ftproot"), local = TestHelper.NewDir("local"), remote = Path.Combine(root, "sync");
			Directory.CreateDirectory(remote);
			// The times are three hours and one hour ago, so each pair has a clear newer side.
			DateTime older = DateTime.Now.AddHours(-3), newer = DateTime.Now.AddHours(-1);
			Put(remote + "/a.txt", "remote a newer", newer);
			Put(local + "/a.txt", "local a", older);
			Put(remote + "/b.txt", "remote b", older);
			Put(local + "/b.txt", "local b newer", newer);
			Put(remote + "/ronly.txt", "only remote", older);
			Put(local + "/lonly.txt", "only local", older);

			using (FtpServer ftpd = new FtpServer(root))
			{
				BestFtp w = TestHelper.StartMainWindow();
				ftpd.WriteConfig(configs.configpath + "\\srv");
				// After the server name come the local folder and then ./sync, the remote folder
				// under the FTP root.
				File.WriteAllText(configs.profpath + "\\fs", string.Join("\r\n", new string[] { BestFtp.version, "srv", local, "./sync",
					"D", "A", "30", "F", "False", "", "False", "False", "", "", "" }) + "\r\n");
				TestHelper.Click(w, "profname_DropDown");
				w.profname.SelectedItem = "fs";

				syncform sf = BestFtp.fgti.sform;
				Assert.NotNull(sf);
				// The profile list stays disabled while the sync window is open; closing it
				// enables the list again.
				Assert.False(w.profname.Enabled);
				TestHelper.WaitFor(() => sf.btnok.Enabled, 30);
				// The names show the two columns: ronly.txt, found only remotely, appears in
				// column 0, and lonly.txt, found only locally, appears in column 4. => carries a
				// remote file to the local folder and <= a local file to the server.
				Assert.Equal("=>", Row(sf, 0, "a.txt").SubItems[3].Text);
				Assert.Equal("<=", Row(sf, 0, "b.txt").SubItems[3].Text);
				Assert.Equal("=>", Row(sf, 0, "ronly.txt").SubItems[3].Text);
				Assert.Equal("<=", Row(sf, 4, "lonly.txt").SubItems[3].Text);

				TestHelper.Click(sf, "btnok_Click");
				TestHelper.WaitFor(() => sf.btnclose.Enabled, 30);

				Assert.Equal("remote a newer", File.ReadAllText(local + "/a.txt"));
				Assert.Equal("local b newer", File.ReadAllText(remote + "/b.txt"));
				Assert.Equal("only remote", File.ReadAllText(local + "/ronly.txt"));
				Assert.Equal("only local", File.ReadAllText(remote + "/lonly.txt"));
				// Column 7 holds each row's status after the run.
				Assert.Equal("Completed", Row(sf, 0, "a.txt").SubItems[7].Text);
				Assert.True(File.Exists(configs.tspath + "\\fs"));

				TestHelper.Click(sf, "btnclose_Click");
				Assert.True(w.profname.Enabled);
				Assert.Null(BestFtp.fgti.sform);
			}
		}

		[Fact]
		public void SyncRowsTakeTheirDirectionFromTimesAndSizes()
		{
			string from = TestHelper.NewDir("from"), to = TestHelper.NewDir("to");
			// t is on the hour, two hours before the current hour, so t plus one hour is still in
			// the past.
			DateTime t = DateTime.Today.AddHours(DateTime.Now.Hour - 2);
			Put(from + "/same.txt", "same", t);
			Put(to + "/same.txt", "same", t);
			Put(from + "/size.txt", "short", t);
			// size.txt differs by 20 seconds and in length. The row, the box and the log below all
			// treat the pair as having the same timestamp.
			Put(to + "/size.txt", "a longer one", t.AddSeconds(20));
			Put(from + "/first.txt", "first newer", t.AddHours(1));
			Put(to + "/first.txt", "first", t);
			Put(from + "/second.txt", "second", t);
			Put(to + "/second.txt", "second newer", t.AddHours(1));

			BestFtp w = TestHelper.StartMainWindow();
			File.WriteAllText(configs.profpath + "\\ll", string.Join("\r\n", new string[] { BestFtp.version, "", to, from,
				"L", "A", "30", "F", "False", "", "False", "False", "", "", "" }) + "\r\n");
			TestHelper.Click(w, "profname_DropDown");
			// the same-time-different-size row warns in a message box
			TestHelper.BoxCloser closer = new TestHelper.BoxCloser();
			w.profname.SelectedItem = "ll";
			syncform sf = BestFtp.fgti.sform;
			TestHelper.WaitFor(() => sf.btnok.Enabled, 30);
			// The closer is disposed only once the list is ready, so the warning raised while rows
			// are built is counted in Closed.
			closer.Dispose();

			Assert.Equal("==", Row(sf, 0, "same.txt").SubItems[3].Text);
			// same.txt uses image 3 and size.txt image 4, so the two kinds of == row can be told
			// apart.
			Assert.Equal(3, Row(sf, 0, "same.txt").ImageIndex);
			Assert.Equal("==", Row(sf, 0, "size.txt").SubItems[3].Text);
			Assert.Equal(4, Row(sf, 0, "size.txt").ImageIndex);
			Assert.Equal(1, closer.Closed);
			Assert.Contains("size.txt has same timestamp, but different size", TestHelper.ReadLog());
			Assert.Equal("=>", Row(sf, 0, "first.txt").SubItems[3].Text);
			Assert.Equal("<=", Row(sf, 0, "second.txt").SubItems[3].Text);
			TestHelper.Click(sf, "btnclose_Click");
		}
	}
}
