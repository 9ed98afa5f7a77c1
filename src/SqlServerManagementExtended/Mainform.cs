/*
 * Runs a Windows Forms window that browses SQL Server databases through SMO and edits the extended
 * properties of their tables and columns. The constructor reads settings into ConfigValues, fills
 * the server list from Servers.xml and keeps the database controls disabled until a connection is
 * made. Connecting builds a SqlConnection, ServerConnection and Server chain and lists the
 * databases, the chosen database fills the tree with tables, and a table's columns load when it is
 * expanded. Selecting a node sets the shared current database, table, column, object and
 * collection fields, which later saves, grid edits, adds, deletes and database- or table-wide
 * changes all read, so a node must be selected before them.
 */
using System;
using System.Collections;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

using Microsoft.SqlServer.Management.Common;
using Microsoft.SqlServer.Management.Smo;

using System.Xml.Linq;
using System.Linq;
using Pelvolio.SqlServer.MetadataManager;

namespace Pelvolio.SqlServerManagementExtended
{
	public class Mainform : System.Windows.Forms.Form
    {
        #region Constants

            /// <summary>
            /// Passed as objectType to the database-wide add and delete so they loop over every
            /// table. The database root node in the tree gets no Tag, so this code is never found
            /// on a node.
            /// </summary>
            const string NODETYPE_DB = "DB";
	        /// <summary>
	        /// Stored under the "Type" key of each table node's Tag and kept in _currentObjectType
	        /// when a table is selected; the property methods switch on it to cast the SMO object
	        /// to Table.
	        /// </summary>
	        const string NODETYPE_TABLE = "TBL";
	        /// <summary>
	        /// Stored under "Type" on each column node's Tag; the property methods switch on it to
	        /// cast the SMO object to Column.
	        /// </summary>
	        const string NODETYPE_COLUMN = "COL";
	        const string NODETYPE_FK = "FK";
	        const string NODETYPE_PROP = "PROP";
	        const string NODETYPE_XPROP = "XPROP";
	        const string NODETYPE_IX = "IX";

        #endregion

        #region Fields

        private System.Windows.Forms.MenuStrip menuStrip1;
        private System.Windows.Forms.ToolStripMenuItem serverToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem connectToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem disconnectToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem fileToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem exitToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem viewToolStripMenuItem;
        private System.Windows.Forms.Button bSaveDescription;
        private System.Windows.Forms.StatusStrip statusStrip1;
        private System.Windows.Forms.ToolStripProgressBar ProgressBar;
        private System.Windows.Forms.ImageList Iconos;
        private System.Windows.Forms.ToolStripMenuItem helpToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem aboutToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem editToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem preferencesToolStripMenuItem;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.TextBox FieldDescription;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.ToolStripMenuItem refreshToolStripMenuItem;
        private System.Windows.Forms.Button bAddProperty;
        private System.Windows.Forms.GroupBox groupBox3;
        private System.Windows.Forms.TreeView DbTree;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel1;
        private System.Windows.Forms.ComboBox DbList;
        private System.Windows.Forms.ToolStrip toolStrip;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ToolStripLabel toolStripLabel1;
        private System.Windows.Forms.ToolStripComboBox ServersList;
        private System.Windows.Forms.DataGridView DbProperties;
        private System.Windows.Forms.DataGridViewTextBoxColumn _Name;
        private System.Windows.Forms.DataGridViewTextBoxColumn _Value;
        private System.Windows.Forms.ToolStripMenuItem addGlobalTablePropertyToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem addGlobalColumnPropertyToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem addPropertyToSelectedTablesToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem addPropertyToSelectedColumnsToolStripMenuItem;
        private System.Windows.Forms.ContextMenuStrip ExPropContext;
        private System.Windows.Forms.ToolStripMenuItem gwTableScopeDelete;
        private System.Windows.Forms.ToolStripMenuItem deletePropertyOnALLTablesToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem deletePropertyOnALLTableColumnsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem gwDatabaseScopeDelete;
        private System.Windows.Forms.ToolStripMenuItem gwTableScopeModify;
        private System.Windows.Forms.ToolStripMenuItem gwDatabaseScopeModify;

        /// <summary>
        /// Wrapped by _serverConn. ActivateServerConnection creates it only while it is null, and
        /// Disconnect and Dispose set it back to null.
        /// </summary>
        SqlConnection _conn;
        /// <summary>
        /// SMO root of the connected server. PopulateDatabases enumerates its Databases and
        /// PopulateTables looks the chosen database up in it by name.
        /// </summary>
        Server _serverObject;
        /// <summary>
        /// Disconnect only tears the connection and controls down when this is non-null, so it also
        /// acts as the "connected" marker for teardown.
        /// </summary>
        ServerConnection _serverConn;
        /// <summary>
        /// Set by PopulateTables from the combo text. Table lookups in PopulateColumns,
        /// SetCurrentObject and both description loaders go through it, and the database-wide menu
        /// items refuse to run while it is null.
        /// </summary>
        Database _currentDatabase;
        /// <summary>
        /// Set when a table node is selected, and also to the parent table when a column node is
        /// selected. The column-wide menu items and the table description save act on it.
        /// </summary>
        Table _currentTable;
        /// <summary>
        /// Set only by GetColumnDescription; selecting a table node leaves it as it was. ParseValue
        /// substitutes its name whenever it is non-null.
        /// </summary>
        Column _currentColumn;
        /// <summary>
        /// The Table or Column picked by SetCurrentObject; grid edits, row deletion and Add
        /// Property pass it on together with _currentObjectType.
        /// </summary>
        SqlSmoObject _currentObject;
        /// <summary>
        /// TBL or COL once a node has been chosen, null before. It also decides which context menu
        /// items ExPropContext_Opening enables; while null, the switches on it match no case.
        /// </summary>
        string _currentObjectType;
        /// <summary>
        /// The collection last passed to PopulateExtendedProperties. RemoveProperty drops
        /// properties from it by name, and grid edits and the global operations redraw the grid
        /// from it.
        /// </summary>
        ExtendedPropertyCollection _currentPropertiesCollection;
        /// <summary>
        /// This is set while CellEndEdit runs. The grid still ends the edit and moves to the next
        /// cell then, so its rows are not replaced: .NET's grid refuses it, and Mono's grid allows
        /// it but then fails on the cell it moves to.
        /// </summary>
        bool _endingGridEdit;
        /// <summary>
        /// True only after ActivateServerConnection has listed the databases; the Refresh menu item
        /// does nothing while it is false.
        /// </summary>
        bool _serverConnected;
        /// <summary>
        /// Filled from Servers.xml when a server is picked in the toolbar list. Null or empty makes
        /// Connect show "Server is not selected." instead of connecting.
        /// </summary>
        string _currentServerConnectionString;

        #endregion

        #region Auto generated code

