/*
 * Runs the main window's file jobs against a local FtpServer rooted in a temp folder, or against a
 * second local folder under the Local protocol. The jobs covered are connecting, browsing, saving
 * servers, group upload, download, compare and delete, the raw command window with saved scripts,
 * and opening a file in the editor. Fill types connection values into the main window, and Open
 * selects one row and fires that view's double-click handler. Group selects rows, starts a job,
 * waits for the group window to enable OK, runs it, waits for Close and returns the rows'
 * statuses. Local paths come back joined with backslashes, remote ones with forward slashes.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace SyncMaster.Tests
{
	public class MainJobsTests
	{
		/// <summary>
		/// The port goes in as text, so out-of-range numbers reach the window's own check.
		/// </summary>
		internal static void Fill(BestFtp w, string protocol, string addr, int port, string user, string pword)
		{
			TestHelper.Get<ComboBox>(w, "cbprotocol").Text = protocol;
			TestHelper.Get<TextBox>(w, "ftpaddr").Text = addr;
			TestHelper.Get<TextBox>(w, "ftpport").Text = port.ToString();
			TestHelper.Get<TextBox>(w, "ftpuser").Text = user;
			TestHelper.Get<TextBox>(w, "ftppword").Text = pword;
		}

		static string[] Names(ListView lv)
		{
			return lv.Items.Cast<ListViewItem>().Select(i => i.Text).ToArray();
		}

		static void Open(BestFtp w, ListView lv, string name)
		{
			lv.SelectedItems.Clear();
			lv.Items.Cast<ListViewItem>().First(i => i.Text == name).Selected = true;
			// The handler name is built from the view's Name, for example lcview_DoubleClick.
			TestHelper.Click(w, lv.Name + "_DoubleClick");
		}

		// runs one group operation on the named rows of a view; returns each row's status
		static string[] Group(BestFtp w, ListView lv, string button, params string[] names)
		{
			// Rows are selected exactly by name, so an earlier selection cannot add rows to the
			// job.
			lv.SelectedItems.Clear();
			foreach (ListViewItem i in lv.Items)
				i.Selected = names.Contains(i.Text);
			TestHelper.Click(w, button);
			groupform g = BestFtp.gform;
			Label ok = TestHelper.Get<Label>(g, "btnok"), close = TestHelper.Get<Label>(g, "btnclose");
			// Waits up to 30 for OK to become enabled before running the job.
			TestHelper.WaitFor(() => ok.Enabled, 30);
			TestHelper.Click(g, "btnok_Click");
			TestHelper.WaitFor(() => close.Enabled, 30);
			// Each entry is "name:status" from the fourth column, sorted so the listing order does
			// not matter.
			string[] status = g.groupview.Items.Cast<ListViewItem>().Select(i => i.Text + ":" + i.SubItems[3].Text).OrderBy(s => s).ToArray();
			TestHelper.Click(g, "btnclose_Click");
			Assert.Null(BestFtp.gform);
			return status;
		}

		[Fact]
		public void ConnectBrowseAndDisconnect()
		{
			string root = TestHelper.NewDir("ftproot"), local = TestHelper.NewDir("local");
			Directory.CreateDirectory(root + "/pub/sub");
			File.WriteAllText(root + "/pub/hello.txt", "hello");
			Directory.CreateDirectory(local + "/mine");
			using (FtpServer ftpd = new FtpServer(root))
			{
				BestFtp w = TestHelper.StartMainWindow();
				w.lcpath.Text = local;
				// Setting the path text alone does not reload the list; refresh_lcdir does.
				w.refresh_lcdir();
				Open(w, w.lcview, "mine");
				Assert.Equal(local + "\\mine", w.lcpath.Text);
				Open(w, w.lcview, "..");
				Assert.Equal(local, w.lcpath.Text);

				Fill(w, "Ftp", "127.0.0.1", ftpd.Port, "sync", "secret");
				TestHelper.Click(w, "ftpconn_Click");
				Assert.Equal(new string[] { "..", "pub" }, Names(w.rmview));
				Open(w, w.rmview, "pub");
				Assert.Equal("./pub", w.rmpath.Text);
				// The sort key puts ".." first, then "sub", then the remaining names.
				Assert.Equal(new string[] { "..", "sub", "hello.txt" }, Names(w.rmview).OrderBy(n => n == ".." ? "" : n == "sub" ? "a" : n).ToArray());
				// The size column shows the byte count of "hello", 5.
				Assert.Equal("5", w.rmview.Items.Cast<ListViewItem>().First(i => i.Text == "hello.txt").SubItems[1].Text);
				Open(w, w.rmview, "..");
				Assert.Equal(".", w.rmpath.Text);

				TestHelper.Click(w, "btndisconn_Click");
				Assert.Empty(w.rmview.Items);
				// Disconnecting empties the remote list and drops the command socket.
				Assert.Null(BestFtp.bftp.cmdsocket);

				// the last connection comes back at the next start
				BestFtp again = new BestFtp();
				Assert.Equal("127.0.0.1", TestHelper.Get<TextBox>(again, "ftpaddr").Text);
				Assert.Equal(ftpd.Port.ToString(), TestHelper.Get<TextBox>(again, "ftpport").Text);
				Assert.Equal("secret", TestHelper.Get<TextBox>(again, "ftppword").Text);
			}
		}

		[Fact]
		public void ConnectFailsWithAMessage()
		{
			using (FtpServer ftpd = new FtpServer(TestHelper.NewDir("ftproot")))
			{
				BestFtp w = TestHelper.StartMainWindow();
				using (TestHelper.BoxCloser boxes = new TestHelper.BoxCloser())
				{
					// A wrong password raises a box and logs the failed connect.
					Fill(w, "Ftp", "127.0.0.1", ftpd.Port, "sync", "wrong");
					TestHelper.Click(w, "ftpconn_Click");
					TestHelper.WaitFor(() => boxes.Closed > 0, 10);
					Assert.Empty(w.rmview.Items);
					Assert.Contains("Connect to 127.0.0.1 as sync failed!", TestHelper.ReadLog());

					ftpd.Dispose();
					// The pause gives the stopped server time to close its port before the next
					// connect is refused.
					System.Threading.Thread.Sleep(300);
					int before = boxes.Closed;
					TestHelper.Click(w, "ftpconn_Click");
					TestHelper.WaitFor(() => boxes.Closed > before, 10);
					Assert.Null(BestFtp.bftp.cmdsocket);

					// a port out of range is refused with a message
					before = boxes.Closed;
					// 212121 is above the largest TCP port, 65535.
					Fill(w, "Ftp", "127.0.0.1", 212121, "sync", "secret");
					TestHelper.Click(w, "ftpconn_Click");
					TestHelper.WaitFor(() => boxes.Closed > before, 10);
				}
			}
		}

		[Fact]
		public void SavedServerIsListedAndLoads()
		{
			BestFtp w = TestHelper.StartMainWindow();
			Fill(w, "Ftp", "127.0.0.2", 2121, "me", "pw");
			ComboBox svrname = TestHelper.Get<ComboBox>(w, "svrname");
			svrname.Text = "mine";
			// Saves the filled fields under the name typed in svrname.
			TestHelper.Click(w, "btnsavesvr_Click");
			// listed and loaded again after a restart
			BestFtp again = new BestFtp();
			svrname = TestHelper.Get<ComboBox>(again, "svrname");
			Assert.Contains("mine", svrname.Items.Cast<string>());
			// Selecting a saved name loads its fields into the window.
			svrname.SelectedItem = "mine";
			Assert.Equal("127.0.0.2", TestHelper.Get<TextBox>(again, "ftpaddr").Text);
			Assert.Equal("pw", TestHelper.Get<TextBox>(again, "ftppword").Text);
		}

		[Fact]
		public void GroupOperationsOnAServer()
		{
			string root = TestHelper.NewDir("ftproot"), local = TestHelper.NewDir("local"), other = TestHelper.NewDir("other");
			Directory.CreateDirectory(root + "/pub/sub");
			File.WriteAllText(root + "/pub/hello.txt", "hello");
			File.WriteAllText(root + "/pub/sub/x.txt", "x");
			Directory.CreateDirectory(local + "/up/inner");
			File.WriteAllText(local + "/up/a.txt", "a");
			File.WriteAllText(local + "/up/inner/b.txt", "b");
			using (FtpServer ftpd = new FtpServer(root))
			{
				BestFtp w = TestHelper.StartMainWindow();
				w.lcpath.Text = local;
				// The remote path is set before connecting, so uploads land under pub.
				w.rmpath.Text = "./pub";
				Fill(w, "Ftp", "127.0.0.1", ftpd.Port, "sync", "secret");
				TestHelper.Click(w, "ftpconn_Click");
				w.refresh_lcdir();

				// Uploading a folder lists each file beneath it, and every one must complete.
				Assert.Equal(new string[] { "up\\a.txt:Completed", "up\\inner\\b.txt:Completed" }, Group(w, w.lcview, "btnup_Click", "up"));
				Assert.Equal("b", File.ReadAllText(root + "/pub/up/inner/b.txt"));
				Assert.Contains("up", Names(w.rmview));

				File.WriteAllText(local + "/up/a.txt", "changed");
				// After a.txt changes locally, compare marks it Different while b.txt stays Same.
				Assert.Equal(new string[] { "up/a.txt:Different", "up/inner/b.txt:Same" }, Group(w, w.rmview, "btncompare_Click", "up"));

				w.lcpath.Text = other;
				w.refresh_lcdir();
				Group(w, w.rmview, "btndown_Click", "hello.txt", "sub");
				Assert.Equal("hello", File.ReadAllText(other + "/hello.txt"));
				Assert.Equal("x", File.ReadAllText(other + "/sub/x.txt"));
				Assert.Contains("sub", Names(w.lcview));

				// the Download dialog's Compare fetches a sub-folder's file under its own name
				w.rmview.SelectedItems.Clear();
				w.rmview.Items.Cast<ListViewItem>().First(i => i.Text == "sub").Selected = true;
				TestHelper.Click(w, "btndown_Click");
				groupform g = BestFtp.gform;
				TestHelper.WaitFor(() => TestHelper.Get<Label>(g, "btnok").Enabled, 30);
				// A box raised by the dialog's compare is closed so the job can finish.
				using (new TestHelper.BoxCloser())
				{
					TestHelper.Click(g, "btncompare_Click");
					TestHelper.WaitFor(() => TestHelper.Get<Label>(g, "btnclose").Enabled, 30);
				}
				Assert.Equal("sub/x.txt:Same", g.groupview.Items[0].Text + ":" + g.groupview.Items[0].SubItems[3].Text);
				TestHelper.Click(g, "btnclose_Click");

				// Deleting a remote folder removes its files and sub-folders too.
				Group(w, w.rmview, "btndelrm_Click", "up");
				Assert.False(Directory.Exists(root + "/pub/up"));
				Assert.DoesNotContain("up", Names(w.rmview));

				// Deleting both local entries leaves the folder empty.
				Group(w, w.lcview, "btndellc_Click", "sub", "hello.txt");
				Assert.Empty(Directory.GetFileSystemEntries(other));
			}
		}

		[Fact]
		public void GroupCopyAndCompareLocalToLocal()
		{
			string left = TestHelper.NewDir("left"), right = TestHelper.NewDir("right");
			Directory.CreateDirectory(left + "/d");
			File.WriteAllText(left + "/d/one.txt", "one");
			File.WriteAllText(right + "/two.txt", "two");
			BestFtp w = TestHelper.StartMainWindow();
			w.lcpath.Text = left;
			w.rmpath.Text = right;
			// Local uses no address or account, and the right folder is taken from the remote
			// path.
			Fill(w, "Local", "", 21, "", "");
			TestHelper.Click(w, "ftpconn_Click");
			w.refresh_lcdir();
			// The protocol is held as a static char, 'L' for Local.
			Assert.Equal('L', BestFtp.protocol);
			Assert.Contains("two.txt", Names(w.rmview));

			Group(w, w.lcview, "btnup_Click", "d");
			Assert.Equal("one", File.ReadAllText(right + "/d/one.txt"));
			Group(w, w.rmview, "btndown_Click", "two.txt");
			Assert.Equal("two", File.ReadAllText(left + "/two.txt"));
			File.WriteAllText(right + "/two.txt", "not two");
			Assert.Equal(new string[] { "two.txt:Different" }, Group(w, w.lcview, "btncompare_Click", "two.txt"));

			// with only the second row of the list selected, that row is copied
			Directory.CreateDirectory(left + "/e");
			File.WriteAllText(left + "/e/a.txt", "a");
			File.WriteAllText(left + "/e/b.txt", "b");
			w.refresh_lcdir();
			w.lcview.SelectedItems.Clear();
			w.lcview.Items.Cast<ListViewItem>().First(i => i.Text == "e").Selected = true;
			TestHelper.Click(w, "btnup_Click");
			groupform g = BestFtp.gform;
			TestHelper.WaitFor(() => TestHelper.Get<Label>(g, "btnok").Enabled, 30);
			// Both files of folder e are listed; only the second row is then selected.
			string first = g.groupview.Items[0].Text, second = g.groupview.Items[1].Text;
			g.groupview.Items[1].Selected = true;
			TestHelper.Click(g, "btnok_Click");
			TestHelper.WaitFor(() => TestHelper.Get<Label>(g, "btnclose").Enabled, 30);
			Assert.True(File.Exists(right + "/" + second.Replace('\\', '/')));
			Assert.False(File.Exists(right + "/" + first.Replace('\\', '/')));
			TestHelper.Click(g, "btnclose_Click");
			// Puts the static protocol back to 'F' for later tests.
			BestFtp.protocol = 'F';
		}

		[Fact]
		public void RawCommandsSaveAndReplayAScript()
		{
			string root = TestHelper.NewDir("ftproot");
			Directory.CreateDirectory(root + "/Up");
			using (FtpServer ftpd = new FtpServer(root))
			{
				BestFtp w = TestHelper.StartMainWindow();
				TestHelper.Click(w, "mnuftp_Click");
				FtpForm f = BestFtp.fform;
				ComboBox cmd = TestHelper.Get<ComboBox>(f, "ftpcommand");
				ListView view = TestHelper.Get<ListView>(f, "ftpview");
				using (TestHelper.BoxCloser boxes = new TestHelper.BoxCloser())
				{
					// a bad port and a pass with no password are refused with a message and not kept; a host name is looked up
					foreach (string c in new string[] { "port abc", "port " + ftpd.Port, "open localhost", "user sync", "pass secret", "PWD", "CWD Up", "pass" })
					{
						cmd.Text = c;
						f.GetType().GetMethod("ftpcommand_KeyPress", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
							.Invoke(f, new object[] { f, new KeyPressEventArgs('\r') });
					}
					// Only the bad port and the pass without a password raise boxes.
					Assert.Equal(2, boxes.Closed);
				}
				string[] rows = view.Items.Cast<ListViewItem>().Select(i => i.SubItems[1].Text).ToArray();
				// Ctrl+A selects every row
				f.GetType().GetMethod("ftpview_KeyPress", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
					.Invoke(f, new object[] { f, new KeyPressEventArgs((char)1) });
				Assert.Equal(view.Items.Count, view.SelectedItems.Count);
				// The password is recorded encrypted in the command rows.
				Assert.Contains("pass " + w.encrypt("secret"), rows);
				// FTP reply codes: 230 accepts the login, 257 answers PWD and 250 answers the CWD.
				Assert.StartsWith("230", rows[6]);
				Assert.StartsWith("257", rows[8]);
				// arguments keep their case
				Assert.StartsWith("250", rows[10]);

				ComboBox scname = TestHelper.Get<ComboBox>(f, "scname");
				scname.Text = "login";
				// Saving writes the recorded commands as a script file named login.
				TestHelper.Click(f, "btnsave_Click");
				Assert.True(File.Exists(configs.scpath + "\\login"));
				scname.SelectedItem = "login";
				Assert.Equal("Successful", TestHelper.Get<Label>(f, "status").Text);

				// the script logs a profile's session in
				FtpSession s = new FtpSession();
				s.lgnscript = "login";
				// A session whose lgnscript names the script logs in by replaying it, and sendcmd
				// then returns the reply code.
				Assert.NotNull(s.login(s));
				Assert.Equal(257, s.sendcmd(s, "PWD"));

				using (new TestHelper.BoxCloser())
					TestHelper.Click(f, "btndelete_Click");
				Assert.False(File.Exists(configs.scpath + "\\login"));
				TestHelper.Click(f, "btnclose_Click");
			}
		}

		[Fact]
		public void SelectedLocalFilesOpenInTheEditor()
		{
			string dir = TestHelper.NewDir("edit");
			File.WriteAllText(dir + "/note.txt", "n");
			string editor = dir + "/editor.sh";
			// The script writes its first argument to the file "opened", so the test can read
			// which path the editor was given.
			File.WriteAllText(editor, "#!/bin/sh\necho \"$1\" > " + dir + "/opened\n");
			System.Diagnostics.Process.Start("chmod", "+x " + editor).WaitForExit();
			BestFtp w = TestHelper.StartMainWindow();
			BestFtp.editor = editor;
			w.lcpath.Text = dir;
			w.refresh_lcdir();
			w.lcview.Items.Cast<ListViewItem>().First(i => i.Text == "note.txt").Selected = true;
			TestHelper.Click(w, "mnuedit_Click");
			TestHelper.WaitFor(() => File.Exists(dir + "/opened"), 10);
			// The editor receives the full path of the selected file.
			Assert.Equal(dir + "/note.txt", File.ReadAllText(dir + "/opened").Trim());
			// Clears the static editor setting for later tests.
			BestFtp.editor = "";
		}
	}
}
