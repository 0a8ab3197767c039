/*
 * Runs one group operation (upload, download, local or remote delete, or compare) on the items
 * selected in the main form's local or remote view. Load puts selected files straight into
 * groupview and queues selected directories. A listing thread then walks those directories on disk
 * or through the server's LIST output, adding rows back through Invoke. OK or Compare then builds
 * a per-row work list (proclist) and starts mainproc on a thread, which hands each entry to dolact
 * for protocol 'L' or doact otherwise and reports status through statusevent. The static lists
 * dirs, files, dts and lens are shared by these threads and are kept parallel to the groupview
 * rows.
 */
using System;
using System.Drawing;
using System.IO;
using System.Collections;
using System.ComponentModel;
using System.Threading;
using System.Windows.Forms;
namespace SyncMaster
{
	/// <summary>
	/// Summary description for groupform.
	/// </summary>
	public class groupform : System.Windows.Forms.Form
	{
		/// <summary>
		/// Main form whose views, paths and buttons are read and toggled; static, like gform, which
		/// points at the current dialog and is the target of every cross-thread Invoke.
		/// </summary>
		private static BestFtp bftpform;
		private static groupform gform;
		/// <summary>
		/// Operation code: 'u' upload, 'd' download, 'r' remote delete, 'l' local delete, 'C' or
		/// 'c' compare; mainproc switches 'u' and 'd' to 'c' while a compare runs.
		/// </summary>
		private static char action;
		/// <summary>
		/// Every directory found, in discovery order, so a parent always comes before its children;
		/// removedir walks it backwards.
		/// </summary>
		private static ArrayList dirs=new ArrayList();
		/// <summary>
		/// Holds the selected directory names while listing, then one entry per groupview row, with
		/// "" for rows mainproc must skip.
		/// </summary>
		private static ArrayList files=new ArrayList();
		/// <summary>
		/// Once proclist fills them, dts and lens hold each row's date and byte length at the row's
		/// index, so mainproc reads dts[i] and lens[i] for files[i].
		/// </summary>
		private static ArrayList dts=new ArrayList();
		private static ArrayList lens=new ArrayList();
		/// <summary>
		/// idx is a row index whose status text becomes val, or a code: -1 refresh the main view,
		/// -2 finished, -3 show val as an error, -4 val is the progress value.
		/// </summary>
		public delegate void udstatustype(object idx,string val);
		/// <summary>
		/// fname "-1" closes the dialog, "" ends the listing, and any other name adds a file row.
		/// </summary>
		public delegate void udviewtype(string fname,string size,string dtime);
		private Thread proc=null;
		private bool local=false;		// true: Local Dir, false: Remote Dir
		private static string clcdir;	// For copylfile
		/// <summary>
		/// Remote base folder; for FTP, Load makes it start with '/'.
		/// </summary>
		private string crmdir;
		private bool pause=false;
		/// <summary>
		/// Index of the first entry not yet processed when a pause stopped mainproc.
		/// </summary>
		private int pausepos=0;
		private char savedaction=' ';	// the action a compare stands in for
		private bool compare=false;
		/// <summary>
		/// Set when a compare run ends, so the next proclist skips rows marked Same.
		/// </summary>
		private bool compared=false;
		/// <summary>
		/// Byte total of all listed files; mainproc scales totalsent against it to the 0–300
		/// progress range.
		/// </summary>
		public long total=0;
		public long totalsent=0;
		/// <summary>
		/// Row being processed; dolact and doact write its status.
		/// </summary>
		public int curidx=0;
		/// <summary>
		/// Last subfolder copylfile prepared, so preparelcdir runs once per run of files in the
		/// same folder; getflist resets it.
		/// </summary>
		private string cdir;
///////////////////////////// Event /////////////////////
		//Thread Event to Main Thread
		public event udstatustype statusevent;
		/// <summary>
		/// Both events are raised through gform.Invoke, so udstatus and additem run on the UI
		/// thread while the listing and work threads run elsewhere.
		/// </summary>
		public event udviewtype udviewevent;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		public System.Windows.Forms.Label lbldirect;
		public System.Windows.Forms.ListView groupview;
		public System.Windows.Forms.ColumnHeader name;
		private System.Windows.Forms.ColumnHeader size;
		public System.Windows.Forms.ColumnHeader date;
		private System.Windows.Forms.ColumnHeader status;
		private System.Windows.Forms.ImageList imagel;
		private System.Windows.Forms.ImageList images;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label lbltotal;
		public  System.Windows.Forms.ProgressBar TransferProgress;
		private System.Windows.Forms.Label btnpause;
		private System.Windows.Forms.Label btnclose;
		private System.Windows.Forms.Label btnok;
		private System.Windows.Forms.Label btnabort;
		public  System.Windows.Forms.Label btncompare;
		private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// groupform constructor
        /// </summary>
        /// <remarks>
        /// </remarks>
        /// <param name="bform">Best FTP Form</param>
		public groupform(BestFtp bform,char act)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			// The dialog registers itself in the static gform and with BestFtp.bftp before
			// anything can Invoke through it.
			gform=this;
			bftpform=bform;
			BestFtp.bftp.thisform=this;
			BestFtp.bftp.curidx=curidx;
			action=act;