        #region IDisposable
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// components is assigned at the start of InitializeComponent, so the cleanup block runs on
        /// every disposing call for a built form.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing && components != null )
            {
                // The connection is closed only when it is open; a closed or broken connection is
                // just dropped with the references below.
                if (_conn != null 
                    && _conn.State == ConnectionState.Open)
                    _conn.Close();
                _conn = null;
                _serverObject = null;
                components.Dispose();
            }
            // The base form disposes its child controls whatever the branch above did.
            base.Dispose( disposing );
        }
        #endregion
        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent ()
        {
            // Created first because the ImageList and the context menu below are registered with
            // this container and released with it in Dispose.
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Mainform));
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.exitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.editToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.preferencesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.addGlobalTablePropertyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.addGlobalColumnPropertyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.addPropertyToSelectedTablesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.addPropertyToSelectedColumnsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.serverToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.connectToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.disconnectToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.viewToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.refreshToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.helpToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.aboutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.bSaveDescription = new System.Windows.Forms.Button();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.toolStripStatusLabel1 = new System.Windows.Forms.ToolStripStatusLabel();
            this.ProgressBar = new System.Windows.Forms.ToolStripProgressBar();
            this.Iconos = new System.Windows.Forms.ImageList(this.components);
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.FieldDescription = new System.Windows.Forms.TextBox();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.DbProperties = new System.Windows.Forms.DataGridView();
            this._Name = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this._Value = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ExPropContext = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.gwTableScopeDelete = new System.Windows.Forms.ToolStripMenuItem();
            this.gwDatabaseScopeDelete = new System.Windows.Forms.ToolStripMenuItem();
            this.gwTableScopeModify = new System.Windows.Forms.ToolStripMenuItem();
            this.gwDatabaseScopeModify = new System.Windows.Forms.ToolStripMenuItem();
            this.bAddProperty = new System.Windows.Forms.Button();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.DbList = new System.Windows.Forms.ComboBox();
            this.DbTree = new System.Windows.Forms.TreeView();
            this.toolStrip = new System.Windows.Forms.ToolStrip();
            this.toolStripLabel1 = new System.Windows.Forms.ToolStripLabel();
            this.ServersList = new System.Windows.Forms.ToolStripComboBox();
            this.deletePropertyOnALLTablesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.deletePropertyOnALLTableColumnsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            // Layout is suspended on every container before children are added and resumed in the
            // same set at the end, so the form lays out once with all sizes in place.
            this.menuStrip1.SuspendLayout();
            this.statusStrip1.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.DbProperties)).BeginInit();
            this.ExPropContext.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.toolStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // menuStrip1
            // 
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileToolStripMenuItem,
            this.editToolStripMenuItem,
            this.serverToolStripMenuItem,
            this.viewToolStripMenuItem,
            this.helpToolStripMenuItem});
            this.menuStrip1.Location = new System.Drawing.Point(0, 0);
            this.menuStrip1.Name = "menuStrip1";
            this.menuStrip1.Size = new System.Drawing.Size(931, 24);
            this.menuStrip1.TabIndex = 0;
            this.menuStrip1.Text = "menuStrip1";
            // 
            // fileToolStripMenuItem
            // 
            this.fileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.exitToolStripMenuItem});
            this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
            this.fileToolStripMenuItem.Size = new System.Drawing.Size(37, 20);
            this.fileToolStripMenuItem.Text = "&File";
            // 
            // exitToolStripMenuItem
            // 
            this.exitToolStripMenuItem.Name = "exitToolStripMenuItem";
            this.exitToolStripMenuItem.Size = new System.Drawing.Size(92, 22);
            this.exitToolStripMenuItem.Text = "&Exit";
            this.exitToolStripMenuItem.Click += new System.EventHandler(this.exitToolStripMenuItem_Click);
            // 
            // editToolStripMenuItem
            // 
            this.editToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.preferencesToolStripMenuItem,
            this.addGlobalTablePropertyToolStripMenuItem,
            this.addGlobalColumnPropertyToolStripMenuItem,
            this.addPropertyToSelectedTablesToolStripMenuItem,
            this.addPropertyToSelectedColumnsToolStripMenuItem,
            this.deletePropertyOnALLTablesToolStripMenuItem,
            this.deletePropertyOnALLTableColumnsToolStripMenuItem});
            this.editToolStripMenuItem.Name = "editToolStripMenuItem";
            this.editToolStripMenuItem.Size = new System.Drawing.Size(39, 20);
            this.editToolStripMenuItem.Text = "Edit";
            // 
            // preferencesToolStripMenuItem
            // 
            this.preferencesToolStripMenuItem.Name = "preferencesToolStripMenuItem";
            this.preferencesToolStripMenuItem.Size = new System.Drawing.Size(276, 22);
            this.preferencesToolStripMenuItem.Text = "Preferences";
            // 
            // addGlobalTablePropertyToolStripMenuItem
            // 
            this.addGlobalTablePropertyToolStripMenuItem.Name = "addGlobalTablePropertyToolStripMenuItem";
            this.addGlobalTablePropertyToolStripMenuItem.Size = new System.Drawing.Size(276, 22);
            this.addGlobalTablePropertyToolStripMenuItem.Text = "Add Property to ALL tables";
            this.addGlobalTablePropertyToolStripMenuItem.Click += new System.EventHandler(this.addGlobalTablePropertyToolStripMenuItem_Click);
            // 
            // addGlobalColumnPropertyToolStripMenuItem
            // 
            this.addGlobalColumnPropertyToolStripMenuItem.Name = "addGlobalColumnPropertyToolStripMenuItem";
            this.addGlobalColumnPropertyToolStripMenuItem.Size = new System.Drawing.Size(276, 22);
            this.addGlobalColumnPropertyToolStripMenuItem.Text = "Add Property to ALL table columns";
            this.addGlobalColumnPropertyToolStripMenuItem.Click += new System.EventHandler(this.addGlobalColumnPropertyToolStripMenuItem_Click);
            // 
            // addPropertyToSelectedTablesToolStripMenuItem
            // 
            this.addPropertyToSelectedTablesToolStripMenuItem.Enabled = false;
            this.addPropertyToSelectedTablesToolStripMenuItem.Name = "addPropertyToSelectedTablesToolStripMenuItem";
            this.addPropertyToSelectedTablesToolStripMenuItem.Size = new System.Drawing.Size(276, 22);
            this.addPropertyToSelectedTablesToolStripMenuItem.Text = "Add Property to Selected Tables";
            // 
            // addPropertyToSelectedColumnsToolStripMenuItem
            // 
            this.addPropertyToSelectedColumnsToolStripMenuItem.Enabled = false;
            this.addPropertyToSelectedColumnsToolStripMenuItem.Name = "addPropertyToSelectedColumnsToolStripMenuItem";
            this.addPropertyToSelectedColumnsToolStripMenuItem.Size = new System.Drawing.Size(276, 22);
            this.addPropertyToSelectedColumnsToolStripMenuItem.Text = "Add Property to Selected Columns";
            // 
            // serverToolStripMenuItem
            // 
            this.serverToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.connectToolStripMenuItem,
            this.disconnectToolStripMenuItem});
            this.serverToolStripMenuItem.Name = "serverToolStripMenuItem";
            this.serverToolStripMenuItem.Size = new System.Drawing.Size(51, 20);
            this.serverToolStripMenuItem.Text = "&Server";
            // 
            // connectToolStripMenuItem
            // 
            this.connectToolStripMenuItem.Name = "connectToolStripMenuItem";
            this.connectToolStripMenuItem.Size = new System.Drawing.Size(133, 22);
            this.connectToolStripMenuItem.Text = "&Connect";
            this.connectToolStripMenuItem.Click += new System.EventHandler(this.connectToolStripMenuItem_Click);
            // 
            // disconnectToolStripMenuItem
            // 
            this.disconnectToolStripMenuItem.Name = "disconnectToolStripMenuItem";
            this.disconnectToolStripMenuItem.Size = new System.Drawing.Size(133, 22);
            this.disconnectToolStripMenuItem.Text = "&Disconnect";
            this.disconnectToolStripMenuItem.Click += new System.EventHandler(this.disconnectToolStripMenuItem_Click);
            // 
            // viewToolStripMenuItem
            // 
            this.viewToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.refreshToolStripMenuItem});
            this.viewToolStripMenuItem.Name = "viewToolStripMenuItem";
            this.viewToolStripMenuItem.Size = new System.Drawing.Size(44, 20);
            this.viewToolStripMenuItem.Text = "View";
            // 
            // refreshToolStripMenuItem
            // 
            this.refreshToolStripMenuItem.Name = "refreshToolStripMenuItem";
            this.refreshToolStripMenuItem.Size = new System.Drawing.Size(113, 22);
            this.refreshToolStripMenuItem.Text = "Refresh";
            this.refreshToolStripMenuItem.Click += new System.EventHandler(this.refreshToolStripMenuItem_Click);
            // 
            // helpToolStripMenuItem
            // 
            this.helpToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.aboutToolStripMenuItem});
            this.helpToolStripMenuItem.Name = "helpToolStripMenuItem";
            this.helpToolStripMenuItem.Size = new System.Drawing.Size(44, 20);
            this.helpToolStripMenuItem.Text = "Help";
            // 
            // aboutToolStripMenuItem
            // 
            this.aboutToolStripMenuItem.Name = "aboutToolStripMenuItem";
            this.aboutToolStripMenuItem.Size = new System.Drawing.Size(107, 22);
            this.aboutToolStripMenuItem.Text = "About";
            this.aboutToolStripMenuItem.Click += new System.EventHandler(this.aboutToolStripMenuItem_Click);
            // 
            // bSaveDescription
            // 
            this.bSaveDescription.Location = new System.Drawing.Point(530, 124);
            this.bSaveDescription.Name = "bSaveDescription";
            this.bSaveDescription.Size = new System.Drawing.Size(102, 23);
            this.bSaveDescription.TabIndex = 4;
            this.bSaveDescription.Text = "Save changes";
            this.bSaveDescription.UseVisualStyleBackColor = true;
            this.bSaveDescription.Click += new System.EventHandler(this.bSaveObjectDescription_Click);
            // 
            // statusStrip1
            // 
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripStatusLabel1,
            this.ProgressBar});
            this.statusStrip1.Location = new System.Drawing.Point(0, 566);
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.Size = new System.Drawing.Size(931, 22);
            this.statusStrip1.TabIndex = 6;
            this.statusStrip1.Text = "statusStrip1";
            // 
            // toolStripStatusLabel1
            // 
            this.toolStripStatusLabel1.Name = "toolStripStatusLabel1";
            this.toolStripStatusLabel1.Size = new System.Drawing.Size(53, 17);
            this.toolStripStatusLabel1.Text = "Loading:";
            // 
            // ProgressBar
            // 
            this.ProgressBar.Maximum = 200;
            this.ProgressBar.Name = "ProgressBar";
            this.ProgressBar.Size = new System.Drawing.Size(500, 16);
            // Each PerformStep in the loading loops advances by this one unit, one step per
            // database, table or column.
            this.ProgressBar.Step = 1;
            this.ProgressBar.Style = System.Windows.Forms.ProgressBarStyle.Continuous;
            this.ProgressBar.Visible = false;
            // 
            // Iconos
            // 
            this.Iconos.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("Iconos.ImageStream")));
            this.Iconos.TransparentColor = System.Drawing.Color.Transparent;
            // Code refers to these images by index, not by key: 1 for the database root, 5 for
            // tables, 3 for columns in the primary key and 0 for other columns.
            this.Iconos.Images.SetKeyName(0, "Ico_Column");
            this.Iconos.Images.SetKeyName(1, "Ico_Database");
            this.Iconos.Images.SetKeyName(2, "Ico_db2");
            this.Iconos.Images.SetKeyName(3, "Ico_Key");
            this.Iconos.Images.SetKeyName(4, "Ico_Page");
            this.Iconos.Images.SetKeyName(5, "Ico_Table");
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.FieldDescription);
            this.groupBox1.Controls.Add(this.bSaveDescription);
            this.groupBox1.Location = new System.Drawing.Point(285, 52);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(641, 158);
            this.groupBox1.TabIndex = 7;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Description";
            // 
            // FieldDescription
            // 
            this.FieldDescription.Font = new System.Drawing.Font("Consolas", 10f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FieldDescription.Location = new System.Drawing.Point(12, 17);
            this.FieldDescription.Multiline = true;
            this.FieldDescription.Name = "FieldDescription";
            this.FieldDescription.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.FieldDescription.Size = new System.Drawing.Size(620, 98);
            this.FieldDescription.TabIndex = 3;
            this.FieldDescription.Leave += new System.EventHandler(this.fTableDesc_Leave);
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.DbProperties);
            this.groupBox2.Controls.Add(this.bAddProperty);
            this.groupBox2.Location = new System.Drawing.Point(285, 216);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(641, 344);
            this.groupBox2.TabIndex = 8;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Extended Properties";
            // 
            // DbProperties
            // 
            this.DbProperties.AllowUserToAddRows = false;
            this.DbProperties.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.DbProperties.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this._Name,
            this._Value});
            // Right-clicking the grid opens this menu; its items are enabled per object type in
            // ExPropContext_Opening.
            this.DbProperties.ContextMenuStrip = this.ExPropContext;
            // Editing starts only on F2, so plain clicks select without raising CellBeginEdit, and
            // the Delete key reaches DbProperties_KeyDown.
            this.DbProperties.EditMode = System.Windows.Forms.DataGridViewEditMode.EditOnF2;
            this.DbProperties.Location = new System.Drawing.Point(11, 19);
            // One selected row at most, which lets the delete handlers read SelectedRows[0] as the
            // single chosen property.
            this.DbProperties.MultiSelect = false;
            this.DbProperties.Name = "DbProperties";
            this.DbProperties.Size = new System.Drawing.Size(620, 290);
            this.DbProperties.TabIndex = 8;
            // CellBeginEdit stores the row's name before the edit so CellEndEdit can still find
            // the property after its name cell has been overwritten.
            this.DbProperties.CellBeginEdit += new System.Windows.Forms.DataGridViewCellCancelEventHandler(this.DbProperties_CellBeginEdit);
            // UserDeletedRow and the KeyDown handler below both end in RemoveProperty for the
            // row's name.
            this.DbProperties.UserDeletedRow += new System.Windows.Forms.DataGridViewRowEventHandler(this.DbProperties_UserDeletedRow);
            this.DbProperties.CellEndEdit += new System.Windows.Forms.DataGridViewCellEventHandler(this.DbProperties_CellEndEdit);
            this.DbProperties.KeyDown += new System.Windows.Forms.KeyEventHandler(this.DbProperties_KeyDown);
            // 
            // _Name
            // 
            this._Name.HeaderText = "Name";
            this._Name.Name = "_Name";
            this._Name.Width = 150;
            // 
            // _Value
            // 
            this._Value.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this._Value.HeaderText = "Value";
            this._Value.Name = "_Value";
            // 
            // ExPropContext
            // 
            this.ExPropContext.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.gwTableScopeDelete,
            this.gwDatabaseScopeDelete,
            this.gwTableScopeModify,
            this.gwDatabaseScopeModify});
            this.ExPropContext.Name = "ExPropContext";
            this.ExPropContext.Size = new System.Drawing.Size(205, 114);
            // ItemClicked switches on the clicked item's Name, so the Name strings of the items
            // below must match the case labels there.
            this.ExPropContext.ItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.ExPropContext_ItemClicked);
            this.ExPropContext.Opening += new System.ComponentModel.CancelEventHandler(this.ExPropContext_Opening);
            // 
            // gwTableScopeDelete
            // 
            this.gwTableScopeDelete.Name = "gwTableScopeDelete";
            this.gwTableScopeDelete.Size = new System.Drawing.Size(204, 22);
            this.gwTableScopeDelete.Text = "Delete at table scope";
            // 
            // gwDatabaseScopeDelete
            // 
            this.gwDatabaseScopeDelete.Name = "gwDatabaseScopeDelete";
            this.gwDatabaseScopeDelete.Size = new System.Drawing.Size(204, 22);
            this.gwDatabaseScopeDelete.Text = "Delete at database scope";
            // 
            // gwTableScopeModify
            // 
            this.gwTableScopeModify.Name = "gwTableScopeModify";
            this.gwTableScopeModify.Size = new System.Drawing.Size(204, 22);
            this.gwTableScopeModify.Text = "Edit at table scope";
            // 
            // gwDatabaseScopeModify
            // 
            this.gwDatabaseScopeModify.Name = "gwDatabaseScopeModify";
            this.gwDatabaseScopeModify.Size = new System.Drawing.Size(204, 22);
            this.gwDatabaseScopeModify.Text = "Edit at database scope";
            // 
            // bAddProperty
            // 
            this.bAddProperty.Location = new System.Drawing.Point(529, 315);
            this.bAddProperty.Name = "bAddProperty";
            this.bAddProperty.Size = new System.Drawing.Size(102, 23);
            this.bAddProperty.TabIndex = 6;
            this.bAddProperty.Text = "Add Property";
            this.bAddProperty.UseVisualStyleBackColor = true;
            this.bAddProperty.Click += new System.EventHandler(this.bAddProperty_Click);
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.label2);
            this.groupBox3.Controls.Add(this.label1);
            this.groupBox3.Controls.Add(this.DbList);
            this.groupBox3.Controls.Add(this.DbTree);
            this.groupBox3.Location = new System.Drawing.Point(3, 52);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(276, 508);
            this.groupBox3.TabIndex = 9;
            this.groupBox3.TabStop = false;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(5, 62);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(109, 13);
            this.label2.TabIndex = 3;
            this.label2.Text = "Database object tree:";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(6, 17);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(71, 13);
            this.label1.TabIndex = 3;
            this.label1.Text = "Database list:";
            // 
            // DbList
            // 
            this.DbList.FormattingEnabled = true;
            this.DbList.Location = new System.Drawing.Point(7, 31);
            this.DbList.Name = "DbList";
            this.DbList.Size = new System.Drawing.Size(261, 21);
            this.DbList.TabIndex = 1;
            // Fires both when a database is picked and while text is typed, and each time the
            // tables of the named database are reloaded.
            this.DbList.TextChanged += new System.EventHandler(this.ComboDatabases_TextChanged);
            // 
            // DbTree
            // 
            this.DbTree.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.DbTree.CheckBoxes = true;
            // Keeps the selected node highlighted while focus is in the description box or the
            // grid, so the object being edited stays visible.
            this.DbTree.HideSelection = false;
            // Default image for nodes; PopulateTables and PopulateColumns override it per node.
            this.DbTree.ImageIndex = 1;
            this.DbTree.ImageList = this.Iconos;
            this.DbTree.Location = new System.Drawing.Point(7, 78);
            this.DbTree.Name = "DbTree";
            this.DbTree.SelectedImageIndex = 0;
            this.DbTree.ShowNodeToolTips = true;
            this.DbTree.Size = new System.Drawing.Size(261, 424);
            this.DbTree.TabIndex = 2;
            // Columns are loaded lazily: a table node only holds a placeholder child until it is
            // first expanded.
            this.DbTree.BeforeExpand += new System.Windows.Forms.TreeViewCancelEventHandler(this.DbTree_BeforeExpand);
            this.DbTree.KeyUp += new System.Windows.Forms.KeyEventHandler(this.DbView_KeyUp);
            // Mouse clicks and both key events run the same selection steps: set the current
            // object, then load its description and properties.
            this.DbTree.NodeMouseClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.DbView_NodeMouseClick);
            this.DbTree.KeyDown += new System.Windows.Forms.KeyEventHandler(this.DbView_KeyDown);
            // 
            // toolStrip
            // 
            this.toolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripLabel1,
            this.ServersList});
            this.toolStrip.Location = new System.Drawing.Point(0, 24);
            this.toolStrip.Name = "toolStrip";
            this.toolStrip.Size = new System.Drawing.Size(931, 25);
            this.toolStrip.TabIndex = 0;
            this.toolStrip.Text = "Databases:";
            // 
            // toolStripLabel1
            // 
            this.toolStripLabel1.Name = "toolStripLabel1";
            this.toolStripLabel1.Size = new System.Drawing.Size(47, 22);
            this.toolStripLabel1.Text = "Servers:";
            // 
            // ServersList
            // 
            this.ServersList.Name = "ServersList";
            this.ServersList.Size = new System.Drawing.Size(121, 25);
            // Picking a server only stores its connection string; nothing connects until Server >
            // Connect.
            this.ServersList.SelectedIndexChanged += new System.EventHandler(this.ServersList_SelectedIndexChanged);
            this.ServersList.TextChanged += new System.EventHandler(this.ServersList_TextChanged);
            // 
            // deletePropertyOnALLTablesToolStripMenuItem
            // 
            this.deletePropertyOnALLTablesToolStripMenuItem.Name = "deletePropertyOnALLTablesToolStripMenuItem";
            this.deletePropertyOnALLTablesToolStripMenuItem.Size = new System.Drawing.Size(276, 22);
            this.deletePropertyOnALLTablesToolStripMenuItem.Text = "Delete Property on ALL tables";
            this.deletePropertyOnALLTablesToolStripMenuItem.Click += new System.EventHandler(this.deletePropertyOnALLTablesToolStripMenuItem_Click);
            // 
            // deletePropertyOnALLTableColumnsToolStripMenuItem
            // 
            this.deletePropertyOnALLTableColumnsToolStripMenuItem.Name = "deletePropertyOnALLTableColumnsToolStripMenuItem";
            this.deletePropertyOnALLTableColumnsToolStripMenuItem.Size = new System.Drawing.Size(276, 22);
            this.deletePropertyOnALLTableColumnsToolStripMenuItem.Text = "Delete Property on ALL table columns ";
            this.deletePropertyOnALLTableColumnsToolStripMenuItem.Click += new System.EventHandler(this.deletePropertyOnALLTableColumnsToolStripMenuItem_Click);
            // 
            // Mainform
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(931, 588);
            this.Controls.Add(this.groupBox3);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.statusStrip1);
            this.Controls.Add(this.toolStrip);
            this.Controls.Add(this.menuStrip1);
            // The window has a fixed border and no maximize box, matching the fixed control
            // positions set above; the Resize handler does nothing.
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MainMenuStrip = this.menuStrip1;
            this.MaximizeBox = false;
            this.Name = "Mainform";
            this.Text = "SQL Server Extended Properties Quick Editor";
            // Main_Load is empty; all startup work happens in the constructor.
            this.Load += new System.EventHandler(this.Main_Load);
            this.Resize += new System.EventHandler(this.Mainform_Resize);
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.DbProperties)).EndInit();
            this.ExPropContext.ResumeLayout(false);
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            this.toolStrip.ResumeLayout(false);
            this.toolStrip.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
        #endregion

        #region Assembly Attribute Accessors

        /// <summary>
        /// Used with AssemblyVersion to build the window title in the constructor.
        /// </summary>
        public string AssemblyTitle
        {
            get
            {
                // Get all Title attributes on this assembly
                object[] attributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyTitleAttribute), false);
                // If there is at least one Title attribute
                if (attributes.Length > 0)
                {
                    // Select the first one
                    AssemblyTitleAttribute titleAttribute = (AssemblyTitleAttribute)attributes[0];
                    // If it is not an empty string, return it
                    if (titleAttribute.Title != "")
                        return titleAttribute.Title;
                }
                // If there was no Title attribute, or if the Title attribute was the empty string, return the .exe name
                return System.IO.Path.GetFileNameWithoutExtension(Assembly.GetExecutingAssembly().CodeBase);
            }
        }

        public string AssemblyVersion
        {
            get
            {
                return Assembly.GetExecutingAssembly().GetName().Version.ToString();
            }
        }

        /// <summary>
        /// Like the accessors below it reads only the first attribute found, and a missing
        /// attribute yields an empty string rather than an error.
        /// </summary>
        public string AssemblyDescription
        {
            get
            {
                // Get all Description attributes on this assembly
                object[] attributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyDescriptionAttribute), false);
                // If there aren't any Description attributes, return an empty string
                if (attributes.Length == 0)
                    return "";
                // If there is a Description attribute, return its value
                return ((AssemblyDescriptionAttribute)attributes[0]).Description;
            }
        }

        public string AssemblyProduct
        {
            get
            {
                // Get all Product attributes on this assembly
                object[] attributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyProductAttribute), false);
                // If there aren't any Product attributes, return an empty string
                if (attributes.Length == 0)
                    return "";
                // If there is a Product attribute, return its value
                return ((AssemblyProductAttribute)attributes[0]).Product;
            }
        }

        public string AssemblyCopyright
        {
            get
            {
                // Get all Copyright attributes on this assembly
                object[] attributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyCopyrightAttribute), false);
                // If there aren't any Copyright attributes, return an empty string
                if (attributes.Length == 0)
                    return "";
                // If there is a Copyright attribute, return its value
                return ((AssemblyCopyrightAttribute)attributes[0]).Copyright;
            }
        }

        public string AssemblyCompany
        {
            get
            {
                // Get all Company attributes on this assembly
                object[] attributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyCompanyAttribute), false);
                // If there aren't any Company attributes, return an empty string
                if (attributes.Length == 0)
                    return "";
                // If there is a Company attribute, return its value
                return ((AssemblyCompanyAttribute)attributes[0]).Company;
            }
        }
        #endregion

        /// <summary>
        /// Control constructor.
        /// <para>Load needed components.</para>
        /// </summary>
        public Mainform()
        {
            // Must run first: everything after it reads or changes controls that
            // InitializeComponent creates.
            InitializeComponent();

            this.Text = string.Format("{0} v{1}", AssemblyTitle, AssemblyVersion);

            // Load XML config file
            LoadConfiguration();
            // Disable all controls while going to activate SQL server
            DisableDatabaseControls();
            // Servers.xml is loaded by a relative path, so it is resolved against the current
            // directory; a missing or malformed file throws out of the constructor, since
            // PopulateServers catches nothing.
            PopulateServers();
        }

        private void LoadConfiguration()
	    {
		    // ConfigurationManager.AppSettings returns null for a missing key, so without
		    // DescriptionLabel the ToString call throws and the form cannot be created.
		    ConfigValues.DescriptionLabel  = System.Configuration.ConfigurationManager.AppSettings["DescriptionLabel"].ToString();
		    // Convert.ToBoolean of a null string gives false, so a missing SaveOnLostFocus turns
		    // auto-save off; text other than true or false throws a FormatException.
		    ConfigValues.SaveOnLostFocus   = Convert.ToBoolean(System.Configuration.ConfigurationManager.AppSettings["SaveOnLostFocus"]);
	    }

        /// <summary>
        /// Fills both placeholders from the current selection. With table Orders and column Id
        /// selected, "$ColumnName$ of $TableName$" becomes "Id of Orders"; with no column ever
        /// selected the $ColumnName$ text stays.
        /// </summary>
        string ParseValue(string value)
	    {
		    string dest = value;

		    // Each substitution is skipped while its field is null, so before any selection the
		    // value is returned unchanged.
		    if (this._currentTable != null)
		      dest = ParseTableName(value, this._currentTable.Name);
		    if (this._currentColumn != null)
		      dest = ParseColumnName(dest, this._currentColumn.Name);

		    return dest;
	    }

	    /// <summary>
	    /// maskValue can be any table's name, current or not. Example: "Data of $TableName$" with
	    /// mask "Orders" gives "Data of Orders".
	    /// </summary>
	    string ParseTableName(string value, string maskValue)
	    {
		    return value.Replace("$TableName$", maskValue);
	    }

	    /// <summary>
	    /// maskValue can be any column's name, current or not. Example: "$ColumnName$ code" with
	    /// mask "Id" gives "Id code".
	    /// </summary>
	    string ParseColumnName(string value, string maskValue)
	    {
		    return value.Replace("$ColumnName$", maskValue);
	    }

        /// <summary>
        /// Enables the same six controls that DisableDatabaseControls turns off;
        /// ActivateServerConnection calls it once the databases are listed.
        /// </summary>
        void EnableDatabaseControls()
        {
            DbTree.Enabled = true;
            DbList.Enabled = true;
            FieldDescription.Enabled = true;
            DbProperties.Enabled = true;
            bSaveDescription.Enabled = true;
            bAddProperty.Enabled = true;
        }

        /// <summary>
        /// Runs at startup and on disconnect so nothing can be edited without a server object
        /// behind it.
        /// </summary>
        void DisableDatabaseControls()
        {
            DbTree.Enabled = false;
            DbList.Enabled = false;
            FieldDescription.Enabled = false;
            DbProperties.Enabled = false;
            bSaveDescription.Enabled = false;
            bAddProperty.Enabled = false;
        }

        /// <summary>
        /// Clears the tree, database list, grid and description box; the current object fields are
        /// left set.
        /// </summary>
        void ClearDatabaseControls()
        {
            DbTree.Nodes.Clear();
            DbList.Items.Clear();
            DbList.Refresh();
            DbProperties.Rows.Clear();
            FieldDescription.Text = "";
        }

        void EnableMenuItems()
        {
        }

        void DisableMenuItems()
        {
        }

        /// <summary>
        /// The given collection becomes the current one that the grid edits and deletions act on.
        /// The description property is kept out of the grid and shown in the text box instead. An
        /// InvalidOperationException is swallowed silently; any other error is shown. While a grid
        /// edit ends, the grid keeps its rows.
        /// </summary>
        void PopulateExtendedProperties(ExtendedPropertyCollection propCol)
        {
            try
            {
                this._currentPropertiesCollection = propCol;
                // The collection is recorded before this check, so even while a grid edit ends,
                // later redraws and RemoveProperty target the collection that was just changed.
                if (_endingGridEdit)
                    return;
                // Rows are rebuilt from scratch each time, so the grid always mirrors the
                // collection's current content and order.
                DbProperties.Rows.Clear();
                foreach (ExtendedProperty p in propCol)
                {
                    // The comparison is exact and case-sensitive, so only a property named exactly
                    // as DescriptionLabel is kept out of the grid.
                    if (p.Name != ConfigValues.DescriptionLabel)
                        DbProperties.Rows.Add(p.Name, p.Value.ToString());
                }
                // A null from the name lookup means no description; the text box then keeps its
                // old text, and the description loaders create the property and fill the box
                // themselves.
                if (this._currentPropertiesCollection[ConfigValues.DescriptionLabel] != null)
                    FieldDescription.Text = this._currentPropertiesCollection[ConfigValues.DescriptionLabel].Value.ToString();
            }
            catch (InvalidOperationException) { }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Requires _currentTable and _currentColumn both set, since both names are substituted,
        /// and requires the property to exist, since its lookup result is used directly.
        /// </summary>
        void SetExtendedProperty(string extendedPropertyName, string value)
	    {
		      ExtendedPropertyCollection extendedPropCol = this._currentTable.ExtendedProperties;

		      string selValue = value;
		      // Same substitutions as ParseValue, but unconditional: "$TableName$.$ColumnName$"
		      // with Orders and Id gives "Orders.Id".
		      selValue = selValue.Replace("$TableName$", this._currentTable.Name);
		      selValue = selValue.Replace("$ColumnName$", this._currentColumn.Name);
		      
		      extendedPropCol[extendedPropertyName].Value = selValue;
		      // The new value is sent to the server with the table's Alter, not when the Value
		      // property is assigned.
		      this._currentTable.Alter();
	    }

        /// <summary>
        /// The property is looked up in _currentPropertiesCollection; the SMO object and type
        /// parameters are not used for the lookup.
        /// </summary>
        void RemoveProperty(SqlSmoObject smoObject, string objectType, string name)
	    {
		      try
		      {
			      // A name not in the collection gives a null lookup, and the resulting exception
			      // is caught below and shown.
			      this._currentPropertiesCollection[name].Drop();
			      // Redraws the grid from the same collection so the dropped property's row
			      // disappears.
			      PopulateExtendedProperties(this._currentPropertiesCollection);
		      }
		      catch (Exception ex)
		      {
			      MessageBox.Show(ex.Message);
		      }
	    }

        /// <summary>
        /// Adds a placeholder property to the selected table or column; the user then renames it
        /// and sets its value through the grid.
        /// </summary>
        void AddExtendedProperty(SqlSmoObject smoObject, string objectType)
	    {
		    ExtendedPropertyCollection extendedPropCol = null;

		    try
		    {
			      // With no node selected objectType is null, no case runs, and the null
			      // collection then given to PopulateExtendedProperties ends in an error message
			      // there.
			      switch (objectType)
			      {
        			    case NODETYPE_TABLE:
					          Table table = (Table) smoObject;

					          extendedPropCol = table.ExtendedProperties;
					          // The number counts every property, description included: with the
					          // description and one other property present, Count is 2 and the new
					          // one is named NewProperty3 with the value DefaultValue.
					          extendedPropCol.Add(new ExtendedProperty(smoObject, string.Format("NewProperty{0}", extendedPropCol.Count + 1), "DefaultValue"));
					          // The added property reaches the server through the owner's Alter.
					          table.Alter();
					          break;

        			    case NODETYPE_COLUMN:
					          Column column = (Column) smoObject;

					          extendedPropCol = column.ExtendedProperties;
					          extendedPropCol.Add(new ExtendedProperty(smoObject, string.Format("NewProperty{0}", extendedPropCol.Count + 1), "DefaultValue"));
					          column.Alter();
					          break;
			      }
			      // Shows the collection with the new row so it can be edited at once.
			      PopulateExtendedProperties(extendedPropCol);
		    }
		    catch (Exception ex)
		    {
			      MessageBox.Show(ex.Message);
		    }
	    }

        /// <summary>
        /// Adds one named property to every table of a database or to every column of a table,
        /// filling $TableName$ or $ColumnName$ from each owner's name.
        /// </summary>
        void AddGlobalExtendedProperty(SqlSmoObject smoObject, string objectType, string name, string defaultValue)
	    {
		    ExtendedPropertyCollection extendedPropCol = null;

		    try
		    {
			      switch (objectType)
			      {
			          case NODETYPE_DB:
				              Database database = (Database) smoObject;

                            // One progress step per table, so the bar fills exactly when the loop
                            // ends.
                            ProgressBar.Maximum = database.Tables.Count;
                            ProgressBar.Value = 0;
                            ProgressBar.Visible = true;

				            // A failure on one table stops the loop; tables already altered keep
				            // their new property, and the finally block still hides the bar.
				            foreach (Table table in database.Tables)
				            {
					              extendedPropCol = table.ExtendedProperties;
                                  // A null lookup means the table lacks the property, so it is
                                  // added; an existing one is replaced or left alone depending on
                                  // GlobalPropertiesOverride.
                                  if (extendedPropCol[name] != null)
                                  {
					                  // Read on every iteration; a missing key converts to false,
					                  // which leaves existing values untouched.
					                  if (Convert.ToBoolean(ConfigurationManager.AppSettings["GlobalPropertiesOverride"]))
					                  {
						                  extendedPropCol[name].Drop();
						                  // The owner is altered between the drop and the re-add
						                  // of the same name, and once more after the add at the
						                  // end of the loop.
						                  table.Alter();
						                  // Only $TableName$ is replaced at database scope: "List
						                  // of $TableName$" on table Orders becomes "List of
						                  // Orders".
						                  extendedPropCol.Add(new ExtendedProperty(table, name, ParseTableName(defaultValue, table.Name)));
					                  }
                                  }
                                  else
                                    extendedPropCol.Add(new ExtendedProperty(table, name, ParseTableName(defaultValue, table.Name)));

     					          table.Alter();

                                  ProgressBar.PerformStep();
				            }
				              // The database itself is altered once after all its tables.
				              database.Alter();
				              // The grid is redrawn with the properties of the object shown, if any.
				              if (this._currentPropertiesCollection != null)
				                  PopulateExtendedProperties(this._currentPropertiesCollection);
				          break;

			          case NODETYPE_TABLE:
				              Table table1 = (Table) smoObject;

                            // Here the progress range is the column count of the chosen table.
                            ProgressBar.Maximum = table1.Columns.Count;
                            ProgressBar.Value = 0;
                            ProgressBar.Visible = true;

          				    // The same add-or-replace rule as the database case, applied to each
          				    // column of the table.
          				    foreach (Column column in table1.Columns)
				            {
					              extendedPropCol = column.ExtendedProperties;
                                  if (extendedPropCol[name] != null)
                                  {
					                  if (Convert.ToBoolean(ConfigurationManager.AppSettings["GlobalPropertiesOverride"]))
					                  {
     						                  extendedPropCol[name].Drop();
						                      column.Alter();
						                      // Only $ColumnName$ is replaced at table scope:
						                      // "$ColumnName$ value" on column Price becomes
						                      // "Price value".
						                      extendedPropCol.Add(new ExtendedProperty(column, name, ParseColumnName(defaultValue, column.Name)));
					                  }
                                  }
                                  else
                                    extendedPropCol.Add(new ExtendedProperty(column, name, ParseColumnName(defaultValue, column.Name)));

					              column.Alter();
                                  ProgressBar.PerformStep();
				            }
				              // The table is altered once more after all its columns.
				              table1.Alter();
				              if (this._currentPropertiesCollection != null)
				                  PopulateExtendedProperties(this._currentPropertiesCollection);
				              break;
			      }
		    }
		    catch (Exception ex)
		    {
			      MessageBox.Show(ex.Message);
		    }
            finally
            {
                // Runs on success and on failure, so the progress bar never stays visible.
                ProgressBar.Visible = false;
            }
	    }

        /// <summary>
        /// With isName true, value is the new name for the property called name; with isName false,
        /// value is the new value for that property.
        /// </summary>
        void UpdateProperty(SqlSmoObject smoObject, string objectType, string name, string value, bool isName)
	    {
		    ExtendedPropertyCollection extendedPropCol = null;

		    try
		    {
			      switch (objectType)
			      {
        			    case NODETYPE_TABLE:
					          Table table1 = (Table) smoObject;
					          extendedPropCol = table1.ExtendedProperties;
					          // SMO properties are renamed by dropping the old one and adding a
					          // new one under the new name with the old value as text. Renaming
					          // "Owner" holding "dba" to "Steward" leaves Steward = "dba".
					          if (isName)
					          {
						               string objValue = extendedPropCol[name].Value.ToString();

						               extendedPropCol[name].Drop();
						               extendedPropCol.Add(new ExtendedProperty(smoObject, value, objValue));
					          }
        					      else
						               extendedPropCol[name].Value = ParseValue(value);

					          // Sends the change to the server; on the value path the placeholders
					          // were replaced first through ParseValue.
					          table1.Alter();
					          break;

			            case NODETYPE_COLUMN:
					          Column column = (Column) smoObject;
					          extendedPropCol = column.ExtendedProperties;

					          if (isName)
					          {
						               string objValue2 = extendedPropCol[name].Value.ToString();

						               extendedPropCol[name].Drop();
						               extendedPropCol.Add(new ExtendedProperty(smoObject, value, objValue2));
					          }
					          else
						               extendedPropCol[name].Value = ParseValue(value);

					          column.Alter();
					          break;
			      }
			      // During a grid edit this only records the collection, because _endingGridEdit
			      // makes PopulateExtendedProperties return before touching rows.
			      PopulateExtendedProperties(extendedPropCol);
		    }
		    catch (Exception ex)
		    {
			      MessageBox.Show(ex.Message);
		    }
	    }

        /// <summary>
        /// Drops one named property from every table of a database or every column of a table;
        /// owners without it are skipped.
        /// </summary>
        void DeleteGlobalProperty(SqlSmoObject smoObject, string objectType, string name)
	    {
		    try
		    {
			      ExtendedPropertyCollection extendedPropCol = null;

			      switch (objectType)
			      {
        			    case NODETYPE_DB:
					          Database database = (Database) smoObject;

                                ProgressBar.Maximum = database.Tables.Count;
                                ProgressBar.Value = 0;
                                ProgressBar.Visible = true;

					          foreach (Table table in database.Tables)
					          {
						               extendedPropCol = table.ExtendedProperties;
						               // A null lookup means the table lacks the property, so
						               // nothing is dropped or altered for it.
						               if (extendedPropCol[name] != null)
						               {
        							          // Drop acts on the property object, and the owning
        							          // table is altered right after.
        							          extendedPropCol[name].Drop();
							                  table.Alter();
						               }
                                       ProgressBar.PerformStep();
					          }
					          // Afterwards the grid shows _currentTable's properties, so a table
					          // must have been selected by then.
					          extendedPropCol = this._currentTable.ExtendedProperties;
					          PopulateExtendedProperties(extendedPropCol);
					          break;
			            case NODETYPE_TABLE:
					          Table table1 = (Table) smoObject;

                                ProgressBar.Maximum = table1.Columns.Count;
                                ProgressBar.Value = 0;
                                ProgressBar.Visible = true;

					          foreach (Column column in table1.Columns)
					          {
						               extendedPropCol = column.ExtendedProperties;
						               if (extendedPropCol[name] != null)
						               {
						                  extendedPropCol[name].Drop();
						                  column.Alter();
						               }
                                       ProgressBar.PerformStep();
                                    }
					          // The table case redraws from whatever collection was last shown,
					          // which may be a column's.
					          PopulateExtendedProperties(this._currentPropertiesCollection);
					          break;
			      }
		    }
		    catch (Exception ex)
		    {
			      MessageBox.Show(ex.Message);
		    }
            finally
            {
                // Hides the progress bar on success and on failure alike.
                ProgressBar.Visible = false;
            }
	    }

        /// <summary>
        /// Servers.xml is read again on each call; the file holds Server elements with a Name
        /// attribute and a ConnectionString child element.
        /// </summary>
        string GetServerConnectionString(string serverName)
	    {
		    XElement xmlRoot = XElement.Load("Servers.xml");
		    // Single throws when no Server element, or more than one, carries this name, and the
		    // error goes to the caller.
		    XElement srvRoot = (from p in xmlRoot.Elements("Server")
					               where p.Attribute("Name").Value == serverName
					               select p).Single<XElement>();

		  // A server entry without a ConnectionString element makes this line throw.
		  return srvRoot.Element("ConnectionString").Value;
	    }

        void PopulateServers()
	    {
		    // Obtengo el XML con los valores de conexión
		    XElement xmlRoot = XElement.Load("Servers.xml");

		    // Items are appended without clearing, which matches the single call from the
		    // constructor; a Server element with no Name attribute throws here.
		    foreach (var e in xmlRoot.Elements("Server"))
			      ServersList.Items.Add(e.Attribute("Name").Value);	
	    }

        /// <summary>
        /// Lists the server's databases in the combo and selects one, which in turn loads its
        /// tables.
        /// </summary>
        void PopulateDatabases()
        {
            try
            {
                // One step per database, including system databases that are then skipped.
                ProgressBar.Maximum = this._serverObject.Databases.Count;
                ProgressBar.Value = 0;
                ProgressBar.Visible = true;

                //If the control was previously populated clear all values.
                DbList.Items.Clear();

                //Populate BD combo with BDs contained in the server.
                foreach (Database bd in this._serverObject.Databases)
                {
                    // System databases appear only when IncludeSystemDatabases is true; a missing
                    // key converts to false and hides them.
                    if ((!bd.IsSystemObject) || Convert.ToBoolean(ConfigurationManager.AppSettings["IncludeSystemDatabases"]))
                        DbList.Items.Add(bd.Name);
                    ProgressBar.PerformStep();
                }

                //If the bd combo has more than 0 items then select second item, or the only one.
                if (DbList.Items.Count > 0)
			    {
				    // Changing the selection raises DbList.TextChanged, which loads that
				    // database's tables into the tree. Mono keeps the combo's text when its
				    // items are cleared and raises no TextChanged for the same text, as on a
				    // connect after a disconnect, so the tables are loaded here then.
				    string shownName = DbList.Text;
				    // With three databases listed the index is Math.Min(1, 2) = 1, the second
				    // entry; with one it is Math.Min(1, 0) = 0.
				    DbList.SelectedIndex = Math.Min(1, DbList.Items.Count - 1);
				    if (DbList.Text == shownName)
				        PopulateTables(false);
			    }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            finally
            {
                ProgressBar.Visible = false;
            }
        }

        /// <summary>
        /// With refresh true the database, its table list and each table's columns are reloaded
        /// from the server, as the Refresh menu item asks; otherwise SMO's loaded objects are used.
        /// </summary>
        void PopulateTables(bool refresh)
        {
            try
            {
                // The combo text is used as typed; a name with no matching database gives a null
                // lookup, and the resulting exception is caught and shown.
                string dbName = DbList.Text;

                this._currentDatabase = this._serverObject.Databases[dbName];

                if (refresh)
                {
                    this._currentDatabase.Refresh();
                    this._currentDatabase.Tables.Refresh();
                }

                // One step per table in the chosen database.
                ProgressBar.Maximum = this._currentDatabase.Tables.Count;
                ProgressBar.Value = 0;
                ProgressBar.Visible = true;               

                // Clean treeview control
                DbTree.Nodes.Clear();

                // The root node gets no Tag, so the click, key and expand handlers ignore it.
                TreeNode tnode = DbTree.Nodes.Add(dbName);
                tnode.ImageIndex = 1;
                tnode.SelectedImageIndex = 1;

                TreeNode cNode;
                Hashtable Tags;

                foreach (Table table in this._currentDatabase.Tables)
                {
                    if (refresh)
                    {
                        table.Refresh();
                        table.Columns.Refresh();
                    }
                    // The node text is "schema.name", such as "dbo.Orders", while the Tag keeps
                    // schema and name apart so lookups never parse the text.
                    cNode = tnode.Nodes.Add(table.Schema + "." + table.Name);
                    cNode.ImageIndex = 5;
                    cNode.SelectedImageIndex = 5;
                    // A one-space placeholder child makes the node show an expand sign;
                    // DbTree_BeforeExpand replaces it with the real columns.
                    cNode.Nodes.Add(" ");

                    // The Tag records type, schema and name, which SetCurrentObject,
                    // PopulateColumns and the description loaders read back.
                    Tags = new Hashtable();
                    Tags.Add("Type", NODETYPE_TABLE);
				    Tags.Add("Schema", table.Schema);
                    Tags.Add("Name", table.Name);
                    cNode.Tag = Tags;
                    ProgressBar.PerformStep();
                }                

                // Expanding the untagged root raises BeforeExpand, which does nothing for a node
                // without a Tag.
                tnode.Expand();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            finally
            {
                ProgressBar.Visible = false;
            }
        }

        /// <summary>
        /// Rebuilds a table node's children from its columns; BeforeExpand calls it with refresh
        /// true, so columns are reread on every expand.
        /// </summary>
        void PopulateColumns(TreeNode tableNode, bool refresh)
        {
            try
            {
                // Removes the placeholder on the first expand and the old column nodes on later
                // ones.
                tableNode.Nodes.Clear();

                Hashtable Tags = (Hashtable)tableNode.Tag;
				// Lookup by name and schema, so tables with the same name in different schemas
				// stay distinct.
				Table table = this._currentDatabase.Tables[Tags["Name"].ToString(), Tags["Schema"].ToString()];

                foreach (Column column in table.Columns)
                {
                    if (refresh) column.Refresh();
                    // The node text is the column name, which GetColumnDescription later uses to
                    // find the column.
                    TreeNode cNode = tableNode.Nodes.Add(column.Name);

                    // The data type is shown as the node's tooltip.
                    cNode.ToolTipText = column.DataType.ToString();

                    // Primary key columns get image 3, all others image 0.
                    if (column.InPrimaryKey)
                    {
                        cNode.ImageIndex = 3;
                        cNode.SelectedImageIndex = 3;
                    }
                    else
                    {
                        cNode.ImageIndex = 0;
                        cNode.SelectedImageIndex = 0;
                    }

                    // Column tags hold no schema; the table is found through the parent node's
                    // Tag.
                    Hashtable colTags = new Hashtable();
                    colTags.Add("Type", NODETYPE_COLUMN);
                    colTags.Add("Name", column.Name);
                    cNode.Tag = colTags;
                }
            }
            catch (SqlException ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Reads the table from the parent node's Tag and the column from the node text, then shows
        /// its properties and description.
        /// </summary>
        void GetColumnDescription(TreeNode node)
	    {
            try
            {
                // Callers set DbTree.SelectedNode before calling, so this check passes for the
                // node given.
                if (DbTree.SelectedNode != null)
                {
                    Hashtable tableTags = (Hashtable)node.Parent.Tag;
                    Hashtable columnTags = (Hashtable)node.Tag;
					
					string schemaName		   = tableTags["Schema"].ToString();

                    string tableName = tableTags["Name"].ToString();
					this._currentTable     = this._currentDatabase.Tables[tableName, schemaName];
                    this._currentColumn = this._currentTable.Columns[node.Text];

                    ExtendedPropertyCollection properties = this._currentColumn.ExtendedProperties;

                    // The grid is filled before the description check, so
                    // _currentPropertiesCollection is this same collection when a description is
                    // added below.
                    PopulateExtendedProperties(properties);

                    // A null lookup means the column has no description property yet.
                    if (properties[ConfigValues.DescriptionLabel] != null)
					    FieldDescription.Text = properties[ConfigValues.DescriptionLabel].Value.ToString();
			        else
			        {
				        // Selecting a column without a description creates one with an empty value
				        // and writes it to the server through Alter, so later saves always find
				        // the property.
				        ExtendedProperty prop = new ExtendedProperty(this._currentColumn, ConfigValues.DescriptionLabel, "");
				        properties.Add(prop);
				        this._currentColumn.Alter();
                        FieldDescription.Text = prop.Value.ToString();
			        }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Same steps as GetColumnDescription for a table node; the table comes from the node's own
        /// Tag.
        /// </summary>
        void GetTableDescription(TreeNode node)
	    {
            try
            {
                if (DbTree.SelectedNode != null)
                {
                    Hashtable tableTags = (Hashtable)node.Tag;
					
                    string schemaName = tableTags["Schema"].ToString();
                    string tableName = tableTags["Name"].ToString();
					this._currentTable     = this._currentDatabase.Tables[tableName, schemaName];

                    ExtendedPropertyCollection properties = this._currentTable.ExtendedProperties;

                    // The properties are shown before the description is checked or created.
                    PopulateExtendedProperties(properties);

                    if (properties[ConfigValues.DescriptionLabel] != null)
					    FieldDescription.Text = properties[ConfigValues.DescriptionLabel].Value.ToString();
			        else
			        {
				        // A table without a description gets an empty one on the server the first
				        // time it is selected.
				        ExtendedProperty prop = new ExtendedProperty(this._currentTable, ConfigValues.DescriptionLabel, "");
				        properties.Add(prop);
				        this._currentTable.Alter();
                        FieldDescription.Text = prop.Value.ToString();
			        }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Writes the text box into the description property of the given table or column; the
        /// property must exist, which selecting the node ensures.
        /// </summary>
        void SaveObjectDescription(SqlSmoObject smoObject, string objectType)
	    {
		    ExtendedPropertyCollection extendedPropCol = null;

		    try
		    {
			      switch (objectType)
			      {
			        case NODETYPE_TABLE:
				              Table table = (Table) smoObject;

				              extendedPropCol = table.ExtendedProperties;
				              // The value is stored as typed; no placeholders are replaced here.
				              extendedPropCol[ConfigValues.DescriptionLabel].Value = FieldDescription.Text;
				              table.Alter();
				              break;
			        case NODETYPE_COLUMN:
				              Column column = (Column) smoObject;

				              extendedPropCol = column.ExtendedProperties;
				              extendedPropCol[ConfigValues.DescriptionLabel].Value = FieldDescription.Text;
				              column.Alter();
				              break;
			      }
			      // Redraws the grid from the saved owner's collection and reloads the box from
			      // it.
			      PopulateExtendedProperties(extendedPropCol);
		    }
		    catch (Exception ex)
		    {
			      MessageBox.Show(ex.Message);
		    }
	    }

        /// <summary>
        /// The object and type set here are what the grid edits, row deletion and Add Property act
        /// on. A column is looked up in the table of its tree parent.
        /// </summary>
        void SetCurrentObject(TreeNode node, string objectType)
	    {
            Hashtable tags;
            string schemaName, objectName, columnName;
		    switch (objectType)
		    {
                case NODETYPE_TABLE:
			            tags = (Hashtable)node.Tag;
			            schemaName = tags["Schema"].ToString();
                        objectName = tags["Name"].ToString();
			            this._currentObject     = this._currentDatabase.Tables[objectName, schemaName];
			            this._currentObjectType = NODETYPE_TABLE;
			            break;

                case NODETYPE_COLUMN:
			            tags = (Hashtable)node.Tag;
                        columnName = tags["Name"].ToString();
                        tags = (Hashtable)node.Parent.Tag;
			            // The column node's Tag gives the column name and its parent's Tag gives
			            // table name and schema, and the column is looked up through that table.
			            this._currentObject     = this._currentDatabase.Tables[tags["Name"].ToString(), tags["Schema"].ToString()].Columns[columnName];
			            this._currentObjectType = NODETYPE_COLUMN;
			            break;
		    }
	    }

        void Connect()
        {
        }

        void Disconnect()
        {
            try
            {
		        // Does nothing when no ServerConnection exists, so it can run before any connect.
		        if (this._serverConn != null)
		        {
			      // After disconnecting, the connection and server references are dropped so the
			      // next connect builds fresh ones.
			      this._serverConn.Disconnect();
			      this._serverConnected = false;
			      this._serverConn = null;
			      this._conn = null;
			      this._serverObject = null;
			      // The tree, list, grid and box are emptied, then the controls are disabled until
			      // the next connect.
			      ClearDatabaseControls();
			      DisableDatabaseControls();
		        }
            }
            catch (SqlException ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
                
        /// <summary>
        /// Connects to the server whose connection string was stored by picking it in the toolbar
        /// list.
        /// </summary>
        void ActivateServerConnection()
        {
            try
            {
		        // If connection is opened, disconnect
		        Disconnect();

		        // Both null and empty count as no server picked.
		        if (this._currentServerConnectionString != string.Empty && this._currentServerConnectionString != null)
		        {
			        // Disconnect has just set these references to null, so after an earlier
			        // connection new objects are built here.
			        if (this._conn == null)
				        this._conn = new SqlConnection(this._currentServerConnectionString);

			        this._serverConn = new ServerConnection(this._conn);

			        if (this._serverObject == null)
				        this._serverObject = new Server(this._serverConn);

			        // The databases are listed before the controls are enabled; PopulateDatabases
			        // catches its own errors, so a failure there still ends with the flag set and
			        // the controls enabled.
			        PopulateDatabases();
			        this._serverConnected = true;
			        EnableDatabaseControls();
		        }
		        else
		        {
			        MessageBox.Show("Server is not selected.");
		        }
            }
            catch (SqlException ex)
            {
                MessageBox.Show(ex.Message);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        void Main_Load(object sender, EventArgs e)
        {

        }

        void Mainform_Resize(object sender, EventArgs e)
        {

        }

        void disconnectToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Disconnect();
        }

        void exitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Disposing runs the override above, which closes the SQL connection if it is open.
            this.Dispose();
        }

        void connectToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ActivateServerConnection();
        }

        void aboutToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Shown without blocking, so the main form stays usable while it is open.
            About aboutForm = new About();
            aboutForm.Show();
        }

        private void refreshToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Reloads tables with refresh true; columns are reread from the server when each table
            // is expanded.
            if (this._serverConnected)
                PopulateTables(true);
        }

        private void addGlobalTablePropertyToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Needs a database loaded; the dialog supplies the property name and a default value
            // that may contain $TableName$.
            if (this._currentDatabase != null)
            {
                GlobalProperty frm = new GlobalProperty();
                frm.ShowDialog();

                // IsCancel is checked after the modal dialog closes, so cancelling changes
                // nothing.
                if (frm.IsCancel)
                    return;

                string name = frm.PropertyName;
                string value = frm.PropertyDefaultValue;

                // Both name and value must be non-empty; an empty default value is refused too.
                if (!string.IsNullOrEmpty(name) && !string.IsNullOrEmpty(value))
                    AddGlobalExtendedProperty(this._currentDatabase, NODETYPE_DB, name, value);
                else
                    MessageBox.Show("Name or defaultValue fields are empty.");
            }
            else
                MessageBox.Show("None database object selected.");
        }

        private void addGlobalColumnPropertyToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Acts on _currentTable, the last table selected or the parent of the last column
            // selected.
            if (this._currentTable != null)
            {
                GlobalProperty frm = new GlobalProperty();
                frm.ShowDialog();

                if (frm.IsCancel)
                    return;

                string name = frm.PropertyName;
                string value = frm.PropertyDefaultValue;

                // Passing the table with the table type makes AddGlobalExtendedProperty loop over
                // its columns.
                if (!string.IsNullOrEmpty(name) && !string.IsNullOrEmpty(value))
                    AddGlobalExtendedProperty(this._currentTable, NODETYPE_TABLE, name, value);
                else
                    MessageBox.Show("Name or defaultValue fields are empty.");

            }
            else
                MessageBox.Show("None table object selected.");
        }

        private void ExPropContext_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // A table's grid allows only database-scope items and a column's grid only table-scope
            // items; with no object chosen nothing changes.
            switch (this._currentObjectType)
            {
                case NODETYPE_TABLE:
                    ExPropContext.Items["gwTableScopeDelete"].Enabled = false;
                    ExPropContext.Items["gwDatabaseScopeDelete"].Enabled = true;
                    ExPropContext.Items["gwDatabaseScopeModify"].Enabled = true;
                    ExPropContext.Items["gwTableScopeModify"].Enabled = false;
                    break;
                case NODETYPE_COLUMN:
                    ExPropContext.Items["gwTableScopeDelete"].Enabled = true;
                    ExPropContext.Items["gwDatabaseScopeDelete"].Enabled = false;
                    ExPropContext.Items["gwDatabaseScopeModify"].Enabled = false;
                    ExPropContext.Items["gwTableScopeModify"].Enabled = true;
                    break;
            }
        }

        private void ExPropContext_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            string name;
            // Only the two delete items have a case here; the item's Name decides which branch
            // runs.
            switch (e.ClickedItem.Name)
            {
                case "gwTableScopeDelete":
                    if (this._currentDatabase != null)
                    {
                        // The first test is implied by the second, so this holds only when exactly
                        // one row is selected.
                        if (DbProperties.SelectedRows.Count > 0 && DbProperties.SelectedRows.Count == 1)
                            if (MessageBox.Show("Are you sure to delete this property in all columns of the current table?", "", MessageBoxButtons.OKCancel) == DialogResult.OK)
                            {
                                // Column 0 of the selected row holds the property name.
                                name = DbProperties.SelectedRows[0].Cells[0].Value.ToString();

                                // Removes the property from every column of _currentTable after
                                // the user confirms.
                                DeleteGlobalProperty(this._currentTable, NODETYPE_TABLE, name);
                            }
                    }
                    else
                        MessageBox.Show("None database object selected.");
                    break;
                case "gwDatabaseScopeDelete":
                    if (this._currentDatabase != null)
                    {
                        if (DbProperties.SelectedRows.Count > 0 && DbProperties.SelectedRows.Count == 1)
                            if (MessageBox.Show("Are you sure to delete this property in all tables of the current database?", "", MessageBoxButtons.OKCancel) == DialogResult.OK)
                            {
                                name = DbProperties.SelectedRows[0].Cells[0].Value.ToString();
                                // Removes the property from every table of the database after the
                                // user confirms.
                                DeleteGlobalProperty(this._currentDatabase, NODETYPE_DB, name);
                            }
                    }
                    else
                        MessageBox.Show("None database object selected.");
                    break;
            }
        }

        private void deletePropertyOnALLTableColumnsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (this._currentDatabase != null)
            {
                // Like the context menu item, this runs only with exactly one row selected, and
                // with none it returns silently.
                if (DbProperties.SelectedRows.Count > 0)
                {
                    if (DbProperties.SelectedRows.Count == 1)
                    {
                        if (MessageBox.Show("Are you sure to delete this property in all colums of the selected table?", "", MessageBoxButtons.OKCancel) == DialogResult.OK)
                        {
                            string name = DbProperties.SelectedRows[0].Cells[0].Value.ToString();
                            // Removes the property from every column of the current table.
                            DeleteGlobalProperty(this._currentTable, NODETYPE_TABLE, name);
                        }
                    }
                }
            }
            else
                MessageBox.Show("None database object selected.");
        }

        private void deletePropertyOnALLTablesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (this._currentDatabase != null)
            {
                if (DbProperties.SelectedRows.Count > 0)
                {
                    if (DbProperties.SelectedRows.Count == 1)
                    {                        
                        if (MessageBox.Show("Are you sure to delete this property in all tables of the current database?", "", MessageBoxButtons.OKCancel) == DialogResult.OK)
                        {
                            string name = DbProperties.SelectedRows[0].Cells[0].Value.ToString();
                            // Removes the property from every table of the current database.
                            DeleteGlobalProperty(this._currentDatabase, NODETYPE_DB, name);
                        }
                    }
                }
            }
            else
                MessageBox.Show("None database object selected.");
        }

        private void DbView_Click(object sender, EventArgs e)
        {

        }

        private void DbView_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            try
            {
                // The node is selected first because the description loaders check
                // DbTree.SelectedNode, which a click has not yet changed when this event runs.
                this.DbTree.SelectedNode = e.Node;
                if (e.Node.Tag != null)
                {
                    Hashtable tags = (Hashtable)e.Node.Tag;
                    // SetCurrentObject runs before the description loader, so grid edits and Add
                    // Property target the object whose properties are about to be shown.
                    switch (tags["Type"].ToString())
                    {
                        case NODETYPE_COLUMN:
                            SetCurrentObject(e.Node, NODETYPE_COLUMN);
                            GetColumnDescription(e.Node);
                            break;
                        case NODETYPE_TABLE:
                            SetCurrentObject(e.Node, NODETYPE_TABLE);
                            GetTableDescription(e.Node);
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void DbView_KeyUp(object sender, KeyEventArgs e)
        {
            try
            {
                // Repeats the click handler's steps for whichever node is selected when the key
                // event runs, so moving with the arrow keys loads the newly reached object.
                if (DbTree.SelectedNode != null)
                {
                    TreeNode node = DbTree.SelectedNode;
                    if (DbTree.SelectedNode.Tag != null)
                    {
                        Hashtable tags = (Hashtable)node.Tag;
                        switch (tags["Type"].ToString())
                        {
                            case NODETYPE_COLUMN:
                                SetCurrentObject(node, NODETYPE_COLUMN);
                                GetColumnDescription(node);
                                break;
                            case NODETYPE_TABLE:
                                SetCurrentObject(node, NODETYPE_TABLE);
                                GetTableDescription(node);
                                break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void DbView_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                if (DbTree.SelectedNode != null)
                {
                    TreeNode node = DbTree.SelectedNode;
                    if (DbTree.SelectedNode.Tag != null)
                    {
                        Hashtable tags = (Hashtable)node.Tag;
                        switch (tags["Type"].ToString())
                        {
                            case NODETYPE_COLUMN:
                                SetCurrentObject(node, NODETYPE_COLUMN);
                                GetColumnDescription(node);
                                break;
                            case NODETYPE_TABLE:
                                SetCurrentObject(node, NODETYPE_TABLE);
                                GetTableDescription(node);
                                break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void DbView_AfterSelect(object sender, TreeViewEventArgs e)
        {
        }

        private void DbTree_BeforeExpand(object sender, TreeViewCancelEventArgs e)
        {
            try
            {
                // Expanding a node also selects it, so later handlers that read
                // DbTree.SelectedNode see this node.
                this.DbTree.SelectedNode = e.Node;
                if (e.Node.Tag != null)
                {
                    Hashtable tags = (Hashtable)e.Node.Tag;
                    switch (tags["Type"].ToString())
                    {
                        case NODETYPE_TABLE:
                            // Columns are reread from the server on every expand.
                            PopulateColumns(e.Node, true);
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        void DbTree_AfterExpand(object sender, TreeViewEventArgs e)
        {
        }

        private void bAddProperty_Click(object sender, EventArgs e)
        {
            // Adds NewPropertyN to the object set by the last node selection.
            AddExtendedProperty(this._currentObject, this._currentObjectType);
        }

        private void bRemoveProperty_Click(object sender, EventArgs e)
        {
            MessageBox.Show("Are you sure to remove this property?.", "Remove confirmation", MessageBoxButtons.YesNo);
        }

        private void bSaveObjectDescription_Click(object sender, EventArgs e)
        {
            // Does nothing when no node or an untagged node (the database root) is selected.
            TreeNode node = DbTree.SelectedNode;
            if (node == null || node.Tag == null)
                return;
            Hashtable tags = (Hashtable)node.Tag;
            // The node's type decides whether the column or the table set at selection receives
            // the description.
            switch (tags["Type"].ToString())
            {
                case NODETYPE_COLUMN:
                    SaveObjectDescription(this._currentColumn, NODETYPE_COLUMN);
                    break;

                case NODETYPE_TABLE:
                    SaveObjectDescription(this._currentTable, NODETYPE_TABLE);
                    break;
            }
        }

        void ComboDatabases_TextChanged(object sender, EventArgs e)
        {
            // Every text change reloads, so a partially typed name finds no database and its error
            // is shown.
            PopulateTables(false);
        }

        void fTableDesc_Leave(object sender, EventArgs e)
        {
            // Auto-save on leaving the description box only happens when SaveOnLostFocus is set;
            // otherwise the Save button is needed.
            if (ConfigValues.SaveOnLostFocus)
            {
                if (DbTree.SelectedNode != null)
                {
                    TreeNode node = DbTree.SelectedNode;
                    if (DbTree.SelectedNode.Tag != null)
                    {
                        Hashtable tags = (Hashtable)node.Tag;
                        switch (tags["Type"].ToString())
                        {
                            case NODETYPE_COLUMN:
                                SaveObjectDescription(this._currentColumn, NODETYPE_COLUMN);
                                break;

                            case NODETYPE_TABLE:
                                SaveObjectDescription(this._currentTable, NODETYPE_TABLE);
                                break;
                        }
                    }
                }
            }
        }

        void ServersList_TextChanged(object sender, EventArgs e)
        {
            
        }

        void ServersList_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Takes effect at the next Connect; a name missing from Servers.xml, or present more
            // than once, makes the lookup throw.
            this._currentServerConnectionString = GetServerConnectionString(ServersList.SelectedItem.ToString());
        }

    	/// <summary>
    	/// The property name as it was when the edit began, since by CellEndEdit the name cell
    	/// already holds the new text.
    	/// </summary>
    	string _propertyOldName;

        void DbProperties_CellBeginEdit(object sender, DataGridViewCellCancelEventArgs e)
	    {
            // Read for every edited cell, name or value, so CellEndEdit's rename path always has
            // the old key.
            _propertyOldName = DbProperties.Rows[e.RowIndex].Cells[0].Value.ToString();			
            // A row named as the description label is not edited: the edit is ended at once.
            // PopulateExtendedProperties itself never adds such a row.
            if (_propertyOldName == ConfigValues.DescriptionLabel)
                DbProperties.EndEdit();
	    }

    	/// <summary>
    	/// Column 0 renames the property from _propertyOldName to the typed name. Any other column
    	/// sets the value of the property named in column 0. The grid is redrawn from the current
    	/// collection in both cases, except while the edit ends: the grid keeps the edited rows.
    	/// </summary>
    	void DbProperties_CellEndEdit(object sender, DataGridViewCellEventArgs e)
	    {
		    // After a name edit this cell already holds the new name, so the rename uses
		    // _propertyOldName instead.
		    string name  = DbProperties.Rows[e.RowIndex].Cells[0].Value.ToString();
		    string value = DbProperties.Rows[e.RowIndex].Cells[e.ColumnIndex].Value.ToString();

            // Set before UpdateProperty because UpdateProperty ends in PopulateExtendedProperties,
            // which must not replace rows while this edit is ending.
            _endingGridEdit = true;
		    switch (e.ColumnIndex)
		    {
			    case 0: //Column name
                        // A rename away from the description label is refused, so the description
                        // property keeps its name.
                        if (this._propertyOldName != ConfigValues.DescriptionLabel)
                            UpdateProperty(this._currentObject, this._currentObjectType, this._propertyOldName, value, true);
				break;

			    default: // Value
				UpdateProperty(this._currentObject, this._currentObjectType, name, value, false);
				break;
		    }
            // While the flag is still set this only records the collection again; the rows stay as
            // edited.
            PopulateExtendedProperties(this._currentPropertiesCollection);
            // Cleared so the next selection, add or delete redraws the grid normally.
            _endingGridEdit = false;
	    }

    	void DbProperties_UserDeletedRow(object sender, DataGridViewRowEventArgs e)
	    {
            // The removed row still carries its cells, so its name can be read after the grid has
            // dropped it.
            string name = e.Row.Cells[0].Value.ToString();
		    // The property is dropped from _currentPropertiesCollection and the grid redrawn from
		    // it.
		    RemoveProperty(this._currentObject, this._currentObjectType, name);
	    }

    	/// <summary>
    	/// Mono's grid removes the selected row on Delete without raising UserDeletedRow, so the
    	/// property is dropped here. Handled keeps .NET's grid from deleting the row itself.
    	/// </summary>
    	void DbProperties_KeyDown(object sender, KeyEventArgs e)
	    {
            // Only with a selected row; the property named in its first cell is dropped.
            if (e.KeyCode == Keys.Delete && DbProperties.SelectedRows.Count > 0)
            {
                // The row is handed over as if the grid had deleted it, and the redraw in
                // RemoveProperty removes it from the grid.
                DbProperties_UserDeletedRow(sender, new DataGridViewRowEventArgs(DbProperties.SelectedRows[0]));
                // Marks the key as handled once the property is dropped.
                e.Handled = true;
            }
	    }
    }
}
