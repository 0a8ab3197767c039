/*
 * Keeps a tab-separated activity log file, one entry per line as level digit, timestamp and
 * message, and shows it page by page in a ListView. Entries are appended when their level is
 * within LogLevel; errors are always written. loginit must run first: it drops entries older than
 * the keep period (archiving them by month when savelog is set), opens one shared read/write
 * stream for reading and a separate append stream for writing, and hooks logevent. Paging rests on
 * logptrs, the byte offsets where each page of loglpp lines begins; getptrs and getnpage build it,
 * and getlog, searchlog and clearlog seek the shared reader to those offsets. The public filelock
 * flag guards reader and writer: busy methods set it, and fixpos or udcurpage clears it again.
 */
using System;
using System.Collections;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Management;
using System.Windows.Forms;

namespace SyncMaster
{
public class ActivityLog 
{
    //Declare variables
    public bool savelog = false;
    /// <summary>
    /// When true, fixpos leaves the reader at the end of the file after each read.
    /// </summary>
    public bool viewcurrent = true;
    /// <summary>
    /// Highest level written: 2 warnings, 3 info, 4 debug; level-1 errors are written whatever its
    /// value.
    /// </summary>
    public int LogLevel = 3;
    /// <summary>
    /// Level digit for the filtered view; getlog uses it only when it is below '4' and below
    /// LogLevel's first digit.
    /// </summary>
    public char vlevel = '3';
    public int loglpp = 100;
    /// <summary>
    /// Zero-based index into logptrs; the page label shows it plus one.
    /// </summary>
    public int curpage = 0;
    public int LinePosInPage = -1;        // the page scrollbar's position
    public int LineNumber = -1;         // the list view's position 
    /// <summary>
    /// After openlog, curlogfs is the same stream object as logfs, and curlogsr the same reader as
    /// logsr.
    /// </summary>
    public FileStream curlogfs;
    public FileStream logfs;
    public StreamReader curlogsr;
    public StreamReader logsr;
    public StreamWriter logsw;
    public long lrpos;
    public long lwpos;
    /// <summary>
    /// Byte offset, as a boxed long, where each page starts; after getptrs, entry 0 is 0.
    /// </summary>
    public ArrayList logptrs = new ArrayList();
    /// <summary>
    /// Keep period in days, as text; loginit parses BestFtp.log's value with Convert.ToInt16.
    /// </summary>
    public string saveday = "10";

    private string logfile;
    private BestFtp bform;
    public ListView logListView;
    public TimeSpan logts;
    public DateTime lastdt;
    /// <summary>
    /// Lets WriteLog take its cross-thread branch once per instance.
    /// </summary>
    private bool ft = true;
    /// <summary>
    /// Busy flag shared by the read, search, clear and write paths; a caller that finds it set
    /// gives up instead of waiting.
    /// </summary>
    public bool filelock = false;

    // the following is to complement the ignored '/r' when getting the long integer
    // the '/r' is considered part of the pointer increment
    private long lptr = 0;
    /// <summary>
    /// Added per line for its line end when byte offsets are counted; the count takes each
    /// character as one byte.
    /// </summary>
    private int nllen = Environment.NewLine.Length;

    /// <summary>
    /// When set, getptrs leaves logptrs as it is.
    /// </summary>
    public bool disable_ptr = false;

    //Constructor : Implementation
    public ActivityLog()
    {
    }

    //Create initialization implementation
    public void loginit(BestFtp bftpform)
    {
        bform = bftpform;

        logfile = configs.logpath;
        logfile += @"\" + "Current log";

        // checklog compares entry dates against now minus this span; a non-numeric saveday makes
        // Convert.ToInt16 throw.
        logts = new TimeSpan(Convert.ToInt16(BestFtp.log.saveday),0,0,0);
        // checklog ends by opening the streams itself; openlog then closes those and opens them
        // again.
        checklog();
        openlog();

        // A handler that raises logevent has its sender's text written as the level field.
        logevent += new logeventtype(bglog);
    }


    //Declare delegate logevent
    public delegate void logeventtype(object sender, string msg);
    public event logeventtype logevent;

