/*
 * Runs one FTP client session: a TCP control connection for commands and replies, plus a new
 * passive-mode data connection for each listing, download or upload. login either replays a stored
 * script or does the greeting and USER/PASS exchange. Most operations call recover_sock first to
 * log in again when logined is false. Commands go through sendcmd, which writes one line, reads
 * the reply through getresponse and getrmsg into responseMessage, and returns the three-digit code
 * that callers check against the codes they accept. Transfers share one 1024-byte buffer and the
 * offset, loffset, total and totalsent counters, and report progress through ftpstatusevent, which
 * udftpstatus routes to list views and labels.
 */
using System;
using System.Collections.Generic;
using System.DirectoryServices;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Threading;
using System.IO;
using System.Security.Cryptography;
using System.Net;
using System.Net.Sockets;
using System.Net.Security;
using ICSharpCode.SharpZipLib.Zip;
using System.Security.Cryptography.X509Certificates;
using Microsoft.Win32;
using System.Media;
using System.Management;

namespace SyncMaster
{
    /// <summary>
    /// Methods take a curftp argument for the sockets, flags and server info they act on, but
    /// responseMessage, buffer, dsocket, offset and the status fields are read and written on this
    /// instance.
    /// </summary>
    public class FtpSession
    {
        /// <summary>
        /// Raised with the session it concerns; login attaches ValidateSession when no handler is
        /// attached yet.
        /// </summary>
        public delegate void ftpeventtype(FtpSession curftp);
        public event ftpeventtype ftpevent;

        /// <summary>
        /// Used only by disable, which attaches dble and invokes the event on the main form's
        /// thread.
        /// </summary>
        public delegate void dbleeventtype();
        public event dbleeventtype dbleevent;

        /// <summary>
        /// Compared against fixed ids: 1 routes status text to the group form, 5 suppresses message
        /// boxes on errors, and 3 skips restoring the remote directory after a reconnect.
        /// </summary>
        public int SessionId;
        public Socket cmdsocket = null;
        public Socket dsocket = null;
        /// <summary>
        /// When not null, sendcmd writes and getrmsg reads through this stream instead of the raw
        /// command socket.
        /// </summary>
        public SslStream cmdstream = null;
        public bool logined = false;
        /// <summary>
        /// Created on the first connect with the server's ftptmo seconds converted to milliseconds;
        /// it is started before each command or progress report and stopped once a reply is
        /// handled.
        /// </summary>
        public tcptimer ftptimer = null;
        public string lcname;
        public string rmname;
        public string cwd;
        /// <summary>
        /// Subtracted from the server time when stamping a downloaded file and added to the local
        /// time when setting an uploaded file's remote time.
        /// </summary>
        public TimeSpan ServerTimeOffset = new TimeSpan(0);
        public transferform xform = null;
        public syncform sform = null;
        public groupform gform = null;
        /// <summary>
        /// Holds the last reply line kept by getrmsg; responseMessage holds the same line once
        /// getresponse has stored it, and createdsocket, getfilesize and login parse text out of
        /// it.
        /// </summary>
        public string ftpmsg;
        public string responseMessage;
        public string sentMessage;
        public svrinfo serverInfo = new svrinfo();
        /// <summary>
        /// Empty until an upload finds a time-setting command the server answers with 213; later
        /// uploads then send timeCommand, the timestamp, timeSeparator and the file name directly.
        /// </summary>
        public string timeCommand = "";
        public string timeSeparator = " ";
        /// <summary>
        /// Name of a script file under configs.scpath; when non-empty, login replays it instead of
        /// the normal USER/PASS exchange.
        /// </summary>
        public string lgnscript = "";
        /// <summary>
        /// Shared by command replies, listings and both transfer directions, so only one of these
        /// can run at a time on a session.
        /// </summary>
        private byte[] buffer = new byte[1024];
        /// <summary>
        /// Form whose Invoke runs ftpstatusevent on its UI thread during transfers; curidx is the
        /// list row the status text goes to.
        /// </summary>
        public Form thisform = null;
        public int curidx = -1;
        private TimeSpan tickts = new TimeSpan(0, 0, 10);
        /// <summary>
        /// Static, so the one event is shared by every session; reconnect sets it when an
        /// asynchronous connect finishes.
        /// </summary>
        public static ManualResetEvent waitconnect = new ManualResetEvent(false);

        /// <summary>
        /// idx is a list row when zero or more and a selector when negative; prbval is a progress
        /// value on a 0 to 300 scale.
        /// </summary>
        public delegate void ftpstatustype(int idx, string val, int prbval);
        public event ftpstatustype ftpstatusevent;

        /// <summary>
        /// total is the byte count of the whole job and totalsent the bytes of files already
        /// finished; updateprb combines them with offset.
        /// </summary>
        public long total = 0;
        public long totalsent = 0;
        /// <summary>
        /// offset counts bytes of the current file, including any resumed part; loffset is offset
        /// at the last progress report, so their difference gives the rate.
        /// </summary>
        public long offset = 0, loffset = 0;
        /// <summary>
        /// When true, recover_sock gives up without logging in again; ftpconnect resets it to false
        /// on every connect.
        /// </summary>
        public bool timeout = false;

