/*
 * Tests the private profile reader getprof and the record keeping of storets and checklist on a
 * traninfo, starting the main window first so the configs paths point into a fresh home. The first
 * test maps each profile line and item prefix to a traninfo field; the second renames and prunes
 * record files.
 */
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using Xunit;

namespace SyncMaster.Tests
{
	// what the profile transfers rest on: reading a profile, keeping records
	public class TransferRuleTests
	{
		[Fact]
		public void GetprofReadsEveryFieldAndItemKind()
		{
			TestHelper.StartMainWindow();
			TransferTests.Profile("p", "", "/l", "./r", "U", "A", "F", "True", "/bin/before", "/bin/after",
				"+r rdir", "-r rdir\\old", "+d ddir", "-d ddir\\tmp", "+f a.txt", "-f b.txt");
			TransferTests.EditProfile("p", l => { l[9] = "me@example.org"; l[10] = "True"; l[14] = "login"; });

			traninfo ti = new traninfo();
			ti.tftp.SessionId = 5;
			// getprof is private, so it is called by reflection with the profile name and the
			// traninfo's own tftp.
			typeof(traninfo).GetMethod("getprof", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(ti, new object[] { "p", ti.tftp });
			// dirtype is the char 'U', the "30" line gives a 30-day chkts, and type "F" sets
			// filesync, not backup.
			Assert.Equal(new object[] { "/l", "./r", 'U', true, true, 30, false, true, true, "me@example.org", true, "/bin/before", "/bin/after", "login" },
				new object[] { ti.tftp.lcname, ti.tftp.rmname, ti.dirtype, ti.Upload, ti.allfile, ti.chkts.Days, ti.backup, ti.filesync, ti.compress,
					ti.mailto, ti.inclist, ti.bfprog, ti.afprog, ti.tftp.lgnscript });
			Assert.False(ti.compare);
			Assert.False(ti.syncall);
			// Each prefix fills its own list with the text after it: +r rpdirs, -r rmdirs, +d
			// pdirs, -d mdirs, +f pfiles, -f mfiles.
			foreach (string[] l in new string[][] { new string[] { "rpdirs", "rdir" }, new string[] { "rmdirs", "rdir\\old" },
				new string[] { "pdirs", "ddir" }, new string[] { "mdirs", "ddir\\tmp" }, new string[] { "pfiles", "a.txt" }, new string[] { "mfiles", "b.txt" } })
				Assert.Equal(new object[] { l[1] }, ((ArrayList)typeof(traninfo).GetField(l[0], BindingFlags.NonPublic | BindingFlags.Instance).GetValue(ti)).ToArray());
			// a changed-only profile read after an all-files one takes the date of its own record
			TransferTests.Profile("c", "", "/l", "./r", "U", "C", "R", "False", "", "");
			File.WriteAllText(configs.tspath + "\\c", "");
			File.SetLastWriteTime(configs.tspath + "\\c", new DateTime(2026, 1, 2));
			// The same ti is read again, so lastupdate must come from this record's write time,
			// not from the earlier profile.
			typeof(traninfo).GetMethod("getprof", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(ti, new object[] { "c", ti.tftp });
			Assert.Equal(new DateTime(2026, 1, 2), ti.lastupdate);
		}

		[Fact]
		public void StoretsKeepsThePreviousRecordAndChecklistDropsOldCopies()
		{
			TestHelper.StartMainWindow();
			traninfo ti = new traninfo();
			string rec = configs.tspath + "\\p";
			DateTime before = new DateTime(2026, 1, 2, 3, 4, 0);
			File.WriteAllText(rec, "previous");
			File.SetLastWriteTime(rec, before);
			File.WriteAllText(rec + ".fg", "this run");
			// storets renames the old record after its own write time in "yyyy-MM-dd HHmm" form,
			// 03:04 giving "0304", then moves the .fg file into its place.
			ti.storets(rec + ".fg", "p");
			Assert.Equal("this run", File.ReadAllText(rec));
			Assert.Equal("previous", File.ReadAllText(rec + ".2026-01-02 0304"));
			Assert.False(File.Exists(rec + ".fg"));

			File.SetLastWriteTime(rec + ".2026-01-02 0304", DateTime.Now.AddDays(-40));
			File.WriteAllText(rec + ".recent", "");
			File.SetLastWriteTime(rec + ".recent", DateTime.Now.AddDays(-10));
			ti.curpname = "p";
			// checklist drops a 40-day-old copy of p's record but keeps a 10-day-old one and the
			// current record.
			ti.checklist();
			Assert.False(File.Exists(rec + ".2026-01-02 0304"));
			Assert.True(File.Exists(rec + ".recent"));
			Assert.True(File.Exists(rec));
		}
	}
}