    /// <summary>
    /// Looks for pat from the start of the page holding row lidx to the end, then again from the
    /// top; on a match it shows that page and returns the line's absolute index, else -1.
    /// </summary>
    public int searchlog(string pat, int lidx)
    {
        int ptrn_len;
        string line = "";

        if (filelock)
        {
            System.Windows.Forms.MessageBox.Show("log file is busy; please try later !", "Information",
                MessageBoxButtons.OK, MessageBoxIcon.Information); 
            return -1;
        }
                    
        // A row on the last page or beyond restarts from the top: -1/loglpp is 0 in integer
        // division, so the seek below goes to offset 0.
        if (lidx/loglpp >= logptrs.Count-1) lidx = -1;
        ptrn_len = pat.Length;

        filelock = true;
        try
        {
            logsr.DiscardBufferedData();
            // E.g. lidx 250 with loglpp 100 seeks to logptrs[2] and sets lidx to 199, so the first
            // line read counts as 200.
            logsr.BaseStream.Seek((long)logptrs[lidx/loglpp], SeekOrigin.Begin);
            // Counting starts before the first line of that page, as in the pass from the top.
            lidx = lidx/loglpp*loglpp - 1;
 
            while(!logsr.EndOfStream)
            {
                // Both passes compare against the upper-cased line, so pat is expected to be
                // upper case.
                line = logsr.ReadLine().ToUpper(); lidx++;
                // A one-character pattern matches only the first character, the level digit; a
                // longer one matches anywhere in the line.
                if ((ptrn_len == 1 && line != "" && line[0] == pat[0])|| (ptrn_len > 1 && line.Contains(pat)))
                {
                    curpage = lidx/loglpp;
                    udcurpage(curpage + 1);
                    // getlog ends in fixpos, which clears filelock, so returning here needs no
                    // cleanup.
                    getlog(BestFtp.lform.logview);
                    return lidx;
                }
            }
            // Second pass from the top of the file; it also rereads the lines the first pass
            // covered.
            logsr.DiscardBufferedData();
            logsr.BaseStream.Seek(0, SeekOrigin.Begin);
            lidx = -1;
            while(!logsr.EndOfStream)
            {
                line = logsr.ReadLine().ToUpper(); lidx++;
                if ((ptrn_len == 1 && line != "" && line[0] == pat[0])|| (ptrn_len > 1 && line.Contains(pat)))
                {
                    curpage = lidx/loglpp;
                    udcurpage(curpage + 1);
                    getlog(BestFtp.lform.logview);
                    return lidx;
                }
            }
        }
        catch {}

        // Clears filelock, and returns the reader to the end when viewcurrent is set.
        fixpos();
        return -1;
    } //end of searchlog

    private void fixpos()
    {
        // Discarding buffered data makes the next read follow the seek rather than old buffer
        // content.
        logsr.DiscardBufferedData();
        if (viewcurrent)
            logsr.BaseStream.Seek(0, SeekOrigin.End);
        filelock = false;
    }

    /// <summary>
    /// Rewrites the log through a .tmp file; level '0' with num &gt;= 0 drops the num lines before
    /// the selected row, any other level drops lines at that level before the limit.
    /// </summary>
    public void clearlog(char lvl, int num)
    {
        StreamWriter lw;
        FileStream lfs;

        if (filelock)
        {
            System.Windows.Forms.MessageBox.Show("log file is busy; please try later !", "Information",
                MessageBoxButtons.OK, MessageBoxIcon.Information); 
            return;
        }

        filelock = true;

        // Truncating keeps no tail of an earlier temp file in the new log.
        lfs = new FileStream(logfile+".tmp",FileMode.OpenOrCreate,FileAccess.Write);
        lfs.SetLength(0);
        lw = new StreamWriter(lfs);

        // gotopos leaves logsr just past the dropped part; the loop below copies the rest, leaving
        // out empty lines.
        gotopos(lw, lvl, num);
        // Without log.ts, getptrs does not look for the first entry newer than the file's time.
        try {File.Delete(configs.progpath+"\\log.ts");} catch {}
        while(!logsr.EndOfStream)
        {
            string line = logsr.ReadLine();
            if(line == "")
                {}
            else lw.WriteLine(line);
        }
        // The shared stream and the writer are closed before the file is replaced; openlog opens
        // both again on the new file.
        logfs.Close();
        logsw.Close();

        lw.Flush();
        lfs.Close();
        File.Delete(logfile);
        File.Move(logfile+".tmp", logfile);

        openlog();
        getptrs();
        // getlog's final fixpos clears the filelock set above.
        getlog(BestFtp.lform.logview);
    }