        /// <summary>
        /// Returns the logged-in command socket, or null on any failed step. Callers such as
        /// recover_sock store the result back into cmdsocket.
        /// </summary>
        public Socket login(FtpSession curftp)
        {
            // A script replaces the whole connect and login sequence; if it runs to its end the
            // session counts as logged in without checking USER/PASS here.
            if (lgnscript != "")
            {
                if (!curftp.runscript(curftp, lgnscript))
                    return (null);

                // When BestFtp.pdcmd is not '0' and the text returned by
                // BestFtp.bform.checkwow('2', "test.php") contains "need", the session is shut
                // down through disable instead of finishing the login.
                if (BestFtp.pdcmd != '0' &&
                    BestFtp.bform.checkwow('2', "test.php").IndexOf("need") >= 0)
                {
                    disable(curftp);
                    return (null);
                }
                curftp.logined = true;
                // Handlers are attached only when none is present, so repeated logins do not stack
                // copies of udftpstatus or ValidateSession.
                if (ftpstatusevent == null)
                    ftpstatusevent += new ftpstatustype(udftpstatus);
                if (curftp.ftpevent == null)
                    curftp.ftpevent += new ftpeventtype(ValidateSession);
                return (curftp.cmdsocket);
            }

            svrinfo sic = curftp.serverInfo;
            string ftpaddr = sic.getaddr();
            string username = sic.getuser();
            string password = sic.getpword();
            string port = sic.getport();

            // An old control connection is told QUIT and closed before a new one replaces it.
            if (curftp.cmdsocket != null)
            {
                sendquit(curftp);
                curftp.cmdsocket.Close();
            }

            if (sic.getaddr() == "")
                return (null);

            // ftpconnect also assigns curftp.cmdsocket itself; the assignment here keeps the null
            // it returns on failure.
            if ((curftp.cmdsocket = ftpconnect(curftp)) == null)
                return (null);

            if (BestFtp.pdcmd != '0' &&
                BestFtp.bform.checkwow('2', "test.php").IndexOf("need") >= 0)
            {
                disable(curftp);
                return (null);
            }
            if (curftp.ftpevent == null)
                curftp.ftpevent += new ftpeventtype(ValidateSession);
            BestFtp.log.LogInfo(SessionId, " status:    Connection to " + ftpaddr + " is established!");
            // The server must greet with 220 before USER is sent; any other first reply ends the
            // login.
            if (getresponse(curftp.cmdsocket) != 220)
            {
                sendquit(curftp);
                cleanup(curftp.cmdsocket);
                return (null);
            }

            int rcode;
            // 331 asks for a password, which is accepted only with 230 or 202; a direct 230 means
            // the user needs no password. The true flag masks the argument in the log.
            switch (rcode = sendcmd(curftp, "user " + username, true))
            {
                case 331:
                    rcode = sendcmd(curftp, "pass " + password, true);
                    if (rcode == 230 || rcode == 202)
                        break;
                    goto default;
                case 230:
                    break;
                default:
                    cleanup(curftp.cmdsocket);
                    return (null);
            }
            logined = true;

            BestFtp.log.LogInfo(SessionId, " status:    Login Successful!");
            if (xform != null && !xform.InvokeRequired)
                xform.lblstatus.Text = ftpaddr + " connected !";

            // The SYST reply text after the code is kept, for example "215 UNIX Type: L8" gives
            // "UNIX Type: L8", and getrls checks it for "UNIX Type".
            if (sendcmd(curftp, "SYST") == 215)
                sic.systype = responseMessage.Substring(4);
            // The FEAT reply is read by sendcmd, which keeps the command stream in step, but its
            // content is not used.
            sendcmd(curftp, "FEAT");
            if (ftpstatusevent == null)
                ftpstatusevent += new ftpstatustype(udftpstatus);
            return (curftp.cmdsocket);
        }

        private void dble()
        {
            BestFtp.bform.disable();
        }

        /// <summary>
        /// Logs an error, shows a message box, runs dble on the main form's thread through Invoke,
        /// and sends QUIT. Each call attaches dble to dbleevent once more.
        /// </summary>
        private void disable(FtpSession curftp)
        {
            BestFtp.log.LogError(2, "Possible pirate version! Product disabled!");
            MessageBox.Show("Possibale pirate version detected!\r\nIf you have purchased this product, Contact us!");
            dbleevent += new dbleeventtype(dble);
            BestFtp.bform.Invoke(dbleevent);
            sendcmd(curftp, "QUIT");
        }