			statusevent+=new udstatustype(udstatus);
			udviewevent+=new udviewtype(additem);

			BestFtp.bftp.lcname=bform.lcpath.Text;
			BestFtp.bftp.rmname=bform.rmpath.Text;

			// All buttons and the control box stay off until additem receives the "" end marker.
			btncompare.Enabled=btnabort.Enabled=btnclose.Enabled=btnok.Enabled=btnpause.Enabled
				=ControlBox=false;

			// The 0–300 range must match the scaling in mainproc and the clamp in udstatus.
			TransferProgress.Maximum=300;
			TransferProgress.Minimum=0;
			total=totalsent=0;
			TransferProgress.Step=10;
			// The main form's controls stay disabled until enable_controls runs on close.
			disable_controls();
		}

		private void groupform_Load(object sender, System.EventArgs e)
		{
			ListViewItem item;
			ListView view;
			System.Threading.Thread lister;
			string sn;
			long len;
			int i;
			string str;
			int pos;

			// Sets the title and whether the selection comes from the local view (local true) or
			// the remote view.
			switch (action)
			{
				// Upload to FTP
				case 'u':
					Text="Upload Files and Directories";
					local=true;		// Local to Remote
					break;

				// Download
				case 'd':
					Text="Download Files & Directories";
					local=false;	// Remote LCopy
					break;

				// Remote Delete
				case 'r':
					// Protocol 'L' means both sides are local folders, so "remote" paths are plain
					// directories.
					if (BestFtp.protocol == 'L') Text = "Delete From Files & Directories";
					else Text="Delete Remote Files & Directories";
					local=false;	// Remote Delete
					break;

				// Local Delete
				case 'l':
					Text="Delete Local Files & Directories";
					local=true;		// Local Delete
					break;

				// Compare
				case 'C':	// Compare
					Text="Compare Files & Directories";
					local=false;	// Remote LCopy
					break;

				case 'c':	// Compare
					Text="CompareFiles & Directories";
					local=true;		// Local Copy
					break;
			}
            // Clear the Record
			files.Clear();
			dirs.Clear();
			dts.Clear();
			lens.Clear();

			// For FTP, "./pub" becomes "/pub", "pub" becomes "/pub" and an empty path becomes "/".
			clcdir=bftpform.lcpath.Text;
			crmdir=bftpform.rmpath.Text;
			if (BestFtp.protocol != 'L')
			{
				if (crmdir.Length > 0)
				{
					if (crmdir[0] == '.') crmdir = crmdir.Substring(1);
					else
						crmdir = "/" + crmdir;
				}
				else
					crmdir = "/";
			}

			
			// Bypass the ".." items & for files & directory
			if (local) view=bftpform.lcview;
			else view=bftpform.rmview;
            // get the selected items from the view
			for (i=0;i<view.SelectedItems.Count;i++)
			{
                // current item
				item=view.SelectedItems[i];

				// The parent-folder row is never part of the group.
				if (item.Text == "..") continue;

                // attr1 : name
				sn=item.Text;

				// File
				if (item.ImageIndex != 0)
				{
					// Rows with a nonzero image index are taken as files and copied straight into
					// groupview; the size "1,234" loses its commas to give 1234 for the total.
					str=item.SubItems[1].Text;
					while ((pos=str.IndexOf(',')) >= 0) str=str.Remove(pos,1);
					len=System.Convert.ToInt64(str);
					total+=len;		// Total

					ListViewItem ls=groupview.Items.Add(sn);
					ls.SubItems.Add(item.SubItems[1].Text);
					ls.SubItems.Add(item.SubItems[2].Text);
					ls.SubItems.Add("");
				}
				else
				{
					// Directories are queued for getflist; the dts and lens entries added here are
					// cleared by getflist when any file row exists, and a non-numeric size falls
					// back to 0.
					files.Add(sn);
					dts.Add(System.DateTime.Parse(item.SubItems[2].Text));
					try
					{
						lens.Add(System.Convert.ToInt64(item.SubItems[1].Text));
					}
					catch
					{
						lens.Add((long)0);
					}
				}
			}

			// View
			lister=new System.Threading.Thread(new System.Threading.ThreadStart(getflist));
			// Listing runs off the UI thread; rows reach groupview only through Invoke.
			lister.Start();
		}