    private void openlog()
    {
        // The streams of an earlier open are closed first.
        if (logsw != null) { logsw.Close(); curlogfs.Close(); }
        curlogfs = logfs = File.Open(logfile, FileMode.OpenOrCreate, System.IO.FileAccess.ReadWrite, FileShare.ReadWrite);
        curlogsr = logsr = new StreamReader(logfs);
        // The writer has a stream of its own, so it always appends, wherever the reader is.
        logsw = new StreamWriter(File.Open(logfile, FileMode.Append, FileAccess.Write, FileShare.ReadWrite));
    }

    /// <summary>
    /// Positions logsr for clearlog and, for levels other than '0', writes the kept lines before
    /// the limit to sw; LineNumber ends as the count of lines written.
    /// </summary>
    private void gotopos(StreamWriter sw, char lvl, int num)
    {
        long lmt;
        string line;
        int cnt = 0;
        long posd = 0;

        // A negative num makes the limit the whole file; otherwise it is the start of the current
        // page.
        if (num < 0) lmt = logfs.Length;
        else lmt = (long)logptrs[curpage];

        logsr.DiscardBufferedData();
        logsr.BaseStream.Seek(0, SeekOrigin.Begin);

        while (!logsr.EndOfStream && (posd < lmt || num > 0))
        {
            num--;
            if (lvl == '0') 
            { 
                // Trace with loglpp 100, curpage 2, num 250: the first pass seeks to page 2 and
                // num becomes 249 - 199 = 50; the next 50 passes each read and drop a line, so
                // copying resumes at row 250 and rows 0-249 are left out.
                if (posd < lmt) 
                { 
                    logsr.DiscardBufferedData(); 
                    logsr.BaseStream.Seek(lmt, SeekOrigin.Begin);
                    // The pages before are skipped; num counts on from the page start.
                    posd = lmt;
                    num -= curpage * loglpp - 1;
                }
                else 
                { 
                    logsr.ReadLine(); 
                    // lmt+2 keeps posd past the limit, so from here only num keeps the loop going.
                    posd = lmt+2; 
                }
            }
            else 
            { 
                line = logsr.ReadLine(); 
                // Empty lines and lines at level lvl are dropped; the rest go to the temp file.
                if (line != "" && line[0] != lvl)
                { 
                    cnt++;
                    sw.WriteLine(line);
                }
                // posd counts bytes the same way getnpage does.
                posd += line.Length + nllen;
            }
        }
        LineNumber = cnt;
    }

    /// <summary>
    /// Drops entries older than the keep period from the head of the log, rewriting it through a
    /// .tmp file.
    /// </summary>
    public void checklog()
    {
        StreamReader lr = null; 
        StreamWriter lw = null; 
        if(logfile.IndexOf("Current log") <= 0)
        {
            lr = logsr; 
            lw = logsw; 
        }
        StreamReader rlr;
        StreamWriter rlw = new StreamWriter(logfile+".tmp");
        StreamWriter slw = null;
        string mon = "";

        string line;
        string[] lnpt;
        // E.g. with saveday 10, an entry dated eleven days ago falls before this cutoff.
        DateTime lgday = DateTime.Now - logts;

        try
        {
            rlr = new StreamReader(logfile);
        }
        catch{ rlw.Close(); return;}

        while(!rlr.EndOfStream)
        {
            line = rlr.ReadLine();
            if(line == "")
                continue;
	    lnpt = line.Split('\t');
            // Before the first recent entry, blank lines, lines without a tab and lines with an
            // unreadable date are left out.
            if (lnpt.Length < 2)
            {
                continue;
            }
            DateTime entryday;
            try 
            {
                entryday = DateTime.Parse(lnpt[1]);
            } catch { continue; }

            // Entries are taken as being in date order: the first one inside the keep period ends
            // this scan, and it and every later non-empty line are kept.
            if (entryday >= lgday)
            {
                if (slw != null) slw.Close();
                rlw.WriteLine(line);
                break;
            }
            else if (savelog == true)
            {
                FileStream sfs;
                // One archive file per month, named yyyy-MM under configs.logpath, opened for
                // appending and switched when the month changes.
                string thismon = string.Format("{0:yyyy-MM}",entryday);
                if (thismon != mon) 
                {
                    if(slw != null) slw.Close();
                    sfs = new FileStream(configs.logpath+"\\"+thismon, FileMode.OpenOrCreate, FileAccess.Write); 
                    sfs.Seek(0, SeekOrigin.End);
                    slw = new StreamWriter(sfs);
                    mon = thismon;
                }
                slw.WriteLine(line);
            }
        }
        while(!rlr.EndOfStream)
        {
            if((line = rlr.ReadLine()) == "")
                continue;
            else rlw.WriteLine(line);
        }
        rlr.Close();
        rlw.Close();
        if (slw != null) slw.Close();

        // Errors while replacing the log are ignored; the streams are set up again either way.
        try {File.Delete(logfile);File.Move(logfile+".tmp", logfile);} catch {}
        if (lr != null) { logsr = lr; logsw = lw; }
        else openlog();
    }

