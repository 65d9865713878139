/*
 * Hosts an arbitrary WinForms control as the editor of a DataGrid column, showing it over a cell
 * while that cell is edited and painting the stored string otherwise. Edit places the control,
 * loads the row's string into it through SetControlText and marks the column as editing. Commit
 * hides the control and writes ControlText back to the row. For a plain CheckedListBox or the two
 * wrapper controls, the cell string is a delimiter-joined list of checked item texts. Otherwise it
 * is the control's Text. The _isEditing flag, shared across these methods, decides whether Commit
 * or Abort has anything to write.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Collections;

using GARRORIO.InternalPlugins.Common;

public class ControlDataGridColumn : DataGridColumnStyle {

	private Control _control;
	public Control Control { get { return _control; } }
	
	private Rectangle _cellBounds;
	private Rectangle _controlBounds;

	private bool _isEditing;
	private CurrencyManager _source;

    /// <summary>
    /// Separator used both to join checked items in ControlText and to split the cell string in
    /// SetControlText; the constructor sets it to a comma.
    /// </summary>
    private char _controlTextDelimiter;    
    public char ControlTextDelimiter
    {
        get
        {
            return _controlTextDelimiter;
        }
        set
        {
            _controlTextDelimiter = value;
        }
    }

	/// <summary>
	/// Each list case appends every checked item plus the delimiter and then cuts at the last
	/// delimiter, dropping only the trailing one. For example, checked "A" and "B" give "A,B," and
	/// then "A,B", while no checked items give "".
	/// </summary>
	public string ControlText {
		get {
            if (_control is CheckedListBox)
            {
                string list = "";
                foreach (object obj in (_control as CheckedListBox).CheckedItems)
                {
                    list += (obj.ToString() + _controlTextDelimiter.ToString());
                }
                if (list.LastIndexOf(_controlTextDelimiter) > -1)
                    list = list.Substring(0, list.LastIndexOf(_controlTextDelimiter));
                return list;
            }
            else if (_control is UserOpenForm)
            {
                string list = "";
                foreach (object obj in (_control as UserOpenForm).GetUserCheckedListBoxForm.GetCheckedListBox.CheckedItems)
                {
                    list += (obj.ToString() + _controlTextDelimiter.ToString());
                }
                if (list.LastIndexOf(_controlTextDelimiter) > -1)
                    list = list.Substring(0, list.LastIndexOf(_controlTextDelimiter));
                return list;
            }
            if (_control is TextBoxCheckedListBoxOpen)
            {
                string list = "";
                foreach (object obj in (_control as TextBoxCheckedListBoxOpen).GetUserCheckedListBoxForm.GetCheckedListBox.CheckedItems)
                {
                    list += (obj.ToString() + _controlTextDelimiter.ToString());
                }
                if (list.LastIndexOf(_controlTextDelimiter) > -1)
                    list = list.Substring(0, list.LastIndexOf(_controlTextDelimiter));
                return list;
            }
            else
            {
                return _control.Text;
            }
		}
	}	

	/// <summary>
	/// For a CheckedListBox this returns all items, checked or not; for any other control it is a
	/// one-element list holding Text.
	/// </summary>
	public IList ControlValues {
		get {
            if (_control is CheckedListBox)
            {
                return (_control as CheckedListBox).Items;
            }
            else
            {
                IList list = new ArrayList();
                list.Add(_control.Text);
                return list;
            }
		}
	}
	
	public ControlDataGridColumn(Control control) {
		
		_control = control;

		// The height captured here is reused by Edit, so later resizing of the control does not
		// change the editor height.
		_controlBounds = _control.Bounds;

		_control.Visible = false;
		
		_cellBounds = Rectangle.Empty;

        _controlTextDelimiter = ',';
	}

	/// <summary>
	/// List controls are rebuilt so that an item is checked exactly when its ToString equals one of
	/// the split parts. Matching is case-sensitive and nothing is trimmed, so "A, B" checks "A" but
	/// not "B". A null string becomes "", which splits to a single empty part.
	/// </summary>
	private void SetControlText(CurrencyManager source, int rowNum, string strValue) {
        if (strValue == null)
            strValue = "";
        if (_control is CheckedListBox)
        {
            string[] values = strValue.Split(_controlTextDelimiter);

            CheckedListBox clb = _control as CheckedListBox;
            object[] items = new object[clb.Items.Count];
            clb.Items.CopyTo(items, 0);
            // Items are copied out, cleared and re-added because re-adding is the step that sets
            // each item's checked state.
            clb.Items.Clear();
            foreach (object item in items)
            {
                clb.Items.Add(item, ItemIsChecked(values, item.ToString()));
            }
            if (!_isEditing)
            {
                _isEditing = true;
                ColumnStartedEditing(_control);
            }
        }
        else if (_control is UserOpenForm)
        {
            string[] values = strValue.Split(_controlTextDelimiter);

            CheckedListBox clb = (_control as UserOpenForm).GetUserCheckedListBoxForm.GetCheckedListBox;
            object[] items = new object[clb.Items.Count];
            clb.Items.CopyTo(items, 0);
            clb.Items.Clear();
            foreach (object item in items)
            {
                clb.Items.Add(item, ItemIsChecked(values, item.ToString()));
            }
            if (!_isEditing)
            {
                _isEditing = true;
                ColumnStartedEditing(_control);
            }
        }
        else if (_control is TextBoxCheckedListBoxOpen)
        {
            string[] values = strValue.Split(_controlTextDelimiter);

            TextBoxCheckedListBoxOpen tclb = _control as TextBoxCheckedListBoxOpen;
            CheckedListBox clb = tclb.GetUserCheckedListBoxForm.GetCheckedListBox;
            object[] items = new object[clb.Items.Count];
            clb.Items.CopyTo(items, 0);
            clb.Items.Clear();
            foreach (object item in items)
            {
                clb.Items.Add(item, ItemIsChecked(values, item.ToString()));
            }
            // Copies the inner form's text into the wrapper's text box so the visible summary
            // matches the new checks.
            tclb.TextBox1.Text = tclb.GetUserCheckedListBoxForm.Text;
            
            if (!_isEditing)
            {
                _isEditing = true;
                ColumnStartedEditing(_control);
            }
        }
        else
        {
            // This branch reads the row value again rather than using strValue.
            _control.Text = GetColumnValueAtRow(source, rowNum) as string;
            if (!_isEditing)
            {
                _isEditing = true;
                ColumnStartedEditing(_control);
            }
        }
	}

    private bool ItemIsChecked(IList items, string value)
    {
        for (int i = 0; i < items.Count; i++)
            if (items[i].ToString() == value)
                return true;
        return false;
    }

	protected override void Abort(int rowNum) {
		// Mono's DataGrid ends an edit in a read-only grid with Abort where .NET's commits it (the
		// grid's ReadOnly does not cover this column's own control), so under Mono it commits here.
		if (_isEditing && !ReadOnly && DataGridTableStyle.DataGrid.ReadOnly && Type.GetType("Mono.Runtime") != null) {
			Commit(_source, rowNum);
			return;
		}
		_isEditing = false;
		Invalidate();
	}
	protected override bool Commit(CurrencyManager dataSource, int rowNum) {

		_control.Hide();
		if (!_isEditing)
			return true;
		// The flag is cleared before writing, so if the write throws, Abort takes its plain path
		// instead of calling Commit again.
		_isEditing = false;

		try {
			SetColumnValueAtRow(dataSource, rowNum, ControlText);
		}
		catch (Exception) {
			Abort(rowNum);
			return false;
		}

		Invalidate();

		return true;
	}
	/// <summary>
	/// The editor sits at the cell's top-left, keeps its own width and uses the constructor-time
	/// height. The value is loaded and editing starts even when the cell is not visible; only
	/// visibility differs.
	/// </summary>
	protected override void Edit(CurrencyManager source, int rowNum, Rectangle bounds, bool readOnly, string instantText, bool cellIsVisible) {

		_cellBounds = bounds;
		// Kept so that Abort can commit later without being handed a CurrencyManager.
		_source = source;

        if (cellIsVisible)
        {
            _control.Bounds = new Rectangle(
                _cellBounds.X,
                _cellBounds.Y,
                _control.Width,
                _controlBounds.Height);

            SetControlText(source, rowNum, GetColumnValueAtRow(source, rowNum) as string);
            _control.Visible = true;
        }
        else
        {
            SetControlText(source, rowNum, GetColumnValueAtRow(source, rowNum) as string);
            _control.Visible = false;
        }
		if (_control.Visible)
			DataGridTableStyle.DataGrid.Invalidate(bounds);
	}
	protected override Size GetPreferredSize(Graphics g, object value) {

		Size size = new Size();
		size.Height = _control.Height;
		size.Width = _control.Width;
		return size;
	}
	protected override int GetMinimumHeight() {
		// Stays 0 until Edit has recorded a cell's bounds.
		return _cellBounds.Height;
	}
	protected override int GetPreferredHeight(Graphics g, object value) {
		return _control.Height;
	}
	protected override void Paint(Graphics g, Rectangle bounds, CurrencyManager source, int rowNum) {
		Paint(g, bounds, source, rowNum, false);
	}
	protected override void Paint(Graphics g, Rectangle bounds, CurrencyManager source, int rowNum, bool alignToRight) {
		Paint(g, bounds, source, rowNum, Brushes.Red, Brushes.Blue, alignToRight);
	}
	protected override void Paint(Graphics g, Rectangle bounds, CurrencyManager source, int rowNum, Brush backBrush, Brush foreBrush, bool alignToRight) {

		string strValue = GetColumnValueAtRow(source, rowNum) as string;

		Rectangle r = bounds;

		// The text is drawn 2 pixels lower and 2 pixels shorter than the filled background.
		g.FillRectangle(backBrush, r);
		r.Offset(0, 2);
		r.Height -= 2;
		g.DrawString(strValue, DataGridTableStyle.DataGrid.Font, foreBrush, r);
	}
	/// <summary>
	/// Moves the editor control out of its previous parent and into the grid's own Controls, so
	/// Edit's cell coordinates place it over the right cell.
	/// </summary>
	protected override void SetDataGridInColumn(DataGrid value) {
		base.SetDataGridInColumn(value);
		if (_control.Parent != null)
            _control.Parent.Controls.Remove(_control);        
        if (value != null)
            value.Controls.Add(_control);
	}
}
