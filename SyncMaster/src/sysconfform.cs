/*
 * A Windows Forms dialog for viewing and editing program-wide settings that live in static fields
 * of BestFtp and its log object. The constructor copies those values into the controls. Several
 * change handlers write straight back to BestFtp, and every edit hides the "Saved" label. The save
 * button writes the values as lines to a sysconfig file under configs.progpath and then calls
 * applyconfig. applyconfig pushes the control values into BestFtp, may switch the running version
 * or create the temp folder, and toggles external watching through an event invoked on
 * BestFtp.bform.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.IO;

namespace SyncMaster
{
public class sysconfform : System.Windows.Forms.Form
{
  public static string version;
  private PictureBox btnsaveconfig;
  private ComboBox tempdir;
  private PictureBox pbtempdir;
  private Label label10;
  private Label label3;
  private Label tempinfo;
  private Label editorinfo;
  private Label label2;
  private ComboBox editor;
  private FolderBrowserDialog fbdtemp;
  private OpenFileDialog ofdeditor;
  private PictureBox editorpath;
  private Label btnpclose;
  private GroupBox groupBox1;
  private TextBox smtppword;
  private Label label4;
  private TextBox smtpuser;
  private Label label1;
  private TextBox smtpserver;
  private CheckBox savelog;
  private CheckBox selhidden;
  /// <summary>
  /// The "Saved" label. It is hidden when the form opens and after any edit, and shown again only
  /// after a save whose write did not fail.
  /// </summary>
  public Label save;
  private Label label5;
  private ComboBox udday;
  private Label label6;
  private Label label7;
  private Label label8;
  private Label label9;
  public ComboBox runversion;
  public CheckBox allowext;
  private GroupBox groupBox2;
  private GroupBox groupBox3;
  private Label label11;
  public ComboBox clevel;
  private Label label12;
  public ComboBox vlevel;
  public ComboBox loglpp;
  private Label label13;
  public TextBox saveday;
  private Label label14;
  private Label label15;
  private GroupBox groupBox4;
    
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;
    /// <summary>
    /// Setting control texts here raises the TextChanged handlers, so the SMTP fields are written
    /// back to BestFtp with the values they were just read from.
    /// </summary>
    public sysconfform()
    {
        InitializeComponent();

        tempdir.Text = BestFtp.tempdir;
        editor.Text = BestFtp.editor;
        selhidden.Checked = BestFtp.hidden;
        allowext.Checked = BestFtp.allowext;
        int l;
        // Each subfolder of the program folder is offered as a runnable version, named by its
        // folder name. For example, "...\2.0.0" becomes "2.0.0".
        foreach (string p in Directory.GetDirectories(BestFtp.exepath))
        {
          runversion.Items.Add(Path.GetFileName(p));
        }
        udday.Text = BestFtp.uddays.ToString();
        runversion.Text = BestFtp.version;
        savelog.Checked = BestFtp.log.savelog;
        // LogLevel 4 is shown as list index 0 ("All"), and levels 1 to 3 map to their own index.
        // For example, LogLevel 2 selects index 2, "Warning"; applyconfig maps index 0 back to 4.
        clevel.SelectedIndex = (BestFtp.log.LogLevel == 4) ? 0 : BestFtp.log.LogLevel;
        // vlevel holds a single character, as applyconfig stores it. Adding "" turns it into a
        // string, so '3' becomes "3" and then the number 3.
        l = Convert.ToInt16(BestFtp.log.vlevel + "");
        vlevel.SelectedIndex = (l == 4) ? 0 : l;
        saveday.Text = BestFtp.log.saveday;
        loglpp.Text = BestFtp.log.loglpp.ToString();
        smtpserver.Text = BestFtp.smtpsvr;
        smtpuser.Text =  BestFtp.smtpuser;
        smtppword.Text = BestFtp.smtppword;
        // Hidden last, after all the assignments above, so the form opens without showing "Saved".
        save.Visible = false;
        Text = "System Configuration [ " + BestFtp.version + " ]";
   }

    /// <summary>
    /// Given a handler only inside applyconfig, where setextwatch is attached when the event has no
    /// subscriber.
    /// </summary>
    public event chgwatcheventtype chgwatchevent;
    public delegate void chgwatcheventtype(bool nval);
    private void tempinfo_Click(object sender, EventArgs e)
    {
      string cmmnt = "If you do a lot of compressed backups or compressed file transfers;\r\n";
      cmmnt += "it is recommended that this to be set on a file system by itself.\r\n\r\n";
      cmmnt += "Compressing and de-compressing create lots of temporary files.\r\n";
      cmmnt += "Temporay files are one of the major cause of disk fragmentation.\r\n";
      cmmnt += "If you set a dedicated file system for temporary files; system performance\r\n";
      cmmnt += "will not be affected by compressing and de-compressing!";
      MessageBox.Show(cmmnt,"Information",MessageBoxButtons.OK,MessageBoxIcon.Information);
    }
    private void smtpinfo_Click(object sender, EventArgs e)
    {
      string cmmnt = "If you like to receive mails on profile file transfer status;\r\n";
      cmmnt += "please set this field.\r\n\r\n";
      MessageBox.Show(cmmnt,"Information",MessageBoxButtons.OK,MessageBoxIcon.Information);
    }
    private void editorinfo_Click(object sender, EventArgs e)
    {
      string cmmnt = "If you want to use your favorite editor on selected file(s);\r\n";
      cmmnt += "in the file list; please choose your editor.\r\n\r\n";
      MessageBox.Show(cmmnt,"Information",MessageBoxButtons.OK,MessageBoxIcon.Information);
    }
    private void btnsaveconfig_Click(object sender, EventArgs e)
    {
      // The lines form a fixed sequence: the stored version, the chosen run version, update days,
      // temp folder, editor, three flags, log keep-days, two list indexes, page size, then the
      // SMTP server, user and password. Changing the order shifts every later value.
      string cfgfile = configs.progpath + "\\system\\sysconfig";
      StreamWriter sw1 = new StreamWriter(cfgfile);
      try
      { 
        sw1.WriteLine(BestFtp.version);
        sw1.WriteLine(runversion.Text);
        sw1.WriteLine(udday.Text);
        sw1.WriteLine(tempdir.Text);
        sw1.WriteLine(editor.Text);
        sw1.WriteLine(selhidden.Checked);
        sw1.WriteLine(allowext.Checked);
        sw1.WriteLine(savelog.Checked);
        sw1.WriteLine(saveday.Text);
        // The list indexes are written, not level numbers, so index 0 here means level 4 once
        // applied.
        sw1.WriteLine(clevel.SelectedIndex.ToString());
        sw1.WriteLine(vlevel.SelectedIndex.ToString());
        sw1.WriteLine(loglpp.Text);
        sw1.WriteLine(smtpserver.Text);
        sw1.WriteLine(smtpuser.Text);
        // Only the password is passed through BestFtp.bform.encrypt before it is written.
        sw1.WriteLine(BestFtp.bform.encrypt(smtppword.Text));
        sw1.Close();
      }
      catch (Exception)
      {
        MessageBox.Show("Failed to save System Configuration!");
        return;
      }
      // Reached only when the whole file was written and closed; then the settings are applied.
      applyconfig();
      save.Visible = true; 
    }
    private void editorpath_Click(object sender, EventArgs e)
    {
      save.Visible = false;
      int x;
      // Splits the current editor path after the last backslash. "C:\Tools\ed.exe" gives the
      // folder "C:\Tools\" and the file "ed.exe"; a path without one is all file name.
      x = BestFtp.editor.LastIndexOf("\\") + 1;
      ofdeditor.InitialDirectory = BestFtp.editor.Substring(0,x);
      ofdeditor.FileName = BestFtp.editor.Substring(x);
      // The chosen file, with its full path, becomes the editor; Cancel keeps the old one.
      if (ofdeditor.ShowDialog() == DialogResult.OK)
        BestFtp.editor = editor.Text = ofdeditor.FileName;
      return;
    }
    private void pbtempdir_Click(object sender, EventArgs e)
    {
      save.Visible = false;
      fbdtemp.SelectedPath = BestFtp.tempdir;
      // The dialog result is not checked. After Cancel, SelectedPath keeps the value set above, so
      // the box gets the current BestFtp.tempdir unless that value is empty.
      fbdtemp.ShowDialog();
      if (fbdtemp.SelectedPath != "")
        tempdir.Text = fbdtemp.SelectedPath; 
    }
    private void btnpclose_Click(object sender, EventArgs e)
    {
      // FormClosed clears the same reference, so closing by the window frame also resets it.
      BestFtp.scform = null;
      Close();
    }
    private void sysconfform_FormClosed(object sender, FormClosedEventArgs e)
    {
      BestFtp.scform = null;
    }

    /// <summary>
    /// The SMTP fields take effect at once on each keystroke, before any save.
    /// </summary>
    private void smtpserver_TextChanged(object sender, EventArgs e)
    {
      save.Visible = false;
      BestFtp.smtpsvr = smtpserver.Text;
    }
    private void smtpuser_TextChanged(object sender, EventArgs e)
    {
      save.Visible = false;
      BestFtp.smtpuser = smtpuser.Text;
    }
    private void smtppword_TextChanged(object sender, EventArgs e)
    {
      save.Visible = false;
      BestFtp.smtppword = smtppword.Text;
    }
    private void cbsavelog_CheckedChanged(object sender, EventArgs e)
    {
      save.Visible = false;
      // The log-saving flag also takes effect immediately, without Save.
      if (savelog.Checked)
        BestFtp.log.savelog = true;
      else
        BestFtp.log.savelog = false;
    }
    private void selhidden_CheckedChanged(object sender, EventArgs e)
    {
      save.Visible = false;
      if (selhidden.Checked)
        BestFtp.hidden = true;
      else
        BestFtp.hidden = false;
    }
    private void editor_SelectedIndexChanged(object sender, EventArgs e)
    {
      save.Visible = false;
      BestFtp.editor = editor.Text;
    }
    /// <summary>
    /// Typing alone does not change BestFtp.editor; pressing Enter or picking a list item commits
    /// the text.
    /// </summary>
    private void editor_KeyPress(object sender, KeyPressEventArgs e)
    {
      if (e.KeyChar == '\r')
        BestFtp.editor = editor.Text;
    }
    private void udday_SelectedIndexChanged(object sender, EventArgs e)
    {
      setudday();
    }
    /// <summary>
    /// Convert.ToInt16 throws on text that is not an integer or is outside the short range. For
    /// example, the empty list item "" or "40000" shows the message and leaves uddays unchanged.
    /// </summary>
    private void setudday()
    {
      try
      {
        BestFtp.uddays = Convert.ToInt16(udday.Text);
      }
      catch
      {
        MessageBox.Show("Invalid input!\r\nInteger only!");
      }
    }
    private void udday_KeyPress(object sender, KeyPressEventArgs e)
    {
      if (e.KeyChar == '\r')
        setudday();
    }
    /// <summary>
    /// Unlike the other boxes, this does not write back. BestFtp.allowext must keep its old value
    /// until applyconfig, which compares against it to detect a change.
    /// </summary>
    private void allowext_CheckedChanged(object sender, EventArgs e)
    {
      if (BestFtp.allowext == allowext.Checked)
        return;
      save.Visible = false; 
    }
    /// <summary>
    /// Applies settings in a fixed order. A failure to create the temp folder returns early,
    /// leaving the editor, flags, log and SMTP settings below unapplied.
    /// </summary>
    private void applyconfig()
    {
      // The version switch happens only when a different, non-empty name was chosen.
      if (BestFtp.version != runversion.Text && runversion.Text != "")
      {
        BestFtp.log.LogInfo(2,"Changing running version from " + BestFtp.version + " to " + runversion.Text + " !");
        BestFtp.bform.setnewversion(runversion.Text);
      }
      // Shows BestFtp.version as it stands after any switch.
      runversion.Text = BestFtp.version;
      if (tempdir.Text != BestFtp.tempdir)
      {
        if (!Directory.Exists(tempdir.Text))
        {
          try
          {
            Directory.CreateDirectory(tempdir.Text);
          }
          catch
          {
            MessageBox.Show("Apply configuration failed!\r\nCannot create " + tempdir.Text);
            return;
          }
        }
        BestFtp.tempdir = tempdir.Text;
      }
      BestFtp.editor = editor.Text;
      BestFtp.hidden = selhidden.Checked;
      // Compared before the overwrite on the next line; afterwards the two values would always
      // match.
      bool extchanged = BestFtp.allowext != allowext.Checked;
      BestFtp.allowext = allowext.Checked;
      try
      {
        BestFtp.uddays = Convert.ToInt16(udday.Text);
      }
      catch
      {
        // Text that does not parse gives 0 here, whereas setudday keeps the previous value
        // instead.
        BestFtp.uddays = 0; // no update
      }
      BestFtp.log.savelog = savelog.Checked;
      // Inverse of the constructor mapping: index 0 ("All") gives 4, and indexes 1 to 3 keep their
      // value. For example, "Error" at index 1 gives LogLevel 1.
      BestFtp.log.LogLevel = clevel.SelectedIndex == 0 ? 4 : clevel.SelectedIndex;
      // Stores the first character of the number, so index 0 gives '4' and index 2 gives '2'.
      BestFtp.log.vlevel = (vlevel.SelectedIndex == 0 ? 4 : vlevel.SelectedIndex).ToString()[0];
      BestFtp.log.saveday = saveday.Text;
      // A page size that is not a positive number keeps the one in effect, as at start.
      int lpp;
      if (int.TryParse(loglpp.Text, out lpp) && lpp > 0)
        BestFtp.log.loglpp = lpp;
      BestFtp.smtpsvr = smtpserver.Text;
      BestFtp.smtpuser = smtpuser.Text;
      BestFtp.smtppword = smtppword.Text;
      if (extchanged)
      {
        // Subscribes setextwatch at most once. Invoke then runs the handler synchronously on the
        // thread that owns BestFtp.bform.
        if (chgwatchevent == null) chgwatchevent += new chgwatcheventtype(setextwatch);
        BestFtp.bform.Invoke(chgwatchevent, allowext.Checked);
      }
    }
    /// <summary>
    /// false turns off events from BestFtp.bform.extwatch; true leaves re-enabling to
    /// BestFtp.bform.setextwatch.
    /// </summary>
    private void setextwatch(bool nval)
    {
      if (!nval)  // disable watching extneral
        BestFtp.bform.extwatch.EnableRaisingEvents = false;
      else
        BestFtp.bform.setextwatch();
    }
    /// <summary>
    /// Only checks the text when Enter is pressed. A non-integer resets the box to "100"; nothing
    /// is applied until Save.
    /// </summary>
    private void loglpp_KeyPress(object sender, KeyPressEventArgs e)
    {
      if (e.KeyChar == '\r')
        try
        {
          Convert.ToInt16(loglpp.Text);
        }
        catch
        {
          MessageBox.Show("Invalid input!\r\nInteger only!");
          loglpp.Text = "100";
        }
    }
    /// <summary>
    /// A non-integer restores the keep-days value currently held by the log. The text itself is
    /// applied as a string in applyconfig, without parsing.
    /// </summary>
    private void saveday_KeyPress(object sender, KeyPressEventArgs e)
    {
      if (e.KeyChar == '\r')
        try
        {
          Convert.ToInt16(saveday.Text);
        }
        catch
        {
          MessageBox.Show("Invalid input!\r\nInteger only!");
          saveday.Text = BestFtp.log.saveday;
        }
    }

    /// <summary>
    /// These TextChanged handlers only hide "Saved"; the values are applied by applyconfig.
    /// </summary>
    private void runversion_TextChanged(object sender, EventArgs e)
    {
      save.Visible = false;
    }

    private void udday_TextChanged(object sender, EventArgs e)
    {
      save.Visible = false;
    }

    private void tempdir_TextChanged(object sender, EventArgs e)
    {
      save.Visible = false;
    }

    private void editor_TextChanged(object sender, EventArgs e)
    {
      save.Visible = false;
    }
    private void clevel_TextChanged(object sender, EventArgs e)
    {
      save.Visible = false;
    }
    private void vlevel_TextChanged(object sender, EventArgs e)
    {
      save.Visible = false;
    }
    private void loglpp_TextChanged(object sender, EventArgs e)
    {
      save.Visible = false;
    }
    private void saveday_TextChanged(object sender, EventArgs e)
    {
      save.Visible = false;
    }

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose( bool disposing )
    {
            if( disposing && components != null )
        {
        components.Dispose();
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
          System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(sysconfform));
          this.btnsaveconfig = new System.Windows.Forms.PictureBox();
          this.tempdir = new System.Windows.Forms.ComboBox();
          this.pbtempdir = new System.Windows.Forms.PictureBox();
          this.label10 = new System.Windows.Forms.Label();
          this.label3 = new System.Windows.Forms.Label();
          this.tempinfo = new System.Windows.Forms.Label();
          this.editorinfo = new System.Windows.Forms.Label();
          this.label2 = new System.Windows.Forms.Label();
          this.editor = new System.Windows.Forms.ComboBox();
          this.fbdtemp = new System.Windows.Forms.FolderBrowserDialog();
          this.ofdeditor = new System.Windows.Forms.OpenFileDialog();
          this.editorpath = new System.Windows.Forms.PictureBox();
          this.btnpclose = new System.Windows.Forms.Label();
          this.groupBox1 = new System.Windows.Forms.GroupBox();
          this.smtppword = new System.Windows.Forms.TextBox();
          this.label4 = new System.Windows.Forms.Label();
          this.smtpuser = new System.Windows.Forms.TextBox();
          this.label1 = new System.Windows.Forms.Label();
          this.smtpserver = new System.Windows.Forms.TextBox();
          this.savelog = new System.Windows.Forms.CheckBox();
          this.selhidden = new System.Windows.Forms.CheckBox();
          this.save = new System.Windows.Forms.Label();
          this.label5 = new System.Windows.Forms.Label();
          this.udday = new System.Windows.Forms.ComboBox();
          this.label6 = new System.Windows.Forms.Label();
          this.label7 = new System.Windows.Forms.Label();
          this.label8 = new System.Windows.Forms.Label();
          this.label9 = new System.Windows.Forms.Label();
          this.runversion = new System.Windows.Forms.ComboBox();
          this.allowext = new System.Windows.Forms.CheckBox();
          this.groupBox2 = new System.Windows.Forms.GroupBox();
          this.groupBox3 = new System.Windows.Forms.GroupBox();
          this.label11 = new System.Windows.Forms.Label();
          this.clevel = new System.Windows.Forms.ComboBox();
          this.label12 = new System.Windows.Forms.Label();
          this.vlevel = new System.Windows.Forms.ComboBox();
          this.loglpp = new System.Windows.Forms.ComboBox();
          this.label13 = new System.Windows.Forms.Label();
          this.saveday = new System.Windows.Forms.TextBox();
          this.label14 = new System.Windows.Forms.Label();
          this.label15 = new System.Windows.Forms.Label();
          this.groupBox4 = new System.Windows.Forms.GroupBox();
          ((System.ComponentModel.ISupportInitialize)(this.btnsaveconfig)).BeginInit();
          ((System.ComponentModel.ISupportInitialize)(this.pbtempdir)).BeginInit();
          ((System.ComponentModel.ISupportInitialize)(this.editorpath)).BeginInit();
          this.groupBox1.SuspendLayout();
          this.groupBox2.SuspendLayout();
          this.groupBox3.SuspendLayout();
          this.groupBox4.SuspendLayout();
          this.SuspendLayout();
          // 
          // btnsaveconfig
          // 
          this.btnsaveconfig.Image = global::SyncMaster.Properties.Resources.btnsave;
          this.btnsaveconfig.Location = new System.Drawing.Point(194, 493);
          this.btnsaveconfig.Name = "btnsaveconfig";
          this.btnsaveconfig.Size = new System.Drawing.Size(55, 30);
          this.btnsaveconfig.TabIndex = 67;
          this.btnsaveconfig.TabStop = false;
          this.btnsaveconfig.Click += new System.EventHandler(this.btnsaveconfig_Click);
          // 
          // tempdir
          // 
          this.tempdir.FormattingEnabled = true;
          this.tempdir.Location = new System.Drawing.Point(149, 25);
          this.tempdir.Name = "tempdir";
          this.tempdir.Size = new System.Drawing.Size(268, 20);
          this.tempdir.TabIndex = 64;
          this.tempdir.TextChanged += new System.EventHandler(this.tempdir_TextChanged);
          // 
          // pbtempdir
          // 
          this.pbtempdir.Image = global::SyncMaster.Properties.Resources.opendir32;
          this.pbtempdir.Location = new System.Drawing.Point(423, 15);
          this.pbtempdir.Name = "pbtempdir";
          this.pbtempdir.Size = new System.Drawing.Size(30, 30);
          this.pbtempdir.TabIndex = 66;
          this.pbtempdir.TabStop = false;
          this.pbtempdir.Click += new System.EventHandler(this.pbtempdir_Click);
          // 
          // label10
          // 
          this.label10.AutoSize = true;
          this.label10.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
          this.label10.Location = new System.Drawing.Point(47, 20);
          this.label10.Name = "label10";
          this.label10.Size = new System.Drawing.Size(80, 13);
          this.label10.TabIndex = 63;
          this.label10.Text = "Smtp Server:";
          // 
          // label3
          // 
          this.label3.AutoSize = true;
          this.label3.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
          this.label3.Location = new System.Drawing.Point(52, 27);
          this.label3.Name = "label3";
          this.label3.Size = new System.Drawing.Size(97, 13);
          this.label3.TabIndex = 62;
          this.label3.Text = "Temp Directory:";
          // 
          // tempinfo
          // 
          this.tempinfo.Image = global::SyncMaster.Properties.Resources.info;
          this.tempinfo.Location = new System.Drawing.Point(18, 24);
          this.tempinfo.Name = "tempinfo";
          this.tempinfo.Size = new System.Drawing.Size(24, 21);
          this.tempinfo.TabIndex = 68;
          this.tempinfo.Click += new System.EventHandler(this.tempinfo_Click);
          // 
          // editorinfo
          // 
          this.editorinfo.Image = global::SyncMaster.Properties.Resources.info;
          this.editorinfo.Location = new System.Drawing.Point(18, 49);
          this.editorinfo.Name = "editorinfo";
          this.editorinfo.Size = new System.Drawing.Size(24, 21);
          this.editorinfo.TabIndex = 72;
          this.editorinfo.Click += new System.EventHandler(this.editorinfo_Click);
          // 
          // label2
          // 
          this.label2.AutoSize = true;
          this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
          this.label2.Location = new System.Drawing.Point(52, 52);
          this.label2.Name = "label2";
          this.label2.Size = new System.Drawing.Size(94, 13);
          this.label2.TabIndex = 71;
          this.label2.Text = "Favorite Editor:";
          // 
          // editor
          // 
          this.editor.FormattingEnabled = true;
          this.editor.Location = new System.Drawing.Point(147, 50);
          this.editor.Name = "editor";
          this.editor.Size = new System.Drawing.Size(270, 20);
          this.editor.TabIndex = 73;
          this.editor.SelectedIndexChanged += new System.EventHandler(this.editor_SelectedIndexChanged);
          this.editor.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.editor_KeyPress);
          this.editor.TextChanged += new System.EventHandler(this.editor_TextChanged);
          // 
          // ofdeditor
          // 
          this.ofdeditor.FileName = "openFileDialog1";
          // 
          // editorpath
          // 
          this.editorpath.Image = global::SyncMaster.Properties.Resources.opendir32;
          this.editorpath.Location = new System.Drawing.Point(423, 43);
          this.editorpath.Name = "editorpath";
          this.editorpath.Size = new System.Drawing.Size(30, 32);
          this.editorpath.TabIndex = 74;
          this.editorpath.TabStop = false;
          this.editorpath.Click += new System.EventHandler(this.editorpath_Click);
          // 
          // btnpclose
          // 
          this.btnpclose.Image = global::SyncMaster.Properties.Resources.btnclose;
          this.btnpclose.Location = new System.Drawing.Point(300, 493);
          this.btnpclose.Name = "btnpclose";
          this.btnpclose.Size = new System.Drawing.Size(63, 31);
          this.btnpclose.TabIndex = 75;
          this.btnpclose.Click += new System.EventHandler(this.btnpclose_Click);
          // 
          // groupBox1
          // 
          this.groupBox1.Controls.Add(this.smtppword);
          this.groupBox1.Controls.Add(this.label4);
          this.groupBox1.Controls.Add(this.smtpuser);
          this.groupBox1.Controls.Add(this.label1);
          this.groupBox1.Controls.Add(this.smtpserver);
          this.groupBox1.Controls.Add(this.label10);
          this.groupBox1.Location = new System.Drawing.Point(25, 354);
          this.groupBox1.Name = "groupBox1";
          this.groupBox1.Size = new System.Drawing.Size(475, 125);
          this.groupBox1.TabIndex = 76;
          this.groupBox1.TabStop = false;
          this.groupBox1.Text = "Smtp Configuration";
          // 
          // smtppword
          // 
          this.smtppword.Location = new System.Drawing.Point(134, 90);
          this.smtppword.Name = "smtppword";
          this.smtppword.Size = new System.Drawing.Size(290, 22);
          this.smtppword.TabIndex = 78;
          this.smtppword.UseSystemPasswordChar = true;
          this.smtppword.TextChanged += new System.EventHandler(this.smtppword_TextChanged);
          // 
          // label4
          // 
          this.label4.AutoSize = true;
          this.label4.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
          this.label4.Location = new System.Drawing.Point(60, 90);
          this.label4.Name = "label4";
          this.label4.Size = new System.Drawing.Size(65, 13);
          this.label4.TabIndex = 77;
          this.label4.Text = "Password:";
          // 
          // smtpuser
          // 
          this.smtpuser.Location = new System.Drawing.Point(134, 54);
          this.smtpuser.Name = "smtpuser";
          this.smtpuser.Size = new System.Drawing.Size(290, 22);
          this.smtpuser.TabIndex = 66;
          this.smtpuser.TextChanged += new System.EventHandler(this.smtpuser_TextChanged);
          // 
          // label1
          // 
          this.label1.AutoSize = true;
          this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
          this.label1.Location = new System.Drawing.Point(52, 54);
          this.label1.Name = "label1";
          this.label1.Size = new System.Drawing.Size(73, 13);
          this.label1.TabIndex = 65;
          this.label1.Text = "User Name:";
          // 
          // smtpserver
          // 
          this.smtpserver.Location = new System.Drawing.Point(133, 18);
          this.smtpserver.Name = "smtpserver";
          this.smtpserver.Size = new System.Drawing.Size(290, 22);
          this.smtpserver.TabIndex = 64;
          this.smtpserver.TextChanged += new System.EventHandler(this.smtpserver_TextChanged);
          // 
          // savelog
          // 
          this.savelog.AutoSize = true;
          this.savelog.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
          this.savelog.Location = new System.Drawing.Point(292, 20);
          this.savelog.Name = "savelog";
          this.savelog.Size = new System.Drawing.Size(104, 17);
          this.savelog.TabIndex = 77;
          this.savelog.Text = "Save Log File";
          this.savelog.UseVisualStyleBackColor = true;
          this.savelog.CheckedChanged += new System.EventHandler(this.cbsavelog_CheckedChanged);
          // 
          // selhidden
          // 
          this.selhidden.AutoSize = true;
          this.selhidden.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
          this.selhidden.Location = new System.Drawing.Point(26, 87);
          this.selhidden.Name = "selhidden";
          this.selhidden.Size = new System.Drawing.Size(142, 17);
          this.selhidden.TabIndex = 78;
          this.selhidden.Text = "Include Hidden Files";
          this.selhidden.UseVisualStyleBackColor = true;
          this.selhidden.CheckedChanged += new System.EventHandler(this.selhidden_CheckedChanged);
          // 
          // save
          // 
          this.save.AutoSize = true;
          this.save.Font = new System.Drawing.Font("PMingLiU", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(136)));
          this.save.Location = new System.Drawing.Point(438, 502);
          this.save.Name = "save";
          this.save.Size = new System.Drawing.Size(38, 12);
          this.save.TabIndex = 79;
          this.save.Text = "Saved";
          // 
          // label5
          // 
          this.label5.AutoSize = true;
          this.label5.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
          this.label5.Location = new System.Drawing.Point(28, 53);
          this.label5.Name = "label5";
          this.label5.Size = new System.Drawing.Size(128, 13);
          this.label5.TabIndex = 79;
          this.label5.Text = "Check Update Every:";
          // 
          // udday
          // 
          this.udday.FormattingEnabled = true;
          this.udday.Items.AddRange(new object[] {
            "",
            "1",
            "3",
            "7",
            "30"});
          this.udday.Location = new System.Drawing.Point(203, 51);
          this.udday.Name = "udday";
          this.udday.Size = new System.Drawing.Size(164, 20);
          this.udday.TabIndex = 80;
          this.udday.SelectedIndexChanged += new System.EventHandler(this.udday_SelectedIndexChanged);
          this.udday.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.udday_KeyPress);
          this.udday.TextChanged += new System.EventHandler(this.udday_TextChanged);
          // 
          // label6
          // 
          this.label6.AutoSize = true;
          this.label6.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
          this.label6.Location = new System.Drawing.Point(386, 53);
          this.label6.Name = "label6";
          this.label6.Size = new System.Drawing.Size(35, 13);
          this.label6.TabIndex = 79;
          this.label6.Text = "Days";
          // 
          // label7
          // 
          this.label7.AutoSize = true;
          this.label7.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
          this.label7.Location = new System.Drawing.Point(29, 28);
          this.label7.Name = "label7";
          this.label7.Size = new System.Drawing.Size(34, 13);
          this.label7.TabIndex = 79;
          this.label7.Text = "Run ";
          // 
          // label8
          // 
          this.label8.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
          this.label8.ForeColor = System.Drawing.Color.White;
          this.label8.Image = global::SyncMaster.Properties.Resources.syncmasterx;
          this.label8.Location = new System.Drawing.Point(57, 18);
          this.label8.Name = "label8";
          this.label8.Size = new System.Drawing.Size(72, 23);
          this.label8.TabIndex = 81;
          this.label8.Text = "!";
          // 
          // label9
          // 
          this.label9.AutoSize = true;
          this.label9.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
          this.label9.Location = new System.Drawing.Point(135, 28);
          this.label9.Name = "label9";
          this.label9.Size = new System.Drawing.Size(53, 13);
          this.label9.TabIndex = 82;
          this.label9.Text = "Version:";
          // 
          // runversion
          // 
          this.runversion.FormattingEnabled = true;
          this.runversion.Location = new System.Drawing.Point(204, 26);
          this.runversion.Name = "runversion";
          this.runversion.Size = new System.Drawing.Size(164, 20);
          this.runversion.TabIndex = 83;
          this.runversion.TextChanged += new System.EventHandler(this.runversion_TextChanged);
          // 
          // allowext
          // 
          this.allowext.AutoSize = true;
          this.allowext.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
          this.allowext.Location = new System.Drawing.Point(26, 110);
          this.allowext.Name = "allowext";
          this.allowext.Size = new System.Drawing.Size(325, 17);
          this.allowext.TabIndex = 84;
          this.allowext.Text = "Allow Initiating Profile Transfer From External Source";
          this.allowext.UseVisualStyleBackColor = true;
          this.allowext.CheckedChanged += new System.EventHandler(this.allowext_CheckedChanged);
          // 
          // groupBox2
          // 
          this.groupBox2.BackColor = System.Drawing.SystemColors.ButtonFace;
          this.groupBox2.Controls.Add(this.runversion);
          this.groupBox2.Controls.Add(this.label6);
          this.groupBox2.Controls.Add(this.udday);
          this.groupBox2.Controls.Add(this.label9);
          this.groupBox2.Controls.Add(this.label8);
          this.groupBox2.Controls.Add(this.label5);
          this.groupBox2.Controls.Add(this.label7);
          this.groupBox2.Location = new System.Drawing.Point(21, 9);
          this.groupBox2.Name = "groupBox2";
          this.groupBox2.Size = new System.Drawing.Size(479, 82);
          this.groupBox2.TabIndex = 85;
          this.groupBox2.TabStop = false;
          this.groupBox2.Text = "Version Control";
          // 
          // groupBox3
          // 
          this.groupBox3.BackColor = System.Drawing.SystemColors.ButtonFace;
          this.groupBox3.Controls.Add(this.allowext);
          this.groupBox3.Controls.Add(this.selhidden);
          this.groupBox3.Controls.Add(this.editorpath);
          this.groupBox3.Controls.Add(this.editor);
          this.groupBox3.Controls.Add(this.editorinfo);
          this.groupBox3.Controls.Add(this.label2);
          this.groupBox3.Controls.Add(this.tempinfo);
          this.groupBox3.Controls.Add(this.tempdir);
          this.groupBox3.Controls.Add(this.pbtempdir);
          this.groupBox3.Controls.Add(this.label3);
          this.groupBox3.Location = new System.Drawing.Point(23, 97);
          this.groupBox3.Name = "groupBox3";
          this.groupBox3.Size = new System.Drawing.Size(476, 139);
          this.groupBox3.TabIndex = 86;
          this.groupBox3.TabStop = false;
          this.groupBox3.Text = "General Configuration";
          // 
          // label11
          // 
          this.label11.AutoSize = true;
          this.label11.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
          this.label11.Location = new System.Drawing.Point(12, 21);
          this.label11.Name = "label11";
          this.label11.Size = new System.Drawing.Size(85, 13);
          this.label11.TabIndex = 90;
          this.label11.Text = "Collect Level:";
          // 
          // clevel
          // 
          this.clevel.FormattingEnabled = true;
          this.clevel.Items.AddRange(new object[] {
            "All",
            "Error",
            "Warning",
            "Infomation"});
          this.clevel.Location = new System.Drawing.Point(103, 19);
          this.clevel.Name = "clevel";
          this.clevel.Size = new System.Drawing.Size(121, 20);
          this.clevel.TabIndex = 89;
          this.clevel.Text = "Information";
          this.clevel.TextChanged += new System.EventHandler(this.clevel_TextChanged);
          // 
          // label12
          // 
          this.label12.AutoSize = true;
          this.label12.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
          this.label12.Location = new System.Drawing.Point(23, 48);
          this.label12.Name = "label12";
          this.label12.Size = new System.Drawing.Size(73, 13);
          this.label12.TabIndex = 88;
          this.label12.Text = "View Level:";
          // 
          // vlevel
          // 
          this.vlevel.FormattingEnabled = true;
          this.vlevel.Items.AddRange(new object[] {
            "All",
            "Error",
            "Warning",
            "Infomation"});
          this.vlevel.Location = new System.Drawing.Point(103, 45);
          this.vlevel.Name = "vlevel";
          this.vlevel.Size = new System.Drawing.Size(121, 20);
          this.vlevel.TabIndex = 87;
          this.vlevel.Text = "All";
          this.vlevel.TextChanged += new System.EventHandler(this.vlevel_TextChanged);
          // 
          // loglpp
          // 
          this.loglpp.FormattingEnabled = true;
          this.loglpp.Items.AddRange(new object[] {
            "100",
            "200",
            "300",
            "400",
            "500",
            "1000"});
          this.loglpp.Location = new System.Drawing.Point(291, 44);
          this.loglpp.Name = "loglpp";
          this.loglpp.Size = new System.Drawing.Size(52, 20);
          this.loglpp.TabIndex = 95;
          this.loglpp.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.loglpp_KeyPress);
          this.loglpp.TextChanged += new System.EventHandler(this.loglpp_TextChanged);
          // 
          // label13
          // 
          this.label13.AutoSize = true;
          this.label13.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
          this.label13.Location = new System.Drawing.Point(349, 48);
          this.label13.Name = "label13";
          this.label13.Size = new System.Drawing.Size(92, 13);
          this.label13.TabIndex = 94;
          this.label13.Text = "Lines per Page";
          // 
          // saveday
          // 
          this.saveday.Location = new System.Drawing.Point(102, 74);
          this.saveday.Name = "saveday";
          this.saveday.Size = new System.Drawing.Size(30, 22);
          this.saveday.TabIndex = 93;
          this.saveday.Text = "3";
          this.saveday.TextChanged += new System.EventHandler(this.saveday_TextChanged);
          this.saveday.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.saveday_KeyPress);
          // 
          // label14
          // 
          this.label14.AutoSize = true;
          this.label14.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
          this.label14.Location = new System.Drawing.Point(138, 77);
          this.label14.Name = "label14";
          this.label14.Size = new System.Drawing.Size(86, 13);
          this.label14.TabIndex = 92;
          this.label14.Text = "days message";
          // 
          // label15
          // 
          this.label15.AutoSize = true;
          this.label15.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
          this.label15.Location = new System.Drawing.Point(63, 77);
          this.label15.Name = "label15";
          this.label15.Size = new System.Drawing.Size(36, 13);
          this.label15.TabIndex = 91;
          this.label15.Text = "Keep";
          // 
          // groupBox4
          // 
          this.groupBox4.Controls.Add(this.loglpp);
          this.groupBox4.Controls.Add(this.label13);
          this.groupBox4.Controls.Add(this.saveday);
          this.groupBox4.Controls.Add(this.label14);
          this.groupBox4.Controls.Add(this.label15);
          this.groupBox4.Controls.Add(this.label11);
          this.groupBox4.Controls.Add(this.clevel);
          this.groupBox4.Controls.Add(this.label12);
          this.groupBox4.Controls.Add(this.vlevel);
          this.groupBox4.Controls.Add(this.savelog);
          this.groupBox4.Location = new System.Drawing.Point(26, 242);
          this.groupBox4.Name = "groupBox4";
          this.groupBox4.Size = new System.Drawing.Size(473, 100);
          this.groupBox4.TabIndex = 96;
          this.groupBox4.TabStop = false;
          this.groupBox4.Text = "Log Configuration";
          // 
          // sysconfform
          // 
          this.AccessibleRole = System.Windows.Forms.AccessibleRole.None;
          this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
          this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
          this.ClientSize = new System.Drawing.Size(528, 542);
          this.Controls.Add(this.groupBox4);
          this.Controls.Add(this.groupBox3);
          this.Controls.Add(this.groupBox2);
          this.Controls.Add(this.save);
          this.Controls.Add(this.groupBox1);
          this.Controls.Add(this.btnpclose);
          this.Controls.Add(this.btnsaveconfig);
          this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
          this.MaximizeBox = false;
          this.Name = "sysconfform";
          this.Text = "System Configuration ";
          this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.sysconfform_FormClosed);
          ((System.ComponentModel.ISupportInitialize)(this.btnsaveconfig)).EndInit();
          ((System.ComponentModel.ISupportInitialize)(this.pbtempdir)).EndInit();
          ((System.ComponentModel.ISupportInitialize)(this.editorpath)).EndInit();
          this.groupBox1.ResumeLayout(false);
          this.groupBox1.PerformLayout();
          this.groupBox2.ResumeLayout(false);
          this.groupBox2.PerformLayout();
          this.groupBox3.ResumeLayout(false);
          this.groupBox3.PerformLayout();
          this.groupBox4.ResumeLayout(false);
          this.groupBox4.PerformLayout();
          this.ResumeLayout(false);
          this.PerformLayout();

    }
    #endregion
}
}