    public void bglog(object sender, string msg)
    {
        // The sender's ToString becomes the level field, so a sender of "3" logs at info level.
        WriteLog(sender.ToString(), msg);
    }
    
    public void getlog(ListView lv)
    {
        getlog(lv, null);
    }

    /// <summary>
    /// Fills lv in one of three modes: every line containing pattern, every line at or below
    /// vlevel, or the page curpage read from its offset in logptrs.
    /// </summary>
    public void getlog(ListView lv, string pattern)
    {
        string line;
        char vl = LogLevel.ToString()[0];

        try { BestFtp.lform.delnum = -1; } catch {}
        lv.Items.Clear();

        if (pattern != null)
        {
            logsr.DiscardBufferedData();
            logsr.BaseStream.Seek(0, SeekOrigin.Begin);
            while (!logsr.EndOfStream)
            {
                line = logsr.ReadLine();
                // Unlike searchlog, this match is case-sensitive, and every match is shown with no
                // paging.
                if (line.Contains(pattern)) addlog(lv, line);
            }
            pattern = "";
            udcurpage(-1);
        }
        else if (vlevel < '4' && vlevel < vl)
        {
            logsr.DiscardBufferedData();
            logsr.BaseStream.Seek(0, SeekOrigin.Begin);
            while (!logsr.EndOfStream)
            {
                line = logsr.ReadLine();
                // Levels compare as characters, e.g. vlevel '2' with LogLevel 3 shows levels 1 and
                // 2.
                if (line != "" && line[0] <= vlevel) addlog(lv, line);
            }
            udcurpage(-1);
        }
        else
        {
            int lastrow;
            // A curpage past the known pages means counting resumes from the last page's offset,
            // and new pages are appended to logptrs.
            if (curpage >= logptrs.Count)
            {
                logsr.DiscardBufferedData();
                // Counting goes on from the start of the last known page, at its first line.
                this.lptr = (long)logptrs[logptrs.Count-1];
                logsr.BaseStream.Seek(this.lptr, SeekOrigin.Begin);
                curpage = logptrs.Count;
                // getnpage without a time check leaves LineNumber at 0, so the else branch below
                // runs: the view goes to the last page, at the row given by the item count of
                // BestFtp.lform.logview.
                getnpage(false, 1); 
                if (BestFtp.lform == null) 
                { 
                    filelock = false; 
                    // Without the log form nothing is shown; the lock is cleared and the reader
                    // stays where counting stopped.
                    return; 
                }
                if (LineNumber > 0) curpage = LineNumber/loglpp;
                else 
                { 
                    curpage = logptrs.Count-1;
                    lastrow = BestFtp.lform.logview.Items.Count;
                    if (lastrow > 0) lastrow--;
                    LineNumber = curpage * loglpp + lastrow; 
                }
            }
            if (LineNumber >= 0) 
            { 
                // A pending target such as 250 becomes page 2, row 50, and is then consumed.
                curpage = LineNumber/loglpp; 
                LinePosInPage = LineNumber%loglpp; 
                LineNumber = -1; 
            }

            logsr.DiscardBufferedData();
            if (curpage >= logptrs.Count) curpage = logptrs.Count - 1;
            long lptr = (long)logptrs[curpage]; 
            // Reading starts two bytes early so the first ReadLine takes the end of the previous
            // line; that read is skipped below.
            if (lptr > 2) lptr-=2;
            logsr.BaseStream.Seek(lptr, SeekOrigin.Begin);
            // At the start of the file there is no partial line to skip.
            if (lptr == 0) lptr = -2;

            int cnt=0;
            while(!logsr.EndOfStream)
            {
                line = logsr.ReadLine();
                // While lptr is still non-negative, the first line read is skipped unless it
                // begins with '\r'; after that only empty lines are.
                if(line == "" || lptr >= 0 && line[0] != '\r')
	            { 
                    lptr = -2; 
                    continue; // for misaligned entries
                }
                addlog(lv, line); cnt++;
                if(cnt >= loglpp) break;
            }

            udcurpage(curpage + 1);
            if (LinePosInPage > 0) 
            {   
                // Rows within ten of either page edge are not scrolled to; otherwise the row ten
                // above is made visible, e.g. target row 50 shows row 40.
                if (LinePosInPage > 10 && LinePosInPage < loglpp - 10) 
                { 
                    LinePosInPage -= 10;
                    try { lv.EnsureVisible(LinePosInPage); } catch {}
                }
                LineNumber = -1;
            }
        }

        fixpos();
    }

