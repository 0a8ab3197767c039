/*
 * Turns a details-mode ListView into a schedule table with five columns (Delete, Profile Name,
 * Start Time, Frequency, Pause) whose cells are edited in place. A mouse press records the row
 * under the pointer and its coordinates; a double click then works out the column from the column
 * widths, commits any unfinished time or frequency edit, and moves the matching editor control
 * over the cell. The combo editors write a chosen value straight into the cell, while the time box
 * and the frequency combo keep the typed text in subItemText and write it back through pflush on
 * Enter or when the selection changes. The frequency combo lets digits only into fixed positions
 * worked out by setfreqpos.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace SyncMaster
{
public class ListViewSched : ListView
{
    private System.Windows.Forms.ColumnHeader columnHeader1;
    private System.Windows.Forms.ColumnHeader columnHeader2;
    private System.Windows.Forms.ColumnHeader columnHeader3;
    private System.Windows.Forms.ColumnHeader columnHeader4;
    private System.Windows.Forms.ColumnHeader columnHeader5;
    /// <summary>
    /// Row under the last mouse press; the double-click and combo handlers edit this row.
    /// </summary>
    private ListViewItem item;
    /// <summary>
    /// Pointer position of the last press; X picks the clicked column.
    /// </summary>
    private int X = 0;
    private int Y = 0;
    /// <summary>
    /// Flipped by a double click that lands on no editable column.
    /// </summary>
    public System.Windows.Forms.CheckBox pdel = new System.Windows.Forms.CheckBox();
    public System.Windows.Forms.ComboBox pname = new System.Windows.Forms.ComboBox();
    public System.Windows.Forms.TextBox ptime = new System.Windows.Forms.TextBox();
    public System.Windows.Forms.ComboBox frequencyCombo = new System.Windows.Forms.ComboBox();
    public System.Windows.Forms.ComboBox ppause = new System.Windows.Forms.ComboBox();
    /// <summary>
    /// Top of the first row and the row height, measured on the first press with rows present; -1
    /// until then.
    /// </summary>
    private int coheight = -1;
    private int itmheight = -1;
    /// <summary>
    /// Pending text of the open time or frequency editor, written to the cell by pflush or by the
    /// next double click.
    /// </summary>
    private string subItemText = "";
    /// <summary>
    /// Column index of the clicked cell; 0 when the click hit no editable column.
    /// </summary>
    private int selectedSubItem = 0;
    /// <summary>
    /// Digit-entry state of the frequency combo: pfstyle (0 allows no digits; 3 or 4 as set by
    /// setfreqpos), the position counter pfpos, and the field's start and length.
    /// </summary>
    private int pfstyle = 0, pfpos = 0, pfstart = 0, pflen = 0;
    /// <summary>
    /// Row index with an open time or frequency edit, or -1 when none is open.
    /// </summary>
    private int ptimesel = -1;
    private int pfreqsel = -1;

    /// <summary>
    /// The four editors start hidden at zero size as child controls, ready to be placed over a
    /// cell; the five columns are set up after them.
    /// </summary>
    public  ListViewSched()
    {

        // pname
        pname.Size = new System.Drawing.Size(0,0);
        pname.Location = new System.Drawing.Point(0,0);
        // Sorted keeps profile names in alphabetical order whatever order they are added in.
        pname.Sorted = true;
        Controls.AddRange(new Control[] {pname});
        pname.SelectedIndexChanged += new System.EventHandler(pname_Selected);
        pname.LostFocus += new System.EventHandler(pname_FocusExit);
        pname.DropDownStyle = ComboBoxStyle.DropDownList;
        pname.TabIndex=1;
        pname.Hide();

        // ptime
        ptime.Text = "";
        ptime.KeyUp += new KeyEventHandler(ptime_KeyUp);
        ptime.KeyPress += new KeyPressEventHandler(ptime_KeyPress);
        ptime.Size = new System.Drawing.Size(0,0);
        ptime.Location = new System.Drawing.Point(0,0);
        this.Controls.Add(ptime);
        ptime.TabIndex=2;
        ptime.Hide();

        //frequencyCombo
        frequencyCombo.Size = new System.Drawing.Size(0,0);
        frequencyCombo.Location = new System.Drawing.Point(0,0);
        Controls.AddRange(new Control[] {frequencyCombo});
        frequencyCombo.SelectedIndexChanged += new System.EventHandler(pfreq_Selected);
        frequencyCombo.Click += new EventHandler(pfreq_Click);
        frequencyCombo.LostFocus += new System.EventHandler(pfreqFocusExit);
        frequencyCombo.KeyUp += new KeyEventHandler(pfreqKeyUp);
        frequencyCombo.KeyPress += new KeyPressEventHandler(pfreq_KeyPress);
        // DropDown allows typed text, which pfreq_KeyPress filters.
        frequencyCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDown;
        frequencyCombo.TabIndex=3;
        frequencyCombo.Hide();

        //ppause
        ppause.Size = new System.Drawing.Size(56, 20);
        ppause.Location = new System.Drawing.Point(0,0);
        Controls.AddRange(new Control[] {ppause});
        ppause.SelectedIndexChanged += new System.EventHandler(ppause_Selected);
        ppause.LostFocus += new System.EventHandler(ppause_FocusExit);
        ppause.DropDownStyle = ComboBoxStyle.DropDownList;
        ppause.TabIndex=4;
        ppause.Hide();

        this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
        this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
        this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
        this.columnHeader4 = new System.Windows.Forms.ColumnHeader();
        this.columnHeader5 = new System.Windows.Forms.ColumnHeader();
        this.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
                                              this.columnHeader1,
                                              this.columnHeader2,
                                              this.columnHeader3,
                                              this.columnHeader4,
                                              this.columnHeader5});
        this.Name = "listViewSched";
        this.Size = new System.Drawing.Size(0, 0);
        this.TabIndex = 0;
        this.FullRowSelect = true;
        this.CheckBoxes = true;
        this.View = System.Windows.Forms.View.Details;
        this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.ListViewMouseDown);
        this.DoubleClick += new System.EventHandler(this.ListViewDoubleClick);
        this.SelectedIndexChanged += new System.EventHandler(ListViewSelect);
        this.GridLines = true;
        this.columnHeader1.Text = "Delete";
        this.columnHeader1.Width = 50;
        this.columnHeader2.Text = "Profile Name";
        this.columnHeader2.Width = 120;
        this.columnHeader3.Text = "Start Time";
        this.columnHeader3.Width = 120 ;
        this.columnHeader4.Text = "Frequency";
        this.columnHeader4.Width = 120 ;
        this.columnHeader5.Text = "Pause" ;
        this.columnHeader5.Width = 60;
    }

    private void ptime_KeyUp(object sender, KeyEventArgs e)
    {
        // Copying on each key release gives pflush the latest text.
        subItemText = ptime.Text;
    }

    private void ptime_KeyPress(object sender, KeyPressEventArgs e) 
    {
        // Enter commits the edit through pflush.
        if(e.KeyChar == '\r') pflush();
    }

    /// <summary>
    /// Only digits, backspace and Enter get through, and digits only inside the field set by
    /// setfreqpos.
    /// </summary>
    private void pfreq_KeyPress(object sender, KeyPressEventArgs e) 
    {
        //if backspace is pressed
        if(e.KeyChar == '\b')
        {
            if(pfstyle != 0)
            {
                // Backspace is allowed while the counter is inside the current field, e.g. pfpos 7
                // with field 6 to 8.
                if (pfpos > pfstart && pfpos <= pflen+pfstart)
                {
                    e.Handled = false;
                    pfpos--;
                }
                else if (pfstyle == 4 && pfpos == 9)
                {
                    frequencyCombo.SelectionStart = pfstart = 6;
                    frequencyCombo.SelectionLength = 2;
                    e.Handled = false;
                    pfpos -= 3;
                }
                else
                    e.Handled = true;
            }
            else e.Handled = true;
        } else if(e.KeyChar == '\r') 
        {
            e.Handled = true;
            pflush();
        } else if (pfstyle == 0) e.Handled=true; 
        else if (e.KeyChar < 48 || e.KeyChar > 57) 
        {
            // Codes 48 to 57 are '0' to '9'; anything else is refused, and with pfstyle 0 every
            // key is refused.
            e.Handled = true; 
        }
        else if (pfpos >= pflen+pfstart)
        {
            // A full field: style 3 takes no more digits; style 4 moves on to a second field at 9
            // unless the counter is past 10.
            if (pfstyle == 3) e.Handled=true;
            else if(pfpos > 10) e.Handled=true;
            else
            {
                e.Handled=false;
                // Trace for style 4: two digits take pfpos from 6 to 8, the third moves the
                // selection to 9 and pfpos to 10, one more gives 11, and later digits are refused.
                frequencyCombo.SelectionStart=pfstart=9;
                frequencyCombo.SelectionLength=2;
                pfpos+=2;
            }
        } else 
        {
            e.Handled=false;
            pfpos++; 
        }
    }

    private void pfreqKeyUp(object sender, KeyEventArgs e)
    {
        subItemText = frequencyCombo.Text;
    }

    /// <summary>
    /// A list choice goes straight into the clicked cell and resets the digit field for the new
    /// text; subItemText takes it too, so a later pflush writes the same value.
    /// </summary>
    private void pfreq_Selected(object sender, System.EventArgs e)
    {
        int ix = frequencyCombo.SelectedIndex;
        if(ix >= 0)
        {
            string text = frequencyCombo.Items[ix].ToString();
            item.SubItems[selectedSubItem].Text = text;
            setfreqpos();
            subItemText = text;
        }
    }

    private void pfreqFocusExit(object sender, System.EventArgs e)
    {
        // Losing focus hides the editor without writing; the pending text stays in subItemText.
        frequencyCombo.Hide();
    }

    private void pfreq_Click(object sender, System.EventArgs e)
    {
        // Each click selects the digit field again.
        setfreqpos();
    }

    private void pname_Selected(object sender, System.EventArgs e)
    {
        int ix = pname.SelectedIndex;
        if(ix >= 0)
        {
            string text = pname.Items[ix].ToString();
            // The chosen profile goes straight into the clicked cell of item, with no pflush step.
            item.SubItems[selectedSubItem].Text = text;
        }
    }

    private void pname_FocusExit(object sender, System.EventArgs e)
    {
        pname.Hide();
    }

    private void ppause_Selected(object sender, System.EventArgs e)
    {
        int ix = ppause.SelectedIndex;
        if(ix >= 0)
        {
            string text = ppause.Items[ix].ToString();
            item.SubItems[selectedSubItem].Text = text;
        }
    }

    private void ppause_FocusExit(object sender, System.EventArgs e)
    {
        ppause.Hide();
    }

    public void ListViewDoubleClick(object sender, System.EventArgs e)
    {
        // left and right start as the bounds of column 1 and move one column right on each loop
        // step.
        int left = Columns[0].Width;
        int right = Columns[1].Width + left;

        BestFtp.sform.save.Visible = false;

        // determine which subItem was double clicked

        item.Checked = false;

        // A click on no editable column, the delete column among them, toggles delete below.
        selectedSubItem = 0;
        // E.g. widths 50, 120, 120, 120, 60 and X = 200: column 1 spans 50-170 and column 2 spans
        // 170-290, so selectedSubItem is 2 (Start Time). The bounds are exclusive, so X exactly on
        // a border or inside the Delete column leaves 0.
        for (int i=1 ; i < Columns.Count ; ++i)
        {
            if (X > left && X < right)
            {
                selectedSubItem = i;
                break;
            }
            left = right;
            if (i + 1 < Columns.Count) right = right + Columns[i + 1].Width;
        }
        // A time or frequency edit still open on any row is written back before the new editor
        // opens, without the focus check pflush makes.
        if(ptimesel >= 0) 
        {
            Items[ptimesel].SubItems[2].Text = subItemText;
            ptimesel = -1;
            ptime.Hide();
        }
        else if(pfreqsel >= 0) 
        {
            Items[pfreqsel].SubItems[3].Text = subItemText;
            pfreqsel = -1;
            frequencyCombo.Hide();
        }

        // The editor opens with the cell's current text.
        subItemText = item.SubItems[selectedSubItem].Text;

        string name = Columns[selectedSubItem].Text;
        // Columns are matched by parts of their header text, so a renamed header changes which
        // editor opens.
        if (name.Contains("Prof"))
        {
            // The editor takes the cell's width and the row's height and top.
            pname.Size = new System.Drawing.Size(right-left, item.Bounds.Bottom-item.Bounds.Top);
            pname.Location = new System.Drawing.Point(left, item.Bounds.Y);
            overitems(pname);
            pname.Show();
            pname.Text = subItemText;
            pname.SelectAll();
        }
        else if (name.Contains("Freq"))
        {
            frequencyCombo.Size = new System.Drawing.Size(right-left, item.Bounds.Bottom-item.Bounds.Top);
            frequencyCombo.Location = new System.Drawing.Point(left, item.Bounds.Y);
            overitems(frequencyCombo);
            frequencyCombo.Show();
            frequencyCombo.Text = subItemText;
            // The row's own index, whether or not the list is scrolled.
            pfreqsel = item.Index;
            // No text is selected at first; a click on the combo runs setfreqpos to select the
            // digit field.
            frequencyCombo.SelectionStart=0;
            frequencyCombo.SelectionLength=0;
        }
        else if (name.Contains("Time"))
        {
            ptime.Size = new System.Drawing.Size(right-left, item.Bounds.Bottom-item.Bounds.Top);
            ptime.Location = new System.Drawing.Point(left, item.Bounds.Y);
            // The editor starts from the clicked cell's value.
            ptime.Text = subItemText;
            // An empty cell starts from the current local time in MM-dd-yyyy HH:mm.
            if (ptime.Text == "")
            {
                DateTime dt = DateTime.Now;
                ptime.Text = string.Format("{0:MM-dd-yyyy HH:mm}",dt);
            }
            // The row's own index, as for the frequency editor.
            ptimesel = item.Index;
            overitems(ptime);
            ptime.Show();
            ptime.Focus();
        }
        else if (name.Contains("Pau"))
        {
            ppause.Location = new System.Drawing.Point(left, item.Bounds.Y);
            overitems(ppause);
            ppause.Show();
            ppause.Text = subItemText;
            ppause.SelectAll();
        }
        else
        {
            // Any other column flips pdel.
            if(pdel.Checked) pdel.Checked = false;
            else pdel.Checked = true;
        }
    }

    /// <summary>
    /// Mono raises its own item window over the editors while it handles the double click; added
    /// again once the click is over, an editor shows over the cell.
    /// </summary>
    private void overitems(Control editor)
    {
        // BeginInvoke runs the re-add after the current message has been handled.
        BeginInvoke((MethodInvoker) delegate
        {
            // Removing a control drops its focus, so focus is given back if the editor had it.
            bool focused = editor.Focused;
            Controls.Remove(editor);
            Controls.Add(editor);
            if (focused) editor.Focus();
        });
    }

    /// <summary>
    /// Text starting with 'M' allows no digits; otherwise the field starts at character 6 and is
    /// two characters long when the text has a ':', else it runs up to the last space.
    /// </summary>
    private void setfreqpos()
    {
        // Texts shorter than six characters leave the previous field settings unchanged.
        if (frequencyCombo.Text == "" || frequencyCombo.Text.Length < 6) return;

        if (frequencyCombo.Text[0] == 'M')
        {
            pfstyle = 0;
            frequencyCombo.SelectionStart = 0;
            frequencyCombo.SelectionLength = 0;
        }
        else 
        {
            frequencyCombo.SelectionStart=pfstart=pfpos=6;
            if(frequencyCombo.Text.Contains(":"))
            {
                pfstyle = 4;
                frequencyCombo.SelectionLength = pflen = 2;
            }
            else 
            {
                pfstyle = 3;
                pflen = 3;
                // pflen 3 caps typing at three digits whatever the length of the selected span.
                frequencyCombo.SelectionLength = frequencyCombo.Text.LastIndexOf(' ') - pfstart;
            }
        }            
    }

    private void ListViewSelect(object sender, System.EventArgs e)
    {
        // Each selection change tries to commit the open edit.
        pflush();
    }

    /// <summary>
    /// Writes subItemText into column 2 (time) or 3 (frequency) of the edited row and hides its
    /// editor, but only while that row has focus and its index is still in range; otherwise the
    /// edit stays open.
    /// </summary>
    public void pflush()
    {
        int itmcnt = Items.Count;
        if (ptimesel >= 0 && ptimesel < itmcnt && Items[ptimesel].Focused) 
        {
            Items[ptimesel].SubItems[2].Text = subItemText;
            ptimesel = -1;
            ptime.Hide();
        }
        else if (pfreqsel >= 0 && pfreqsel < itmcnt && Items[pfreqsel].Focused) 
        {
            Items[pfreqsel].SubItems[3].Text = subItemText;
            pfreqsel = -1;
            frequencyCombo.Hide();
        }
    }

    public void ListViewMouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
    {
        // Row geometry is taken once, from the first row; a value above 0 is kept from then on.
        if (coheight <= 0 && Items.Count > 0)
        {
            coheight = Items[0].Bounds.Top;
            itmheight = Items[0].Bounds.Bottom - coheight;
        }

        // GetItemAt gives null when the press is not on a row; ListViewDoubleClick works on this
        // row and on X.
        item = GetItemAt(e.X, e.Y);
        X = e.X;
        Y = e.Y;
    }
}
}
