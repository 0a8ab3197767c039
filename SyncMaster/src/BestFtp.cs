using System;
using System.Collections;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Net;
using System.Text;
using System.Windows.Forms;

namespace SyncMaster
{
	/// <summary>
	/// Main window: an ftp (or local to local) session on the two views, the profile list, the
	/// foreground and background status, and the doors to every other window.
	/// </summary>
	public partial class BestFtp : Form
	{
		public static string version = "1.3";
		public static string exepath;
		public static ActivityLog log = new ActivityLog();
		public static BestFtp bform;
		public static FtpSession bftp;
		public static traninfo fgti;
		public static traninfo bgti;
		public static ArrayList scheds = new ArrayList();

		// system configuration, in the order of system\sysconfig
		public static int uddays = 0;
		public static string tempdir;
		public static string editor = "";
		public static bool hidden = false;
		public static bool allowext = false;
		public static string smtpsvr = "";
		public static string smtpuser = "";
		public static string smtppword = "";

		public static char protocol = 'F';	// 'L' when the window works local to local
		public static char pdcmd = '0';		// '1' while the hidden check file is beside the exe
		public static bool reqlptr = true;	// the log's page pointers need rebuilding
		public static string wowserver = "http://wow.vendor.example/";

		// the open windows, one of each
		public static logform lform;
		public static groupform gform;
		public static FtpForm fform;
		public static schedform sform;
		public static sysconfform scform;
		public static schedstatform schsform;
		public static tranform tform;
		public static tranform bkform;
		public static bugform ldbform;
		public static webform wform;
		public static transferform fgform;
		public static transferform bgform;

		public BestFtp()
		{
			InitializeComponent();
			bform = this;
			exepath = Path.GetDirectoryName(typeof(BestFtp).Assembly.Location);

			configs.progpath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\SyncMaster";
			configs.configpath = configs.progpath + "\\config";
			configs.profpath = configs.progpath + "\\profile";
			configs.tspath = configs.progpath + "\\transfer";
			configs.scpath = configs.progpath + "\\script";
			configs.logpath = configs.progpath + "\\log";
			configs.extpath = configs.progpath + "\\external";
			configs.extdnpath = configs.profpath;
			tempdir = configs.progpath + "\\temp";
			foreach (string d in new string[] { configs.progpath, configs.progpath + "\\system", configs.configpath, configs.profpath,
				configs.tspath, configs.scpath, configs.logpath, configs.extpath, tempdir })
				Directory.CreateDirectory(d);

			readsysconfig(configs.progpath + "\\system\\sysconfig");
			pdcmd = File.Exists(exepath + "\\check") ? '1' : '0';
			log.loginit(this);
			reqlptr = true;

			bftp = new FtpSession();
			bftp.SessionId = 1;
			fgti = new traninfo();
			fgti.tftp.SessionId = 2;
			bgti = new traninfo();
			bgti.tftp.SessionId = 5;

			cbprotocol.Text = "Ftp";
			lcpath.Text = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
			rmpath.Text = ".";
			if (File.Exists(configs.configpath + "\\current") && bftp.serverInfo.retrievesvrinfo(configs.configpath + "\\current"))
				getsvrinfo();
			listsvrs();
			listprofs();
			refresh_lcdir();
			if (cbprotocol.Text == "Local")
			{
				protocol = 'L';
				refresh_rmdir();
			}

			bgti.schedinit();
			if (allowext)
				setextwatch();
			log.LogInfo(2, "SyncMaster " + version + " started");
		}

		// reads the file sysconfform writes; defaults stay where there is none
		private void readsysconfig(string cfgfile)
		{
			if (!File.Exists(cfgfile))
				return;
			string[] cf = File.ReadAllLines(cfgfile);
			if (cf.Length < 15)
				return;
			int n;
			int.TryParse(cf[2], out uddays);
			tempdir = cf[3];
			editor = cf[4];
			hidden = cf[5] == "True";
			allowext = cf[6] == "True";
			log.savelog = cf[7] == "True";
			log.saveday = cf[8];
			// index 0 of the level lists is "All", kept as 4
			int.TryParse(cf[9], out n);
			log.LogLevel = (n == 0) ? 4 : n;
			int.TryParse(cf[10], out n);
			log.vlevel = ((n == 0) ? 4 : n).ToString()[0];
			if (int.TryParse(cf[11], out n) && n > 0)
				log.loglpp = n;
			smtpsvr = cf[12];
			smtpuser = cf[13];
			smtppword = decrypt(cf[14]);
			try
			{
				Directory.CreateDirectory(tempdir);
			}
			catch
			{
			}
		}