    /// <summary>
    /// Shows n in the page label, or a blank for n &lt; 0; filelock is cleared on return whatever
    /// its value on entry.
    /// </summary>
    private void udcurpage(int n) 
    {
        filelock = true;
        try 
        {
            if (n < 0)
                BestFtp.lform.curpage.Text = " ";
            else
                BestFtp.lform.curpage.Text = n.ToString();
        } catch {}
        filelock = false; 
    }

    /// <summary>
    /// Rebuilds logptrs from the top of the file. When log.ts exists and no target line is set, its
    /// write time becomes lastdt and getnpage also finds the first entry newer than it; without the
    /// file lastdt is the minimum time.
    /// </summary>
    public void getptrs()
    {
        if (disable_ptr) return;

        string lgf = configs.progpath + @"\" + "log.ts"; 
        bool chktime = false;
        
        if (File.Exists(lgf))
        {
            if (LineNumber < 0) 
            { 
                chktime = true;
                FileInfo lfi = new FileInfo(lgf);
                lastdt = lfi.LastWriteTime;
            } 
        }
        else lastdt = new DateTime(0);

        if (logsr != null)
        {
            logsr.DiscardBufferedData();
            logsr.BaseStream.Seek(0, SeekOrigin.Begin);
        }
        logptrs.Clear();
        logptrs.Add((long)0);
        lptr = 0;

        getnpage(chktime, 1);
    }

    private void getnpage()
    {
        getnpage(false, 1);
    }

    /// <summary>
    /// Reads from the current reader position to the end, adding lptr to logptrs after each loglpp
    /// lines, so a page offset is the byte count of every line before it.
    /// </summary>
    private void getnpage(bool chktime, int cnt)
    { 
        string line;
        int i=0;

        // With a time check and no target yet, LineNumber starts at 100000, which the clamp below
        // cuts to the last line if no newer entry turns up.
        if (chktime) { if (LineNumber<0) LineNumber = 100000; }
        else LineNumber = 0;

        while(!logsr.EndOfStream)
        {
            line = logsr.ReadLine();
            lptr += (line.Length + nllen);
            // Only the first entry newer than lastdt is taken, and not on the last line of a page;
            // e.g. the 5th line of page 2 (i = 2, cnt = 5) gives 205.
            if (chktime && cnt < loglpp && findentry(line, lastdt))
            {
                chktime = false;
                LineNumber = i*loglpp+cnt; 
            }
            // cnt starts at 1 and after a page goes to 0 then 1, so each page holds exactly loglpp
            // lines; 250 lines with loglpp 100 give offsets for 0, after 100 and after 200.
            if(cnt >= loglpp)
            {
                logptrs.Add(lptr );
                i++;
                cnt=0;
            }
            cnt++;
        }
        if (LineNumber >= 0)
        {
            int lastline = loglpp * i + cnt; if (LineNumber > lastline) LineNumber = lastline ;
            curpage = LineNumber/loglpp;
            if (LineNumber > 0) LinePosInPage = cnt; else LinePosInPage = 0;
        }
        try
        {
            // The page-count label shows how many offsets logptrs holds.
            BestFtp.lform.lblcurpage.Text = logptrs.Count.ToString();
        } catch { }
    } //end of getnpage

