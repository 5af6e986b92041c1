/*
 * Shows a modal dialog for editing a TrafficViewer's include, exclude and highlight rules, using
 * one tab and one check-box ListView for each kind of rule. The constructor copies each rule into
 * a list row: the row's Tag holds the rule object, its check box holds Enabled, and its sub-items
 * show the rule's fields. Add, edit, remove and reorder act only on the rows of the tab that is
 * showing, and each change enables Apply. ApplyButton_Click, which also runs for OK, writes the
 * three lists back to the viewer in row order and saves its options. IdleHandler enables the row
 * buttons to match the current tab's selection.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using HttpSpy.Utils;

namespace HttpSpy.Forms
{
    public class FilterHighlightDialog : System.Windows.Forms.Form
    {
        /// <summary>
        /// Stays null. Dispose skips it when it is null.
        /// </summary>
        protected System.ComponentModel.Container components;
        protected System.Windows.Forms.TabControl m_TabControl;
        protected System.Windows.Forms.TabPage m_IncludeTab;
        protected System.Windows.Forms.TabPage m_HighlightTab;
        protected System.Windows.Forms.ListView m_IncludeList;
        protected System.Windows.Forms.ListView m_ExcludeList;
        protected System.Windows.Forms.ColumnHeader columnHeader1;
        protected System.Windows.Forms.ColumnHeader columnHeader2;
        protected System.Windows.Forms.ListView m_HighlightList;
        protected System.Windows.Forms.ColumnHeader columnHeader3;
        protected System.Windows.Forms.ColumnHeader columnHeader4;
        protected System.Windows.Forms.ColumnHeader columnHeader5;
        protected System.Windows.Forms.ColumnHeader columnHeader6;
        protected System.Windows.Forms.TabPage m_ExcludeTab;
        protected System.Windows.Forms.Button m_OkayButton;
        protected System.Windows.Forms.Button m_CancelButton;
        protected System.Windows.Forms.Button m_ApplyButton;
        protected System.Windows.Forms.Button m_EditButton;
        protected System.Windows.Forms.Button m_RemoveButton;
        protected System.Windows.Forms.Button m_AddButton;
        protected System.Windows.Forms.Button m_DownButton;
        protected System.Windows.Forms.Button m_UpButton;
        protected System.Windows.Forms.ColumnHeader columnHeader7;
        protected System.Windows.Forms.ColumnHeader columnHeader8;
        protected System.Windows.Forms.ColumnHeader columnHeader9;
        protected System.Windows.Forms.ColumnHeader columnHeader10;
        protected System.Windows.Forms.ColumnHeader columnHeader11;
        protected System.Windows.Forms.ColumnHeader columnHeader12;
        protected System.Windows.Forms.ColumnHeader columnHeader13;
        protected System.Windows.Forms.ColumnHeader columnHeader14;

        /// <summary>
        /// Supplies the starting rules. ApplyButton_Click assigns the edited arrays back to it and
        /// saves its options.
        /// </summary>
        protected TrafficViewer		m_TrafficViewer;

        /// <summary>
        /// Needs an exact match on the whole flag value. Zero, or any set of bits that matches no
        /// case, returns "Nothing".
        /// </summary>
        protected static string GetSearchDescription(TrafficSearchFlags flags)
        {
            switch (flags)
            {
                case TrafficSearchFlags.URL:
                    return "URL Only";
                case TrafficSearchFlags.HEADER:
                    return "Header Only";
                case TrafficSearchFlags.BODY:
                    return "Body Only";
                case TrafficSearchFlags.URL | TrafficSearchFlags.HEADER:
                    return "URL & Header";
                case TrafficSearchFlags.URL | TrafficSearchFlags.BODY:
                    return "URL & Body";
                case TrafficSearchFlags.HEADER | TrafficSearchFlags.BODY:
                    return "Header & Body";
                case TrafficSearchFlags.EVERYTHING:
                    return "Everything";
            }

            return "Nothing";
        }

        /// <summary>
        /// Every row gets a blank first sub-item under the 20-pixel check-box column. The sub-items
        /// added after it then sit at indices 1 (name), 2 (regex) and 3 (search), plus 4 (font
        /// style) and 5 (color) for highlights. The edit methods write to these fixed indices.
        /// </summary>
        public FilterHighlightDialog( TrafficViewer trafficViewer )
        {
            components = null;
            m_TrafficViewer = trafficViewer;
            
            InitializeComponent();

            foreach ( TrafficFilter filter in m_TrafficViewer.IncludeFilters )
            {
                ListViewItem lItem = new ListViewItem();

                lItem.Tag = filter;
                // The check box shows the rule's current Enabled state. ApplyButton_Click later
                // copies the check box back onto this same Tag object.
                lItem.Checked = filter.Enabled;
                lItem.SubItems.Add( filter.Name );
                lItem.SubItems.Add( filter.Regex.ToString() );
                lItem.SubItems.Add( GetSearchDescription( filter.SearchFlags ) );

                m_IncludeList.Items.Add( lItem );
            }

            foreach ( TrafficFilter filter in m_TrafficViewer.ExcludeFilters )
            {
                ListViewItem lItem = new ListViewItem();

                lItem.Tag = filter;
                lItem.Checked = filter.Enabled;
                lItem.SubItems.Add( filter.Name );
                lItem.SubItems.Add( filter.Regex.ToString() );
                lItem.SubItems.Add( GetSearchDescription( filter.SearchFlags ) );

                m_ExcludeList.Items.Add( lItem );
            }

            foreach ( TrafficHighlight highlight in m_TrafficViewer.HighlightFilters )
            {
                ListViewItem lItem = new ListViewItem();

                lItem.Tag = highlight;
                lItem.Checked = highlight.Enabled;
                lItem.SubItems.Add( highlight.Name );
                lItem.SubItems.Add( highlight.Regex.ToString() );
                lItem.SubItems.Add( GetSearchDescription( highlight.SearchFlags ) );
                lItem.SubItems.Add( highlight.FontStyle.ToString() );
                lItem.SubItems.Add( highlight.Color.Name );

                m_HighlightList.Items.Add( lItem );
            }

            // We need to change the button style to systemcolor flat style on XP and newer OS.
            if ( Environment.OSVersion.Version.Major > 5 || 
                ( Environment.OSVersion.Version.Major > 4 && Environment.OSVersion.Version.Minor > 0 ) )
            {
                m_OkayButton.FlatStyle = m_CancelButton.FlatStyle =
                    m_ApplyButton.FlatStyle = m_EditButton.FlatStyle =
                    m_RemoveButton.FlatStyle = m_AddButton.FlatStyle = 
                    m_DownButton.FlatStyle = m_UpButton.FlatStyle = FlatStyle.System;
            }

            // Application.Idle is a static event, so the application keeps a reference to this
            // form until Dispose removes the handler.
            Application.Idle += new EventHandler( IdleHandler );
        }

        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                // Removing a new delegate works because delegates compare equal by target and
                // method. Without this line, IdleHandler would keep running against disposed
                // controls after the form closes.
                Application.Idle -= new EventHandler( IdleHandler );
                if (components != null) 
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        /// <summary>
        /// Runs every time the message loop goes idle, so the button states always follow the
        /// latest selection. With MultiSelect off, a list has at most one selected row, so
        /// SelectedIndices[0] is the whole selection.
        /// </summary>
        public void IdleHandler( object sender, EventArgs e )
        {
            ListView lView = null;

            // SelectedIndex follows the order the pages were added to the TabControl (include,
            // exclude, highlight). It does not follow each page's TabIndex property, which puts
            // Highlight at 1 and Exclude at 2.
            switch ( m_TabControl.SelectedIndex )
            {
                case 0:
                    lView = m_IncludeList;
                    break;
                case 1:
                    lView = m_ExcludeList;
                    break;
                case 2:
                    lView = m_HighlightList;
                    break;
                default:
                    return;
            }

            m_EditButton.Enabled = lView.SelectedIndices.Count > 0;
            m_RemoveButton.Enabled = lView.SelectedIndices.Count > 0;
            // Up needs a row above the selection, and Down needs a row below it. In a list of
            // three rows, selecting row 0 disables Up, and selecting row 2 disables Down.
            m_UpButton.Enabled = lView.SelectedIndices.Count > 0 && lView.SelectedIndices[ 0 ] > 0;
            m_DownButton.Enabled = lView.SelectedIndices.Count > 0 && 
                lView.SelectedIndices[ 0 ] < lView.Items.Count - 1;
        }

        /// <summary>
        /// OK and Apply share ApplyButton_Click. Because OK has DialogResult.OK, the dialog closes
        /// after that handler runs. Apply starts disabled and is enabled by edits. A double-click
        /// on any of the three lists goes to the edit path. ItemCheck is not wired here.
        /// </summary>
        protected void InitializeComponent()
        {
            this.m_OkayButton = new System.Windows.Forms.Button();
            this.m_CancelButton = new System.Windows.Forms.Button();
            this.m_ApplyButton = new System.Windows.Forms.Button();
            this.m_TabControl = new System.Windows.Forms.TabControl();
            this.m_IncludeTab = new System.Windows.Forms.TabPage();
            this.m_IncludeList = new System.Windows.Forms.ListView();
            this.columnHeader12 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader9 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
            this.m_ExcludeTab = new System.Windows.Forms.TabPage();
            this.m_ExcludeList = new System.Windows.Forms.ListView();
            this.columnHeader13 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader10 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader7 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader8 = new System.Windows.Forms.ColumnHeader();
            this.m_HighlightTab = new System.Windows.Forms.TabPage();
            this.m_HighlightList = new System.Windows.Forms.ListView();
            this.columnHeader14 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader11 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader4 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader5 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader6 = new System.Windows.Forms.ColumnHeader();
            this.m_AddButton = new System.Windows.Forms.Button();
            this.m_EditButton = new System.Windows.Forms.Button();
            this.m_RemoveButton = new System.Windows.Forms.Button();
            this.m_UpButton = new System.Windows.Forms.Button();
            this.m_DownButton = new System.Windows.Forms.Button();
            this.m_TabControl.SuspendLayout();
            this.m_IncludeTab.SuspendLayout();
            this.m_ExcludeTab.SuspendLayout();
            this.m_HighlightTab.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_OkayButton
            // 
            this.m_OkayButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.m_OkayButton.Location = new System.Drawing.Point(335, 285);
            this.m_OkayButton.Name = "m_OkayButton";
            this.m_OkayButton.TabIndex = 8;
            this.m_OkayButton.Text = "OK";
            this.m_OkayButton.Click += new System.EventHandler(this.ApplyButton_Click);
            // 
            // m_CancelButton
            // 
            this.m_CancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.m_CancelButton.Location = new System.Drawing.Point(420, 285);
            this.m_CancelButton.Name = "m_CancelButton";
            this.m_CancelButton.TabIndex = 9;
            this.m_CancelButton.Text = "Cancel";
            // 
            // m_ApplyButton
            // 
            this.m_ApplyButton.Enabled = false;
            this.m_ApplyButton.Location = new System.Drawing.Point(505, 285);
            this.m_ApplyButton.Name = "m_ApplyButton";
            this.m_ApplyButton.TabIndex = 10;
            this.m_ApplyButton.Text = "Apply";
            this.m_ApplyButton.Click += new System.EventHandler(this.ApplyButton_Click);
            // 
            // m_TabControl
            // 
            this.m_TabControl.Controls.AddRange(new System.Windows.Forms.Control[] {
                                                                                       this.m_IncludeTab,
                                                                                       this.m_ExcludeTab,
                                                                                       this.m_HighlightTab});
            this.m_TabControl.Location = new System.Drawing.Point(10, 10);
            this.m_TabControl.Name = "m_TabControl";
            this.m_TabControl.SelectedIndex = 0;
            this.m_TabControl.Size = new System.Drawing.Size(570, 265);
            this.m_TabControl.TabIndex = 11;
            // 
            // m_IncludeTab
            // 
            this.m_IncludeTab.Controls.AddRange(new System.Windows.Forms.Control[] {
                                                                                       this.m_IncludeList});
            this.m_IncludeTab.Location = new System.Drawing.Point(4, 22);
            this.m_IncludeTab.Name = "m_IncludeTab";
            this.m_IncludeTab.Size = new System.Drawing.Size(562, 239);
            this.m_IncludeTab.TabIndex = 0;
            this.m_IncludeTab.Text = "Include Filters";
            // 
            // m_IncludeList
            // 
            this.m_IncludeList.CheckBoxes = true;
            this.m_IncludeList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
                                                                                            this.columnHeader12,
                                                                                            this.columnHeader9,
                                                                                            this.columnHeader1,
                                                                                            this.columnHeader2});
            this.m_IncludeList.FullRowSelect = true;
            this.m_IncludeList.GridLines = true;
            this.m_IncludeList.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.m_IncludeList.HideSelection = false;
            this.m_IncludeList.Location = new System.Drawing.Point(10, 10);
            this.m_IncludeList.MultiSelect = false;
            this.m_IncludeList.Name = "m_IncludeList";
            this.m_IncludeList.Size = new System.Drawing.Size(460, 220);
            this.m_IncludeList.TabIndex = 0;
            this.m_IncludeList.View = System.Windows.Forms.View.Details;
            this.m_IncludeList.DoubleClick += new System.EventHandler(this.List_DoubleClick);
            // 
            // columnHeader12
            // 
            this.columnHeader12.Text = "";
            this.columnHeader12.Width = 20;
            // 
            // columnHeader9
            // 
            this.columnHeader9.Text = "Name";
            this.columnHeader9.Width = 100;
            // 
            // columnHeader1
            // 
            this.columnHeader1.Text = "Regular Expression";
            this.columnHeader1.Width = 125;
            // 
            // columnHeader2
            // 
            this.columnHeader2.Text = "Search Where";
            this.columnHeader2.Width = 84;
            // 
            // m_ExcludeTab
            // 
            this.m_ExcludeTab.Controls.AddRange(new System.Windows.Forms.Control[] {
                                                                                       this.m_ExcludeList});
            this.m_ExcludeTab.Location = new System.Drawing.Point(4, 22);
            this.m_ExcludeTab.Name = "m_ExcludeTab";
            this.m_ExcludeTab.Size = new System.Drawing.Size(562, 239);
            this.m_ExcludeTab.TabIndex = 2;
            this.m_ExcludeTab.Text = "Exclude Filters";
            // 
            // m_ExcludeList
            // 
            this.m_ExcludeList.CheckBoxes = true;
            this.m_ExcludeList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
                                                                                            this.columnHeader13,
                                                                                            this.columnHeader10,
                                                                                            this.columnHeader7,
                                                                                            this.columnHeader8});
            this.m_ExcludeList.FullRowSelect = true;
            this.m_ExcludeList.GridLines = true;
            this.m_ExcludeList.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.m_ExcludeList.HideSelection = false;
            this.m_ExcludeList.Location = new System.Drawing.Point(10, 10);
            this.m_ExcludeList.MultiSelect = false;
            this.m_ExcludeList.Name = "m_ExcludeList";
            this.m_ExcludeList.Size = new System.Drawing.Size(460, 220);
            this.m_ExcludeList.TabIndex = 0;
            this.m_ExcludeList.View = System.Windows.Forms.View.Details;
            this.m_ExcludeList.DoubleClick += new System.EventHandler(this.List_DoubleClick);
            // 
            // columnHeader13
            // 
            this.columnHeader13.Text = "";
            this.columnHeader13.Width = 20;
            // 
            // columnHeader10
            // 
            this.columnHeader10.Text = "Name";
            this.columnHeader10.Width = 100;
            // 
            // columnHeader7
            // 
            this.columnHeader7.Text = "Regular Expression";
            this.columnHeader7.Width = 125;
            // 
            // columnHeader8
            // 
            this.columnHeader8.Text = "Search Where";
            this.columnHeader8.Width = 84;
            // 
            // m_HighlightTab
            // 
            this.m_HighlightTab.Controls.AddRange(new System.Windows.Forms.Control[] {
                                                                                         this.m_HighlightList});
            this.m_HighlightTab.Location = new System.Drawing.Point(4, 22);
            this.m_HighlightTab.Name = "m_HighlightTab";
            this.m_HighlightTab.Size = new System.Drawing.Size(562, 239);
            this.m_HighlightTab.TabIndex = 1;
            this.m_HighlightTab.Text = "Highlight Filters";
            // 
            // m_HighlightList
            // 
            this.m_HighlightList.CheckBoxes = true;
            this.m_HighlightList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
                                                                                              this.columnHeader14,
                                                                                              this.columnHeader11,
                                                                                              this.columnHeader3,
                                                                                              this.columnHeader4,
                                                                                              this.columnHeader5,
                                                                                              this.columnHeader6});
            this.m_HighlightList.FullRowSelect = true;
            this.m_HighlightList.GridLines = true;
            this.m_HighlightList.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.m_HighlightList.HideSelection = false;
            this.m_HighlightList.Location = new System.Drawing.Point(10, 10);
            this.m_HighlightList.MultiSelect = false;
            this.m_HighlightList.Name = "m_HighlightList";
            this.m_HighlightList.Size = new System.Drawing.Size(460, 220);
            this.m_HighlightList.TabIndex = 0;
            this.m_HighlightList.View = System.Windows.Forms.View.Details;
            this.m_HighlightList.DoubleClick += new System.EventHandler(this.List_DoubleClick);
            // 
            // columnHeader14
            // 
            this.columnHeader14.Text = "";
            this.columnHeader14.Width = 20;
            // 
            // columnHeader11
            // 
            this.columnHeader11.Text = "Name";
            this.columnHeader11.Width = 100;
            // 
            // columnHeader3
            // 
            this.columnHeader3.Text = "Regular Expression";
            this.columnHeader3.Width = 125;
            // 
            // columnHeader4
            // 
            this.columnHeader4.Text = "Search Where";
            this.columnHeader4.Width = 84;
            // 
            // columnHeader5
            // 
            this.columnHeader5.Text = "Font Style";
            this.columnHeader5.Width = 62;
            // 
            // columnHeader6
            // 
            this.columnHeader6.Text = "Color";
            this.columnHeader6.Width = 65;
            // 
            // m_AddButton
            // 
            this.m_AddButton.Location = new System.Drawing.Point(495, 45);
            this.m_AddButton.Name = "m_AddButton";
            this.m_AddButton.TabIndex = 1;
            this.m_AddButton.Text = "Add";
            this.m_AddButton.Click += new System.EventHandler(this.AddButton_Click);
            // 
            // m_EditButton
            // 
            this.m_EditButton.Location = new System.Drawing.Point(495, 75);
            this.m_EditButton.Name = "m_EditButton";
            this.m_EditButton.TabIndex = 2;
            this.m_EditButton.Text = "Edit";
            this.m_EditButton.Click += new System.EventHandler(this.EditButton_Click);
            // 
            // m_RemoveButton
            // 
            this.m_RemoveButton.Location = new System.Drawing.Point(495, 105);
            this.m_RemoveButton.Name = "m_RemoveButton";
            this.m_RemoveButton.TabIndex = 3;
            this.m_RemoveButton.Text = "Remove";
            this.m_RemoveButton.Click += new System.EventHandler(this.RemoveButton_Click);
            // 
            // m_UpButton
            // 
            this.m_UpButton.Location = new System.Drawing.Point(495, 210);
            this.m_UpButton.Name = "m_UpButton";
            this.m_UpButton.TabIndex = 4;
            this.m_UpButton.Text = "Up";
            this.m_UpButton.Click += new System.EventHandler(this.UpButton_Click);
            // 
            // m_DownButton
            // 
            this.m_DownButton.Location = new System.Drawing.Point(495, 240);
            this.m_DownButton.Name = "m_DownButton";
            this.m_DownButton.TabIndex = 5;
            this.m_DownButton.Text = "Down";
            this.m_DownButton.Click += new System.EventHandler(this.DownButton_Click);
            // 
            // FilterHighlightDialog
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(589, 316);
            this.Controls.AddRange(new System.Windows.Forms.Control[] {
                                                                          this.m_UpButton,
                                                                          this.m_DownButton,
                                                                          this.m_EditButton,
                                                                          this.m_RemoveButton,
                                                                          this.m_AddButton,
                                                                          this.m_TabControl,
                                                                          this.m_ApplyButton,
                                                                          this.m_CancelButton,
                                                                          this.m_OkayButton});
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FilterHighlightDialog";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Filter/Highlight";
            this.m_TabControl.ResumeLayout(false);
            this.m_IncludeTab.ResumeLayout(false);
            this.m_ExcludeTab.ResumeLayout(false);
            this.m_HighlightTab.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// A new row is always checked, whatever Enabled value the returned filter holds. The row
        /// is only added to the list, so the viewer sees it only after Apply or OK.
        /// </summary>
        protected void ShowAddIncludeFilterDialog()
        {
            FilterEditDialog dialog = new FilterEditDialog( null );

            dialog.Text = "Add a New Include Filter";

            if ( dialog.ShowDialog( this ) == DialogResult.OK )
            {
                TrafficFilter addFilter = dialog.Filter;
                ListViewItem lItem = new ListViewItem();

                lItem.Tag = addFilter;
                lItem.Checked = true;
                lItem.SubItems.Add( addFilter.Name );
                lItem.SubItems.Add( addFilter.Regex.ToString() );
                lItem.SubItems.Add( GetSearchDescription( addFilter.SearchFlags ) );

                m_IncludeList.Items.Add( lItem );
                m_ApplyButton.Enabled = true;
            }
        }
        
        /// <summary>
        /// The row keeps its check-box state. Its Tag is replaced by whatever object the edit
        /// dialog returns, and sub-items 1 to 3 are rewritten to match that object.
        /// </summary>
        protected void ShowEditIncludeFilterDialog()
        {
            if ( m_IncludeList.SelectedItems.Count > 0 )
            {
                ListViewItem lItem = m_IncludeList.SelectedItems[ 0 ];
                TrafficFilter editFilter = (TrafficFilter)lItem.Tag;
                FilterEditDialog dialog = new FilterEditDialog( editFilter );

                dialog.Text = "Edit An Existing Include Filter";

                if ( dialog.ShowDialog( this ) == DialogResult.OK )
                {
                    editFilter = dialog.Filter;
                    lItem.Tag = editFilter;
                    lItem.SubItems[ 1 ].Text = editFilter.Name;
                    lItem.SubItems[ 2 ].Text = editFilter.Regex.ToString();
                    lItem.SubItems[ 3 ].Text = GetSearchDescription( editFilter.SearchFlags );

                    m_ApplyButton.Enabled = true;
                }
            }
        }

        /// <summary>
        /// Follows the same pattern as the include version but adds to the exclude list, so the two
        /// lists stay independent until Apply.
        /// </summary>
        protected void ShowAddExcludeFilterDialog()
        {
            FilterEditDialog dialog = new FilterEditDialog( null );

            dialog.Text = "Add A New Exclude Filter";

            if ( dialog.ShowDialog( this ) == DialogResult.OK )
            {
                TrafficFilter addFilter = dialog.Filter;
                ListViewItem lItem = new ListViewItem();

                lItem.Tag = addFilter;
                lItem.Checked = true;
                lItem.SubItems.Add( addFilter.Name );
                lItem.SubItems.Add( addFilter.Regex.ToString() );
                lItem.SubItems.Add( GetSearchDescription( addFilter.SearchFlags ) );

                m_ExcludeList.Items.Add( lItem );
                m_ApplyButton.Enabled = true;
            }
        }

        /// <summary>
        /// Does the same as the include edit method, for the exclude list's selected row. If
        /// nothing is selected, it does nothing.
        /// </summary>
        protected void ShowEditExcludeFilterDialog()
        {
            if ( m_ExcludeList.SelectedItems.Count > 0 )
            {
                ListViewItem lItem = m_ExcludeList.SelectedItems[ 0 ];
                TrafficFilter editFilter = (TrafficFilter)lItem.Tag;
                FilterEditDialog dialog = new FilterEditDialog( editFilter );

                dialog.Text = "Edit An Existing Exclude Filter";

                if ( dialog.ShowDialog( this ) == DialogResult.OK )
                {
                    editFilter = dialog.Filter;
                    lItem.Tag = editFilter;
                    lItem.SubItems[ 1 ].Text = editFilter.Name;
                    lItem.SubItems[ 2 ].Text = editFilter.Regex.ToString();
                    lItem.SubItems[ 3 ].Text = GetSearchDescription( editFilter.SearchFlags );

                    m_ApplyButton.Enabled = true;
                }
            }
        }

        /// <summary>
        /// Highlight rows carry two more sub-items, font style and color name, so this adds five
        /// sub-items after the blank one instead of three.
        /// </summary>
        protected void ShowAddHighlightFilterDialog()
        {
            HighlightEditDialog dialog = new HighlightEditDialog( null );

            dialog.Text = "Add A New Highlight Filter";

            if ( dialog.ShowDialog( this ) == DialogResult.OK )
            {
                TrafficHighlight addFilter = dialog.Highlight;
                ListViewItem lItem = new ListViewItem();

                lItem.Tag = addFilter;
                lItem.Checked = true;
                lItem.SubItems.Add( addFilter.Name );
                lItem.SubItems.Add( addFilter.Regex.ToString() );
                lItem.SubItems.Add( GetSearchDescription( addFilter.SearchFlags ) );
                lItem.SubItems.Add( addFilter.FontStyle.ToString() );
                lItem.SubItems.Add( addFilter.Color.Name );

                m_HighlightList.Items.Add( lItem );
                m_ApplyButton.Enabled = true;
            }
        }

        /// <summary>
        /// Rewrites all five visible sub-items (indices 1 to 5), because a highlight edit can
        /// change its font style and color as well as the filter fields.
        /// </summary>
        protected void ShowEditHighlightFilterDialog()
        {
            if ( m_HighlightList.SelectedItems.Count > 0 )
            {
                ListViewItem lItem = m_HighlightList.SelectedItems[ 0 ];
                TrafficHighlight editFilter = (TrafficHighlight)lItem.Tag;
                HighlightEditDialog dialog = new HighlightEditDialog( editFilter );

                dialog.Text = "Edit A Existing Highlight Filter";

                if ( dialog.ShowDialog( this ) == DialogResult.OK )
                {
                    editFilter = dialog.Highlight;
                    lItem.Tag = editFilter;
                    lItem.SubItems[ 1 ].Text = editFilter.Name;
                    lItem.SubItems[ 2 ].Text = editFilter.Regex.ToString();
                    lItem.SubItems[ 3 ].Text = GetSearchDescription( editFilter.SearchFlags );
                    lItem.SubItems[ 4 ].Text = editFilter.FontStyle.ToString();
                    lItem.SubItems[ 5 ].Text = editFilter.Color.Name;

                    m_ApplyButton.Enabled = true;
                }
            }
        }

        /// <summary>
        /// The tab index picks the target list: 0 for include, 1 for exclude, 2 for highlight. Any
        /// other index does nothing.
        /// </summary>
        protected void AddButton_Click( object sender, EventArgs e )
        {
            switch ( m_TabControl.SelectedIndex )
            {
                case 0:	
                    ShowAddIncludeFilterDialog();	break;
                case 1:	
                    ShowAddExcludeFilterDialog();	break;
                case 2:	
                    ShowAddHighlightFilterDialog();	break;
            }
        }

        protected void EditButton_Click( object sender, EventArgs e )
        {
            switch ( m_TabControl.SelectedIndex )
            {
                case 0:
                    ShowEditIncludeFilterDialog();			break;
                case 1:
                    ShowEditExcludeFilterDialog();			break;
                case 2:
                    ShowEditHighlightFilterDialog();		break;
            }
        }

        /// <summary>
        /// lView stays null if the tab index is outside 0 to 2. With no selection, nothing is
        /// removed and Apply keeps its state. The rule leaves the viewer only when Apply or OK
        /// rebuilds the arrays.
        /// </summary>
        protected void RemoveButton_Click( object sender, EventArgs e )
        {
            ListView lView = null;

            switch ( m_TabControl.SelectedIndex )
            {
                case 0:	
                    lView = m_IncludeList;	break;
                case 1:
                    lView = m_ExcludeList;	break;
                case 2:
                    lView = m_HighlightList;	break;
            }

            if ( lView != null && lView.SelectedIndices.Count > 0 )
            {
                lView.Items.RemoveAt( lView.SelectedIndices[ 0 ] );
                m_ApplyButton.Enabled = true;
            }
        }

        /// <summary>
        /// Goes through EditButton_Click, so the edit runs on the list of the current tab, which is
        /// the list that was double-clicked.
        /// </summary>
        protected void List_DoubleClick( object sender, EventArgs e )
        {
            EditButton_Click( sender, e );
        }

        /// <summary>
        /// Builds each array in the current row order, so moves made with Up and Down become the
        /// viewer's rule order. Before the arrays are assigned, each Tag object's Enabled is set in
        /// place from its check box. Apply is disabled first, so a later change is needed before it
        /// turns on again.
        /// </summary>
        protected void ApplyButton_Click( object sender, EventArgs e )
        {
            m_ApplyButton.Enabled = false;

            ListView.ListViewItemCollection viewItems = m_IncludeList.Items;
            TrafficFilter[] includeFilters = new TrafficFilter[ viewItems.Count ];

            for ( int i = 0; i < viewItems.Count; i ++ )
            {
                includeFilters[ i ] = (TrafficFilter)viewItems[ i ].Tag;
                // This writes to the rule object itself. That object may be the same one the
                // viewer already holds, because the constructor stored the viewer's rules in the
                // Tags.
                includeFilters[ i ].Enabled = viewItems[ i ].Checked;
            }

            viewItems = m_ExcludeList.Items;
            TrafficFilter[] excludeFilters = new TrafficFilter[ viewItems.Count ];

            for ( int i = 0; i < viewItems.Count; i ++ )
            {
                excludeFilters[ i ] = (TrafficFilter)viewItems[ i ].Tag;
                excludeFilters[ i ].Enabled = viewItems[ i ].Checked;
            }

            viewItems = m_HighlightList.Items;
            TrafficHighlight[] filters = new TrafficHighlight[ viewItems.Count ];
            
            for ( int i = 0; i < viewItems.Count; i ++ )
            {
                filters[ i ] = (TrafficHighlight)viewItems[ i ].Tag;
                filters[ i ].Enabled = viewItems[ i ].Checked;
            }

            m_TrafficViewer.IncludeFilters = includeFilters;
            m_TrafficViewer.ExcludeFilters = excludeFilters;
            m_TrafficViewer.HighlightFilters = filters;

            // The using block disposes the Options object once SaveOptions has written the
            // viewer's settings into it.
            using ( Options opts = new Options() )
            {
                m_TrafficViewer.SaveOptions( opts );
            }
        }

        /// <summary>
        /// Apply is enabled before any check, so clicking it with nothing selected, or on the top
        /// row, still enables Apply.
        /// </summary>
        protected void UpButton_Click( object sender, EventArgs e )
        {
            m_ApplyButton.Enabled = true;

            ListView lView = null;

            switch ( m_TabControl.SelectedIndex )
            {
                case 0:	
                    lView = m_IncludeList;	break;
                case 1:
                    lView = m_ExcludeList;	break;
                case 2:
                    lView = m_HighlightList;	break;
                default:
                    return;
            }

            // -1 marks an empty selection, so the same check below rejects both "no selection" and
            // "already at the top".
            int selectedIndex = lView.SelectedIndices.Count > 0 ? lView.SelectedIndices[ 0 ] : -1;

            if ( selectedIndex > 0 )
            {
                // BeginUpdate and EndUpdate stop the list redrawing between the remove and the
                // insert.
                lView.BeginUpdate();

                // The row above is moved down, rather than the selected row being moved up, so the
                // selected item stays selected. For example, with rows A,B,C and C selected at 2:
                // B is taken from 1, the list becomes A,C, and B is inserted at 2 to give A,C,B.
                ListViewItem selection = lView.Items[ selectedIndex - 1 ];

                lView.Items.RemoveAt( selectedIndex - 1 );
                lView.Items.Insert( selectedIndex, selection );

                lView.EndUpdate();
            }
        }

        protected void DownButton_Click( object sender, EventArgs e )
        {
            m_ApplyButton.Enabled = true;

            ListView lView = null;

            switch ( m_TabControl.SelectedIndex )
            {
                case 0:	
                    lView = m_IncludeList;	break;
                case 1:
                    lView = m_ExcludeList;	break;
                case 2:
                    lView = m_HighlightList;	break;
                default:
                    return;
            }

            // Down needs a selection with a row below it. With Count 3, only indices 0 and 1 pass.
            int selectedIndex = lView.SelectedIndices.Count > 0 ? lView.SelectedIndices[ 0 ] : -1;

            if ( selectedIndex >= 0 && selectedIndex < lView.Items.Count - 1 )
            {
                lView.BeginUpdate();

                // The row below is moved up into the selected row's place. For example, with rows
                // A,B,C and A selected at 0: B is taken from 1, the list becomes A,C, and B is
                // inserted at 0 to give B,A,C. A stays selected at index 1.
                ListViewItem selection = lView.Items[ selectedIndex + 1 ];

                lView.Items.RemoveAt( selectedIndex + 1 );
                lView.Items.Insert( selectedIndex, selection );

                lView.EndUpdate();
            }
        }

        /// <summary>
        /// Any check or uncheck counts as a pending change. The new state is read only when
        /// ApplyButton_Click copies the check boxes onto the rules.
        /// </summary>
        protected void List_ItemCheck( object sender, ItemCheckEventArgs e )
        {
            m_ApplyButton.Enabled = true;
        }

        /// <summary>
        /// The ItemCheck handlers are attached here, after the constructor has filled the lists.
        /// Setting Checked on the initial rows therefore never runs List_ItemCheck or enables
        /// Apply.
        /// </summary>
        protected override void OnCreateControl()
        {
            base.OnCreateControl ();

            m_IncludeList.ItemCheck += new ItemCheckEventHandler( List_ItemCheck );
            m_ExcludeList.ItemCheck += new ItemCheckEventHandler( List_ItemCheck );
            m_HighlightList.ItemCheck += new ItemCheckEventHandler( List_ItemCheck );
        }
    }
}