		// a reversible one-line form of a password for server configs, scripts and sysconfig
		public string encrypt(string s)
		{
			byte[] b = Encoding.UTF8.GetBytes(s == null ? "" : s);
			for (int i = 0; i < b.Length; i++)
				b[i] ^= (byte)(0x5A + i);
			return Convert.ToBase64String(b);
		}

		public string decrypt(string s)
		{
			byte[] b = Convert.FromBase64String(s == null ? "" : s);
			for (int i = 0; i < b.Length; i++)
				b[i] ^= (byte)(0x5A + i);
			return Encoding.UTF8.GetString(b);
		}

		public void addcolors(ListView lv)
		{
			for (int i = 0; i < lv.Items.Count; i++)
				lv.Items[i].BackColor = (i % 2 == 0) ? Color.White : Color.Honeydew;
		}

		// true when two local files hold the same bytes
		public bool comparefile(string f1, string f2)
		{
			try
			{
				using (FileStream s1 = File.OpenRead(f1), s2 = File.OpenRead(f2))
				{
					if (s1.Length != s2.Length)
						return false;
					byte[] b1 = new byte[65536], b2 = new byte[65536];
					int n;
					while ((n = s1.Read(b1, 0, b1.Length)) > 0)
					{
						if (s2.Read(b2, 0, n) != n)
							return false;
						for (int i = 0; i < n; i++)
							if (b1[i] != b2[i])
								return false;
					}
				}
			}
			catch
			{
				return false;
			}
			return true;
		}

		// downloads the remote file into tempdir and compares it with the same name under lcname
		public bool comparerlfile(FtpSession cftp, string fname)
		{
			string rname = fname.Replace('\\', '/');
			string tmpn = tempdir + "\\" + rname.Substring(rname.LastIndexOf('/') + 1);
			if (!cftp.download(cftp, rname, tmpn, DateTime.Now))
				return false;
			bool ret = comparefile(tmpn, cftp.lcname + "\\" + fname.Replace('/', '\\'));
			try
			{
				File.Delete(tmpn);
			}
			catch
			{
			}
			return ret;
		}

		public void setadjts(FtpSession cftp)
		{
			cftp.ServerTimeOffset = TimeSpan.FromHours(cftp.serverInfo.timeadj);
		}

		public void refresh_lcdir()
		{
			listlocal(lcview, lcpath.Text);
		}

		public void refresh_rmdir()
		{
			if (protocol == 'L')
			{
				listlocal(rmview, rmpath.Text);
				return;
			}
			rmview.Items.Clear();
			if (bftp.cmdsocket == null)
				return;
			if (!bftp.chrdir(bftp, rmpath.Text))
			{
				log.LogError(1, "Change remote directory to " + rmpath.Text + " failed!");
				return;
			}
			additem(rmview, "..", true, 0, "");
			string[] rls = bftp.getrls(bftp).Split('\n');
			foreach (string line in rls)
			{
				if (line.Length <= 4)
					continue;
				string[] fields = bftp.parse(line);
				if (fields == null || fields[0] == null || fields[0] == "" || fields[0] == "." || fields[0] == "..")
					continue;
				if (!hidden && fields[0][0] == '.')
					continue;
				long len;
				long.TryParse(fields[1], out len);
				additem(rmview, fields[0], fields[3].Contains("DIR"), len, fields[2]);
			}
			addcolors(rmview);
		}

		private void listlocal(ListView lv, string path)
		{
			lv.Items.Clear();
			additem(lv, "..", true, 0, "");
			try
			{
				DirectoryInfo di = new DirectoryInfo(path);
				DirectoryInfo[] dis = di.GetDirectories();
				FileInfo[] fis = di.GetFiles();
				Array.Sort(dis, (a, b) => string.CompareOrdinal(a.Name, b.Name));
				Array.Sort(fis, (a, b) => string.CompareOrdinal(a.Name, b.Name));
				foreach (DirectoryInfo d in dis)
					if (hidden || (d.Attributes & FileAttributes.Hidden) == 0)
						additem(lv, d.Name, true, 0, string.Format("{0:yyyy-MM-dd HH:mm}", d.LastWriteTime));
				foreach (FileInfo f in fis)
					if (hidden || (f.Attributes & FileAttributes.Hidden) == 0)
						additem(lv, f.Name, false, f.Length, string.Format("{0:yyyy-MM-dd HH:mm}", f.LastWriteTime));
			}
			catch (Exception x)
			{
				log.LogError(1, x.Message);
			}
			addcolors(lv);
		}

