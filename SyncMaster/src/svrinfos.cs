/*
 * Holds one server connection profile as strings and stores it in a text file with one value per
 * line. Values come in through setsvrinfo or the single setters, or are loaded by retrievesvrinfo;
 * savesvrinfo writes them in the fixed order that retrievesvrinfo reads back. The password goes
 * through BestFtp.bform.encrypt on save and decrypt on load. timeout and systype are not written
 * to the file.
 */
using System;
using System.Linq;
using System.IO;

namespace SyncMaster
{
   public class svrinfos
    {
        private string ftpaddr, user, pword, port, lcpath, rmpath, timeout, llcpath, lrmpath;
        public string systype;
        public void setsvrinfo(string iaddr, string iuser, string ipword, string iport, string ilcpath, string irmpath)
        {
            ftpaddr = iaddr;
            user = iuser;
            pword = ipword;
            port = iport;
            // An empty local path becomes the drive root and an empty remote path becomes the
            // current directory. A null value is kept as null, because only the empty string is
            // compared.
            if (ilcpath == "") lcpath = @"c:\"; else lcpath = ilcpath;
            if (irmpath == "") rmpath = @"."; else rmpath = irmpath;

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
            FileStream F = File.Open(filename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite); ;
            StreamReader r = new StreamReader(F);
            if (r == null) return (false);
            string filecont = r.ReadToEnd();
            r.Close();
            Char[] delimiterChars = { '\n', '\r' };
            // Splitting on both CR and LF turns each CRLF line break into an extra empty entry, so
            // the values sit at even indexes: "host\r\nuser\r\n" gives host, empty, user, empty. A
            // file that yields fewer than fifteen entries makes the later index reads throw.
            string[] s = filecont.Split(delimiterChars);
            ftpaddr = s[0];
            user = s[2];
            pword = BestFtp.bform.decrypt(s[4]);
            port = s[6];
            lcpath = s[8];
            rmpath = s[10];
            llcpath = s[12];
            lrmpath = s[14];
            return (true);
           
        }
        public bool savesvrinfo(string filename)
        {
            // A bare name with no backslash is placed under configs.configpath, and
            // FileMode.Create replaces any file already there.
            if (!filename.Contains("\\")) filename = configs.configpath + @"\" + filename;
            FileStream F = File.Open(filename, FileMode.Create, FileAccess.Write, FileShare.ReadWrite);
            StreamWriter w = new StreamWriter(F);
            if (w == null) return (false);
            w.WriteLine(ftpaddr); //0
            w.WriteLine(user); // 2
            w.WriteLine(BestFtp.bform.encrypt(pword)); // 4, encrypted as in svrinfo
            w.WriteLine(port); // 6
            w.WriteLine(lcpath);//8
            w.WriteLine(rmpath); // 10
            w.WriteLine(llcpath);//12
            w.WriteLine(lrmpath);// 14
            w.Close();
            return (true);
        }
    }
}