		// Get the file/directory list by "List"
		private void getflist()
		{
			string sn;
			int i;

			cdir="";
			for (i=0;i<files.Count;i++)
			{
				sn=files[i].ToString();
				// The top-level directory is recorded before getldir or getrdir adds its children,
				// keeping dirs parent-first.
				dirs.Add(sn);
				// The local walk is used for the local side and for protocol 'L'; otherwise the
				// server is listed.
				if (local || BestFtp.protocol == 'L') getldir(sn);
				else getrdir(sn);
			}

            // empty Group
			if (groupview.Items.Count == 0)
			{
				// With no file rows, a delete still removes the (empty) selected directories
				// before "-1" closes the dialog.
				if (action == 'l' || action == 'r') removedir();	// Delete Directory
				
				try
				{
					gform.Invoke(udviewevent,"-1","","");			// Close Dialog
				}
				catch
				{
				}
			}
            // Not empty Group
			else
			{
				// Clearing lets proclist rebuild dts and lens with one entry per row before ""
				// finishes the view.
				files.Clear();
				dts.Clear();
				lens.Clear();

				// Initialize the list view
				try
				{
					gform.Invoke(udviewevent,"","","");		// Start the Work
				}
				catch
				{
				}
			}
		}

		private void getldir(string bdir)
		{
			FileInfo fi;
			string newd,fdir,file;
			string[] dlist,flist;			// directory list,file list

			// Group Copy
			if ((action == 'r' || action == 'd') && BestFtp.protocol == 'L')
				fdir=crmdir+"\\"+bdir;
			else
			{
				// Deletes and downloads over 'L' list under crmdir; all others list under clcdir
				// and return quietly if the folder is missing.
				fdir=clcdir+"\\"+bdir;
				if (!Directory.Exists(fdir)) return;
			}
			if (action == 'u' && BestFtp.protocol != 'L')
			{
				// An FTP upload creates each remote directory before its files are listed, e.g.
				// "b\c" becomes "./b/c".
				BestFtp.bftp.MakeRemoteDir(BestFtp.bftp,"./"+bdir.Replace('\\','/'));
			}
			// Names are made relative to the base folder: bdir "b" and the entry "C:\a\b\c" give
			// "b\c".
			dlist=Directory.GetDirectories(fdir);
			for (int i = 0; i < dlist.Length; i++)
			{
				newd=dlist[i];
				file=bdir+"\\"+Path.GetFileName(newd);

				dirs.Add(file);	// Add to list
				// Depth-first recursion after adding, so a child directory is recorded after its
				// parent.
				getldir(file);
			}

			try
			{
				// Save
				flist=Directory.GetFiles(fdir);
				for (int i = 0; i < flist.Length; i++)
				{
					file=flist[i];
					fi=new FileInfo(file);
					total+=fi.Length;		// Total String
					// "0" is written out because the "###,###,###" format renders zero as an empty
					// string.
					if (fi.Length == 0)
						newd="0";
					else
						newd=String.Format("{0:###,###,###}",fi.Length);
					try
					{
						// The date is written as MM-dd-yyyy HH:mm, which proclist later reads back
						// with DateTime.Parse.
						gform.Invoke(udviewevent,bdir+"\\"+Path.GetFileName(file),newd,
							String.Format("{0:MM-dd-yyyy HH:mm}",fi.LastWriteTime));
					}
					catch
					{
					}
				}
			}
			catch (Exception ec)
			{
				// An error shows its message and stops listing the files of this folder only.
				MessageBox.Show(ec.Message);
			}
		}

		// _=_ ab . .. c 10404 1752 Jul  2 06:44
		private void getrdir(string bdir)
		{
			char[] sep={'\n'};
			string[] fields;

			// The server's listing text is split into lines on '\n'.
			string str=BestFtp.bftp.getrls(BestFtp.bftp,"LIST -aL "+bdir);
			string[] flist=str.Split(sep);
			// A download creates the matching local directory, relative to the process's current
			// directory, with '/' turned into '\'.
			if (!Directory.Exists(bdir) && action == 'd') Directory.CreateDirectory(bdir.Replace('/','\\'));
			for (int i = 0; i < flist.Length; i++)
			{
				string tmp=flist[i];
				// Lines of four characters or fewer are skipped as blank or trailing.
				if (tmp.Length <= 4) continue;

				// Fields used: [0] name, [1] size, [2] date text, [3] type, which contains "DIR"
				// for directories.
				fields=BestFtp.bftp.parse(tmp);

				// ., ..
				string entry=fields[0];
				// Skipping ".", ".." and names with separators keeps the recursion from listing
				// bdir or its parent again.
				if (entry == "" || entry == "." || entry == ".."
					|| entry.IndexOfAny(new char[] {'/','\\'}) >= 0) continue;

				// Server paths are joined with '/', e.g. "b/x.txt".
				string file=bdir+"/"+fields[0];

				// Copy File
				if (!fields[3].Contains("DIR"))
				{
					long len=System.Convert.ToInt64(fields[1]);
					if (len == 0) str="0";
					else
						str=String.Format("{0:###,###,###}",len);
					total+=len;		// Total
					try
					{
						gform.Invoke(udviewevent,file,str,fields[2]);
					}
					catch
					{
					}
				}
				else
				{
					// Directory
					dirs.Add(file);
					getrdir(file);
				}
			}
		}