		// ImageIndex 0 for a folder, 1 for a file; groupform reads size and date back
		private void additem(ListView lv, string name, bool dir, long len, string date)
		{
			ListViewItem lvi = lv.Items.Add(name);
			lvi.ImageIndex = dir ? 0 : 1;
			if (dir)
				lvi.SubItems.Add("<DIR>");
			else if (len == 0)
				lvi.SubItems.Add("0");
			else
				lvi.SubItems.Add(string.Format("{0:###,###,###}", len));
			lvi.SubItems.Add(date);
		}

		// the folder a double-click on name leads to
		private string godir(string path, string name, string sep)
		{
			if (name != "..")
				return path.TrimEnd('\\', '/') + sep + name;
			string p = path.TrimEnd('\\', '/');
			int i = p.LastIndexOfAny(new char[] { '\\', '/' });
			if (i > 0)
				return p.Substring(0, i);
			return (i == 0) ? p.Substring(0, 1) : p;
		}

		private void lcview_DoubleClick(object sender, EventArgs e)
		{
			if (lcview.SelectedItems.Count == 0 || lcview.SelectedItems[0].ImageIndex != 0)
				return;
			lcpath.Text = godir(lcpath.Text, lcview.SelectedItems[0].Text, "\\");
			refresh_lcdir();
		}

		private void rmview_DoubleClick(object sender, EventArgs e)
		{
			if (rmview.SelectedItems.Count == 0 || rmview.SelectedItems[0].ImageIndex != 0)
				return;
			rmpath.Text = godir(rmpath.Text, rmview.SelectedItems[0].Text, protocol == 'L' ? "\\" : "/");
			refresh_rmdir();
		}

		private void lcpath_KeyPress(object sender, KeyPressEventArgs e)
		{
			if (e.KeyChar == '\r')
				refresh_lcdir();
		}

		private void rmpath_KeyPress(object sender, KeyPressEventArgs e)
		{
			if (e.KeyChar == '\r')
				refresh_rmdir();
		}

		// fills bftp.serverInfo from the window; what the window does not show keeps the loaded
		// config's value, or its default
		private void setsvrinfo()
		{
			svrinfo si = bftp.serverInfo;
			bool loaded = si.protocol != null;
			si.setsvrinfo(cbprotocol.Text, ftpaddr.Text, ftpuser.Text, ftppword.Text, ftpport.Text, lcpath.Text, rmpath.Text,
				loaded ? si.ftptmo : "30", (!loaded || si.binary) ? "Binary" : "Ascii", si.ModifyTimeOption,
				si.ModifyTimeCommand == null ? "" : si.ModifyTimeCommand, si.time12, si.timeadj.ToString());
		}

		// shows the loaded config on the window
		private void getsvrinfo()
		{
			svrinfo si = bftp.serverInfo;
			cbprotocol.Text = (si.protocol == "Local") ? "Local" : "Ftp";
			ftpaddr.Text = si.getaddr();
			ftpuser.Text = si.getuser();
			ftppword.Text = si.getpword();
			ftpport.Text = si.getport();
			if (si.getlcpath() != "")
				lcpath.Text = si.getlcpath();
			if (si.getrmpath() != "")
				rmpath.Text = si.getrmpath();
		}

		private void listsvrs()
		{
			svrname.Items.Clear();
			foreach (string s in Directory.GetFiles(configs.configpath))
				if (Path.GetFileName(s) != "current")
					svrname.Items.Add(Path.GetFileName(s));
		}

		private void listprofs()
		{
			profname.Items.Clear();
			foreach (string s in Directory.GetFiles(configs.profpath))
				profname.Items.Add(Path.GetFileName(s));
		}

		private void ftpconn_Click(object sender, EventArgs e)
		{
			if (bftp.cmdsocket != null)
				btndisconn_Click(sender, e);
			setsvrinfo();
			if (cbprotocol.Text == "Local")
			{
				protocol = 'L';
				bftp.serverInfo.savesvrinfo("current");
				refresh_rmdir();
				return;
			}
			protocol = 'F';
			Cursor = Cursors.WaitCursor;
			connectsvr();
			Cursor = Cursors.Default;
		}

