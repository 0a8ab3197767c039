/*
 * Shows the shared activity log in a paged list view and lets the user filter it by level, search
 * and highlight matches, clear entries, and switch between the current log and other files in the
 * log folder, which can also be deleted. Most state lives in the shared log object: the page
 * index, lines per page, page pointers, the open streams and a file-lock flag that this form sets
 * and clears. The navigation controls and the search move between pages by setting curpage.Text,
 * whose TextChanged handler stores the page index and reloads the view. Search progress is kept
 * here in snum, cnum, founds and prefound. Closing hands the stream back to the current log and
 * empties log.ts.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace SyncMaster
{
	public class logform : System.Windows.Forms.Form
	{
    private System.Windows.Forms.Label label2;
    private System.Windows.Forms.Label label3;
    private System.Windows.Forms.Label btnclose;
    private System.Windows.Forms.Label label5;
    private System.Windows.Forms.Label label6;
    private System.Windows.Forms.Label vfor;
    private System.Windows.Forms.Label vback;
    private System.Windows.Forms.Label vend;
    private System.Windows.Forms.Label label7;
    private System.Windows.Forms.Label label8;
    private System.Windows.Forms.Label label9;
    private System.Windows.Forms.TextBox spattern;
    private System.Windows.Forms.ImageList ilevels;
    public System.Windows.Forms.TextBox setcurpage;
    private System.Windows.Forms.Label vfirst;
    public System.Windows.Forms.Label lblcurpage;
    private System.Windows.Forms.Button btnsearch;
    private System.Windows.Forms.Label label4;
    private System.Windows.Forms.ComboBox clearlevel;
    private System.Windows.Forms.Button setpage;
    public System.Windows.Forms.Label curpage;
    private System.Windows.Forms.ColumnHeader columnHeader1;
    private System.Windows.Forms.ColumnHeader columnHeader3;
    private System.Windows.Forms.ColumnHeader columnHeader4;
    public System.Windows.Forms.ListView logview;
    public System.Windows.Forms.TextBox saveday;
    public System.Windows.Forms.ComboBox vlevel;
    public System.Windows.Forms.ComboBox clevel;
    public System.Windows.Forms.ComboBox loglpp;
    private System.Windows.Forms.Label label10;
    private System.Windows.Forms.ComboBox logsrc;
    private System.Windows.Forms.Label btndelete;
    public static string version;
    private BestFtp bform;
    public int logpos;
    /// <summary>
    /// Path of log.ts in the program folder, set in the constructor and emptied by closelform.
    /// </summary>
    private string tsfile;
    /// <summary>
    /// Line where the search now stands; -1 together with snum means no search is in progress.
    /// </summary>
    private int cnum;
    /// <summary>
    /// Line where the current search began; a later hit on this line is reported as a wrap.
    /// </summary>
    private int snum;
    /// <summary>
    /// Upper-cased search text, or a level digit '1' to '4' for a one-letter search.
    /// </summary>
    private string pat;

    private System.ComponentModel.IContainer components = null;
    protected override void Dispose(bool disposing)
    {
    	  if (disposing && components != null) {
    	  	 components.Dispose();
    	  }
    	  base.Dispose(disposing);
    }
  	
    /// <summary>
    /// Handlers wired here also fire when code sets Text or SelectedIndex, which the constructor
    /// relies on and sometimes guards against. ScanForMatches compares each row's ImageIndex with
    /// the level digit, so reordering the ilevels images changes what a level search finds.
    /// </summary>
    private void InitializeComponent() {
    	  components = new System.ComponentModel.Container();
    	  System.ComponentModel.ComponentResourceManager c = new System.ComponentModel.ComponentResourceManager(typeof(logform));
    	   ilevels = new System.Windows.Forms.ImageList(components);
    	   label2 = new System.Windows.Forms.Label();
    	   label3 = new System.Windows.Forms.Label();
    	   saveday = new System.Windows.Forms.TextBox();
    	   vlevel = new System.Windows.Forms.ComboBox();
    	   label5 = new System.Windows.Forms.Label();
    	   label6 = new System.Windows.Forms.Label();
    	   clevel = new System.Windows.Forms.ComboBox();
    	   setcurpage = new System.Windows.Forms.TextBox();
    	   label7 = new System.Windows.Forms.Label();
    	   label8 = new System.Windows.Forms.Label();
    	   label9 = new System.Windows.Forms.Label();
    	   spattern = new System.Windows.Forms.TextBox();
    	   lblcurpage = new System.Windows.Forms.Label();
    	   loglpp = new System.Windows.Forms.ComboBox();
    	   btnsearch = new System.Windows.Forms.Button();
    	   label4 = new System.Windows.Forms.Label();
    	   clearlevel = new System.Windows.Forms.ComboBox();
    	   setpage = new System.Windows.Forms.Button();
    	   curpage = new System.Windows.Forms.Label();
    	   columnHeader1 = new System.Windows.Forms.ColumnHeader();
    	   columnHeader3 = new System.Windows.Forms.ColumnHeader();
    	   columnHeader4 = new System.Windows.Forms.ColumnHeader();
    	   logview = new System.Windows.Forms.ListView();
    	   vfirst = new System.Windows.Forms.Label();
    	   vend = new System.Windows.Forms.Label();
    	   vback = new System.Windows.Forms.Label();
    	   vfor = new System.Windows.Forms.Label();
    	   btnclose = new System.Windows.Forms.Label();
    	   label10 = new System.Windows.Forms.Label();
    	   logsrc = new System.Windows.Forms.ComboBox();
    	   btndelete = new System.Windows.Forms.Label();
    	   this.SuspendLayout();
    	   // 
    	   // ilevels
    	   // 
    	   ilevels.ImageStream = ((System.Windows.Forms.ImageListStreamer)(c.GetObject("ilevels.ImageStream")));
    	   ilevels.TransparentColor = System.Drawing.Color.Transparent;
    	   ilevels.Images.SetKeyName(0, "add_16.png");
    	   ilevels.Images.SetKeyName(1, "error.PNG");
    	   ilevels.Images.SetKeyName(2, "warning.PNG");
    	   ilevels.Images.SetKeyName(3, "info.PNG");
    	   ilevels.Images.SetKeyName(4, "add_16.png");
    	   // 
    	   // label2
    	   // 
    	   label2.AutoSize = true;
    	   label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
    	   label2.Location = new System.Drawing.Point(271, 363);
    	   label2.Name = "label2";
    	   label2.Size = new System.Drawing.Size(36, 13);
    	   label2.TabIndex = 8;
    	   label2.Text = "Keep";
    	   // 
    	   // label3
    	   // 
    	   label3.AutoSize = true;
    	   label3.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
    	   label3.Location = new System.Drawing.Point(346, 363);
    	   label3.Name = "label3";
    	   label3.Size = new System.Drawing.Size(86, 13);
    	   label3.TabIndex = 10;
    	   label3.Text = "days message";
    	   // 
    	   // saveday
    	   // 
    	   saveday.Location = new System.Drawing.Point(310, 360);
    	   saveday.Name = "saveday";
    	   saveday.Size = new System.Drawing.Size(30, 22);
    	   saveday.TabIndex = 11;
    	   saveday.Text = "3";
    	   // 
    	   // vlevel
    	   // 
    	   vlevel.FormattingEnabled = true;
    	   vlevel.Items.AddRange(new object[] {
			"All",
			"Error",
			"Warning",
			"Infomation"});
    	   vlevel.Location = new System.Drawing.Point(104, 325);
    	   vlevel.Name = "vlevel";
    	   vlevel.Size = new System.Drawing.Size(121, 20);
    	   vlevel.TabIndex = 17;
    	   vlevel.Text = "All";
    	   vlevel.SelectedIndexChanged += new System.EventHandler(vlevel_SelectedIndexChanged);
    	   // 
    	   // label5
    	   // 
    	   label5.AutoSize = true;
    	   label5.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
    	   label5.Location = new System.Drawing.Point(24, 328);
    	   label5.Name = "label5";
    	   label5.Size = new System.Drawing.Size(73, 13);
    	   label5.TabIndex = 18;
    	   label5.Text = "View Level:";
    	   // 
    	   // label6
    	   // 
    	   label6.AutoSize = true;
    	   label6.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
    	   label6.Location = new System.Drawing.Point(13, 295);
    	   label6.Name = "label6";
    	   label6.Size = new System.Drawing.Size(85, 13);
    	   label6.TabIndex = 20;
    	   label6.Text = "Collect Level:";
    	   // 
    	   // clevel
    	   // 
    	   clevel.FormattingEnabled = true;
    	   clevel.Items.AddRange(new object[] {
			"All",
			"Error",
			"Warning",
			"Infomation"});
    	   clevel.Location = new System.Drawing.Point(104, 293);
    	   clevel.Name = "clevel";
    	   clevel.Size = new System.Drawing.Size(121, 20);
    	   clevel.TabIndex = 19;
    	   clevel.Text = "Information";
    	   clevel.SelectedIndexChanged += new System.EventHandler(clevel_SelectedIndexChanged);
    	   // 
    	   // setcurpage
    	   // 
    	   setcurpage.Location = new System.Drawing.Point(526, 293);
    	   setcurpage.Name = "setcurpage";
    	   setcurpage.Size = new System.Drawing.Size(33, 22);
    	   setcurpage.TabIndex = 24;
    	   // 
    	   // label7
    	   // 
    	   label7.AutoSize = true;
    	   label7.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
    	   label7.Location = new System.Drawing.Point(434, 295);
    	   label7.Name = "label7";
    	   label7.Size = new System.Drawing.Size(55, 13);
    	   label7.TabIndex = 25;
    	   label7.Text = "Page of ";
    	   // 
    	   // label8
    	   // 
    	   label8.AutoSize = true;
    	   label8.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
    	   label8.Location = new System.Drawing.Point(505, 363);
    	   label8.Name = "label8";
    	   label8.Size = new System.Drawing.Size(92, 13);
    	   label8.TabIndex = 27;
    	   label8.Text = "Lines per Page";
    	   // 
    	   // label9
    	   // 
    	   label9.AutoSize = true;
    	   label9.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
    	   label9.Location = new System.Drawing.Point(271, 328);
    	   label9.Name = "label9";
    	   label9.Size = new System.Drawing.Size(47, 13);
    	   label9.TabIndex = 28;
    	   label9.Text = "Search";
    	   // 
    	   // spattern
    	   // 
    	   spattern.Location = new System.Drawing.Point(325, 325);
    	   spattern.Name = "spattern";
    	   spattern.Size = new System.Drawing.Size(132, 22);
    	   spattern.TabIndex = 29;
    	   spattern.KeyPress += new System.Windows.Forms.KeyPressEventHandler(spattern_KeyPress);
    	   // 
    	   // lblcurpage
    	   // 
    	   lblcurpage.AutoSize = true;
    	   lblcurpage.Location = new System.Drawing.Point(492, 295);
    	   lblcurpage.Name = "lblcurpage";
    	   lblcurpage.Size = new System.Drawing.Size(11, 12);
    	   lblcurpage.TabIndex = 31;
    	   lblcurpage.Text = "1";
    	   // 
    	   // loglpp
    	   // 
    	   loglpp.FormattingEnabled = true;
    	   loglpp.Items.AddRange(new object[] {
			"100",
			"200",
			"300",
			"400",
			"500",
			"1000"});
    	   loglpp.Location = new System.Drawing.Point(447, 359);
    	   loglpp.Name = "loglpp";
    	   loglpp.Size = new System.Drawing.Size(52, 20);
    	   loglpp.TabIndex = 32;
    	   loglpp.SelectedIndexChanged += new System.EventHandler(loglpp_SelectedIndexChanged);
    	   loglpp.TextChanged += new System.EventHandler(loglpp_TextChanged);
    	   // 
    	   // btnsearch
    	   // 
    	   btnsearch.Location = new System.Drawing.Point(470, 323);
    	   btnsearch.Name = "btnsearch";
    	   btnsearch.Size = new System.Drawing.Size(32, 21);
    	   btnsearch.TabIndex = 33;
    	   btnsearch.Text = "Go";
    	   btnsearch.UseVisualStyleBackColor = true;
    	   btnsearch.Click += new System.EventHandler(btnsearch_Click);
    	   // 
    	   // label4
    	   // 
    	   label4.AutoSize = true;
    	   label4.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
    	   label4.Location = new System.Drawing.Point(32, 359);
    	   label4.Name = "label4";
    	   label4.Size = new System.Drawing.Size(65, 13);
    	   label4.TabIndex = 35;
    	   label4.Text = "Clear Log:";
    	   // 
    	   // clearlevel
    	   // 
    	   clearlevel.FormattingEnabled = true;
    	   clearlevel.Items.AddRange(new object[] {
			"All",
			"Error",
			"Warning",
			"Infomation",
			"Detailed"});
    	   clearlevel.Location = new System.Drawing.Point(104, 359);
    	   clearlevel.Name = "clearlevel";
    	   clearlevel.Size = new System.Drawing.Size(121, 20);
    	   clearlevel.TabIndex = 34;
    	   clearlevel.SelectedIndexChanged += new System.EventHandler(clearlevel_SelectedIndexChanged);
    	   // 
    	   // setpage
    	   // 
    	   setpage.Location = new System.Drawing.Point(565, 293);
    	   setpage.Name = "setpage";
    	   setpage.Size = new System.Drawing.Size(32, 21);
    	   setpage.TabIndex = 36;
    	   setpage.Text = "Go";
    	   setpage.UseVisualStyleBackColor = true;
    	   setpage.Click += new System.EventHandler(setpage_Click);
    	   // 
    	   // curpage
    	   // 
    	   curpage.AutoSize = true;
    	   curpage.Location = new System.Drawing.Point(407, 295);
    	   curpage.Name = "curpage";
    	   curpage.Size = new System.Drawing.Size(11, 12);
    	   curpage.TabIndex = 37;
    	   curpage.Text = "1";
    	   curpage.TextChanged += new System.EventHandler(curpage_TextChanged);
    	   // 
    	   // columnHeader1
    	   // 
    	   columnHeader1.Text = "Level";
    	   columnHeader1.Width = 30;
    	   // 
    	   // columnHeader3
    	   // 
    	   columnHeader3.Text = "date";
    	   columnHeader3.Width = 90;
    	   // 
    	   // columnHeader4
    	   // 
    	   columnHeader4.Text = "log";
    	   columnHeader4.Width = 1000;
    	   // 
    	   // logview
    	   // 
    	   logview.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
			this.columnHeader1,
			this.columnHeader3,
			this.columnHeader4});
    	   logview.FullRowSelect = true;
    	   logview.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
    	   logview.Location = new System.Drawing.Point(0, -4);
    	   logview.Name = "logview";
    	   logview.Size = new System.Drawing.Size(623, 281);
    	   logview.SmallImageList = this.ilevels;
    	   logview.TabIndex = 0;
    	   logview.UseCompatibleStateImageBehavior = false;
    	   logview.View = System.Windows.Forms.View.Details;
    	   logview.SelectedIndexChanged += new System.EventHandler(logview_SelectedIndexChanged);
    	   // 
    	   // vfirst
    	   // 
    	   vfirst.Image = SyncMaster.Properties.Resources.FirstPage;
    	   vfirst.Location = new System.Drawing.Point(267, 291);
    	   vfirst.Name = "vfirst";
    	   vfirst.Size = new System.Drawing.Size(34, 21);
    	   vfirst.TabIndex = 30;
    	   vfirst.Click += new System.EventHandler(vfirst_Click);
    	   // 
    	   // vend
    	   // 
    	   vend.Image = SyncMaster.Properties.Resources.Lastpage;
    	   vend.Location = new System.Drawing.Point(367, 291);
    	   vend.Name = "vend";
    	   vend.Size = new System.Drawing.Size(34, 21);
    	   vend.TabIndex = 23;
    	   vend.Click += new System.EventHandler(vend_Click);
    	   // 
    	   // vback
    	   // 
    	   vback.Image = SyncMaster.Properties.Resources.Backward;
    	   vback.Location = new System.Drawing.Point(307, 291);
    	   vback.Name = "vback";
    	   vback.Size = new System.Drawing.Size(23, 21);
    	   vback.TabIndex = 22;
    	   vback.Click += new System.EventHandler(vback_Click);
    	   // 
    	   // vfor
    	   // 
    	   vfor.Image = SyncMaster.Properties.Resources.Forward;
    	   vfor.Location = new System.Drawing.Point(336, 291);
    	   vfor.Name = "vfor";
    	   vfor.Size = new System.Drawing.Size(34, 21);
    	   vfor.TabIndex = 21;
    	   vfor.Click += new System.EventHandler(vfor_Click);
    	   // 
    	   // btnclose
    	   // 
    	   btnclose.Image = SyncMaster.Properties.Resources.btnclose;
    	   btnclose.Location = new System.Drawing.Point(537, 323);
    	   btnclose.Name = "btnclose";
    	   btnclose.Size = new System.Drawing.Size(60, 32);
    	   btnclose.TabIndex = 15;
    	   btnclose.Click += new System.EventHandler(btnclose_Click);
    	   // 
    	   // label10
    	   // 
    	   label10.AutoSize = true;
    	   label10.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
    	   label10.Location = new System.Drawing.Point(21, 395);
    	   label10.Name = "label10";
    	   label10.Size = new System.Drawing.Size(76, 13);
    	   label10.TabIndex = 39;
    	   label10.Text = "Log Source:";
    	   // 
    	   // logsrc
    	   // 
    	   logsrc.FormattingEnabled = true;
    	   logsrc.Location = new System.Drawing.Point(104, 392);
    	   logsrc.Name = "logsrc";
    	   logsrc.Size = new System.Drawing.Size(121, 20);
    	   logsrc.TabIndex = 38;
    	   logsrc.Text = "Current log";
    	   logsrc.SelectedIndexChanged += new System.EventHandler(logsrc_SelectedIndexChanged);
    	   // 
    	   // btndelete
    	   // 
    	   btndelete.Image = SyncMaster.Properties.Resources.btndelete;
    	   btndelete.Location = new System.Drawing.Point(271, 390);
    	   btndelete.Name = "btndelete";
    	   btndelete.Size = new System.Drawing.Size(59, 25);
    	   btndelete.TabIndex = 40;
    	   btndelete.Click += new System.EventHandler(btndelete_Click);
    	   // 
    	   // logform
    	   // 
    	   this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
    	   this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
    	   this.AutoSize = true;
    	   this.ClientSize = new System.Drawing.Size(622, 423);
    	   this.Controls.Add(this.btndelete);
    	   this.Controls.Add(this.label10);
    	   this.Controls.Add(this.logsrc);
    	   this.Controls.Add(this.curpage);
    	   this.Controls.Add(this.setpage);
    	   this.Controls.Add(this.label4);
    	   this.Controls.Add(this.clearlevel);
    	   this.Controls.Add(this.btnsearch);
    	   this.Controls.Add(this.loglpp);
    	   this.Controls.Add(this.lblcurpage);
    	   this.Controls.Add(this.vfirst);
    	   this.Controls.Add(this.spattern);
    	   this.Controls.Add(this.label9);
    	   this.Controls.Add(this.label8);
    	   this.Controls.Add(this.label7);
    	   this.Controls.Add(this.setcurpage);
    	   this.Controls.Add(this.vend);
    	   this.Controls.Add(this.vback);
    	   this.Controls.Add(this.vfor);
    	   this.Controls.Add(this.label6);
    	   this.Controls.Add(this.clevel);
    	   this.Controls.Add(this.label5);
    	   this.Controls.Add(this.vlevel);
    	   this.Controls.Add(this.btnclose);
    	   this.Controls.Add(this.saveday);
    	   this.Controls.Add(this.label3);
    	   this.Controls.Add(this.label2);
    	   this.Controls.Add(this.logview);
    	   this.Icon = ((System.Drawing.Icon)(c.GetObject("$this.Icon")));
    	   this.MaximizeBox = false;
    	   this.Name = "logform";
    	   this.Text = "View Log";
    	   this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.logform_FormClosing);
    	   this.ResumeLayout(false);
    	   this.PerformLayout();
    }


    /// <summary>
    /// The shared log, captured when the form is created; the handlers use this and BestFtp.log
    /// interchangeably.
    /// </summary>
    private ActivityLog log = BestFtp.log;

    /// <summary>
    /// -1 means no row is selected.
    /// </summary>
    public short delnum = -1;
    /// <summary>
    /// Last raw search text; typing something different resets the search in searchlog.
    /// </summary>
    private string pattern = "";
    /// <summary>
    /// lidx is the row, sidx the subitem; 0 means the whole row matched by level.
    /// </summary>
    public struct found {
      public int lidx;
      public int sidx;
    }
    /// <summary>
    /// The match now shown in gold; lidx -1 means none, which also keeps the first hit from being
    /// reported as a wrap.
    /// </summary>
    found prefound;
    int[] coly = new int[6];

    /// <summary>
    /// Matches on the current page not yet highlighted; highlightone takes them from the front.
    /// </summary>
    ArrayList founds = new ArrayList();
    private System.Timers.Timer logtr = new System.Timers.Timer();
    /// <summary>
    /// timerinit turns this into an interval of 60000 ms.
    /// </summary>
    private TimeSpan tickts = new TimeSpan(0, 1, 0); //default time_out: 1 minute

    public logform(BestFtp bftp)
    {
        //
        // Required for Windows Form Designer support
        //
        InitializeComponent();
        tsfile = configs.progpath + "\\log.ts";
        // No title-bar close box; closing goes through btnclose.
        ControlBox = false;
        bform = bftp;

        // Combo index 0 ("All") is stored as level 4, matching clevel_SelectedIndexChanged.
        clevel.SelectedIndex = log.LogLevel == 4 ? 0 : log.LogLevel;
        // vlevel is kept as a digit character; '4' is shown as "All".
        vlevel.SelectedIndex = log.vlevel == '4' ? 0 : log.vlevel - '0';
        // disable_ptr keeps the pages built with the last-look time while the text is set.
        log.disable_ptr = true;
        loglpp.Text = log.loglpp.ToString();
        log.disable_ptr = false;
        saveday.Text = log.saveday;

        if (BestFtp.reqlptr) BestFtp.reqlptr = false;
        string s;
        int i;

        // Setting curpage.Text reloads the view through curpage_TextChanged. If the text already
        // matches, as with "1" for page index 0, no event fires, so the log is loaded directly.
        s = (log.curpage + 1).ToString ();
        if (curpage.Text == s)
          log.getlog(logview);
        else 
          curpage.Text = s;

        // The page count, shown after "Page of": 3 of 5 pages reads "3 Page of 5".
        lblcurpage.Text = log.logptrs.Count.ToString ();
        // No search in progress, so the first searchlog starts fresh.
        snum = cnum = -1;
        // Each entry holds the width of the column before it: {0, 30, 90}.
        coly[0] = 0;
        for (i = 1; i < logview.Columns.Count; i++)
          coly[i] = logview.Columns[i - 1].Width;

        // Enabled only when logsrc_SelectedIndexChanged opens a file other than the current log.
        btndelete.Enabled = false;
        // With log saving off there is no archive list and the source selector stays disabled.
        if (!log.savelog)
           logsrc.Enabled = false;
        else {
            // Every file in the log folder is offered, whatever its name.
            string[] lists = System.IO.Directory.GetFiles (configs.logpath);
            for (i = 0; i < lists.Length; i++) {
              // Only file names are listed; the full path is rebuilt from configs.logpath when
              // used.
              logsrc.Items.Add (System.IO.Path.GetFileName (lists[i]));
            }
            // Setting the text can raise logsrc_SelectedIndexChanged; disable_ptr is raised just
            // for this assignment.
            BestFtp.log.disable_ptr = true;
            logsrc.Text = "Current log";
            BestFtp.log.disable_ptr = false;
            logsrc.Enabled = true;
        }
        // While this is true the parameterless getlog takes the file lock around each read.
        log.viewcurrent = true;
        WindowState = FormWindowState.Normal;
   }

      /// <summary>
      /// Close raises FormClosing, so closelform runs a second time; by then the lock is clear and
      /// the stream is back on the current log, so only log.ts is emptied again.
      /// </summary>
      private void btnclose_Click (object sender, System.EventArgs e) {
        closelform ();
        Close ();
      }

      /// <summary>
      /// Covers closes that do not start from btnclose.
      /// </summary>
      private void logform_FormClosing (object sender, FormClosingEventArgs e) {
        closelform ();
      }

      /// <summary>
      /// Runs on both the close button and FormClosing. It releases the lock, returns to the
      /// current log stream if an archive was open, and truncates or creates log.ts as an empty
      /// file.
      /// </summary>
      private void closelform () {
        if (log.filelock)
          log.filelock = false;
        try {
          // Only an archive stream is closed; the current log stream stays open.
          if (log.logfs != log.curlogfs) {
            log.logfs.Close ();
            log.logfs = log.curlogfs;
            log.logsr = log.curlogsr; 
          }
        }
        catch {}
        // Handlers that check BestFtp.lform != null stop reloading once this is cleared.
        BestFtp.lform = null;
        System.IO.StreamWriter sw = new System.IO.StreamWriter (tsfile);
        sw.Close ();
      }

      /// <summary>
      /// A tick is skipped while the file is locked; the timer is re-enabled after each read.
      /// </summary>
      private void getlog(Object sender, System.Timers.ElapsedEventArgs e) {
        // The same flag guards the parameterless getlog, so a tick during a foreground read
        // returns without reading.
        if (log.filelock) return; //Busy
        log.filelock = true;
        BestFtp.log.getlog(logview);
        log.filelock = false;
        logtr.Enabled = true;
      }

      /// <summary>
      /// The lock is used only when viewing the current log.
      /// </summary>
      private void getlog() {
        if (log.viewcurrent) {
            if (log.filelock) return; //Busy
            log.filelock = true;
            BestFtp.log.getlog(logview);
            log.filelock = false;
        }
        else
            BestFtp.log.getlog(logview);
      }

      private void timerinit() {
        logtr.Interval = tickts.TotalMilliseconds;
        logtr.Elapsed += new System.Timers.ElapsedEventHandler(getlog);
      }
 
      /// <summary>
      /// The new level is stored even while BestFtp.lform is null; only the reload is skipped.
      /// </summary>
      private void vlevel_SelectedIndexChanged(object sender, System.EventArgs e)
      {
        int i = vlevel.SelectedIndex;
        // "All" is stored as '4'; e.g. Warning, index 2, becomes '2'.
        i = i == 0 ? 4 : i;
        log.vlevel = i.ToString()[0];
        if (BestFtp.lform != null) {
          // First line of the current page: 100 per page at page index 3 gives 300.
          BestFtp.log.LineNumber = BestFtp.log.loglpp * BestFtp.log.curpage;
          log.getlog(logview);
        }
      }

      private void clevel_SelectedIndexChanged(object sender, System.EventArgs e)
      {
        // Error, Warning and Infomation keep their indices 1 to 3; the constructor applies the
        // reverse mapping.
        BestFtp.log.LogLevel = clevel.SelectedIndex == 0 ? 4  : clevel.SelectedIndex;
      }

      private void loglpp_TextChanged(object sender, System.EventArgs e)
      {
        short newlpp;
        if (BestFtp.lform == null)
          return;
        try {
          // Non-numbers, an empty box and values above 32767 all throw and end in the catch.
          newlpp = Convert.ToInt16(loglpp.Text);
          // Page sizes below 40 are raised to 40.
          if (newlpp < 40)
            newlpp = 40;
        }
        catch {
          MessageBox.Show("Invalid number !", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
          // This re-enters the handler with "100", which is then applied unless 100 is already the
          // size.
          loglpp.Text = "100";
          return;
        }
        // An unchanged size skips rebuilding the page pointers and the reload.
        if (newlpp == log.loglpp) return;
        log.loglpp = newlpp;
        // Uses the new size with the unchanged page index: index 2 at 200 lines gives 400.
        BestFtp.log.LineNumber = BestFtp.log.loglpp * BestFtp.log.curpage;
        // Page pointers are rebuilt for the new size before the page is read.
        log.getptrs();
        log.getlog(logview);
      }

      private void vfor_Click(object sender, System.EventArgs e) {
        // Next page: zero-based index plus one, shown one-based, then clamped to the page count.
        curpage.Text = (log.curpage + 2).ToString ();
        if (curpage.Text == "") return;
        // The text set above has already reloaded once through curpage_TextChanged; past the end
        // it is set again to the last page, e.g. 6 with 5 pages becomes 5.
        if (Convert.ToInt16(curpage.Text) > log.logptrs.Count)
          curpage.Text = log.logptrs.Count.ToString();
      }

      /// <summary>
      /// The zero-based index read as one-based text is the previous page: index 3, shown as 4,
      /// sets "3", which stores index 2.
      /// </summary>
      private void vback_Click(object sender, System.EventArgs e) {
        if (log.curpage == 0) return;
        curpage.Text = log.curpage.ToString();
      }

      private void vend_Click(object sender, System.EventArgs e) {
        if (curpage.Text == "") curpage.Text = "1";
        // For 5 page pointers the text becomes 7, which curpage_TextChanged stores as index 6; the
        // page shown for that index comes from log.getlog.
        curpage.Text = (log.logptrs.Count + 2).ToString();
      }

      /// <summary>
      /// Every page change goes through here. The text is one-based and log.curpage is zero-based,
      /// so "3" stores 2 and "0" stays 0. The page index is left unchanged while there are no page
      /// pointers.
      /// </summary>
      private void curpage_TextChanged(object sender, System.EventArgs e) {
        int newpage;
        if (curpage.Text == " ") return;
        try {
          newpage = Convert.ToInt16(curpage.Text);
        }
        catch {
          MessageBox.Show("Invalid page number !", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
          // The handler is re-entered with a valid number and reloads the current page.
          curpage.Text = (log.curpage + 1).ToString();
          return;
        }
        if (log.logptrs.Count > 0)
          log.curpage = (newpage == 0) ? 0 : newpage - 1;
        // Reloads even when there are no page pointers.
        log.getlog (logview);
      }

      /// <summary>
      /// If the text is already "1" no TextChanged fires, so nothing is reloaded.
      /// </summary>
      private void vfirst_Click(object sender, System.EventArgs e) {
        curpage.Text = "1";
      }

      private void loglpp_SelectedIndexChanged(object sender, System.EventArgs e) {
        int p = log.loglpp * log.curpage;
        // No minimum is applied here; every list entry is 100 or more.
        log.loglpp = Convert.ToInt16(loglpp.Text);
        log.getptrs();
        lblcurpage.Text = log.logptrs.Count.ToString();
        curpage.Text = (p/log.loglpp + 1).ToString ();
      }

      private void btnsearch_Click(object sender, System.EventArgs e) {
        searchlog ();
      }

      /// <summary>
      /// A single character d, i, w or e searches by level digit; anything longer is a
      /// case-insensitive text search. snum is the line where the search started and cnum the
      /// current one. Repeated searches first step through matches left on the page, then continue
      /// from the next page.
      /// </summary>
      private void searchlog () {
        int i;
        if (spattern.Text == "") return;
        if (spattern.Text != pattern)
          snum = cnum = -1;
        if (snum < 0 && cnum < 0) {
          pattern = spattern.Text;
          pat = pattern.ToUpper ();
          if (pat.Length == 1) {
             if (pat == "D")
               pat = "4";
             else if (pat == "I")
               pat = "3";
             else if (pat == "W")
               pat = "2";
             else if (pat == "E")
               pat = "1";
             else {
               MessageBox.Show("Invalid character ! Valid ones are: d,i,w,e !", "Information", MessageBoxButtons.OK, MessageBoxIcon.Information);
               return;
             }
          }
          // Searching starts at the first line of the current page, e.g. page index 2 at 100 lines
          // gives 200.
          snum = cnum = log.curpage * log.loglpp;
          // A fresh search leaves cnum equal to snum, so the log search below is skipped and the
          // visible page is scanned first.
          prefound.lidx = -1;
        }
        else {
          // A repeated search steps through the hits left on this page before asking the log for
          // more.
          if (founds.Count > 0) {
            highlightone ();
            return;
          }
          // First line of the next page: page index 2 at 100 lines gives 300.
          cnum = log.loglpp * (log.curpage + 1);
        }
        if (cnum < 0  || cnum != snum) {
          // Returns the line of the next hit at or after cnum, or a negative value when there is
          // none.
          i = log.searchlog (pat, cnum);
          if (cnum < 0) snum = i;
          cnum = i;
          if (cnum < 0) {
            System.Console.Beep();
            MessageBox.Show("No match found!", "Info", MessageBoxButtons.OK, MessageBoxIcon.Information);
            return;
          }
        }
        // Coming back to the starting line after a previous match means the search has wrapped.
        if (cnum == snum && prefound.lidx >= 0) {
            System.Console.Beep();
            MessageBox.Show("search from start again !", "Info", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }
        curpage.Text = (cnum / log.loglpp + 1).ToString ();

        ScanForMatches (pat);
      }

      /// <summary>
      /// Level searches compare the row image index with the digit. Text searches skip column 0 and
      /// scan the date and log columns. Returns -1 when nothing matches, otherwise 2.
      /// </summary>
      public int ScanForMatches (string pat) {
        ListViewItem subline;
        int ncols = logview.Columns.Count;
        int level = 0;       
        int i;
        int j;
        founds.Clear ();
        // The level digit as a number: '3' becomes 3.
        if (pat.Length == 1) level = pat [0] - '0';
        // Dropped so highlightone does not recolour a row from the previous page.
        prefound.lidx = prefound.sidx = -1;
        for (i = 0; i < logview.Items.Count; i++) {
          subline = logview.Items [i];
          if (pat.Length == 1) {
            if (subline.ImageIndex == level) {
              found idx;
              idx.lidx = i;
              idx.sidx = 0;
              founds.Add (idx);
              subline.BackColor = Color.Yellow;
            }
            else 
              subline.BackColor = Color.White;
          }
          else {
            // Marks of an earlier search on the same page are cleared as the page is scanned.
            subline.BackColor = Color.White;
            for (j = 1; j < ncols; j++) {
              // One row can add several entries, one for each matching column.
              if (subline.SubItems [j].Text.ToUpper ().IndexOf (pat) >= 0) {
                found idx;
                idx.lidx = i;
                idx.sidx = j;
                founds.Add (idx);
                // Without this, subitems take the row colour and the yellow highlight would not
                // show.
                subline.UseItemStyleForSubItems = false;
                subline.SubItems [j].BackColor = Color.Yellow;
              }
              else
                subline.SubItems [j].BackColor = Color.White;
            }
          }
        }
        if (founds.Count == 0)
          return -1; 
        else {
          highlightone ();
          return 2;
        }
      }

      /// <summary>
      /// Needs at least one entry in founds. The previous match goes back to yellow and the new one
      /// turns gold. If a stored index no longer fits the view, the remaining matches are dropped.
      /// </summary>
      public void highlightone () {
        found p;
        // The front entry is taken first, so matches are visited top to bottom and left to right.
        p = (found) founds[0];
        
        try {
          // Scrolls the matched row into view; an index past the loaded rows throws into the
          // catch.
          logview.EnsureVisible (p.lidx);
          if (prefound.lidx >= 0)
            if (prefound.sidx == 0) 
              logview.Items [prefound.lidx].BackColor = Color.Yellow;
            else 
              logview.Items [prefound.lidx].SubItems [prefound.sidx].BackColor = Color.Yellow;
          if (p.sidx == 0)
            logview.Items [p.lidx].BackColor = Color.Gold;
          else
            logview.Items [p.lidx].SubItems [p.sidx].BackColor = Color.Gold;
        }
        catch { founds.Clear (); //forgot the last ones
        }
        prefound = p;
        // Remove compares struct values field by field, dropping the first entry equal to p, the
        // one just taken; after the catch has cleared the list it does nothing.
        founds.Remove (p);
      }

      /// <summary>
      /// m is the absolute line before the selected row: page index 1, 100 per page, row 5 gives
      /// -1+100+5 = 104. With no row selected m stays -1. The level is passed as the digit of the
      /// combo index, '0' to '4'. The view stays disabled while the question is open, and No is the
      /// default.
      /// </summary>
      private void clearlevel_SelectedIndexChanged(object sender, System.EventArgs e)
      {
        string s = "";
        // Order matches the clearlevel items, so the selected index picks the word for the
        // question.
        string[] lvls = {"all", "error", "warning", "information", "detailed"};
        short n;
        int m = -1;
        logview.Enabled = false;
        if (delnum < 0)
            s = "Tip: Select a log entry in the view,\r\n     will delete entries before the selected item\r\n\r\n";
        else m = log.curpage * log.loglpp + delnum;
        n = (short) clearlevel.SelectedIndex;
        s += "Do you really want to remove " + lvls[n] + " log entries ";
        if (m >= 0)
            s += " before " + m + " lines ";
        s += "?";
        if (MessageBox.Show(s, "Question", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
            log.clearlog(n.ToString()[0], m);
        logview.Enabled = true;
      }

      /// <summary>
      /// Values of zero or less go to page 1; values above the page count go to the last page.
      /// </summary>
      private void setpage_Click(object sender, System.EventArgs e) {
        int n;
        if (setcurpage.Text == "")
          return;
        n = log.curpage + 1;
        try {
          // Values above 32767 and non-numbers throw and show the error.
          n = Convert.ToInt16(setcurpage.Text);
        }
        catch {
          MessageBox.Show("Invalid value !", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
          setcurpage.Text = "";
          return;
        }
        setcurpage.Text = "";
        if (n <= 0)
          curpage.Text = "1";
        else if (n > log.logptrs.Count) {
          MessageBox.Show("Value out of bound !", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
          // E.g. 9 with 5 pages goes to page 5 after the message.
          curpage.Text = log.logptrs.Count.ToString ();
        }
        else curpage.Text = n.ToString ();
      }

      /// <summary>
      /// delnum is a row within the page; clearlevel adds the page's first line to it.
      /// </summary>
      private void logview_SelectedIndexChanged(object sender, System.EventArgs e) {
        try {
          // Throws when the selection is empty, which resets delnum to -1.
          delnum = (short) logview.SelectedIndices[0];
        }
        catch { delnum = -1; }
      }

      private void btndelete_Click(object sender, System.EventArgs e) {
        // The selector holds only file names, so the folder path is added back.
        string s = configs.logpath + '\\' + logsrc.Text;

        // The archive stream is closed before deleting the file it has open.
        if (System.IO.File.Exists (s))
          if (MessageBox.Show("Do you really want to delete " + logsrc.Text + " ?", "Question", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes) {
            try {
              if (log.curlogfs != log.logfs)
                log.logfs.Close ();
              System.IO.File.Delete (configs.logpath + '\\' + logsrc.Text);
              // The deleted file leaves the list so it cannot be opened again.
              logsrc.Items.Remove (logsrc.Text);
            } catch (System.Exception ex) {
              MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            // Reached after a failed delete as well, so the selector goes back to the current log
            // either way.
            logsrc.Text = "Current log";
          }
      }

      private void logsrc_SelectedIndexChanged(object sender, System.EventArgs e)
      {
          // Any open archive is closed before another file is opened or the current log is
          // restored.
          if (log.curlogfs != log.logfs) log.logfs.Close ();
          if (logsrc.Text == "Current log") {
              if (log.curlogfs != log.logfs) {
								log.logfs = log.curlogfs;
								log.logsr = log.curlogsr; 
              }
              btndelete.Enabled = false;
          }
					else {
						// Opened read-only; FileShare.Read lets others read the file while it is
						// open.
						log.logfs = new System.IO.FileStream(configs.logpath + '\\' + logsrc.Text,
																  System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read);
						log.logsr = new System.IO.StreamReader(log.logfs);
						btndelete.Enabled = true;
					}
          // A chosen source opens at its end; the constructor's own setting keeps the page.
          if (!log.disable_ptr) log.LineNumber = 10000;
          // Page pointers are rebuilt for the newly selected source before the page is read.
          log.getptrs ();
          log.getlog (logview);
          // Resets the search so the next one starts again in the new source.
          snum = cnum = -1;
      }

      /// <summary>
      /// Pressing Enter again steps to the next match, just as the Go button does.
      /// </summary>
      private void spattern_KeyPress(object sender, KeyPressEventArgs e) {
          if (e.KeyChar == '\r')
            searchlog ();
      }

    }
}