		// Insert Properities to List
		private void additem(string name,string len,string date)
		{
			ListViewItem item;

			// Close
			if (name == "-1")
			{
				// "-1" is sent by getflist when there is nothing to process.
				gform.Close();
			}

			// End
			if (name == "")
			{
				// End of listing: show totals and enable OK and Close; Compare is offered only for
				// uploads and downloads.
				bftpform.addcolors(groupview);
				bftpform.lblload.Visible=false;
				// For example, 1234567 bytes in 3 rows shows "1,234,567 bytes 3 files".
				lbltotal.Text=String.Format("{0:###,###,####}",total)+" bytes "
					+groupview.Items.Count+" files";				// Total
				btnclose.Enabled=true;
				btnok.Enabled=true;
				if (action == 'u' || action == 'd')	// Compare
				{
					btncompare.Visible=true;
					btncompare.Enabled=true;
				}
				else
					btncompare.Visible=false;
				btnpause.Enabled=false;
				btnabort.Enabled=false;
				gform.WindowState=FormWindowState.Normal;
			}
			// Insert View
			else
			{
				item=groupview.Items.Add(name);
				// Image index 1 marks a file row.
				item.ImageIndex=1;					// File
                //  the attribute of the listviewitem
				item.SubItems.Add(len);
				item.SubItems.Add(date);
				item.SubItems.Add("");
			}
		}

		private void btnok_Click(object sender, System.EventArgs e)
		{
			compare=false;
			// After a pause the existing files list is kept so mainproc continues from pausepos.
			if (!pause) proclist();					//Result List
			proc=new System.Threading.Thread(new System.Threading.ThreadStart(mainproc));
			proc.Start();

			// Everything is disabled first, then only Pause and Abort come back while the thread
			// runs.
			btnabort.Enabled=btnpause.Enabled=
				btncompare.Enabled=btnclose.Enabled=btnok.Enabled=false;
			btnpause.Enabled=btnabort.Enabled=true;
		}

// Alocate to "files" The File & Directory List
		private void proclist()
		{
			BestFtp.bftp.lcname=bftpform.lcpath.Text;
			BestFtp.bftp.rmname=bftpform.rmpath.Text;

            // variable
			ListViewItem item;
			string len;
			int pos;
			int i,nselected=groupview.SelectedItems.Count;

            // do not need the filename list
			files.Clear();
			// ndts is read before the loop, so dts and lens are filled once, one per row, and
			// later calls reuse them.
			int ndts=dts.Count;
			for (i=0;i<groupview.Items.Count;i++)
			{
                // get each item of the list
				item=groupview.Items[i];

				// Every row's date and length, selected or not, so dts[i] and lens[i] match row i
				if (ndts <= 0)
				{
					dts.Add(System.DateTime.Parse(item.SubItems[2].Text));
				
					// Commas are stripped so "1,234" converts to 1234.
					len=item.SubItems[1].Text;
					while ((pos=len.IndexOf(',')) > 0) len=len.Remove(pos,1);
					lens.Add(System.Convert.ToInt64(len));
				}

                // if no item before or in the select list
				if (nselected == 0 || item.Selected)
				{
					// Compared List
					if (compared && (item.SubItems[3].Text == null
						|| (item.SubItems[3].Text.Length > 0 && item.SubItems[3].Text[0] == 'S')))
					{
						// With no selection every row is queued, otherwise only selected rows;
						// after a compare, rows whose status starts with 'S', as "Same", are
						// queued as "" so OK transfers only rows not found equal.
						files.Add("");
					}
					else
					{
						// Selected And Not Compared
						files.Add(item.Text);
					}
				}
				else
					files.Add("");
			}

			// completed list
			lbltotal.Text=String.Format("{0:##,###,###}",total)+" bytes";
		}