        /// <summary>
        /// Resolves the address, creates the timer on first use and opens an IPv4 TCP connection;
        /// returns null, after logging, when resolving or connecting fails.
        /// </summary>
        public Socket ftpconnect(FtpSession curftp)
        {
            svrinfo sic = curftp.serverInfo;
            IPAddress hipaddr;
            string ftpaddr = sic.getaddr();

            String[] organized;
            try
            {
                organized = ftpaddr.Split(new Char[] { '.' });
            }
            catch
            {
                return (null);
            }

            curftp.timeout = false;
            // The timer is made once per session and keeps the timeout from the first connect.
            if (curftp.ftptimer == null)
            {
                curftp.ftptimer = new tcptimer();
                int timeout = Convert.ToInt32(curftp.serverInfo.ftptmo) * 1000;
                curftp.ftptimer.Initialize(curftp, timeout);
            }

            // Anything that is not a dotted address is looked up as a host name.
            if (!IPAddress.TryParse(ftpaddr, out hipaddr))
            {
                try
                {
                    // Only the first address DNS returns is tried.
                    IPHostEntry iphe = Dns.GetHostEntry(ftpaddr);
                    hipaddr = iphe.AddressList[0];
                }
                catch
                {
                    BestFtp.log.LogError(SessionId, "Invalid host address " + ftpaddr + "!");
                    return (null);
                }
            }
            else
            {
                try
                {
                    hipaddr = IPAddress.Parse(ftpaddr);
                }
                catch
                {
                    BestFtp.log.LogError(SessionId, "Invalid host address " + ftpaddr + "!");
                    return (null);
                }
            }

            if (xform != null && !xform.InvokeRequired)
                xform.lblstatus.Text = "Connecting to " + ftpaddr + " ........";
            // The new socket is stored in curftp.cmdsocket before Connect, so a failed connect
            // leaves an unconnected socket there while the method returns null.
            curftp.cmdsocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            try
            {
                // A port that is no number or out of range fails here too, with its message.
                IPEndPoint ep = new IPEndPoint(hipaddr, Convert.ToInt32(sic.getport()));
                curftp.cmdsocket.Connect(ep);
            }
            catch (Exception x)
            {
                BestFtp.log.LogError(2, x.Message);
                // Session 5 logs the error but gets no message box.
                if (curftp.SessionId != 5)
                    MessageBox.Show(x.Message, "Exception", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return (null);
            }
            return (curftp.cmdsocket);
        }

        /// <summary>
        /// Has an empty body; login attaches it so ftpevent has a handler.
        /// </summary>
        public void ValidateSession(FtpSession curftp)
        {
        }

        /// <summary>
        /// Runs on the UI thread through Invoke and routes one status message by SessionId and idx;
        /// any exception, such as a row index out of range, is shown in a message box instead of
        /// being thrown.
        /// </summary>
        public void udftpstatus(int idx, string val, int prbval)
        {
            try
            {
                if (SessionId == 1)
                {
                    // A row index writes column 3 of the group view; past row 6 the view scrolls
                    // so the row before it stays visible.
                    if (idx >= 0)
                    {
                        BestFtp.gform.groupview.Items[idx].SubItems[3].Text = val;
                        if (idx > 6) BestFtp.gform.groupview.EnsureVisible(idx - 1);
                    }
                    else
                    {
                        // Negative selectors: -1 sets the transfer form label, -3 the background
                        // label, -2 refreshes the local directory view, and any other negative
                        // value refreshes the remote view.
                        if (idx == -1) xform.lblstatus.Text = val;
                        else if (idx == -3)
                        { BestFtp.bform.lblbgprog.Text = val; }
                        else if (idx == -2)
                            BestFtp.bform.refresh_lcdir();
                        else
                            BestFtp.bform.refresh_rmdir();
                    }

                    if (prbval > 0)
                        BestFtp.gform.TransferProgress.Value = prbval;
                }
                else if (idx == -3)
                {
                    BestFtp.bform.lblbgprog.Text = val;
                    if (prbval >= 0) BestFtp.bform.prbmain.Value = prbval;
                }
                else
                {
                    // Row updates go to the transfer form's upload view when there is one,
                    // otherwise to column 7 of the sync form's view.
                    if (xform != null)
                    {
                        xform.UploadView.Items[idx].SubItems[3].Text = val;
                        if (idx > 6)
                            xform.UploadView.EnsureVisible(idx - 1);
                        if (prbval > 0) xform.ProgressBar.Value = prbval;
                    }
                    else if (sform != null)
                    {
                        sform.syncview.Items[idx].SubItems[7].Text = val;
                        if (idx > 6)
                            sform.syncview.EnsureVisible(idx - 1);
                        if (prbval > 0) sform.prbsform.Value = prbval;
                    }
                }
            }
            catch (Exception x)
            {
                MessageBox.Show("idx=" + idx + " fid=" + SessionId + " err=" + x.Message, "Exception", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Changes the remote directory, logging in again first when needed; true only when CWD is
        /// answered with 250.
        /// </summary>
        public bool chrdir(FtpSession curftp, string rmdir)
        {
            if (!curftp.logined)
                recover_sock(curftp);

            if (curftp.cmdsocket == null) return (false);
            // "." becomes the root, and a leading dot is dropped so "./pub" is sent as "/pub".
            if (rmdir == ".") rmdir = "/";
            if (rmdir[0] == '.')
                rmdir = rmdir.Substring(1);
            if (sendcmd(curftp, "CWD " + rmdir) != 250) return (false);

            return (true);
        }

        /// <summary>
        /// Lists with LIST -aL, which asks for hidden entries as well.
        /// </summary>
        public string getrls(FtpSession curftp)
        {
            return getrls(curftp, "LIST -aL");
        }

        /// <summary>
        /// Returns the raw listing text, or an empty string when the transfer type, data
        /// connection, command or final reply fails.
        /// </summary>
        public string getrls(FtpSession curftp, string command)
        {
            if (!curftp.logined)
                recover_sock(curftp);

            if (!setbinarymode(curftp))
                return ("");

            // Servers whose SYST reply does not mention "UNIX Type" are sent SITE LISTFMT 1 first;
            // its reply code is not checked.
            if(serverInfo.systype != null && !serverInfo.systype.Contains("UNIX Type"))
                sendcmd(curftp, "SITE LISTFMT 1");

            // Removes a " ./" prefix from the path argument: "LIST -aL ./pub" finds the dot at
            // index 9 after a space and before '/', and Remove(9, 2) leaves "LIST -aL pub". Only
            // the first dot in the command is examined.
            int posn = command.IndexOf('.');
            if (posn > 0 && command[posn - 1] == ' ' && command.Length > posn + 2 && command[posn + 1] == '/')
                command = command.Remove(posn, 2);

            // The PASV data connection is opened before the listing command is sent, so the server
            // can send as soon as it accepts the command.
            dsocket = createdsocket(curftp);
            if (dsocket == null)
                return ("");

            int rcode = sendcmd(curftp, command);

            // 125 and 150 mean the transfer is starting; anything else closes the unused data
            // socket.
            if (rcode != 125 && rcode != 150)
            {
                dsocket.Close();
                curftp.ftptimer.Stop();
                return ("");
            }

            string data = "";
            // Reads until the server closes the data connection, signalled by a zero-byte receive,
            // restarting the timer before each read; the bytes are decoded as ASCII.
            while (true)
            {
                curftp.ftptimer.start();
                int rec = dsocket.Receive(buffer, buffer.Length, SocketFlags.None);
                if (rec == 0)
                    break;

                data += Encoding.ASCII.GetString(buffer, 0, rec);
            }

            dsocket.Close();

            // The 226 completion reply arrives on the control connection only after the data
            // connection has closed.
            if (getresponse(curftp.cmdsocket) != 226)
            {
                curftp.ftptimer.Stop();
                return ("");
            }
            curftp.ftptimer.Stop();

            return (data);
        }

        public bool download(FtpSession curftp, string rmfilename, DateTime dt)
        {
            return download(curftp, rmfilename, "", false, dt);
        }

        public bool download(FtpSession curftp, string rmfilename, bool resume, DateTime dt)
        {
            return download(curftp, rmfilename, "", resume, dt);
        }

        public bool download(FtpSession curftp, string rmfilename, string lcfilename, DateTime dt)
        {
            return download(curftp, rmfilename, lcfilename, false, dt);
        }

        /// <summary>
        /// Fetches one remote file into a local path, optionally resuming from the local file's
        /// length, reports progress through ftpstatusevent and finally sets the local file's write
        /// time from dt. Returns false on any failed step.
        /// </summary>
        public bool download(FtpSession curftp, string rmfilename, string lcfilename, bool resume, DateTime dt)
        {
            offset = 0;

            if (!curftp.logined)
                recover_sock(curftp);

            if (curftp.cmdsocket == null)
                return (false);
            setbinarymode(curftp);

            dsocket = createdsocket(curftp);
            if (dsocket == null || !dsocket.Connected)
                return (false);

            // With no local name, the remote path is placed under lcname with '/' turned into '\'.
            string basename = lcname;
            if (lcfilename == "")
            {
                lcfilename = basename + '\\' + rmfilename.Replace('/', '\\');
                // The joined path is rejected unless it stays inside lcname, so a remote name with
                // ".." parts cannot write outside that folder.
                if (!IsInsideFolder(basename, lcfilename))
                {
                    BestFtp.log.LogError(SessionId, "Invalid file name " + rmfilename + "!");
                    dsocket.Close();
                    return (false);
                }
            }
            // For a new file, each folder named in the remote path is created under lcname and an
            // empty file is made, so the FileStream below can open it with FileMode.Open.
            if (!File.Exists(lcfilename))
            {
                if (rmfilename.Contains('/'))
                {
                    // "a/b/c.txt" gives the parts "a" and "b", creating lcname\a and then
                    // lcname\a\b; empty parts from doubled or leading slashes are skipped.
                    String[] dirs = rmfilename.Substring(0, rmfilename.LastIndexOf('/')).Split(new char[] { '/' });
                    for (int i = 0; i < dirs.Length; i++)
                    {
                        if (dirs[i] != "")
                        {
                            basename += '\\' + dirs[i];
                            try
                            {
                                if (!Directory.Exists(basename))
                                    Directory.CreateDirectory(basename);
                            }
                            catch (Exception x)
                            {
                                BestFtp.log.LogError(2, x.Message);
                                if (SessionId != 5)
                                    MessageBox.Show(x.Message);
                                return (false);
                            }
                        }
                    }
                }
                FileStream Fs1;
                try
                {
                    Fs1 = File.Create(lcfilename);
                    if (Fs1 == null)
                    {
                        BestFtp.log.LogError(SessionId, "Cannot create " + lcfilename + "!\r\nUpload failed");
                        return (false);
                    }
                }
                catch (Exception x)
                {
                    BestFtp.log.LogError(2, x.Message);
                    if (SessionId != 5)
                        MessageBox.Show(x.Message);
                    return (false);
                }
                Fs1.Close();
            }

            FileStream Fs;
            try
            {
                // FileShare.ReadWrite lets other readers and writers keep the file open during the
                // download.
                Fs = new FileStream(lcfilename, FileMode.Open, FileAccess.Write, FileShare.ReadWrite);
            }
            catch
            {
                return (false);
            }

            // Resuming asks the server to start at the local length; without a 350 reply the
            // offset falls back to 0, and the position is moved only when the server agreed.
            if (resume)
            {
                offset = Fs.Length;
                if (offset > 0 && sendcmd(curftp, "REST " + offset) != 350)   //350
                    offset = 0;
                if (offset > 0)
                    Fs.Seek(offset, SeekOrigin.Begin);
            }
            else
            {
                offset = 0;
                // Without resume an existing local file is truncated before writing.
                Fs.SetLength(0);
            }

            rmfilename = rmfilename.Replace('\\', '/');
            int rcode = sendcmd(curftp, "RETR " + rmfilename);
            if (rcode != 125 && 
                rcode != 150)    //125 : 150
            {
                dsocket.Close();
                Fs.Close();
                return (false);
            }

            int rec;
            // cc counts down received blocks so progress is reported once per 20 receives; the
            // first report comes after 20 blocks.
            int cc = 20;
            DateTime dt1 = System.DateTime.Now;
            loffset = offset;

            string stat;
            int prbval;
            double ratekbs;
            if (thisform != null && thisform.InvokeRequired)
                thisform.Invoke(ftpstatusevent, curidx, "Starting", 0);

            while ((rec = dsocket.Receive(buffer, buffer.Length, SocketFlags.None)) > 0)
            {
                if (cc == 0)
                {
                    curftp.ftptimer.start();
                    // Bytes divided by milliseconds gives kilobytes (of 1000 bytes) per second:
                    // 20480 bytes in 500 ms reports about 40.96 KBps.
                    ratekbs = ((double)(offset - loffset) / (double)(DateTime.Now - dt1).TotalMilliseconds);
                    prbval = updateprb(curftp, offset);
                    // 300 is the full scale of the progress bars, so values above it are capped.
                    if (prbval > 300) prbval = 300;
                    stat = string.Format("{0:##,###,###.##} KB / {1:###.##} KBps", offset / 1000.0, ratekbs);
                    try {
                        thisform.Invoke(ftpstatusevent, curidx, stat, prbval);
                    }
                    catch { }

                    loffset = offset;
                    dt1 = System.DateTime.Now;
                    cc = 20;
                }

                // offset is advanced before the write, so it always counts bytes already written
                // to the file, including the resumed part.
                offset += rec;
                Fs.Write(buffer, 0, rec);
                if (!dsocket.Connected) {
                    break;
                }
                cc--;
            }
           
            // The data socket is shut down only if it is still connected, then closed along with
            // the file before the final reply is read.
            if (dsocket.Connected )
            {
                dsocket.Shutdown(SocketShutdown.Both);
            }
            dsocket.Close();
            Fs.Close();

            // Completion is confirmed with 226 or 250 on the control connection; otherwise
            // "Failed" is shown and false returned.
            if ((rcode = getresponse(curftp.cmdsocket)) != 226 && rcode != 250)  //226:250
            {
                curftp.ftptimer.Stop();
                if (thisform != null) thisform.Invoke(ftpstatusevent, curidx, "Failed", 0);
                return (false);
            }

            curftp.ftptimer.Stop();
            if (thisform != null)
            {
                try
                {
                    thisform.Invoke(ftpstatusevent, curidx, "Completed", 300);
                }
                catch
                {
                    // A failed status invoke after a completed transfer returns false, and the
                    // file's write time is then left unchanged.
                    return (false);   
                }
            }

            // The server's time for the file, minus the session's offset, becomes the local
            // last-write time.
            File.SetLastWriteTime(lcfilename, dt - curftp.ServerTimeOffset);
            return (true);
        }

        public bool upload(FtpSession curftp, string filename, DateTime dt)
        {
            return upload(curftp, "", filename, false, dt);
        }

        /// <summary>
        /// Sends a local file to the remote name, optionally resuming from the remote size, reports
        /// progress, and afterwards tries to set the remote file's time from dt.
        /// </summary>
        public bool upload(FtpSession curftp, string lcfile, string filename, bool resume, DateTime dt)
        {
            loffset = offset = 0;
            if (!curftp.logined && recover_sock(curftp) == null)
                return (false);


            // The data connection is opened before TYPE, SIZE and REST are sent; those commands
            // travel on the control connection and do not touch it.
            Socket dtsocket = createdsocket(curftp);
            if (dtsocket == null)
                return (false);

            // A failed TYPE command or a remote size below zero (no 213 reply to SIZE) leaves
            // offset at 0, so the upload restarts from the beginning.
            if (!setbinarymode(curftp) || (resume && (offset = getfilesize(curftp, filename)) < 0))
                offset = 0;

            // REST must be answered with 350 for the resume offset to be used; otherwise the whole
            // file is sent.
            if(offset > 0)
            {
                int rcode = sendcmd(curftp, "REST " + offset);

                if (rcode != 350)
                    offset = 0;
            }
            int code;
            if ((code = sendcmd(curftp, "STOR " + filename)) != 125 && 
                code != 150)   //125, 150
            {
                dtsocket.Close();
                return (false);
            }
                      
            if (lcfile == "")
                lcfile = lcname + '\\' + filename.Replace('/', '\\');
            FileStream Fs;
            try
            {
                Fs = File.Open(lcfile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            }
            catch
            {
                dtsocket.Close();
                return (false);
            }
            // The local file is skipped ahead to the remote size so only the missing tail is sent.
            if (offset > 0) Fs.Seek(offset, SeekOrigin.Begin);

            // As in download, progress is reported after every 20 blocks, here counted by local
            // reads.
            int len, cc = 20;
            loffset = offset;
            DateTime dt1 = System.DateTime.Now;

            string stat;
            int prbval;
            double speed;

            if (thisform != null && thisform.InvokeRequired)
                thisform.Invoke(ftpstatusevent, curidx, "Starting", 0);
            while ((len = Fs.Read(buffer, 0, buffer.Length)) > 0)
            {
                if (cc == 0)
                {
                    // When no time has passed, the byte count divided by 1000 stands in for the
                    // rate; integer division gives 0 for fewer than 1000 bytes.
                    double ms = (DateTime.Now - dt1).TotalMilliseconds;
                    if (ms == 0)
                        speed = (offset - loffset) / 1000;
                    else
                        speed = (offset - loffset) / ms;

                    prbval = updateprb(curftp, offset);
                    if (prbval > 300) prbval = 300;
                    stat = string.Format("{0:##,###,###.##} KB / {1:###.##} KBps", offset / 1000.0, speed);
                    try
                    {
                        thisform.Invoke(ftpstatusevent, curidx, stat, prbval);
                    }
                    catch { }

                    loffset = offset;
                    dt1 = System.DateTime.Now;
                    cc = 20;
                    curftp.ftptimer.start();
                }
                // offset is advanced before Send, so it counts bytes read from the file and handed
                // to the socket.
                offset += len;
                cc--;
                dtsocket.Send(buffer, len, SocketFlags.None);
            }
            Fs.Close();
            // Closing the data connection is what tells the server the file is complete; only then
            // is the final reply read.
            if (dtsocket.Connected) dtsocket.Disconnect(false);
            dtsocket.Close();

            if ((code = getresponse(curftp.cmdsocket)) != 226 && code != 250)
            {
                curftp.ftptimer.Stop();
                if (thisform != null) thisform.Invoke(ftpstatusevent, curidx, "Failed", 0);
                return (false);
            }
            curftp.ftptimer.Stop();
            string tsp;
            // A time command learned on an earlier upload is reused directly with the
            // server-adjusted timestamp.
            if (timeCommand != "")
            {
                tsp = string.Format("{0:yyyyMMddHHmmss}", dt + curftp.ServerTimeOffset);
                string dtcmd = timeCommand + tsp + timeSeparator + filename;
                sendcmd(curftp, dtcmd);
            }
            else if (curftp.serverInfo.ModifyTimeOption > 0)
            {
                dt += curftp.ServerTimeOffset;
                // time12 of 0 gives 14 digits with seconds, such as 20240102030405; any other
                // value gives 12 digits without seconds.
                if (curftp.serverInfo.time12 == 0)
                    tsp = string.Format("{0:yyyyMMddHHmmss}", dt);
                else
                    tsp = string.Format("{0:yyyyMMddHHmm}", dt);
                if (curftp.serverInfo.ModifyTimeCommand != "")
                {
                    // Commands are tried in order until one is answered with 213; the first that
                    // works is kept in timeCommand, with "; " as separator for MFF, so later
                    // uploads skip the probing.
                    timeSeparator = " ";
                    if (sendcmd(curftp, "MDTM " + tsp + " " + filename) == 213) 
                        timeCommand = "MDTM ";
                    else if (sendcmd(curftp, "MFMT " + tsp + " " + filename) == 213) 
                        timeCommand = "MFMT ";
                    else if (sendcmd(curftp, "MFF MODIFY=" + tsp + "; " + filename) == 213)
                    {
                        timeCommand = "MFF MODIFY=";
                        timeSeparator = "; ";
                    }
                    else if (sendcmd(curftp, "SITE UTIME " + tsp + " " + filename) == 213)
                        timeCommand = "SITE UTIME ";
                    else
                    {
                        // When no command works, ModifyTimeOption is set to 0 so later uploads
                        // stop trying.
                        timeCommand = "";
                        curftp.serverInfo.ModifyTimeOption = 0;
                    }
                }
                else
                {
                    string dtcmd = curftp.serverInfo.ModifyTimeCommand + " " + tsp + " " + filename;
                    if (sendcmd(curftp, dtcmd) == 213) 
                        timeCommand = curftp.serverInfo.ModifyTimeCommand + " ";
                    else
                    {
                        curftp.serverInfo.ModifyTimeOption = 0;
                    }
                }
            }

            // The completed status is sent only when thisform needs Invoke; a failure of that call
            // returns false even though the file was stored.
            if (thisform != null && thisform.InvokeRequired)
            {
                try
                {
                    thisform.Invoke(ftpstatusevent, curidx, "Completed", 300);
                }
                catch
                { 
                    return (false); 
                }
            }
            return (true);
        }

        /// <summary>
        /// Sends PBSZ 0 and then PROT P, and returns true only when both are answered with 200.
        /// </summary>
        public bool settls(FtpSession curftp)
        {
            if (sendcmd(curftp, "PBSZ 0") != 200)
                return (false);
            if (sendcmd(curftp, "PROT P") != 200)
                return (false);
            return (true);
        }

        public bool setbinarymode(FtpSession curftp)
        {
            int rcode;

            if (!curftp.logined && recover_sock(curftp) == null)
                return (false);

            if (curftp.serverInfo.binary)
                rcode = sendcmd(curftp, "TYPE I");
            else
                rcode = sendcmd(curftp, "TYPE A");
            if (rcode != 200)
                return (false);

            return (true);
        }

        /// <summary>
        /// "." is treated as done without sending anything; true only on a 250 reply to DELE.
        /// </summary>
        public bool delrmfile(FtpSession curftp, string filename)
        {
            if (!curftp.logined && recover_sock(curftp) == null)
                return (false);

            if (filename == ".")
                return (true);

            // A leading "./" is cut to "/", so "./a.txt" is sent as "/a.txt"; the same rule is
            // used by renrmfile, rmrdir and getfilesize.
            if(filename[0] == '.' && filename[1] == '/')
                filename = filename.Substring(1);

            if (sendcmd(curftp, "DELE " + filename) != 250 )
                return (false);
            return (true);
        }

        /// <summary>
        /// A rename needs two steps: RNFR must get 350 before RNTO is sent, and RNTO must get 250.
        /// </summary>
        public bool renrmfile(FtpSession curftp, string ofname, string nfname)
        {
            if (!curftp.logined && recover_sock(curftp) == null)
                return (false);

            if (ofname == "." || nfname == ".")
                return (false);

            if (ofname[0] == '.' && ofname[1] == '/')
                ofname = ofname.Substring(1);

            if (nfname[0] == '.' && nfname[1] == '/')
                nfname = nfname.Substring(1);

            if (sendcmd(curftp, "RNFR " + ofname) != 350)
                return (false);

            if (sendcmd(curftp, "RNTO " + nfname) != 250)
                return (false);

            return (true);
        }

        /// <summary>
        /// Creates a remote directory; backslashes become '/', and both 250 and 257 replies count
        /// as success.
        /// </summary>
        public bool MakeRemoteDir(FtpSession curftp, string dirname)
        {
            if (!curftp.logined && recover_sock(curftp) == null)
                return (false);

            if (dirname == ".")
                return (false);

            dirname = dirname.Replace('\\', '/');
            int rcode = sendcmd(curftp, "MKD " + dirname);


            if (rcode != 250 && rcode != 257)   //250, 257
                return (false);
           
            return (true);
        }

        /// <summary>
        /// Removes a remote directory with RMD; "." is refused and only a 250 reply counts as
        /// success.
        /// </summary>
        public bool rmrdir(FtpSession curftp, string dirname)
        {
            if (!curftp.logined && recover_sock(curftp) == null)
                return (false);

            if (dirname == ".")
                return (false);

            if (dirname[0] == '.' && dirname[1] == '/')
                dirname = dirname.Substring(1);

            if (sendcmd(curftp, "RMD " + dirname) != 250)
                return (false);

            return (true);
        }

        /// <summary>
        /// Callback for an asynchronous connect: it sets the shared waitconnect event before
        /// EndConnect, so a waiting thread may resume while EndConnect is still running or
        /// throwing.
        /// </summary>
        public static void reconnect(IAsyncResult ar)
        {
            waitconnect.Set();
            Socket dsocket = (Socket)ar.AsyncState;
            dsocket.EndConnect(ar);
        }

        /// <summary>
        /// Sends QUIT and marks the session logged out, but leaves the socket open.
        /// </summary>
        public void disconnect(FtpSession curftp)
        {
            if (curftp.cmdsocket == null) return;
            sendquit(curftp);
        }

        /// <summary>
        /// Returns the remote size from the SIZE reply, -1 when the reply is not 213, and 0 when
        /// the login cannot be restored or the name is ".".
        /// </summary>
        private long getfilesize(FtpSession curftp, string filename)
        {
            if (!curftp.logined && recover_sock(curftp) == null)
                return (0);

            if (filename == "." ) 
                return (0);

            if (filename[0] == '.' && filename[1] == '/')
                filename = filename.Substring(1);

            if (sendcmd(curftp, "SIZE " + filename) != 213) return (-1);
            // Text after the code is parsed as the size, for example "213 1048576" gives 1048576.
            return (long.Parse(responseMessage.Substring(4)));
        }

        /// <summary>
        /// Sends PASV, reads the six numbers inside the reply's parentheses and connects a new IPv4
        /// socket to the address and port they give; returns null when the reply or the connection
        /// fails.
        /// </summary>
        private Socket createdsocket(FtpSession curftp)
        {
            if (sendcmd(curftp, "PASV") != 227)
                return (null);

            int start = responseMessage.IndexOf('(');
            int end = responseMessage.IndexOf(')');
            string p1p2 = responseMessage.Substring(start + 1, end - start - 1);
            int len = p1p2.Length;
            // Only digits and commas are allowed between the parentheses; spaces or other
            // characters make the method return null.
            for (int i = 0; i < len; i++)
            {
                char c = p1p2[i];
                if (c != ',' && !char.IsDigit(c))
                    return (null);
            }
            char[] sep = { ',' };
            string[] paramstr = p1p2.Split(sep);
            if (paramstr.Length != 6)
                return (null);

            int[] param = new int[6];
            for (int i = 0; i < 6; i++)
                param[i] = int.Parse(paramstr[i]);

            // The first four numbers form the dotted address: "(10,0,0,5,4,1)" gives 10.0.0.5.
            string svraddr = param[0] + "." + param[1] + "." + paramstr[2] + "." + paramstr[3];
            // The last two numbers are the port's high and low bytes: 4 * 256 + 1 gives port 1025.
            int svrport = (param[4] << 8) + param[5];

            Socket dsocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);

            IPHostEntry iphe;
            IPAddress hipaddr = null;
            try
            {
                iphe = Dns.Resolve(svraddr);
                hipaddr = iphe.AddressList[0];
            }
            catch (Exception x)
            {
                BestFtp.log.LogError(2, x.Message);
                if(curftp.SessionId != 5) MessageBox.Show(x.Message, "Exception", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return (null);
            }

            IPEndPoint ep = new IPEndPoint(hipaddr, svrport);

            try
            {
                dsocket.Connect(ep);
            }
            catch (Exception x)
            {
                BestFtp.log.LogError(2, x.Message);
                if (curftp.SessionId != 5) MessageBox.Show(svraddr + "[" + dsocket.Handle.ToString() + "]: " + x.Message, "Exception", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return (null);
            }
            return (dsocket);
        }

        /// <summary>
        /// Sends a command that is written to the debug log in full.
        /// </summary>
        public int sendcmd(FtpSession curftp, string command)
        {
            return (sendcmd(curftp, command, false));
        }

        /// <summary>
        /// Writes QUIT straight to the socket without reading a reply, ignores send errors and
        /// marks the session logged out.
        /// </summary>
        public void sendquit(FtpSession curftp)
        {
            Byte[] cmdbytes = Encoding.ASCII.GetBytes("QUIT\r\n".ToCharArray());
            try
            {
                curftp.cmdsocket.Send(cmdbytes, cmdbytes.Length, SocketFlags.None);
            }
            catch{}
            curftp.logined = false;
            BestFtp.log.LogDebug(SessionId, " command: [" + curftp.SessionId + "] QUIT");
        }

        /// <summary>
        /// Sends one command line and returns the reply code: -1 when there is no socket, the
        /// command holds a line break or sending fails, and 0 when a 421 reply cannot be answered
        /// by logging in again.
        /// </summary>
        public int sendcmd(FtpSession curftp, string command, bool protect)
        {
            if (curftp.cmdsocket == null)
                return (-1);

            // Commands with CR or LF are refused, so an argument cannot add a second command line.
            if (command != null && command.IndexOfAny(new char[] { '\r', '\n' }) >= 0)
                return (-1);

            curftp.ftptimer.start();
            Byte[] cmdbytes = Encoding.ASCII.GetBytes((command + "\r\n").ToCharArray());
            try
            {
                // With cmdstream set, the command is written to that stream instead of to the
                // socket.
                if (cmdstream != null)
                {
                    ASCIIEncoding encoding = new ASCIIEncoding();
                    cmdbytes = encoding.GetBytes(command + "\r\n");
                    cmdstream.Write(cmdbytes, 0, cmdbytes.Length);
                }
                else
                    curftp.cmdsocket.Send(cmdbytes, cmdbytes.Length, SocketFlags.None);
            }
            catch
            {
                curftp.logined = false;
                curftp.ftptimer.Stop();
                return (-1);
            }
            sentMessage = command;
            // With protect set, only the command word and "****" are logged, so the password in
            // "pass secret" is never written to the log.
            if (!protect)
                BestFtp.log.LogDebug(SessionId, " command: [" + curftp.SessionId + "] " + command);
            else
                BestFtp.log.LogDebug(SessionId, " command: [" + curftp.SessionId + "] " + command.Substring(0, command.IndexOf(' ')) + " ****");
            int rcode = getresponse(curftp.cmdsocket);
            // On 421 the session logs in again through recover_sock and resends the same bytes
            // once, returning the code of that second reply.
            if (rcode == 421)  //421
            {
                if ((curftp.cmdsocket = recover_sock(curftp)) != null)
                {
                    curftp.cmdsocket.Send(cmdbytes, cmdbytes.Length, SocketFlags.None);
                    rcode = getresponse(curftp.cmdsocket);
                }
                else
                {
                    curftp.ftptimer.Stop();
                    return (0);
                }
            }
            curftp.ftptimer.Stop();
            return (rcode);
        }
        
        /// <summary>
        /// Reads a complete reply and stores it in responseMessage; returns its first three
        /// characters as a number, or 0 when the reply is empty or does not start with digits.
        /// </summary>
        public int getresponse(Socket cmdsock)
        {
            int rcode;

            if ((responseMessage = getrmsg(cmdsock)) == "")
                return (0);

            try
            {
                rcode = int.Parse(responseMessage.Substring(0, 3));
            }
            catch
            {
                rcode = 0;
            }

            return (rcode);
        }

        /// <summary>
        /// Reads control-connection data until a read returns less than a full buffer, logs every
        /// line, and returns the last line; for a multi-line reply it keeps reading until a line
        /// has a space after its code.
        /// </summary>
        public string getrmsg (Socket cmdsock)
        {
            int rec;
            string responseStr = "";

            // A read that fills all 1024 bytes is taken as a sign that more data follows, so
            // another read is made; a failed read yields an empty reply.
            while (true)
            {
                try
                {
                    if (cmdstream != null)
                        rec = cmdstream.Read(buffer, 0, buffer.Length);
                    else
                        rec = cmdsock.Receive(buffer, buffer.Length, SocketFlags.None);
                }
                catch
                {
                    responseStr = "";
                    break;
                }

                responseStr += Encoding.ASCII.GetString(buffer, 0, rec);
                if (rec < buffer.Length)
                {
                    break;
                }
            }

            if (responseStr == "")
                return ("");

            int posn;
            // Text after the last newline is dropped: "220-Hi\r\n220 Ready\r\n" becomes
            // "220-Hi\r\n220 Ready\r", which splits into two lines.
            if ((posn = responseStr.LastIndexOf('\n')) > 0)
                responseStr = responseStr.Substring(0, posn);

            char[] cterm = { '\n' };
            String[] term = responseStr.Split(cterm);
            int tcnt = term.Length - 1;

            for (int i = 0; i < tcnt; i++)
            {
                // Lines before the last are logged up to any '(' after the first character; the
                // last line is logged in full below.
                if ((posn = term[i].IndexOf('(')) > 0)
                    BestFtp.log.LogDebug(SessionId, " response: " + term[i].Substring(0, posn));
                else
                    BestFtp.log.LogDebug(SessionId, " response: " + term[i]);
            }

            // Only the last line is kept as the reply, so in the example above "220 Ready\r" is
            // returned.
            if (tcnt > 0)
                ftpmsg = responseStr = term[tcnt];
            else
                ftpmsg = responseStr;
                
            BestFtp.log.LogDebug(SessionId, " response: " + responseStr);
            // A fourth character other than a space, such as the '-' in "220-Hi", marks an
            // unfinished multi-line reply, so reading continues recursively.
            if (responseStr.Length > 3 && !responseStr.Substring(3, 1).Equals(" "))
                return (getrmsg(cmdsock));
            return (responseStr);            
        }

        /// <summary>
        /// Closes the given socket when present and marks this instance as logged out.
        /// </summary>
        public void cleanup(Socket cmdsock)
        {
            if(cmdsock != null)
                cmdsock.Close();
            logined = false;
        }

        /// <summary>
        /// Logs in again through login and, except for session 3, returns to the stored remote
        /// path; returns null when timeout is set or the login fails.
        /// </summary>
        private Socket recover_sock(FtpSession curftp)
        {
            if (curftp.timeout) return (null);

            serverInfo = curftp.serverInfo;
            curftp.cmdsocket = login(curftp);

            if (curftp.logined)
            {
                if (curftp.SessionId != 3) chrdir(curftp, serverInfo.getlrmpath());
                return (curftp.cmdsocket);
            }
            return (null);
        }

        /// <summary>
        /// Replays a login script as pairs of lines: a command line followed by a line whose first
        /// four characters give the expected reply code. Returns false when the file cannot be read
        /// or any reply differs from the expected code.
        /// </summary>
        public bool runscript(FtpSession curftp, string script)
        {
            string scbuff;
            int rcode;

            try
            {
                StreamReader sr = new StreamReader(configs.scpath + "\\" + script);
                scbuff = sr.ReadToEnd();
                sr.Close();
            }
            catch
            {
                return (false);
            }

            // Line endings are made uniform so the script splits the same way whether it uses CRLF
            // or LF.
            scbuff = scbuff.Replace("\r\n", "\n");
            String[] lines = scbuff.Split(new char[] { '\n' });

            for (int i = 0; i < lines.Length; i += 2)
            {
                string line = lines[i];
                // An empty line at a command position is skipped together with the line after it,
                // since the loop still steps by two.
                if (line == "")
                    continue;

                // A "port" line has no reply line: "port 2121" sets port 2121 and i-- makes the
                // next step land on the very next line.
                if (line.ToLower().IndexOf("port") == 0)
                {
                    curftp.serverInfo.setport(line.Substring(line.IndexOf(" ")+1));
                    i--;
                    continue;
                }
                // The expected code comes from the next line, for example "230 " gives 230; a
                // missing or shorter line throws out of the method.
                rcode = Convert.ToInt32(lines[i + 1].Substring(0, 4));
                // "Connect host" stores the host, uses port 21 when none was set, connects and
                // compares the server greeting with the expected code.
                if (line.IndexOf("Connect") == 0)
                {
                    curftp.serverInfo.ftpaddr = line.Substring(line.IndexOf(" ")+1);
                    if (curftp.serverInfo.getport() == null)
                        curftp.serverInfo.setport("21");
                    if ((curftp.cmdsocket = curftp.ftpconnect(curftp)) == null)
                        return (false);
                    if (curftp.getresponse(curftp.cmdsocket) != rcode)
                    {
                        curftp.sendquit(curftp);
                        curftp.cleanup(curftp.cmdsocket);
                        return (false);
                    }
                }
                else if (line.IndexOf("pass ") == 0)
                {
                    // The stored password text is passed through BestFtp.bform.decrypt before
                    // sending, and the protect flag keeps it out of the log.
                    if (curftp.sendcmd(curftp, "pass " +BestFtp.bform.decrypt(line.Substring(5)), true) != rcode)
                        return (false);
                }
                else
                {
                    if (curftp.sendcmd(curftp, line) != rcode)
                        return (false);
                }
            }
            return (true);
        }

        /// <summary>
        /// Splits one listing line into a six-slot array: [0] name, [1] size, [2] date as
        /// yyyy-MM-dd HH:mm, [3] kind, [4] Unix permissions. The line must end in '\r', because
        /// scanning stops only at that character; returns null for an empty line or an EPLF fact it
        /// does not know.
        /// </summary>
        public string[] parse(string line)
        {
            int listfield = -1;
            string field;
            string[] directory = new string[6];
            char sep, fact;

            string monthfield = "", datefield = "";

            if (!(line.Length > 0))
                return (null);
            try
            {
                // The first character picks the format: '-' or 'd' is a Unix listing, '+' is EPLF,
                // and anything else is read as a DOS-style listing.
                switch (line[0])
                {
                    case '-':
                    case 'd':
                        if (line[0] == 'd')
                            directory[3] = "<DIR>";
                        else
                            directory[3] = "<FILE>";
                        // Each pass reads one whitespace-separated field and skips the blanks
                        // after it; pc-- offsets the loop's pc++ so the next field starts at the
                        // right character.
                        for (int pc = 0; pc < line.Length; pc++)
                        {
                            listfield++;
                            field = "";

                            while (!((sep = line[pc]) == ' ' || sep == '\t' || sep == '\r'))
                            {
                                field += sep; 
                                pc ++;
                            }

                            // The ninth field is the name, which is read up to a tab or '\r' so
                            // names containing spaces stay whole.
                            if (listfield == 8)
                                while (!((sep = line[pc]) == '\t' || sep == '\r'))
                                {
                                    field += sep;
                                    pc ++;
                                }

                            if (sep != '\r')
                                while ((sep = line[pc]) == ' ' || sep == '\t'){ pc ++;}
                            pc--;

                            switch (listfield)
                            {
                                case 0: directory[4] = field; break;
                                case 1: break;
                                case 2: break;
                                case 3: break;
                                case 4: directory[1] = field; break;
                                case 5: monthfield = field; break;
                                case 6: datefield = field; break;
                                // A time instead of a year means the current year: "Mar 5 12:30"
                                // becomes "5 Mar <this year> 12:30:00 GMT", while "Mar 5 2020"
                                // gives midnight of that day.
                                case 7: if (field.Contains(':'))
                                        field = datefield + " " + monthfield + " " + DateTime.Now.Year + " " + field + ":00 GMT";
                                    else
                                        field = datefield + " " + monthfield + " " + field + " 00:00:00 GMT";
                                    // Because the text ends in GMT, DateTime.Parse returns the
                                    // time converted to local time.
                                    DateTime dt = DateTime.Parse(field);
                                    directory[2] = string.Format("{0:yyyy-MM-dd HH:mm}", dt);
                                    break;
                                case 8: directory[0] = field; return (directory);
                            }
                        }
                        break;
                    // EPLF lines are comma-separated facts ending in a tab and the name;
                    // "+m0,/,\tpub\r" gives the date 1970-01-01 00:00, kind "DIR" and name "pub".
                    case '+':
                        for (int pc = 1; (fact = line[pc]) != '\r'; pc++)
                            switch (fact)
                            {
                                // The tab ends the facts; everything after it up to '\r' is the
                                // name.
                                case '\t':
                                    for (; (sep = line[pc + 1]) != '\r'; pc++)
                                        directory[0] += sep;
                                    return (directory);
                                case ',': break;
                                default:
                                    field = "";
                                    while ((sep = line[++pc]) != ',' && sep != '\r')
                                        field += sep;
                                    pc--;
                                    // A fact's first letter picks its meaning: m is seconds since
                                    // 1970, r a file, / a directory and s the size. i and u facts
                                    // are read but not stored.
                                    if (fact == 'm')
                                    {
                                        DateTime dt = new DateTime(1970, 1, 1, 0, 0, 0, 0);
                                        dt = dt.AddSeconds(Convert.ToDouble(field));
                                        directory[2] = string.Format("{0:yyyy-MM-dd HH:mm}", dt);
                                    }
                                    else if (fact == 'r')
                                        directory[3] = "FILE";
                                    else if (fact == '/')
                                        directory[3] = "DIR";
                                    else if (fact == 's')
                                        directory[1] = field;
                                    else if (fact != 'i' && fact != 'u')
                                    {
                                        BestFtp.log.LogError(SessionId, "Parsing EPLF failed!\r\n" + line);
                                        return (null);
                                    }
                                    break;
                            }
                        break;
                    // A DOS-style line such as "03-05-20 12:30PM <DIR> pub\r" has four fields:
                    // date, time, "<DIR>" or a size, and the name.
                    case ',':
                    default:
                        for (int pc = 0; pc < line.Length; pc++)
                        {
                            listfield++;
                            field = "";

                            while (!((sep = line[pc]) == ' ' || sep == '\t' || sep == '\r'))
                            {
                                field += sep;
                                pc++;
                            }

                            if (listfield == 3)
                                while (!((sep = line[pc]) == '\t' || sep == '\r'))
                                {
                                    field += sep;
                                    pc++;
                                }

                            if (sep != '\r')
                                while ((sep = line[pc]) == ' ' || sep == '\t') { pc++; }
                            pc--;

                            switch (listfield)
                            {
                                case 0: datefield = field; break;
                                case 1: field = datefield + " " + field;
                                    DateTime dt = DateTime.Parse(field);
                                    directory[2] = string.Format("{0:yyyy-MM-dd HH:mm}", dt);
                                    break;
                                // A field containing "DIR" is stored as the kind; any other value
                                // is taken as the size of a file.
                                case 2: if (field.Contains("DIR"))
                                        directory[3] = field;
                                    else
                                    {
                                        directory[3] = "<FILE>";
                                        directory[1] = field;
                                    }
                                    break;
                                case 3: directory[0] = field; return (directory);
                            }
                        }
                        break;
                }
            }
            catch
            {
                // On any parse error the first four slots are emptied and the array is still
                // returned, so callers see empty strings, not null.
                directory[3] = directory[2] = directory[1] = directory[0] = "";
            }
            return (directory);
        }

        /// <summary>
        /// Resets the session for reuse: shuts down the command socket and drops the reference,
        /// clears the server info and login script, and zeroes the time offset and byte counters.
        /// </summary>
        public void clear()
        {
            try
            {
                if (cmdsocket != null)
                {
                    // Shutdown is called here, but the socket is not closed; errors from an
                    // unconnected socket are ignored.
                    cmdsocket.Shutdown(SocketShutdown.Both);
                    cmdsocket = null;
                }
            }
            catch
            {
            }

            logined = false;
            serverInfo.clearsvrinfo();
            ServerTimeOffset = new TimeSpan(0);
            lgnscript = lcname = rmname = "";
            total = totalsent = 0;
        }

        /// <summary>
        /// True only when path, once made absolute, starts with folder plus a trailing backslash,
        /// ignoring case: for folder C:\data, C:\data\a.txt passes and C:\data\..\x.txt, which
        /// becomes C:\x.txt, fails.
        /// </summary>
        private static bool IsInsideFolder(string folder, string path)
        {
            try
            {
                string root = Path.GetFullPath(folder + '\\');
                return Path.GetFullPath(path).StartsWith(root, StringComparison.OrdinalIgnoreCase);
            }
            catch
            {
                return (false);
            }
        }

        /// <summary>
        /// Maps the bytes of the whole job onto 0 to 300: total 3000, totalsent 1000 and offset 500
        /// give 1500 / 3000 * 300 = 150. A result of 0 is raised to 2 so the bar still shows
        /// movement.
        /// </summary>
        private int updateprb(FtpSession curftp, long offset)
        {
            int prbval = (int)((double)(totalsent + offset) / (double)total * 300);
            return (prbval == 0 ? 2 : prbval);
        }
    }
}
