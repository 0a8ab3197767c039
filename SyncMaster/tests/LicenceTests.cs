/*
 * Drives the activation and purchase windows and the licence check made at login against a local
 * LicenceServer that records the last request path, and runs a console tool that ends processes
 * named SyncMaster. Licence state lives in the check and activate files in exepath and in the
 * static pdcmd flag. Each of the four licence tests calls Clean in finally, so the next test
 * starts with neither file and pdcmd '0'. Those that point wowserver at the local server put the
 * vendor address back.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace SyncMaster.Tests
{
	public class LicenceTests
	{
		/// <summary>
		/// File.Delete does nothing for a missing file, so Clean works whatever state a test left.
		/// </summary>
		static void Clean()
		{
			foreach (string f in new string[] { "check", "activate" })
				File.Delete(BestFtp.exepath + "\\" + f);
			BestFtp.pdcmd = '0';
		}

		[Fact]
		public void ActivationIsRefusedAndSkipFollowsTheReply()
		{
			BestFtp w = TestHelper.StartMainWindow();
			string vendor = BestFtp.wowserver;
			try
			{
				using (LicenceServer lic = new LicenceServer())
				using (TestHelper.BoxCloser boxes = new TestHelper.BoxCloser())
				{
					// the vendor's server does not resolve here: that is a refusal too
					actform a = new actform();
					a.Show();
					TestHelper.Get<TextBox>(a, "mailaddr").Text = "me@example.org";
					TestHelper.Click(a, "btnactivate_Click");
					// A refusal raises one box and disposes the activation window.
					Assert.Equal(1, boxes.Closed);
					Assert.Contains("Activation refused: ", TestHelper.ReadLog());
					Assert.True(a.IsDisposed);

					BestFtp.wowserver = lic.Url;
					a = new actform();
					a.Show();
					TestHelper.Get<TextBox>(a, "mailaddr").Text = "me@example.org";
					TestHelper.Get<TextBox>(a, "phone").Text = "123";
					TestHelper.Get<TextBox>(a, "code").Text = "KEY";
					TestHelper.Click(a, "btnactivate_Click");
					// The request carries the typed address, phone and key, then an info field,
					// and ends with cmd=8 for an activation.
					Assert.StartsWith("/test.php?maddr=me@example.org&phone=123&key=KEY&info=", lic.LastRequest);
					Assert.EndsWith("&cmd=8", lic.LastRequest);
					Assert.Equal(2, boxes.Closed);
					Assert.Contains("Activation refused: need a licence", TestHelper.ReadLog());

					// Skip leaves the hidden check file while the server answers, and removes it when it does not
					a = new actform();
					a.Show();
					TestHelper.Click(a, "btnskip_Click");
					Assert.EndsWith("&cmd=2", lic.LastRequest);
					Assert.True(File.Exists(BestFtp.exepath + "\\check"));
					// Back on the vendor address, which gets no answer here, Skip removes the
					// check file.
					BestFtp.wowserver = vendor;
					a = new actform();
					a.Show();
					TestHelper.Click(a, "btnskip_Click");
					Assert.False(File.Exists(BestFtp.exepath + "\\check"));
				}
			}
			finally
			{
				BestFtp.wowserver = vendor;
				Clean();
			}
		}

		[Fact]
		public void PurchaseOpensItsWindowOnce()
		{
			BestFtp w = TestHelper.StartMainWindow();
			try
			{
				actform a = new actform();
				a.Show();
				TestHelper.Click(a, "btnpurchase_Click");
				webform first = BestFtp.wform;
				Assert.NotNull(first);
				// Purchase writes the activate file and opens a web window whose info equals what
				// checkwow('3', null) returns.
				Assert.True(File.Exists(BestFtp.exepath + "\\activate"));
				Assert.Equal(w.checkwow('3', null), TestHelper.Get<string>(first, "info"));
				TestHelper.Click(w, "mnupurchase_Click");
				// The menu item reuses the open window rather than making a second one.
				Assert.Same(first, BestFtp.wform);
				first.Close();
				Assert.Null(BestFtp.wform);
			}
			finally
			{
				Clean();
			}
		}

		[Fact]
		public void WithCheckPresentARefusingServerDisablesTheProductAtLogin()
		{
			string vendor = BestFtp.wowserver;
			using (FtpServer ftpd = new FtpServer(TestHelper.NewDir("ftproot")))
			using (LicenceServer lic = new LicenceServer())
			{
				BestFtp w = TestHelper.StartMainWindow();
				try
				{
					// An empty check file plus pdcmd '1' make the login ask the licence server,
					// which receives cmd=2.
					File.WriteAllText(BestFtp.exepath + "\\check", "");
					BestFtp.pdcmd = '1';
					BestFtp.wowserver = lic.Url;
					MainJobsTests.Fill(w, "Ftp", "127.0.0.1", ftpd.Port, "sync", "secret");
					using (TestHelper.BoxCloser boxes = new TestHelper.BoxCloser())
					{
						TestHelper.Click(w, "ftpconn_Click");
						Assert.True(boxes.Closed >= 1);
					}
					Assert.EndsWith("&cmd=2", lic.LastRequest);
					// After the refusal the connect, upload and profile controls are disabled and
					// the session stays logged out.
					Assert.False(w.ftpconn.Enabled);
					Assert.False(w.btnup.Enabled);
					Assert.False(w.profname.Enabled);
					Assert.False(BestFtp.bftp.logined);
					Assert.Contains("Possible pirate version! Product disabled!", TestHelper.ReadLog());
				}
				finally
				{
					BestFtp.wowserver = vendor;
					Clean();
				}
			}
		}

		[Fact]
		public void WithCheckPresentNoReplyLetsTheLoginGoOn()
		{
			using (FtpServer ftpd = new FtpServer(TestHelper.NewDir("ftproot")))
			{
				BestFtp w = TestHelper.StartMainWindow();
				try
				{
					// wowserver stays on the vendor address, which gets no answer, so the login
					// completes and lists the remote root.
					BestFtp.pdcmd = '1';
					MainJobsTests.Fill(w, "Ftp", "127.0.0.1", ftpd.Port, "sync", "secret");
					TestHelper.Click(w, "ftpconn_Click");
					Assert.True(BestFtp.bftp.logined);
					Assert.True(w.ftpconn.Enabled);
					Assert.Contains("..", w.rmview.Items.Cast<ListViewItem>().Select(i => i.Text));
				}
				finally
				{
					Clean();
				}
			}
		}

		[Fact]
		public void KillToolEndsEveryRunningSyncMaster()
		{
			string dir = TestHelper.NewDir("kill"), tool = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ConsoleApplication1.exe");
			// /bin/sleep copied under the name SyncMaster gives processes that match by name and
			// each run 60 seconds.
			File.Copy("/bin/sleep", dir + "/SyncMaster");
			Process.Start("chmod", "+x " + dir + "/SyncMaster").WaitForExit();
			Process[] running = { Process.Start(dir + "/SyncMaster", "60"), Process.Start(dir + "/SyncMaster", "60") };
			TestHelper.WaitFor(() => Process.GetProcessesByName("SyncMaster").Length >= 2, 10);
			// The tool runs under mono and must end within 20 seconds, with both sleepers gone.
			Process k = Process.Start("mono", tool);
			Assert.True(k.WaitForExit(20000));
			Assert.True(running.All(p => p.HasExited));

			// with none running it ends at once
			DateTime t = DateTime.Now;
			k = Process.Start("mono", tool);
			Assert.True(k.WaitForExit(20000));
			Assert.Equal(0, k.ExitCode);
			Assert.True(DateTime.Now - t < TimeSpan.FromSeconds(10));
		}
	}
}