		// Set the status string to "groupform" form
		public void udstatus(object idx,string val)
		{
			int cv;

			// Set Status
			if ((int)idx >= 0)
			{
				// Column 3 of the row is the status column.
				gform.groupview.Items[(int)idx].SubItems[3].Text=val;
				gform.groupview.EnsureVisible((int)idx);
			}
			// Error 
			else if ((int)idx == -3)
			{
				MessageBox.Show(val);
			}
			// Completed
			else if ((int)idx == -2)
			{
				// Finished: full bar; after a compare OK is enabled, after a transfer Compare is.
				TransferProgress.Value=300;
				if (compare)
				{
					compare=false;
					btnok.Enabled=true;
				}
				else
					btncompare.Enabled=true;
				btnclose.Enabled=true;
				btnpause.Enabled=btnabort.Enabled=false;
			}
			// Processbar Value
			else if ((int)idx == -4)
			{
				// Values above the 300 maximum are clamped, since ProgressBar rejects them.
				cv=System.Convert.ToInt16(val);
				if (cv > 300) cv=300;
				TransferProgress.Value=cv;
			}
			else
			{
				// Code -1 refreshes the side the action changed: remote for upload and remote
				// delete, local otherwise.
				if (action == 'u' || action == 'r') bftpform.refresh_rmdir();
				else
					bftpform.refresh_lcdir();
			}
		}

		private void mainproc()
		{
			double elapse;
			string fname;
			int i;

			// Start
			if (pause)
			{
				// Resume at the entry where the pause stopped.
				i=pausepos;
				pause=false;
			}
			// Compare
			else
			{
				// Compare temporarily switches action to 'c' and saves the real action in
				// savedaction. It is restored after the loop only if not paused, so a paused
				// compare resumes still as 'c' and is restored when the resumed run ends.
				savedaction=' ';
				totalsent=0;
				if (compare && (action == 'u' || action == 'd'))
				{
					savedaction=action;
					action='c';
				}
				i=0;
			}

			while (i < files.Count)
			{
				if (pause)
				{
					pausepos=i;
					break;
				}
                
				// Empty entries are unselected or already-Same rows.
				fname=files[i].ToString();
				if (fname == "") {
					i++;
					continue;
				}
				// Both copies of the row index are set before the item is handled.
				gform.curidx=i;
				BestFtp.bftp.curidx=i;
				if (BestFtp.protocol == 'L') dolact(fname,(System.DateTime)dts[i]);
				else doact(fname,(System.DateTime)dts[i]);

				// With total 2000 and 500 bytes done, elapse is 500/2000*300 = 75; a totalsent of
				// 0 gives 300. Bytes are counted whether or not the item succeeded.
				totalsent+=(long)lens[i];
				if (totalsent == 0)
					elapse=300;
				else
					elapse=(double)totalsent/(double)total*300;

				// StatusBar
				try
				{
					// Invoke fails once the form is gone; the error is ignored.
					gform.Invoke(statusevent,-4,((int)elapse).ToString());
				}
				catch
				{
				}
				i++;
			}

			// Back from Compare
			if (savedaction != ' ' && !pause)
			{
				// Restored before removedir because udstatus picks the view to refresh by action.
				action=savedaction;
				compared=true;
			}
			// Delete Finished
			if (!pause) removedir();
		}

		// Delete Directory
		private void removedir()
		{
			string ndir;
			int i;
			string ldir;

			// Only delete actions remove directories; other actions just send refresh and done.
			if (action == 'r' || action == 'l')
			{
				if (dirs != null)
				{
					// Walking backwards deletes children before parents; Directory.Delete without
					// recursion fails on a non-empty folder, which is reported through -3.
					for (i=dirs.Count-1;i>=0;i--)
					{
						ndir=dirs[i].ToString();

						if (action == 'r' && BestFtp.protocol != 'L')
						{
							try
							{
								if (!BestFtp.bftp.rmrdir(BestFtp.bftp, ndir))
								{
									gform.Invoke(statusevent, -3, ndir + " cannot be deleted !");
								}
							}
							catch
							{
							}
						}
						else
						{
							if (action == 'l') ldir=clcdir+"\\"+ndir;
							else
								ldir=crmdir+"\\"+ndir;
							
							try
							{
								Directory.Delete(ldir);
							}
							catch
							{
								gform.Invoke(statusevent, -3, ldir + " cannot be deleted !");
							}
						}
					}
				}
			}

			try
			{
				// Refresh first, then mark the run finished.
				gform.Invoke(statusevent, -1, "");		// Refresh the directory view
				gform.Invoke(statusevent, -2, "");		// status bar value 100
			}
			catch
			{
			}
		}

