/*
 * Exercises FtpSession, svrinfo and the window's encrypt and decrypt one piece at a time. The
 * tests cover parse on single directory listing lines, the command timer against a socket that
 * never answers, runscript against a local FTP server, saving and loading server config files, and
 * the password round trip. All tests but the parse test start the main window first, so the
 * configs paths point at the test config home.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace SyncMaster.Tests
{
	// the rules the main window jobs rest on: listing lines, scripts, server configs, passwords
	public class SessionRuleTests
	{
		[Fact]
		public void ParseReadsUnixEplfAndDosListingLines()
		{
			FtpSession f = new FtpSession();
			// A Unix line with hour and minute but no year takes the current year. The expected
			// value reads that time as GMT.
			string[] file = f.parse("-rw-r--r--   1 ftp ftp      1234 Mar  5 14:07 two words.txt\r");
			Assert.Equal(new string[] { "two words.txt", "1234", string.Format("{0:yyyy-MM-dd HH:mm}", DateTime.Parse("Mar 5 " + DateTime.Now.Year + " 14:07:00 GMT")), "<FILE>" },
				new string[] { file[0], file[1], file[2], file[3] });
			// A Unix line with a year and no time gives midnight of that day.
			string[] dir = f.parse("drwxr-xr-x   2 ftp ftp      4096 Jan  2  2020 pub\r");
			Assert.Equal("pub", dir[0]);
			Assert.Equal("<DIR>", dir[3]);
			Assert.Equal(string.Format("{0:yyyy-MM-dd HH:mm}", DateTime.Parse("Jan 2 2020 00:00:00 GMT")), dir[2]);

			// In this EPLF line, m is seconds since 1970, s is the size, and the name follows the
			// tab. A / fact marks a directory, and the types are FILE and DIR without angle
			// brackets.
			string[] eplf = f.parse("+i8388621.48594,m825718503,r,s280,\tdjb.html\r");
			Assert.Equal(new string[] { "djb.html", "280", string.Format("{0:yyyy-MM-dd HH:mm}", new DateTime(1970, 1, 1).AddSeconds(825718503)), "FILE" },
				new string[] { eplf[0], eplf[1], eplf[2], eplf[3] });
			Assert.Equal("DIR", f.parse("+i8388621.29609,m824255902,/,\t2005\r")[3]);

			// DOS lines read as month-day-year with a two-digit year and a 12-hour clock, so
			// 03-05-26 02:07PM gives 2026-03-05 14:07.
			string[] dos = f.parse("03-05-26  02:07PM                 1234 report.txt\r");
			Assert.Equal(new string[] { "report.txt", "1234", "2026-03-05 14:07", "<FILE>" }, new string[] { dos[0], dos[1], dos[2], dos[3] });
			Assert.Equal("<DIR>", f.parse("03-05-26  02:07PM       <DIR>          pub\r")[3]);
		}

		[Fact]
		public void ATimeoutAbortsTheSessionOnceWhileItsMessageIsOpen()
		{
			BestFtp w = TestHelper.StartMainWindow();
			// Port 0 lets the listener take a free port. The connection is made but nothing is
			// ever sent back.
			System.Net.Sockets.TcpListener l = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
			l.Start();
			FtpSession s = new FtpSession { SessionId = 1 };
			s.cmdsocket = new System.Net.Sockets.Socket(System.Net.Sockets.AddressFamily.InterNetwork, System.Net.Sockets.SocketType.Stream, System.Net.Sockets.ProtocolType.Tcp);
			s.cmdsocket.Connect(l.LocalEndpoint);
			s.ftptimer = new tcptimer();
			// Initialize ties the timer to session s, with 200 as its interval argument.
			s.ftptimer.Initialize(s, 200);
			// the elapses come to this thread, where the message boxes are counted
			s.ftptimer.timer.SynchronizingObject = w;
			s.ftptimer.start();
			// Several intervals pass during the sleep. Because the timer is synchronized to the
			// window, its elapses wait in the message queue and run during DoEvents below.
			System.Threading.Thread.Sleep(1200);
			using (TestHelper.BoxCloser boxes = new TestHelper.BoxCloser())
			{
				DateTime end = DateTime.Now.AddSeconds(2);
				while (DateTime.Now < end)
				{
					System.Windows.Forms.Application.DoEvents();
					System.Threading.Thread.Sleep(20);
				}
				Assert.True(s.timeout);
				// One box despite several queued elapses shows the session is aborted only once.
				Assert.Equal(1, boxes.Closed);
			}
			s.cmdsocket.Close();
			l.Stop();
		}

		[Fact]
		public void RunscriptTakesThePortLineAndStopsAtAWrongResponse()
		{
			using (FtpServer ftpd = new FtpServer(TestHelper.NewDir("ftproot")))
			{
				TestHelper.StartMainWindow();
				// The script's first line sets the port. The 230 line does not match what the
				// server replies after user sync, so runscript stops and returns false.
				File.WriteAllText(configs.scpath + "\\bad", "port " + ftpd.Port + "\nConnecting 127.0.0.1\n220 welcome\nuser sync\n230 not what comes\n");
				FtpSession s = new FtpSession();
				Assert.False(s.runscript(s, "bad"));
				// The port taken from the script stays in serverInfo even though the script failed
				// later.
				Assert.Equal(ftpd.Port.ToString(), s.serverInfo.getport());
				// A script name with no file behind it also gives false.
				Assert.False(s.runscript(s, "missing"));
			}
		}

		[Fact]
		public void ServerConfigRoundTripsAndCurrentKeepsWorkingFolders()
		{
			TestHelper.StartMainWindow();
			svrinfo si = new svrinfo();
			// The password has a non-ASCII letter and a space, and the time adjustment is negative
			// and fractional, to check that both survive the file.
			si.setsvrinfo("Ftp", "127.0.0.1", "me", "pä ss", "2121", "/l", "./r", "45", "Ascii", 1, "MFMT", 0, "-2.5");
			si.setllcpath("/old");
			si.setlrmpath("./old");
			si.savesvrinfo("named");
			// The same settings are also saved under the name current.
			si.savesvrinfo("current");

			svrinfo back = new svrinfo();
			Assert.True(back.retrievesvrinfo(configs.configpath + "\\named"));
			Assert.Equal(new string[] { "Ftp", "127.0.0.1", "me", "pä ss", "2121", "/l", "./r", "/old", "./old", "45", "MFMT" },
				new string[] { back.protocol, back.getaddr(), back.getuser(), back.getpword(), back.getport(), back.getlcpath(), back.getrmpath(),
					back.getllcpath(), back.getlrmpath(), back.ftptmo, back.ModifyTimeCommand });
			// binary reads back false because the transfer type was Ascii.
			Assert.False(back.binary);
			Assert.Equal(-2.5, back.timeadj);
			Assert.NotEqual("pä ss", File.ReadAllLines(configs.configpath + "\\named")[4]);

			Assert.True(back.retrievesvrinfo(configs.configpath + "\\current"));
			// For the file named current, the last-used folders read back as the start folders /l
			// and ./r, not /old and ./old.
			Assert.Equal("/l", back.getllcpath());
			Assert.Equal("./r", back.getlrmpath());

			// A file with only a version, a protocol and an address is too short; loading it shows
			// one message box and returns false.
			File.WriteAllText(configs.configpath + "\\short", "1.3\nFtp\n127.0.0.1\n");
			using (TestHelper.BoxCloser boxes = new TestHelper.BoxCloser())
			{
				Assert.False(back.retrievesvrinfo(configs.configpath + "\\short"));
				Assert.Equal(1, boxes.Closed);
			}
		}

		[Fact]
		public void PasswordFormIsOneLineAndReversible()
		{
			BestFtp w = TestHelper.StartMainWindow();
			// Each encrypted form must have no newline so it fits on one config line, and must
			// decrypt back to the input. The empty string is exempt from the must-differ check.
			foreach (string p in new string[] { "", "secret", "with space\tand tab", "ünï\u00e7ode" })
			{
				string e = w.encrypt(p);
				Assert.DoesNotContain("\n", e);
				Assert.True(p == "" || e != p);
				Assert.Equal(p, w.decrypt(e));
			}
		}
	}
}
