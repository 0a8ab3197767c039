/*
 * Sets up what the tests run against: a main window on a fresh data home, local FTP, SMTP and
 * licence servers, and helpers that poll, list zip entries, read the log and reach private members
 * by reflection. The FTP and SMTP servers start through the project's run.sh, wait until their
 * loopback port accepts connections, and are killed on Dispose, so tests wrap them in using.
 * WaitFor and BoxCloser both need the WinForms message loop to be pumped: WaitFor calls DoEvents
 * itself, and BoxCloser's timer ticks only while messages run.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace SyncMaster.Tests
{
	// Starts the main window on a fresh data folder; the servers below start through run.sh.
	static class TestHelper
	{
		public static string NewDir(string name)
		{
			// Eight hex characters of a new Guid keep the folders of repeated runs apart.
			string d = Path.Combine(Path.GetTempPath(), "sm-" + name + "-" + Guid.NewGuid().ToString("N").Substring(0, 8));
			Directory.CreateDirectory(d);
			return d;
		}

		// home: a data home made before, to start on it again
		public static BestFtp StartMainWindow(string home = null)
		{
			// The variable is set before BestFtp is built, so the new window starts on this home;
			// with no home given, an empty one is made.
			Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", home ?? NewDir("home"));
			BestFtp w = new BestFtp();
			w.Show();
			Application.DoEvents();
			return w;
		}

		public static int FreePort()
		{
			// Port 0 lets the OS pick an unused loopback port; the listener is stopped at once so
			// the caller's server can bind that number.
			TcpListener l = new TcpListener(System.Net.IPAddress.Loopback, 0);
			l.Start();
			int port = ((System.Net.IPEndPoint)l.LocalEndpoint).Port;
			l.Stop();
			return port;
		}

		public static void WaitForPort(int port, string what)
		{
			// Up to 100 tries 100 ms apart gives a server about ten seconds, plus connect time,
			// before the throw.
			for (int i = 0; i < 100; i++)
			{
				try
				{
					using (TcpClient c = new TcpClient("127.0.0.1", port))
						return;
				}
				catch
				{
					Thread.Sleep(100);
				}
			}
			throw new Exception(what + " did not start");
		}

		// the project's run.sh with args, its output read by the caller
		public static Process RunSh(string args)
		{
			string dir = AppDomain.CurrentDomain.BaseDirectory;
			// Climbs one parent at a time from the test binaries until a folder holding run.sh is
			// found; TrimEnd makes GetDirectoryName go up a level instead of only stripping a
			// trailing slash.
			while (!File.Exists(Path.Combine(dir, "run.sh")))
				dir = Path.GetDirectoryName(dir.TrimEnd('/'));
			ProcessStartInfo si = new ProcessStartInfo("bash", Path.Combine(dir, "run.sh") + " " + args)
				{ RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false };
			// Python buffers stdout that is not a terminal; this makes lines from Python servers
			// arrive as they are printed.
			si.EnvironmentVariables["PYTHONUNBUFFERED"] = "1";
			return Process.Start(si);
		}

		public static string[] ZipNames(string zip)
		{
			using (ICSharpCode.SharpZipLib.Zip.ZipFile z = new ICSharpCode.SharpZipLib.Zip.ZipFile(zip))
				return z.Cast<ICSharpCode.SharpZipLib.Zip.ZipEntry>().Select(e => e.Name).OrderBy(n => n).ToArray();
		}

		public static void WaitFor(Func<bool> cond, int seconds)
		{
			DateTime end = DateTime.Now.AddSeconds(seconds);
			// Pumps the message loop every 20 ms so UI handlers and WinForms timers run while
			// waiting.
			while (!cond() && DateTime.Now < end)
			{
				Application.DoEvents();
				Thread.Sleep(20);
			}
			// cond is checked once more, so a condition met just as time runs out still passes.
			Assert.True(cond(), "timed out");
		}

		// closes every message box that opens while it runs, and counts them
		public class BoxCloser : IDisposable
		{
			public int Closed;
			/// <summary>
			/// A WinForms timer ticks on the UI thread, such as inside a modal box's own loop or
			/// during WaitFor's DoEvents.
			/// </summary>
			System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();

			// answer: the button to press, or null to close the box
			public BoxCloser(string answer = null)
			{
				timer.Interval = 100;
				timer.Tick += (o, e) =>
				{
					// ToArray copies the open forms first, since closing one changes
					// Application.OpenForms during the loop.
					foreach (Form f in Application.OpenForms.Cast<Form>().ToArray())
						if (f.GetType().Name.Contains("MessageBox"))
						{
							Closed++;
							// When no button has the answer's text, as with null, the box is
							// closed instead.
							Button b = f.Controls.OfType<Button>().FirstOrDefault(c => c.Text == answer);
							if (b != null)
								b.PerformClick();
							else
								f.Close();
						}
				};
				timer.Start();
			}

			public void Dispose()
			{
				timer.Stop();
			}
		}

		public static T Get<T>(object o, string field)
		{
			return (T)o.GetType().GetField(field, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public
				| System.Reflection.BindingFlags.Instance).GetValue(o);
		}

		public static string ReadLog()
		{
			// FileShare.ReadWrite lets the log be read while the program still holds it open for
			// writing.
			using (StreamReader sr = new StreamReader(new FileStream(configs.logpath + "\\Current log", FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
				return sr.ReadToEnd();
		}

		/// <summary>
		/// Calls a private handler directly with the form as sender, as a click would, without
		/// needing the control.
		/// </summary>
		public static void Click(object form, string handler)
		{
			form.GetType().GetMethod(handler, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
				.Invoke(form, new object[] { form, EventArgs.Empty });
		}
	}

	// ProFTPD in the foreground on 127.0.0.1, serving root to user "sync", password "secret"
	class FtpServer : IDisposable
	{
		public int Port;
		Process proc;

		public FtpServer(string root)
		{
			Port = TestHelper.FreePort();
			proc = TestHelper.RunSh("ftpd " + root + " " + Port + " sync secret");
			TestHelper.WaitForPort(Port, "proftpd");
		}

		// a server config in the format svrinfo.savesvrinfo writes
		public void WriteConfig(string file)
		{
			// Lines are joined with LF, and the password is stored as BestFtp.bform.encrypt gives
			// it, not as plain text.
			File.WriteAllText(file, string.Join("\n", new string[] { BestFtp.version, "Ftp", "127.0.0.1", "sync",
				BestFtp.bform.encrypt("secret"),
				Port.ToString(), "", ".", "", ".", "30", "Binary", "0", "", "0", "0" }) + "\n");
		}

		public void Dispose()
		{
			try
			{
				proc.Kill();
			}
			catch
			{
			}
		}
	}

	// aiosmtpd on 127.0.0.1:25; Text is everything it printed of the mails it received
	class SmtpServer : IDisposable
	{
		Process proc;
		System.Text.StringBuilder text = new System.Text.StringBuilder();

		public SmtpServer()
		{
			proc = TestHelper.RunSh("smtpd");
			// Output events come on another thread, so appends and Text share a lock on text.
			proc.OutputDataReceived += (o, e) => { lock (text) text.AppendLine(e.Data); };
			proc.BeginOutputReadLine();
			TestHelper.WaitForPort(25, "aiosmtpd");
		}

		public string Text
		{
			get { lock (text) return text.ToString(); }
		}

		public void Dispose()
		{
			try
			{
				proc.Kill();
			}
			catch
			{
			}
		}
	}

	// a licence server on 127.0.0.1 that refuses every request, for BestFtp.wowserver
	class LicenceServer : IDisposable
	{
		public string Url;
		public string LastRequest;
		System.Net.HttpListener listener = new System.Net.HttpListener();

		public LicenceServer()
		{
			Url = "http://127.0.0.1:" + TestHelper.FreePort() + "/";
			listener.Prefixes.Add(Url);
			listener.Start();
			// The reply loop runs on a background thread, so it never keeps the test process
			// alive.
			new Thread(() =>
			{
				try
				{
					while (true)
					{
						System.Net.HttpListenerContext c = listener.GetContext();
						// Each request overwrites LastRequest, so only the latest path and query
						// are kept.
						LastRequest = c.Request.Url.PathAndQuery;
						byte[] b = System.Text.Encoding.ASCII.GetBytes("need a licence");
						c.Response.OutputStream.Write(b, 0, b.Length);
						c.Response.Close();
					}
				}
				catch
				{
				}
			}) { IsBackground = true }.Start();
		}

		public void Dispose()
		{
			// Closing the listener makes the blocked GetContext throw, and the catch ends the
			// thread.
			listener.Close();
		}
	}
}