		private void dolact(string fname,DateTime dt)
		{
			bool ok=true;

			try
			{
				switch (action)
				{
					// Compare
					case 'c':
						try
						{
							// A compare writes Different or Same and returns without Completed or
							// Failed.
							if (!bftpform.comparefile(crmdir+"\\"+fname,clcdir+"\\"+fname))
							{
								gform.Invoke(statusevent,curidx,"Different");
							}
							else
							{
								gform.Invoke(statusevent,curidx,"Same");
							}
						}
						catch
						{
						}
					
						return;

					// Download
					case 'd':
						// Download copies crmdir to clcdir; upload copies the other way.
						ok=copylfile(crmdir,clcdir,fname,dt);
						break;

					// Upload
					case 'u':
						ok=copylfile(clcdir,crmdir,fname,dt);
						break;

					// Remote Delete File
					case 'r':
						File.Delete(crmdir+"\\"+fname);
						break;

					// Local Delete File
					case 'l':
						File.Delete(clcdir+"\\"+fname);
						break;
				}
			}
			catch
			{
				// Any exception from the action marks the row Failed.
				ok=false;
			}

			// Write Result
			try
			{
				if (ok)
				{
					gform.Invoke(statusevent,curidx,"Completed");
				}
				else
				{
					gform.Invoke(statusevent,curidx,"Failed");
				}
			}
			catch
			{
			}
		}

		// Local to Local
		// Same Drive / Another Drive
		private bool copylfile(string fdir,string tdir,string fname,DateTime dt)
		{
			try
			{
				// Remove to ExistsFile
				string toname=tdir+"\\"+fname;
				// File.Copy without overwrite throws if the target exists, so the old file is
				// removed first.
				if (File.Exists(toname)) File.Delete(toname);
				int ia=fname.LastIndexOf("\\");
				if (ia >= 0)
				{
					string fn=fname.Substring(0,ia);
					// For "b\c\x.txt" the folder is "b\c"; preparelcdir runs only when it differs
					// from the previous file's folder.
					if (fn != cdir)
					{
						cdir=fn;
						BestFtp.fgti.preparelcdir(tdir,fn);
					}
				}
				File.Copy(fdir+"\\"+fname,toname);
				// The copy gets the date from the list, not the copy time.
				File.SetLastWriteTime(toname,dt);
				return true;
			}
			catch
			{
				return false;
			}
		}

		private void doact(string fname,DateTime dt)
		{
			string tmpn;

			switch (action)
			{
				// Compare
				case 'c':
				case 'C':
					// The temporary copy is named after the last path segment. Server names are
					// joined with '/', local ones with '\'.
					tmpn=BestFtp.tempdir+ "\\" + fname.Substring(fname.LastIndexOfAny(new char[] {'/','\\'}) + 1);
					try
					{
						// The server file is downloaded to the temp name, compared with the local
						// file, and the temp copy deleted.
						if (!BestFtp.bftp.download(BestFtp.bftp,fname.Replace('\\','/'),tmpn,dt))
						{
							gform.Invoke(statusevent, curidx, "Not Available");
						}
						else
						{
							if (!bftpform.comparefile(tmpn, clcdir + "\\" + fname))
							{
								gform.Invoke(statusevent, curidx, "Different");
							}
							else
							{
								gform.Invoke(statusevent, curidx, "Same");
							}
						}
						File.Delete(tmpn);
					}
					catch
					{
					}
					break;

				// Download
				case 'd':
					// Downloads and uploads write no status here.
					BestFtp.bftp.download(BestFtp.bftp,fname.Replace('\\','/'),dt);
					break;

				// Upload
				case 'u':
					BestFtp.bftp.upload(BestFtp.bftp,fname.Replace('\\','/'),dt);
					break;

				// Remote Delete File
				case 'r':
					try
					{
						// A false result from delrmfile marks the row Failed.
						if (!BestFtp.bftp.delrmfile(BestFtp.bftp,crmdir+"/"+fname))
						{
							gform.Invoke(statusevent, curidx, "Failed");
						}
						else
						{
							gform.Invoke(statusevent, curidx, "Completed");
						}
					}
					catch
					{
					}
					break;

				// Local Delete File
				case 'l':
					try
					{
						File.Delete(clcdir+"\\"+fname);
						gform.Invoke(statusevent, curidx, "Completed");
					}
					catch
					{
						gform.Invoke(statusevent, curidx, "Failed");
					}
					break;
			}
		}

		// Cancel
		private void btncancel_Click(object sender, System.EventArgs e)
		{
			groupview.SelectedItems.Clear();
		}

		// Close
		private void btnclose_Click(object sender, System.EventArgs e)
		{
			enable_controls();
			dirs.Clear();
			files.Clear();
			dts.Clear();
			groupview.Items.Clear();

			// curidx -3 and restoring thisform hand BestFtp.bftp back to the main form.
			BestFtp.bftp.curidx=-3;			// For End Connect
			BestFtp.bftp.thisform=bftpform;
			this.Close();
		}

