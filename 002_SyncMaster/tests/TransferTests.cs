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
			File.WriteAllText(configs.profpath + "\\" + name, string.Join("\r\n", new string[] { BestFtp.version, cfg, lc, rm, dir, all, "30", type,
				compress, "", "False", "False", before, after, "" }.Concat(items)) + "\r\n");
		}

		internal static transferform Run(BestFtp w, string name)
		{
			TestHelper.Click(w, "profname_DropDown");
			w.profname.SelectedItem = name;
			transferform x = BestFtp.fgform;
			Assert.NotNull(x);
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
				Profile("down", "srv", local, "./data", "D", "A", "R", "False", "", "", "+r .", "-r ./skip");
				transferform x = Run(w, "down");
				Assert.Equal(new string[] { "./keep/k.txt", "./top.txt" }, Rows(x));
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
	}
}