    /// <summary>
    /// True when the second tab field parses as a date later than dt; blank, short or unparsable
    /// lines give false.
    /// </summary>
    private bool findentry(string line, DateTime dt)
    {
        if (line == "") return false;
	    string[] lnpt = line.Split('\t');
        if (lnpt.Length < 2) return false;

        DateTime entryday;
        try 
        {
            entryday = DateTime.Parse(lnpt[1]);
        } catch { return false; }

        if (entryday > dt) return true;
        return false;
    }

    public void LogDebug(int id, string msg)
    {
        if (LogLevel >= 4) WriteLog("4", msg);
    }

    //log information
    public void LogInfo(int id, string msg)
    {
        if (LogLevel >= 3) WriteLog("3", msg);
    }

    //log error
    public void LogError(int id, string msg)
    {
        // id 1 also shows a modal error box; errors are written whatever LogLevel is.
        if (id == 1) 
        {
            System.Windows.Forms.MessageBox.Show(msg, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error); 
        }
        WriteLog("1", msg);
    }

    //log warnings
    public void LogWarning(int id, string msg)
    {
        if (LogLevel >= 2) WriteLog("2", msg);
    }

    /// <summary>
    /// Writes one line: level, tab, local time as yyyy-MM-dd HH:mm:ss, tab, message, flushed at
    /// once. If filelock is already set, the message is dropped, not queued.
    /// </summary>
    public void WriteLog(string level, string msg)
    {
        // Testing and setting the flag is one step, so two threads cannot both pass.
        lock (this)
        {
            if (filelock) return;
            filelock = true;
        }

        // The first call from a thread other than the form's clears ft and calls itself again
        // through bglog on that same thread; that call and every later one take the else branch.
        if (bform.InvokeRequired && ft)
        {
            ft = false;
            filelock = false;
            bglog(level, msg);
        }
        else
        {
            string logTime;
            //Insert message in log file
            DateTime dt = DateTime.Now;
            logTime = string.Format("{0:yyyy-MM-dd HH:mm:ss}",dt);
            try 
            {
                // Write errors are ignored, and the flag is released either way.
                logsw.WriteLine(level + "\t" +  logTime + "\t" + msg);
                logsw.Flush();
            } catch {}

            filelock = false;
        }
    }

    /// <summary>
    /// Adds one row with an icon from the level digit, the date shortened to MM-dd HH:mm:ss, and
    /// the message; lines with fewer than three tab fields are not shown.
    /// </summary>
    public void addlog(ListView lv, string line)
    {
        ListViewItem lvi;
        string[] lnpt;
        string date = "";

        if(line == "")
	        return;

        lnpt = line.Split('\t'); 
	    if(lnpt.Count() < 3)
        {
            return;
        }

        try
        {
            // An unparsable date leaves the date column empty.
            date = string.Format("{0:MM-dd HH:mm:ss}", DateTime.Parse(lnpt[1]));
        }
        catch {}

        lvi = lv.Items.Add("");
        // '3' gives image 3; an empty level field throws and falls back to image 1.
        try { lvi.ImageIndex = lnpt[0][0] - '0'; } catch { lvi.ImageIndex = 1; }

        lvi.SubItems.Add(date);
        // Only the third field is shown; any further tab-separated text is left out.
        lvi.SubItems.Add(lnpt[2]);
    } //end of addlog

    public string ReadLogLine()
    {
        // After fixpos has moved the reader to the end, each call returns a line appended since,
        // or null when there is none.
        return logsr.ReadLine();
    }
}
}