		// Select And Deselect
		private void groupview_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			ListViewItem item;
			bool allselect=true;
			int ch=e.KeyChar;

			// Toggle
			if (ch == 0x01)
			{
				// Ctrl+A types character 1; it deselects all rows if any are selected, otherwise
				// selects all.
				if (groupview.SelectedItems.Count > 0) allselect=false;
				for (int i = 0; i < groupview.Items.Count; i++)
				{
					item=groupview.Items[i];
					if (item.Text == "." || item.Text == "..") continue;
					item.Selected=allselect;
				}
			}
		}

		private void btnpause_Click(object sender, System.EventArgs e)
		{
			// mainproc checks the flag at the top of its loop, so the current item finishes before
			// stopping.
			pause=true;

			btnclose.Enabled=true;
			// A paused compare still has action 'c', so it resumes through Compare; other runs
			// resume through OK.
			if (action == 'c')
			{
				btncompare.Enabled=true;
				btnok.Enabled=false;
			}
			else
			{
				btncompare.Enabled=false;
				btnok.Enabled=true;
			}
			btnpause.Enabled=false;
			btnabort.Enabled=true;
		}

		private void groupform_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
		{
			// The main form's controls are restored however the dialog closes.
			enable_controls();
		}

		// Active Controls
		private void enable_controls()
		{
			bftpform.btndisconn.Enabled=bftpform.ftpconn.Enabled=bftpform.lcview.Enabled=
				bftpform.rmview.Enabled=bftpform.btndown.Enabled=bftpform.btnup.Enabled=true;
			// Clearing BestFtp.gform detaches this dialog from the main form.
			BestFtp.gform=null;
			bftpform.lcview.SelectedItems.Clear();
			bftpform.rmview.SelectedItems.Clear();
		}

		// Disable
		private void disable_controls()
		{
			bftpform.btndisconn.Enabled=bftpform.ftpconn.Enabled=bftpform.lcview.Enabled=
				bftpform.rmview.Enabled=bftpform.btndown.Enabled=bftpform.btnup.Enabled=false;
		}

		private void btnabort_Click(object sender, System.EventArgs e)
		{
            // Aborting stops mainproc mid-item; removedir and the -2 completion are not run.
            proc.Abort();
			btnclose.Enabled=true;

			btncompare.Enabled=btnok.Enabled=false;
			btnpause.Enabled=btnabort.Enabled=false;
		}

		// Compare
		private void btncompare_Click(object sender, System.EventArgs e)
		{
			compare=true;					// Compare
			compared=false;
			// After a pause the list is kept and mainproc resumes from pausepos.
			if (!pause) proclist();			// Result List

			btncompare.Enabled=btnclose.Enabled=btnok.Enabled=false;
			btnpause.Enabled=btnabort.Enabled=true;
			proc=new System.Threading.Thread(new System.Threading.ThreadStart(mainproc));
			proc.Start();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(groupform));
			this.lbldirect = new System.Windows.Forms.Label();
			this.groupview = new System.Windows.Forms.ListView();
			this.name = new System.Windows.Forms.ColumnHeader();
			this.size = new System.Windows.Forms.ColumnHeader();
			this.date = new System.Windows.Forms.ColumnHeader();
			this.status = new System.Windows.Forms.ColumnHeader();
			this.imagel = new System.Windows.Forms.ImageList(this.components);
			this.images = new System.Windows.Forms.ImageList(this.components);
			this.label1 = new System.Windows.Forms.Label();
			this.lbltotal = new System.Windows.Forms.Label();
			this.btnok = new System.Windows.Forms.Label();
			this.btnclose = new System.Windows.Forms.Label();
			this.btnpause = new System.Windows.Forms.Label();
			this.btnabort = new System.Windows.Forms.Label();
			this.TransferProgress = new System.Windows.Forms.ProgressBar();
			this.btncompare = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// lbldirect
			// 
			this.lbldirect.AutoSize = true;
			this.lbldirect.Location = new System.Drawing.Point(-38, -1);
			this.lbldirect.Name = "lbldirect";
			this.lbldirect.Size = new System.Drawing.Size(30, 12);
			this.lbldirect.TabIndex = 21;
			this.lbldirect.Text = "From";
			// 
			// groupview
			// 
			this.groupview.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.name,
            this.size,
            this.date,
            this.status});
			this.groupview.FullRowSelect = true;
			this.groupview.LargeImageList = this.imagel;
			this.groupview.Location = new System.Drawing.Point(3, 1);
			this.groupview.Name = "groupview";
			this.groupview.Size = new System.Drawing.Size(688, 285);
			this.groupview.SmallImageList = this.images;
			this.groupview.Sorting = System.Windows.Forms.SortOrder.Ascending;
			this.groupview.TabIndex = 18;
			this.groupview.UseCompatibleStateImageBehavior = false;
			this.groupview.View = System.Windows.Forms.View.Details;
			this.groupview.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.groupview_KeyPress);
			// 
			// name
			// 
			this.name.Text = "File Name";
			this.name.Width = 305;
			// 
			// size
			// 
			this.size.Text = "File Size";
			this.size.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.size.Width = 112;
			// 
			// date
			// 
			this.date.Text = "Modify Date";
			this.date.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			this.date.Width = 120;
			// 
			// status
			// 
			this.status.Text = "Status";
			this.status.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			this.status.Width = 150;
			// 
			// imagel
			// 
			this.imagel.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
			this.imagel.ImageSize = new System.Drawing.Size(16, 16);
			this.imagel.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// images
			// 
			this.images.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
			this.images.ImageSize = new System.Drawing.Size(16, 16);
			this.images.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.label1.Location = new System.Drawing.Point(12, 329);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(40, 13);
			this.label1.TabIndex = 23;
			this.label1.Text = "Total:";
			// 
			// lbltotal
			// 
			this.lbltotal.AutoSize = true;
			this.lbltotal.Location = new System.Drawing.Point(58, 329);
			this.lbltotal.Name = "lbltotal";
			this.lbltotal.Size = new System.Drawing.Size(38, 12);
			this.lbltotal.TabIndex = 24;
			this.lbltotal.Text = "0 bytes";
			// 
			// btnok
			// 
			this.btnok.Image = global::SyncMaster.Properties.Resources.btnok;
			this.btnok.Location = new System.Drawing.Point(241, 301);
			this.btnok.Name = "btnok";
			this.btnok.Size = new System.Drawing.Size(83, 39);
			this.btnok.TabIndex = 28;
			this.btnok.Click += new System.EventHandler(this.btnok_Click);
			// 
			// btnclose
			// 
			this.btnclose.Image = global::SyncMaster.Properties.Resources.btnclose;
			this.btnclose.Location = new System.Drawing.Point(408, 302);
			this.btnclose.Name = "btnclose";
			this.btnclose.Size = new System.Drawing.Size(83, 39);
			this.btnclose.TabIndex = 27;
			this.btnclose.Click += new System.EventHandler(this.btnclose_Click);
			// 
			// btnpause
			// 
			this.btnpause.Image = global::SyncMaster.Properties.Resources.btnpause;
			this.btnpause.Location = new System.Drawing.Point(484, 302);
			this.btnpause.Name = "btnpause";
			this.btnpause.Size = new System.Drawing.Size(83, 39);
			this.btnpause.TabIndex = 26;
			this.btnpause.Click += new System.EventHandler(this.btnpause_Click);
			// 
			// btnabort
			// 
			this.btnabort.Image = global::SyncMaster.Properties.Resources.btnabort;
			this.btnabort.Location = new System.Drawing.Point(562, 302);
			this.btnabort.Name = "btnabort";
			this.btnabort.Size = new System.Drawing.Size(83, 39);
			this.btnabort.TabIndex = 29;
			this.btnabort.Click += new System.EventHandler(this.btnabort_Click);
			// 
			// TransferProgress
			// 
			this.TransferProgress.Location = new System.Drawing.Point(15, 302);
			this.TransferProgress.Name = "TransferProgress";
			this.TransferProgress.Size = new System.Drawing.Size(196, 13);
			this.TransferProgress.Style = System.Windows.Forms.ProgressBarStyle.Continuous;
			this.TransferProgress.TabIndex = 30;
			// 
			// btncompare
			// 
			this.btncompare.Image = global::SyncMaster.Properties.Resources.btncompare;
			this.btncompare.Location = new System.Drawing.Point(325, 298);
			this.btncompare.Name = "btncompare";
			this.btncompare.Size = new System.Drawing.Size(80, 46);
			this.btncompare.TabIndex = 39;
			this.btncompare.Click += new System.EventHandler(this.btncompare_Click);
			// 
			// groupform
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.SystemColors.ControlLightLight;
			this.ClientSize = new System.Drawing.Size(692, 357);
			this.Controls.Add(this.btncompare);
			this.Controls.Add(this.TransferProgress);
			this.Controls.Add(this.btnabort);
			this.Controls.Add(this.btnok);
			this.Controls.Add(this.btnclose);
			this.Controls.Add(this.btnpause);
			this.Controls.Add(this.lbltotal);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.lbldirect);
			this.Controls.Add(this.groupview);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.Name = "groupform";
			this.Text = "Upload Files";
			this.Load += new System.EventHandler(this.groupform_Load);
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.groupform_FormClosing);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
	}
}
