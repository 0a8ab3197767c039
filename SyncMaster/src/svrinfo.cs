/*
 * Holds the connection settings for one server profile and moves them between memory and a
 * line-per-field text file. setsvrinfo fills the fields from caller values and supplies defaults
 * for empty paths and transfer mode. savesvrinfo writes sixteen lines in a fixed order, and
 * retrievesvrinfo reads them back by position, so both must keep the same sequence. The password
 * passes through the form's encrypt on save and decrypt on load.
 */
using System;
using System.IO;
using System.Windows.Forms;

namespace SyncMaster
{
	//=============================================================
	//
	//  Storage for the selected server
	//
	//=============================================================
	public class svrinfo
	{
		public string version;
		public string protocol;
		public string ftpaddr;
		string user;
		string pword;
		string port;
		public string lcpath;
		public string rmpath;
		string timeout;
		string llcpath;
		public string lrmpath;
		public string ftptmo;
		public bool binary;
		public int ModifyTimeOption;
		public string ModifyTimeCommand;
		public int time12;
		public double timeadj;
		public string systype;
		
		public void setsvrinfo(string ptcl, string iaddr, string iuser, string ipword, string iport, string ilcpath, string irmpath, string tmo, string xmode, int mdtmopt, string mdcmd, int tmfmt, string tmadj)
		{
			protocol = ptcl;
			ftpaddr = iaddr;
			user = iuser;
			pword = ipword;
			port = iport;
			// Empty paths fall back to a local root of "c:\\" and a remote path of ".", so later
			// steps never get an empty directory.
			if (ilcpath == "")
				lcpath = "c:\\";
			else
				lcpath = ilcpath;
			if (irmpath == "")
				rmpath = ".";
			else
				rmpath = irmpath;
			ftptmo = tmo;
			// Only the first character is checked, so "Binary" or "B" gives binary and an empty
			// mode defaults to binary, while "Ascii" selects ASCII.
			if (xmode == "" || xmode[0] == 'B')
				binary = true;
			else
				binary = false;
			ModifyTimeOption = mdtmopt;
			ModifyTimeCommand = mdcmd;
			time12 = tmfmt;
			// A bad adjustment does not stop setup: "1.5" becomes 1.5, while "abc" throws, is
			// logged and leaves 0.0.
			try
			{
				timeadj = Convert.ToDouble(tmadj);
			}
			catch
			{
				BestFtp.log.LogError(2, "Invalid Current Local to Remote Time adjustment! Reset to 0!");
				timeadj = 0.0;
			}
		}
		
		public void setport(string portnum)
		{
			port = portnum;
		}
		
		public void settime(string itime)
		{
			timeout = itime;
		}
		
		public void setllcpath(string illcpath)
		{
			llcpath = illcpath;
		}
		
		public void setlrmpath(string ilrmpath)
		{
			lrmpath = ilrmpath;
		}
		
		public string getaddr()
		{
			return ftpaddr;
		}
		
		public string getuser()
		{
			return user;
		}
		
		public string getpword()
		{
			return pword;
		}
		
		public string getport()
		{
			return port;
		}
		
		public string getlcpath()
		{
			return lcpath;
		}
		
		public string getrmpath()
		{
			return rmpath;
		}
		
		public string gettime()
		{
			return timeout;
		}
		
		public string getllcpath()
		{
			return llcpath;
		}
		
		public string getlrmpath()
		{
			return lrmpath;
		}
		

		public bool retrievesvrinfo(string filename)
		{
			try
			{
				FileStream fs = File.Open(filename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
	      		StreamReader sr = new StreamReader(fs);
				string rec = sr.ReadToEnd();
				sr.Close();
				// Line endings are normalized so each field is one entry. A file with too few
				// lines throws IndexOutOfRangeException, which the catch turns into false, though
				// fields read before the failure keep their new values.
				string[] fields = rec.Replace("\r\n", "\n").Split('\n');
				int n = 0;
				version = fields[n++];
				protocol = fields[n++];
				ftpaddr = fields[n++];
				user = fields[n++];
				pword = BestFtp.bform.decrypt(fields[n++]);
				port = fields[n++];
				lcpath = fields[n++];
				rmpath = fields[n++];
				llcpath = fields[n++];
				lrmpath = fields[n++];
				if (lrmpath == "") lrmpath = ".";
				ftptmo = fields[n++];
				string mode = fields[n++];
				// This needs the exact word "Binary" that savesvrinfo writes, and an empty line
				// also means binary.
				if (mode == "" || mode == "Binary")
					binary = true;
				else
					binary = false;
				ModifyTimeOption = Convert.ToInt16(fields[n++]);
				ModifyTimeCommand = fields[n++];
				time12 = Convert.ToInt16(fields[n++]);
				timeadj = Convert.ToDouble(fields[n++]);
			}
			catch (Exception e)
			{
				MessageBox.Show(e.Message +
				                "\r\nInvalid server information !\r\nPlease check config file or profile definition !",
				                "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
				return false;
			}
			return true;
		}
		
		public bool savesvrinfo(string filename)
		{
			// A bare file name goes into the configuration folder, and a name with a backslash is
			// used as given.
			if (filename.Contains("\\") == false)
				filename = configs.configpath + "\\" + filename;
			// With no protocol set, nothing is written and false is returned.
			if (protocol == null)
				return false;
			FileStream fs = File.Open(filename, FileMode.Create, FileAccess.Write, FileShare.ReadWrite);
      		StreamWriter sr = new StreamWriter(fs);
      		sr.WriteLine(BestFtp.version);
			sr.WriteLine(protocol);
			sr.WriteLine(ftpaddr);
			sr.WriteLine(user);
			sr.WriteLine(BestFtp.bform.encrypt(pword));
			sr.WriteLine(port);
			sr.WriteLine(lcpath);
			sr.WriteLine(rmpath);
			// For the "current" profile the present paths are written as the last-used ones, so
			// reloading it starts in the same folders.
			if (Path.GetFileName(filename) == "current")
			{
				sr.WriteLine(lcpath);
				sr.WriteLine(rmpath);
			}
			else
			{
				sr.WriteLine(llcpath);
				sr.WriteLine(lrmpath);
			}
			sr.WriteLine(ftptmo);
			if (binary)
				sr.WriteLine("Binary");
			else
				sr.WriteLine("Ascii");
			sr.WriteLine(ModifyTimeOption.ToString());
			sr.WriteLine(ModifyTimeCommand);
			sr.WriteLine(time12.ToString());
			sr.WriteLine(timeadj.ToString());
			sr.Close();
			return true;
		}
		
		/// <summary>
		/// Resets to a blank "Local" profile but leaves version, ftptmo, timeout and systype
		/// unchanged.
		/// </summary>
		public void clearsvrinfo()
		{
			protocol = "Local";
			ftpaddr = "";
			user = "";
			pword = "";
			port = "";
			lcpath = "";
			rmpath = "";
			llcpath = "";
			lrmpath = "";
			binary = true;
			ModifyTimeOption = 0;
			ModifyTimeCommand = "";
			time12 = 0;
			timeadj = 0.0;
	    }
	}
}