		private void connectsvr()
		{
			if (bftp.login(bftp) == null)
			{
				log.LogError(1, "Connect to " + ftpaddr.Text + " as " + ftpuser.Text + " failed!");
				bftp.cleanup(bftp.cmdsocket);
				bftp.cmdsocket = null;
				return;
			}
			setadjts(bftp);
			bftp.serverInfo.savesvrinfo("current");
			refresh_rmdir();
			btndisconn.Enabled = true;
		}

		private void btndisconn_Click(object sender, EventArgs e)
		{
			bftp.disconnect(bftp);
			bftp.cleanup(bftp.cmdsocket);
			bftp.cmdsocket = null;
			rmview.Items.Clear();
			btndisconn.Enabled = false;
		}

		private void svrname_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (svrname.SelectedIndex >= 0 && bftp.serverInfo.retrievesvrinfo(configs.configpath + "\\" + svrname.Text))
				getsvrinfo();
		}

		private void btnsavesvr_Click(object sender, EventArgs e)
		{
			if (svrname.Text == "" || svrname.Text == "current")
			{
				MessageBox.Show("Please enter a name for this server!", "Information", MessageBoxButtons.OK, MessageBoxIcon.Information);
				return;
			}
			setsvrinfo();
			bftp.serverInfo.savesvrinfo(svrname.Text);
			string s = svrname.Text;
			listsvrs();
			svrname.Text = s;
		}

		private void profname_DropDown(object sender, EventArgs e)
		{
			listprofs();
		}

