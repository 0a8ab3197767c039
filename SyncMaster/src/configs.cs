namespace SyncMaster
{
	//=============================================================
	//
	//  Folders of the program's data; BestFtp sets them at start
	//
	//=============================================================
	public static class configs
	{
		public static string progpath;		// data root: sched, log.ts, system\sysconfig
		public static string configpath;	// server configs
		public static string profpath;		// profiles
		public static string tspath;		// transfer records
		public static string scpath;		// ftp scripts
		public static string logpath;		// Current log and monthly archives
		public static string extpath;		// external profiles are dropped here
		public static string extdnpath;		// external profiles taken from extpath
	}
}
