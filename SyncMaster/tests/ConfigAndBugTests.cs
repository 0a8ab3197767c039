/*
 * Drives the system configuration window and the bug report window by invoking their private
 * handlers through TestHelper, which finds controls by name. The first test fills every setting,
 * saves, and checks three things: the static BestFtp values, the saved sysconfig file, and a fresh
 * start from the same config home. The second types non-numbers into three fields, and the third
 * sends a report to a local SMTP server. The tests count message boxes through BoxCloser.Closed,
 * and the first test puts back the static settings it changed, since those outlive it.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace SyncMaster.Tests
{
	public class ConfigAndBugTests
	{
		// types a file name into the file dialog that opens while it runs, and opens it
		class FilePicker : IDisposable
		{
			/// <summary>
			/// A Windows Forms timer raises Tick through the UI message loop, so it still fires
			/// while the modal file dialog opened by the click handler is pumping messages.
			/// </summary>
			Timer timer = new Timer();

			public FilePicker(string file)
			{
				timer.Interval = 100;
				timer.Tick += (o, e) =>
				{
					// The open forms are copied to an array first, because clicking Open closes
					// the dialog and changes Application.OpenForms during the loop.
					foreach (Form f in Application.OpenForms.Cast<Form>().ToArray())
					{
						Control[] all = All(f).ToArray();
						// Mnemonic ampersands are stripped, so a caption such as "&Open" still
						// matches; forms without an Open button are skipped.
						Button open = all.OfType<Button>().FirstOrDefault(b => b.Text.Replace("&", "") == "Open");
						if (open == null)
							continue;
						// The first drop-down combo box is taken as the file name box; First
						// throws if the dialog has none.
						all.OfType<ComboBox>().First(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = file;
						open.PerformClick();
					}
				};
				timer.Start();
			}

			static System.Collections.Generic.IEnumerable<Control> All(Control c)
			{
				// Flattens the control tree depth first, each control followed by all of its
				// descendants.
				return c.Controls.Cast<Control>().SelectMany(x => new Control[] { x }.Concat(All(x)));
			}

			public void Dispose()
			{
				// Stopping the timer keeps it from typing into any dialog opened later.
				timer.Stop();
			}
		}

		/// <summary>
		/// Calls a private key handler by name with the form as sender, as a key press in that
		/// field would; '\r' stands for Enter.
		/// </summary>
		static void Key(Form f, string handler, char c)
		{
			f.GetType().GetMethod(handler, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
				.Invoke(f, new object[] { f, new KeyPressEventArgs(c) });
		}

		[Fact]
		public void SystemConfigurationSavesAppliesAndReadsBack()
		{
			BestFtp w = TestHelper.StartMainWindow();
			// The config home is kept so the restart at the end reads the sysconfig written here.
			string home = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME"), temp = TestHelper.NewDir("t") + "/newtemp";
			TestHelper.Click(w, "mnusysconf_Click");
			sysconfform f = BestFtp.scform;
			TestHelper.Get<ComboBox>(f, "tempdir").Text = temp;
			TestHelper.Get<ComboBox>(f, "editor").Text = "/usr/bin/true";
			TestHelper.Get<CheckBox>(f, "selhidden").Checked = true;
			f.allowext.Checked = true;
			TestHelper.Get<CheckBox>(f, "savelog").Checked = true;
			f.saveday.Text = "20";
			f.clevel.SelectedIndex = 2;
			f.vlevel.SelectedIndex = 0;
			f.loglpp.Text = "200";
			TestHelper.Get<ComboBox>(f, "udday").Text = "7";
			TestHelper.Get<TextBox>(f, "smtpserver").Text = "127.0.0.1";
			TestHelper.Get<TextBox>(f, "smtpuser").Text = "u";
			TestHelper.Get<TextBox>(f, "smtppword").Text = "p w";
			TestHelper.Click(f, "btnsaveconfig_Click");

			Assert.True(f.save.Visible);
			Assert.True(Directory.Exists(temp));
			// Level index 2 is stored as LogLevel 2, view level index 0 as the char '4', and the
			// page size and update-days text as the ints 200 and 7.
			Assert.Equal(new object[] { temp, "/usr/bin/true", true, true, true, "20", 2, '4', 200, 7, "127.0.0.1", "u", "p w" },
				new object[] { BestFtp.tempdir, BestFtp.editor, BestFtp.hidden, BestFtp.allowext, BestFtp.log.savelog, BestFtp.log.saveday,
					BestFtp.log.LogLevel, BestFtp.log.vlevel, BestFtp.log.loglpp, BestFtp.uddays, BestFtp.smtpsvr, BestFtp.smtpuser, BestFtp.smtppword });
			Assert.True(w.extwatch.EnableRaisingEvents);
			// Index 14 of the saved file holds the SMTP password, written encrypted; it must
			// decrypt back to the typed text.
			string[] lines = File.ReadAllLines(configs.progpath + "\\system\\sysconfig");
			Assert.NotEqual("p w", lines[14]);
			Assert.Equal("p w", w.decrypt(lines[14]));

			f.allowext.Checked = false;
			TestHelper.Click(f, "btnsaveconfig_Click");
			Assert.False(w.extwatch.EnableRaisingEvents);
			// a page size saved without Enter that is no number keeps the one in effect
			f.loglpp.Text = "abc";
			TestHelper.Click(f, "btnsaveconfig_Click");
			Assert.Equal(200, BestFtp.log.loglpp);
			f.loglpp.Text = "200";
			TestHelper.Click(f, "btnsaveconfig_Click");
			TestHelper.Click(f, "btnpclose_Click");
			Assert.Null(BestFtp.scform);

			// These are blanked so the restart can only get them back from the saved file;
			// LogLevel 3 differs from the saved 2.
			BestFtp.tempdir = BestFtp.smtppword = "";
			BestFtp.log.LogLevel = 3;
			TestHelper.StartMainWindow(home);
			Assert.Equal(new object[] { temp, 2, '4', 200, "p w", true },
				new object[] { BestFtp.tempdir, BestFtp.log.LogLevel, BestFtp.log.vlevel, BestFtp.log.loglpp, BestFtp.smtppword, BestFtp.hidden });
			// Restores the defaults other tests count on, such as 100 lines per page.
			BestFtp.log.LogLevel = 3;
			BestFtp.log.vlevel = '3';
			BestFtp.log.loglpp = 100;
			BestFtp.hidden = BestFtp.log.savelog = false;
			BestFtp.smtpuser = "";
		}

		[Fact]
		public void SystemConfigurationRefusesBadNumbers()
		{
			BestFtp w = TestHelper.StartMainWindow();
			TestHelper.Click(w, "mnusysconf_Click");
			sysconfform f = BestFtp.scform;
			using (TestHelper.BoxCloser boxes = new TestHelper.BoxCloser())
			{
				TestHelper.Get<ComboBox>(f, "udday").Text = "x";
				Key(f, "udday_KeyPress", '\r');
				f.loglpp.Text = "abc";
				Key(f, "loglpp_KeyPress", '\r');
				f.saveday.Text = "zz";
				Key(f, "saveday_KeyPress", '\r');
				Assert.Equal(3, boxes.Closed);
			}
			// The rejected page size is replaced by the value in effect, 100, and the rejected day
			// count by the logger's saveday.
			Assert.Equal("100", f.loglpp.Text);
			Assert.Equal(BestFtp.log.saveday, f.saveday.Text);
			TestHelper.Click(f, "btnpclose_Click");
		}

		[Fact]
		public void BugReportMailsTextAndAttachments()
		{
			using (SmtpServer smtpd = new SmtpServer())
			{
				BestFtp w = TestHelper.StartMainWindow();
				BestFtp.smtpsvr = "127.0.0.1";
				// Index 3 of this server config holds the user and index 4 the encrypted password,
				// so the check on the mailed copy can see whether they were blanked.
				File.WriteAllText(configs.configpath + "\\srv", string.Join("\n", new string[] { "1.3", "Ftp", "127.0.0.1", "sync", w.encrypt("secret"),
					"21", "", ".", "", ".", "30", "Binary", "0", "", "0", "0" }) + "\n");
				TransferTests.Profile("p", "srv", "/tmp", ".", "D", "A", "R", "False", "", "");
				File.WriteAllText(configs.scpath + "\\s", "user sync\n331 x\n");
				string extra = TestHelper.NewDir("att") + "/extra.txt", extra2 = Path.GetDirectoryName(extra) + "/extra2.txt";
				File.WriteAllText(extra, "extra");
				File.WriteAllText(extra2, "extra2");
				TestHelper.Click(w, "mnubug_Click");
				bugform f = BestFtp.ldbform;
				TextBox from = TestHelper.Get<TextBox>(f, "from"), subject = TestHelper.Get<TextBox>(f, "subject");
				using (TestHelper.BoxCloser boxes = new TestHelper.BoxCloser("Yes"))
				{
					// An invalid address, then an empty subject, are each refused with one box
					// before anything is sent.
					from.Text = "not an address";
					subject.Text = "It broke";
					TestHelper.Click(f, "btnmail_Click");
					from.Text = "me@example.org";
					subject.Text = "";
					TestHelper.Click(f, "btnmail_Click");
					Assert.Equal(2, boxes.Closed);

					subject.Text = "It broke";
					TestHelper.Get<TextBox>(f, "mailview").Text = "What happened";
					// two files picked with the attach button
					foreach (string a in new string[] { extra, extra2 })
						using (new FilePicker(a))
							TestHelper.Click(f, "pbattach_Click");
					TestHelper.Get<CheckBox>(f, "loginc").Checked = true;
					TestHelper.Get<ComboBox>(f, "config").SelectedItem = "srv";
					TestHelper.Get<ComboBox>(f, "profile").SelectedItem = "p";
					TestHelper.Get<ComboBox>(f, "script").SelectedItem = "s";
					// Text, two attachments, the log and the selected config, profile and script
					// all go out in one mail; sending raises the third box.
					TestHelper.Click(f, "btnmail_Click");
					Assert.Equal(3, boxes.Closed);
				}
				TestHelper.WaitFor(() => smtpd.Text.Contains("What happened") && smtpd.Text.Contains("END MESSAGE"), 10);
				Assert.Contains("Subject: It broke on Version " + BestFtp.version, smtpd.Text);
				foreach (string a in new string[] { "extra.txt", "extra2.txt", "log", "config.srv", "profile.p", "script.s" })
					Assert.Contains("name=" + a, smtpd.Text);
				// The report copies the config into bug0 under the temp folder, keeping the host
				// at index 2 and blanking the user and password at indexes 3 and 4.
				string[] sent = File.ReadAllLines(BestFtp.tempdir + "/bug0/config.srv");
				Assert.Equal("127.0.0.1", sent[2]);
				Assert.Equal("", sent[3].Trim());
				Assert.Equal("", sent[4].Trim());
				TestHelper.Click(f, "btnexit_Click");
				Assert.Null(BestFtp.ldbform);
			}
		}
	}
}