		// runs the chosen profile in the foreground; profname stays disabled until that window
		// gives it back
		private void profname_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (profname.SelectedIndex < 0)
				return;
			string pname = profname.Text;
			profname.SelectedIndex = -1;
			string[] pl = File.ReadAllLines(configs.profpath + "\\" + pname);
			profname.Enabled = false;
			fgti.curpname = pname;
			if (pl.Length > 7 && pl[7].StartsWith("F"))
			{
				syncform f = new syncform(this, fgti);
				if (!f.IsDisposed)
					f.Show();
			}
			else
			{
				transferform f = new transferform(this, fgti);
				if (!f.IsDisposed)
				{
					fgform = f;
					f.Show();
				}
			}
		}

		private void opengroup(char act)
		{
			if (gform != null)
				return;
			lblload.Visible = true;
			gform = new groupform(this, act);
			gform.Show();
		}

		private void btnup_Click(object sender, EventArgs e)
		{
			opengroup('u');
		}

		private void btndown_Click(object sender, EventArgs e)
		{
			opengroup('d');
		}

		private void btndellc_Click(object sender, EventArgs e)
		{
			opengroup('l');
		}

		private void btndelrm_Click(object sender, EventArgs e)
		{
			opengroup('r');
		}

		private void btncompare_Click(object sender, EventArgs e)
		{
			opengroup(protocol == 'L' ? 'c' : 'C');
		}

		// the selected local files open in the configured editor
		private void mnuedit_Click(object sender, EventArgs e)
		{
			if (editor == "")
			{
				MessageBox.Show("Please choose an editor in System Configuration!", "Information", MessageBoxButtons.OK, MessageBoxIcon.Information);
				return;
			}
			foreach (ListViewItem lvi in lcview.SelectedItems)
			{
				if (lvi.ImageIndex != 1)
					continue;
				try
				{
					Process.Start(editor, "\"" + (lcpath.Text + "\\" + lvi.Text).Replace('\\', Path.DirectorySeparatorChar) + "\"");
				}
				catch (Exception x)
				{
					log.LogError(1, editor + ": " + x.Message);
				}
			}
		}

		// each of these windows opens once: a second choice brings the open one forward
		private static void showone<T>(ref T f, Func<T> make) where T : Form
		{
			if (f == null)
			{
				f = make();
				f.Show();
			}
			else
				f.Activate();
		}

		private void mnuftp_Click(object sender, EventArgs e)
		{
			showone(ref fform, () => new FtpForm());
		}

		private void mnusched_Click(object sender, EventArgs e)
		{
			showone(ref sform, () => new schedform(this));
		}

		private void mnuschstat_Click(object sender, EventArgs e)
		{
			showone(ref schsform, () => new schedstatform(this));
		}

		private void mnutran_Click(object sender, EventArgs e)
		{
			showone(ref tform, () => new tranform(this, false));
		}

		private void mnubackup_Click(object sender, EventArgs e)
		{
			showone(ref bkform, () => new tranform(this, true));
		}

		private void mnulog_Click(object sender, EventArgs e)
		{
			showone(ref lform, () =>
			{
				if (reqlptr)
					log.getptrs();
				return new logform(this);
			});
		}

		private void mnusysconf_Click(object sender, EventArgs e)
		{
			showone(ref scform, () => new sysconfform());
		}

		private void mnubug_Click(object sender, EventArgs e)
		{
			showone(ref ldbform, () => new bugform());
		}

		private void mnuact_Click(object sender, EventArgs e)
		{
			new actform().ShowDialog();
			pdcmd = File.Exists(exepath + "\\check") ? '1' : '0';
		}

		private void mnupurchase_Click(object sender, EventArgs e)
		{
			startpurchase();
		}

		private void mnuexit_Click(object sender, EventArgs e)
		{
			Close();
		}

		private void BestFtp_FormClosing(object sender, FormClosingEventArgs e)
		{
			bgti.OnStop();
			if (bftp.cmdsocket != null)
				bftp.disconnect(bftp);
		}

		// watches configs.extpath; a profile dropped there is queued by schedinit
		public void setextwatch()
		{
			extwatch.Path = configs.extpath.Replace('\\', Path.DirectorySeparatorChar);
			extwatch.EnableRaisingEvents = true;
		}

		private void extwatch_Created(object sender, FileSystemEventArgs e)
		{
			bgti.schedinit();
		}

		// the schedule's "System Cleanup" entry: empties tempdir and leaves its record
		public void docleanup()
		{
			log.LogInfo(2, "System Cleanup: emptying " + tempdir);
			foreach (string f in Directory.GetFiles(tempdir))
			{
				try
				{
					File.Delete(f);
				}
				catch
				{
				}
			}
			foreach (string d in Directory.GetDirectories(tempdir))
				fgti.rmtree(d);
			File.WriteAllText(configs.tspath + "\\System Cleanup", "System Cleanup " + tempdir + " finish at " + string.Format("{0:MM-dd-yyyy HH:mm}", DateTime.Now));
		}

		// runs the SyncMaster.exe of another version folder and ends this one
		public void setnewversion(string v)
		{
			try
			{
				Process.Start(Path.Combine(Path.Combine(exepath, v), "SyncMaster.exe"));
			}
			catch (Exception x)
			{
				log.LogError(1, x.Message);
				return;
			}
			Close();
		}

		// a login was refused by the licence server: the transfer controls are turned off
		public void disable()
		{
			ftpconn.Enabled = btnup.Enabled = btndown.Enabled = btndellc.Enabled = btndelrm.Enabled = btncompare.Enabled = false;
			profname.Enabled = false;
		}

		// asks the licence server for page with this machine's info and cmd; "" when it cannot be
		// reached. With no page, the info string alone.
		public string checkwow(char cmd, string page)
		{
			string info = Uri.EscapeDataString(Environment.MachineName + "|" + Environment.UserName + "|" + version);
			if (page == null)
				return info;
			string url = wowserver + page + (page.IndexOf('?') < 0 ? "?" : page.EndsWith("&") ? "" : "&") + "info=" + info + "&cmd=" + cmd;
			try
			{
				HttpWebRequest rq = (HttpWebRequest)WebRequest.Create(url);
				rq.Timeout = 10000;
				using (WebResponse rs = rq.GetResponse())
				using (StreamReader sr = new StreamReader(rs.GetResponseStream()))
					return sr.ReadToEnd();
			}
			catch (Exception x)
			{
				log.LogWarning(2, "Licence server: " + x.Message);
				return "";
			}
		}

		// only a reply that grants the activation activates
		public void doactresult(string result)
		{
			if (result.StartsWith("granted"))
			{
				try
				{
					File.Delete(exepath + "\\check");
				}
				catch
				{
				}
				pdcmd = '0';
				log.LogInfo(2, "Activation granted");
				MessageBox.Show("Activation successful!", "Information", MessageBoxButtons.OK, MessageBoxIcon.Information);
			}
			else
			{
				log.LogWarning(2, "Activation refused: " + result);
				MessageBox.Show(result == "" ? "Activation refused: the activation server cannot be reached!" : "Activation refused!",
					"Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		public void startpurchase()
		{
			showone(ref wform, () => new webform());
		}
	}
}
