/*
 * Builds the main window against a fresh config home and checks the state it starts with: the
 * static window instance, the config folders it creates, the session ids, the first local list
 * row, the status text, the progress maximum and the startup log line. The assembly attribute runs
 * these tests one at a time, since they share static fields.
 */
using System;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SyncMaster.Tests
{
	public class MainWindowTests
	{
		[Fact]
		public void MainWindowStartsWithDataFoldersViewsStatusAndLog()
		{
			// A GUID-named temp folder gives each run its own config tree, apart from earlier
			// runs.
			string home = Path.Combine(Path.GetTempPath(), "smtest" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(home);
			Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", home);

			BestFtp w = new BestFtp();

			Assert.Same(w, BestFtp.bform);
			Assert.Equal(home + "\\SyncMaster", configs.progpath);
			foreach (string d in new string[] { configs.configpath, configs.profpath, configs.tspath, configs.scpath,
				configs.logpath, configs.extpath, BestFtp.tempdir })
				Assert.True(Directory.Exists(d), d);
			Assert.Equal(new int[] { 1, 2, 5 }, new int[] { BestFtp.bftp.SessionId, BestFtp.fgti.tftp.SessionId, BestFtp.bgti.tftp.SessionId });
			Assert.Equal("..", w.lcview.Items[0].Text);
			Assert.Equal(0, w.lcview.Items[0].ImageIndex);
			Assert.Equal("Not connected !", w.bglblstatus.Text);
			Assert.Equal(300, w.prbmain.Maximum);
			Assert.Equal('0', BestFtp.pdcmd);
			Assert.Contains("SyncMaster " + BestFtp.version + " started", TestHelper.ReadLog());
		}
	}
}
