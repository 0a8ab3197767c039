/*
 * Runs whole profiles through the main window against a local FTP server or local folders, then
 * checks the listed rows, copied files, zips and record files. Profile writes a profile file and
 * EditProfile rewrites its lines. Run opens a profile through the drop-down and waits for the
 * transfer form's listing; Transfer presses a button and waits until it finishes. Each test starts
 * a new home, so the configs paths and BestFtp's static forms belong to that test's window, and
 * btnclose_Click is expected to hand the profile list back to the main window.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace SyncMaster.Tests
{
	public class TransferTests
	{
		// profile lines as getprof reads them, CRLF ended
		internal static void Profile(string name, string cfg, string lc, string rm, string dir, string all, string type, string compress,
			string before, string after, params string[] items)
		{
			// Lines by index: 0 version, 1 server config, 2 local path, 3 remote path, 4
			// direction, 5 all or changed, 6 days, 7 type, 8 compress, 12 and 13 before and after
			// programs, then items from 15; TransferRuleTests uses EditProfile to set 9 as the
			// mail address, 10 as the include flag and 14 as the login script.
			File.WriteAllText(configs.profpath + "\\" + name, string.Join("\r\n", new string[] { BestFtp.version, cfg, lc, rm, dir, all, "30", type,
				compress, "", "False", "False", before, after, "" }.Concat(items)) + "\r\n");
		}

		// changes lines of a profile written by Profile
		internal static void EditProfile(string name, Action<string[]> edit)
		{
			string file = configs.profpath + "\\" + name;
			// ReadAllLines drops the last empty line, so indexes match Profile's order, and the
			// trailing CRLF restores the same shape.
			string[] lines = File.ReadAllLines(file);
			edit(lines);
			File.WriteAllText(file, string.Join("\r\n", lines) + "\r\n");
		}

		internal static transferform Run(BestFtp w, string name)
		{
			// The drop-down handler runs first, as when a user opens the list; selecting the name
			// then opens the transfer form as BestFtp.fgform.
			TestHelper.Click(w, "profname_DropDown");
			w.profname.SelectedItem = name;
			transferform x = BestFtp.fgform;
			Assert.NotNull(x);
			// Both buttons enabled means the listing has ended; 30 seconds allows for the FTP
			// login and listing.
			TestHelper.WaitFor(() => x.btnupload.Enabled && x.btnclose.Enabled, 30);
			return x;
		}

		internal static string[] Rows(transferform x)
		{
			return x.UploadView.Items.Cast<ListViewItem>().Select(i => i.Text).OrderBy(n => n).ToArray();
		}

		internal static void Transfer(transferform x, string button)
		{
			TestHelper.Click(x, button);
			// btnclose is enabled again once an upload or compare ends.
			TestHelper.WaitFor(() => x.btnclose.Enabled, 30);
		}

		[Fact]
		public void DownloadProfileListsTransfersAndRecords()
		{
			string root = TestHelper.NewDir("ftproot"), local = TestHelper.NewDir("local");
			Directory.CreateDirectory(root + "/data/keep");
			Directory.CreateDirectory(root + "/data/skip");
			File.WriteAllText(root + "/data/top.txt", "top");
			File.WriteAllText(root + "/data/keep/k.txt", "k");
			File.WriteAllText(root + "/data/skip/s.txt", "s");
			using (FtpServer ftpd = new FtpServer(root))
			{
				BestFtp w = TestHelper.StartMainWindow();
				ftpd.WriteConfig(configs.configpath + "\\srv");
				// "+r ." takes all of ./data and "-r ./skip" removes skip, so the rows are
				// ./keep/k.txt and ./top.txt, with remote paths in ./ form.
				Profile("down", "srv", local, "./data", "D", "A", "R", "False", "", "", "+r .", "-r ./skip");
				transferform x = Run(w, "down");
				Assert.Equal(new string[] { "./keep/k.txt", "./top.txt" }, Rows(x));
				// With chkuptime checked, the run writes the record tspath\down that is checked
				// below.
				TestHelper.Get<CheckBox>(x, "chkuptime").Checked = true;
				Transfer(x, "btnupload_Click");
				Assert.Equal("k", File.ReadAllText(local + "/keep/k.txt"));
				Assert.Equal("top", File.ReadAllText(local + "/top.txt"));
				Assert.False(File.Exists(local + "/skip/s.txt"));
				Assert.True(File.Exists(configs.tspath + "\\down"));
				TestHelper.Click(x, "btnclose_Click");
				Assert.True(w.profname.Enabled);
			}
		}

		[Fact]
		public void UploadProfileListsOnlyFilesChangedSinceTheRecord()
		{
			string root = TestHelper.NewDir("ftproot"), local = TestHelper.NewDir("local");
			Directory.CreateDirectory(root + "/up");
			Directory.CreateDirectory(local + "/sub");
			File.WriteAllText(local + "/a.txt", "a");
			File.WriteAllText(local + "/sub/b.txt", "b");
			using (FtpServer ftpd = new FtpServer(root))
			{
				BestFtp w = TestHelper.StartMainWindow();
				ftpd.WriteConfig(configs.configpath + "\\srv");
				// With "N" and no record yet, every local file is listed, and local rows use
				// backslashes, as in "sub\b.txt".
				Profile("up", "srv", local, "./up", "U", "N", "R", "False", "", "");
				transferform x = Run(w, "up");
				Assert.Equal(new string[] { "a.txt", "sub\\b.txt" }, Rows(x));
				TestHelper.Get<CheckBox>(x, "chkuptime").Checked = true;
				Transfer(x, "btnupload_Click");
				Assert.Equal("b", File.ReadAllText(root + "/up/sub/b.txt"));
				TestHelper.Click(x, "btnclose_Click");

				File.WriteAllText(local + "/a.txt", "a again");
				// Five minutes ahead keeps a.txt newer than the record just written; b.txt is not
				// newer, so only a.txt is listed.
				File.SetLastWriteTime(local + "/a.txt", DateTime.Now.AddMinutes(5));
				x = Run(w, "up");
				Assert.Equal(new string[] { "a.txt" }, Rows(x));
				TestHelper.Click(x, "btnclose_Click");
			}
		}

		[Fact]
		public void LocalProfileComparesAndSkipsTheSameFiles()
		{
			string from = TestHelper.NewDir("from"), to = TestHelper.NewDir("to");
			File.WriteAllText(from + "/one.txt", "one");
			File.WriteAllText(from + "/two.txt", "two");
			BestFtp w = TestHelper.StartMainWindow();
			// An L profile copies from its remote path, from, into its local path, to.
			Profile("copy", "", to, from, "L", "A", "R", "False", "", "");
			transferform x = Run(w, "copy");
			Transfer(x, "btnupload_Click");
			Assert.Equal("two", File.ReadAllText(to + "/two.txt"));
			File.WriteAllText(to + "/two.txt", "changed");
			File.WriteAllText(to + "/one.txt", "one");
			Transfer(x, "btncompare_Click");
			// Column 3 holds the compare result: one.txt has the same text, two.txt was changed.
			Assert.Equal(new string[] { "one.txt:Same", "two.txt:Different" },
				x.UploadView.Items.Cast<ListViewItem>().Select(i => i.Text + ":" + i.SubItems[3].Text).OrderBy(n => n).ToArray());
			// one.txt is back-dated to show the upload after a compare rewrites only Different
			// rows and leaves Same ones alone.
			File.SetLastWriteTime(to + "/one.txt", new DateTime(2001, 1, 1));
			Transfer(x, "btnupload_Click");
			Assert.Equal("two", File.ReadAllText(to + "/two.txt"));
			Assert.Equal(new DateTime(2001, 1, 1), File.GetLastWriteTime(to + "/one.txt"));
			TestHelper.Click(x, "btnclose_Click");
			Assert.True(w.profname.Enabled);
		}

		[Fact]
		public void BackupProfileFillsAnHourFolderOrAZipAndRunsItsPrograms()
		{
			string from = TestHelper.NewDir("from"), to = TestHelper.NewDir("to"), marks = TestHelper.NewDir("marks");
			Directory.CreateDirectory(from + "/d");
			File.WriteAllText(from + "/d/one.txt", "one");
			File.WriteAllText(from + "/two.txt", "two");
			foreach (string p in new string[] { "before", "after" })
			{
				// Each script only touches a marker file, which shows that it ran.
				File.WriteAllText(marks + "/" + p + ".sh", "#!/bin/sh\ntouch " + marks + "/" + p + ".done\n");
				System.Diagnostics.Process.Start("chmod", "+x " + marks + "/" + p + ".sh").WaitForExit();
			}
			BestFtp w = TestHelper.StartMainWindow();
			// hour follows the naming of the backup folder and zip checked below.
			string hour = string.Format("{0:yyyy-MM-dd-HH}", DateTime.Now);
			Profile("bk", "", to, from, "L", "A", "B", "False", marks + "/before.sh", marks + "/after.sh");
			transferform x = Run(w, "bk");
			// before.sh has run by the time Run returns, before any transfer.
			Assert.True(File.Exists(marks + "/before.done"));
			Transfer(x, "btnupload_Click");
			// Type B without compress copies the tree, d/ included, into "bk.<hour>" under to.
			Assert.Equal("one", File.ReadAllText(to + "/bk." + hour + "/d/one.txt"));
			// after.sh's marker is polled for, since it may appear after the form reports done.
			TestHelper.WaitFor(() => File.Exists(marks + "/after.done"), 10);
			TestHelper.Click(x, "btnclose_Click");

			Profile("zip", "", to, from, "L", "A", "B", "True", "", "");
			x = Run(w, "zip");
			Transfer(x, "btnupload_Click");
			// With compress set, the backup is one zip, "zip_<hour>.zip", with / in entry names,
			// and the temp folder it was built in is removed afterwards.
			Assert.Equal(new string[] { "d/one.txt", "two.txt" }, TestHelper.ZipNames(to + "/zip_" + hour + ".zip"));
			Assert.False(Directory.Exists(BestFtp.tempdir + "/zip_" + hour));
			TestHelper.Click(x, "btnclose_Click");
		}

		[Fact]
		public void CompressedUploadSendsOneZip()
		{
			string root = TestHelper.NewDir("ftproot"), local = TestHelper.NewDir("local");
			Directory.CreateDirectory(root + "/up");
			Directory.CreateDirectory(local + "/sub");
			File.WriteAllText(local + "/a.txt", "a");
			File.WriteAllText(local + "/sub/b.txt", "b");
			using (FtpServer ftpd = new FtpServer(root))
			{
				BestFtp w = TestHelper.StartMainWindow();
				ftpd.WriteConfig(configs.configpath + "\\srv");
				Profile("cz", "srv", local, "./up", "U", "A", "R", "True", "", "");
				transferform x = Run(w, "cz");
				Transfer(x, "btnupload_Click");
				// A compressed upload sends a single cz_fg.zip to the remote folder and no loose
				// files.
				Assert.Equal(new string[] { "a.txt", "sub/b.txt" }, TestHelper.ZipNames(root + "/up/cz_fg.zip"));
				Assert.False(File.Exists(root + "/up/a.txt"));
				TestHelper.Click(x, "btnclose_Click");

				// a local copy after it keeps its sub-folders
				string to = TestHelper.NewDir("to");
				Profile("l", "", to, local, "L", "A", "R", "False", "", "");
				x = Run(w, "l");
				Transfer(x, "btnupload_Click");
				Assert.Equal("b", File.ReadAllText(to + "/sub/b.txt"));
				TestHelper.Click(x, "btnclose_Click");
			}
		}

		[Fact]
		public void UploadAfterACompareKeepsSubFolders()
		{
			string root = TestHelper.NewDir("ftproot"), local = TestHelper.NewDir("local");
			Directory.CreateDirectory(root + "/up");
			Directory.CreateDirectory(local + "/sub");
			// a binary config sends and fetches CR and LF bytes as they are
			File.WriteAllText(local + "/sub/s1.txt", "s1\r\n\n");
			using (FtpServer ftpd = new FtpServer(root))
			{
				BestFtp w = TestHelper.StartMainWindow();
				ftpd.WriteConfig(configs.configpath + "\\srv");
				Profile("upc", "srv", local, "./up", "U", "A", "R", "False", "", "");
				transferform x = Run(w, "upc");
				Transfer(x, "btncompare_Click");
				// After a compare, lblsize shows the bytes to send, and it still shows them after
				// the upload.
				Assert.Equal("5 bytes", x.lblsize.Text);
				Transfer(x, "btnupload_Click");
				Assert.Equal("s1\r\n\n", File.ReadAllText(root + "/up/sub/s1.txt"));
				Assert.Equal("5 bytes", x.lblsize.Text);
				// The run's record, read here from tspath\tmp, ends with a total line.
				Assert.StartsWith("Total 5 bytes", File.ReadAllLines(configs.tspath + "\\tmp").Last());
				TestHelper.Click(x, "btnclose_Click");
				x = Run(w, "upc");
				Transfer(x, "btncompare_Click");
				// With the same bytes on the server, a second compare marks the file Same.
				Assert.Equal("Same", x.UploadView.Items[0].SubItems[3].Text);
				TestHelper.Click(x, "btnclose_Click");
			}
		}

		[Fact]
		public void BackupsWindowShowsAProfilesFoldersAndItems()
		{
			BestFtp w = TestHelper.StartMainWindow();
			Profile("bk", "", "/backups", "/data", "L", "A", "B", "True", "", "", "+r docs");
			// mnubackup_Click opens the backups window as BestFtp.bkform.
			TestHelper.Click(w, "mnubackup_Click");
			tranform t = BestFtp.bkform;
			using (TestHelper.BoxCloser boxes = new TestHelper.BoxCloser())
			{
				// the folder opens in Windows' explorer, which is not on this machine
				TestHelper.Get<ComboBox>(t, "profname").SelectedItem = "bk";
				// Selecting the profile tries to open its folder and shows exactly one box, which
				// BoxCloser closes.
				Assert.Equal(1, boxes.Closed);
			}
			// lblfromdir shows the profile's remote-path line and lbltodir its local-path line.
			Assert.Equal("/data", TestHelper.Get<Label>(t, "lblfromdir").Text);
			Assert.Equal("/backups", TestHelper.Get<Label>(t, "lbltodir").Text);
			Assert.True(TestHelper.Get<CheckBox>(t, "cbcompress").Checked);
			Assert.Equal("+r docs", TestHelper.Get<ListView>(t, "tranview").Items[0].Text);
			t.Close();
			Assert.Null(BestFtp.bkform);
		}

		[Fact]
		public void RecordsWindowListsShowsAndDeletesRecords()
		{
			BestFtp w = TestHelper.StartMainWindow();
			Profile("p", "", "/tmp", "/tmp", "L", "A", "R", "False", "", "");
			File.WriteAllText(configs.tspath + "\\p", "Transfer from a to b\r\n  one.txt\r\n");
			File.WriteAllText(configs.tspath + "\\p.2026-01-02 0304", "older\r\n");
			// another profile's records, old enough to go
			File.WriteAllText(configs.tspath + "\\bigp.2026-01-01 0000", "");
			File.SetLastWriteTime(configs.tspath + "\\bigp.2026-01-01 0000", DateTime.Now.AddDays(-40));
			// and those of a profile named with a dot after it
			File.WriteAllText(configs.tspath + "\\p.x", "");
			File.WriteAllText(configs.tspath + "\\p.x.2026-01-01 0000", "");
			File.SetLastWriteTime(configs.tspath + "\\p.x.2026-01-01 0000", DateTime.Now.AddDays(-40));
			BestFtp.fgti.curpname = "p";
			// checklist for "p" leaves the old copies of bigp and p.x alone: only p's own dated
			// copies are pruned, not other names that start with "p" or "p.".
			BestFtp.fgti.checklist();
			Assert.True(File.Exists(configs.tspath + "\\bigp.2026-01-01 0000"));
			Assert.True(File.Exists(configs.tspath + "\\p.x.2026-01-01 0000"));
			TestHelper.Click(w, "mnutran_Click");
			tranform t = BestFtp.tform;
			TestHelper.Get<ComboBox>(t, "profname").SelectedItem = "p";
			ListView list = TestHelper.Get<ListView>(t, "tranlist"), view = TestHelper.Get<ListView>(t, "tranview");
			// The current record is listed as "Last transfer" and each older copy by its date
			// suffix.
			Assert.Equal(new string[] { "Last transfer", "2026-01-02 0304" }, list.Items.Cast<ListViewItem>().Select(i => i.Text).ToArray());
			list.Items[0].Selected = true;
			// Viewing a record adds " at " and a time to its first line.
			Assert.StartsWith("Transfer from a to b at ", view.Items[0].Text);
			Assert.Equal("  one.txt", view.Items[1].Text);
			list.SelectedItems.Clear();
			list.Items[1].Selected = true;
			// BoxCloser("OK") presses OK on the delete confirmation, so the selected copy is
			// removed.
			using (new TestHelper.BoxCloser("OK"))
				TestHelper.Click(t, "btndel_Click");
			Assert.False(File.Exists(configs.tspath + "\\p.2026-01-02 0304"));
			t.Close();
			Assert.Null(BestFtp.tform);
		}
	}
}
