/*
 * Edits SQL Server extended properties through SMO, and turns ORM_ properties on a database and
 * its tables into LINQ to SQL source files. Servers.xml in the working directory lists the
 * servers; picking one stores its connection string, Connect builds an SqlConnection,
 * ServerConnection and Server, and fills the database combo, whose text drives PopulateTables;
 * table nodes load their columns only when expanded. Clicking or keying a tree node sets
 * _currentObject and _currentObjectType, shows that object's properties in the grid and its
 * description in the text box, and grid edits, buttons and menus then change properties through
 * SMO Alter and Drop calls. Generation reads table values, then database values, then application
 * settings, and writes one DataContext class plus one entity class per table.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.IO;
using System.Xml.Linq;
using System.Xml.XPath;
using System.Data.SqlClient;
using Microsoft.SqlServer.Management.Smo;
using Microsoft.SqlServer.Management.Common;

namespace Pelvolio.SqlServer.MetadataManager
{
    public class Mainform : Form
    {
        #region Class members

        /// <summary>
        /// Type codes stored under the "Type" key of each tree node's Hashtable tag. Every tree
        /// handler switches on the tag's code, and the property methods take the same code as
        /// objectType to decide whether to cast the SMO object to Database, Table or Column.
        /// </summary>
        const string NODETYPE_DB = "DB";
        const string NODETYPE_TABLE = "TBL";
        const string NODETYPE_COLUMN = "COL";
        const string NODETYPE_FK = "FK";
        const string NODETYPE_PROP = "PROP";
        const string NODETYPE_XPROP = "XPROP";
        const string NODETYPE_IX = "IX";

        //LinqGenerator properties (in Server)
        const string ORM_CONNECTIONSTRING = "ORM_ConnectionStringName";
        /// <summary>
        /// Names of properties read from _currentDatabase by the generation getters such as
        /// GetContextName and GetSavePath. AddORMExtendedProperties creates every one of them
        /// except ORM_OnlySelectedTables, which only GetOnlySelectedTablesOption reads.
        /// </summary>
        const string ORM_CONTEXT_IMPORTS = "ORM_ContextImports";
        const string ORM_CONTEXT_NAME = "ORM_ContextName";
        const string ORM_CONTEXT_NAMESPACE = "ORM_ContextNamespace";
        const string ORM_ENTITY_IMPORTS = "ORM_EntityImports";
        const string ORM_ENTITY_NAMESPACE = "ORM_EntityNamespace";
        const string ORM_GENERATE_MULTIPLE_FILES = "ORM_GenerateMultipleClasses";
        const string ORM_INCLUDE_PREVENT_DEBUG = "ORM_IncludePreventingDebug";
        const string ORM_IS_SEALED = "ORM_IsSealed";
        const string ORM_IS_SERIALIZABLE = "ORM_IsSerializable";
        const string ORM_INCLUDE_CRUD_FUNCTIONS = "ORM_IncludeCRUDFunctions";
        const string ORM_OVERRIDE_CRUD_OPERATIONS = "ORM_OverrideCRUDOperations";
        const string ORM_ONLY_SELECTED = "ORM_OnlySelectedTables";
        const string ORM_SAVEPATH = "ORM_SavePath";

        //LinqGenerator properties (in Table)
        const string ORM_CRUD_DELETE = "ORM_Crud_DeleteFunction";
        /// <summary>
        /// Per-table property names. The three CRUD ones hold a stored procedure name that
        /// GetDatacontextClassCode looks up by name in the database. The entity ones give the class
        /// name and the plural property name through GetEntityName and GetEntityPluralName, and the
        /// generator needs them on every table it writes.
        /// </summary>
        const string ORM_CRUD_INSERT = "ORM_Crud_InsertFunction";
        const string ORM_CRUD_UPDATE = "ORM_Crud_UpdateFunction";
        const string ORM_ENTITY_NAME = "ORM_EntityName";
        const string ORM_ENTITY_PLURALNAME = "ORM_EntityPluralName";

        //LinqGenerator properties (in Table, overwrite Database)
        const string ORM_ENTITY_IS_SEALED = "ORM_IsSealed";
        /// <summary>
        /// ORM_ENTITY_IS_SEALED holds the same text as the database-level ORM_IS_SEALED, so a table
        /// and its database share one property name, and GetIsSealedOption(Table) reads it on the
        /// table before the database. ORM_ENTITY_IS_SERIALIZED is a different name from the
        /// database's ORM_IsSerializable, and GetIsSerializableOption(Table) reads the two in that
        /// order.
        /// </summary>
        const string ORM_ENTITY_IS_SERIALIZED = "ORM_IsSerialized";

        #endregion

        System.ComponentModel.IContainer components;
        private MenuStrip menuStrip1;
        private ToolStripMenuItem serverToolStripMenuItem;
        private ToolStripMenuItem connectToolStripMenuItem;
        private ToolStripMenuItem disconnectToolStripMenuItem;
        private ToolStripMenuItem fileToolStripMenuItem;
        private ToolStripMenuItem exitToolStripMenuItem;
        private ToolStripMenuItem viewToolStripMenuItem;
        private Button bSaveDescription;
        private StatusStrip statusStrip1;
        private ToolStripProgressBar ProgressBar;
        private ImageList Iconos;
        private ToolStripMenuItem helpToolStripMenuItem;
        private ToolStripMenuItem aboutToolStripMenuItem;
        private ToolStripMenuItem editToolStripMenuItem;
        private ToolStripMenuItem preferencesToolStripMenuItem;
        private GroupBox groupBox1;
        private TextBox FieldDescription;
        private GroupBox groupBox2;
        private ToolStripMenuItem refreshToolStripMenuItem;
        private Button bAddProperty;
        private GroupBox groupBox3;
        private TreeView DbTree;
        private ToolStripStatusLabel toolStripStatusLabel1;
        private ComboBox DbList;
        private ToolStrip toolStrip;
        private Label label2;
        private Label label1;
        private ToolStripLabel toolStripLabel1;
        private ToolStripComboBox ServersList;
        /// <summary>
        /// Connection chain built by ActivateServerConnection: _conn holds the selected connection
        /// string, _serverConn wraps _conn for SMO, and _serverObject is the SMO Server on that
        /// connection. Disconnect sets all three to null, so the next connect builds new objects.
        /// </summary>
        private SqlConnection _conn = null;
        private Server _serverObject;
        private ServerConnection _serverConn;
        /// <summary>
        /// The current database, table and column. PopulateTables replaces _currentDatabase from
        /// the combo text; GetTableDescription and GetColumnDescription set _currentTable and
        /// _currentColumn, and neither is cleared when a node of another kind is chosen. ParseValue
        /// substitutes their names whenever they are set.
        /// </summary>
        private Database _currentDatabase;
        private Table _currentTable;
        private Column _currentColumn;
        /// <summary>
        /// The object and type code that the grid handlers, the add button and the context menu act
        /// on. SetCurrentObject sets both from the node that was clicked or keyed; before any node
        /// is chosen both are null.
        /// </summary>
        private SqlSmoObject _currentObject;
        private string _currentObjectType;
        /// <summary>
        /// The collection last passed to PopulateExtendedProperties. RemoveProperty drops names
        /// from it, and CellEndEdit passes it back to PopulateExtendedProperties when an edit ends.
        /// </summary>
        private ExtendedPropertyCollection _currentPropertiesCollection;
        /// <summary>
        /// Set once ActivateServerConnection has filled the databases and cleared by Disconnect.
        /// View &gt; Refresh reloads tables only while it is true.
        /// </summary>
        private bool _serverConnected;
        /// <summary>
        /// Connection string of the server picked in ServersList, read from Servers.xml by
        /// GetServerConnectionString. ActivateServerConnection refuses to connect while it is null
        /// or empty.
        /// </summary>
        private string _currentServerConnectionString;
        /// <summary>
        /// Text in column 0 when a grid edit began, taken by CellBeginEdit. CellEndEdit renames
        /// from this name when the edited cell is in column 0.
        /// </summary>
        private string _propertyOldName;
        /// <summary>
        /// Set while CellEndEdit runs. The grid still ends the edit and moves to the next cell
        /// then, so its rows are not replaced: .NET's grid refuses it, and Mono's grid allows it but
        /// then fails on the cell it moves to.
        /// </summary>
        private bool _endingGridEdit;
        /// <summary>
        /// Two columns, name and value. AllowUserToAddRows is off, so rows only come from
        /// PopulateExtendedProperties, and EditOnF2 means a cell is edited in place only after F2.
        /// </summary>
        private DataGridView DbProperties;
        private DataGridViewTextBoxColumn _Name;
        private DataGridViewTextBoxColumn _Value;
        private ContextMenuStrip ExPropContext;
        private ToolStripMenuItem gwTableScopeDelete;
        private ToolStripMenuItem gwDatabaseScopeDelete;
        private ToolStripMenuItem gwTableScopeModify;
        private ToolStripMenuItem gwDatabaseScopeModify;
        private ToolStripMenuItem addGlobalTablePropertyToolStripMenuItem;
        private ToolStripMenuItem addGlobalColumnPropertyToolStripMenuItem;
        private ToolStripMenuItem addPropertyToSelectedTablesToolStripMenuItem;
        private ToolStripMenuItem addPropertyToSelectedColumnsToolStripMenuItem;
        private ToolStripMenuItem functionsToolStripMenuItem;
        private ToolStripMenuItem generateLinqToSqlClassesToolStripMenuItem;
        private ToolStripMenuItem gwSelectedScopeModify;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripSeparator toolStripSeparator2;
        private ToolStripMenuItem gwAddORMExtendedProperties;

        /// <summary>
        /// Closes the SqlConnection only while it is Open, then drops the SMO server reference and
        /// disposes the designer components. The closing sits inside the components check, and
        /// InitializeComponent always creates components, so any Dispose(true) after construction
        /// reaches it; exitToolStripMenuItem_Click relies on this.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                if ((this._conn != null) && (this._conn.State == System.Data.ConnectionState.Open))
                {
                    this._conn.Close();
                }
                this._conn = null;
                this._serverObject = null;
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Designer layout and event wiring. The tree shows check boxes and takes images from
        /// Iconos, whose indexes 0, 1, 3 and 5 are set by code on column, database, key-column and
        /// table nodes. The grid's context menu is ExPropContext, whose five items all start
        /// disabled until ExPropContext_Opening enables them by node type; the two Edit menu items
        /// for table scope also start disabled. The progress bar starts hidden, and each method
        /// that shows it sets its own Maximum.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Mainform));
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.exitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.editToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.addGlobalTablePropertyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.addPropertyToSelectedTablesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.addGlobalColumnPropertyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.addPropertyToSelectedColumnsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.preferencesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.serverToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.connectToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.disconnectToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.viewToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.refreshToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.functionsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.generateLinqToSqlClassesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.gwAddORMExtendedProperties = new System.Windows.Forms.ToolStripMenuItem();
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
            this.ExPropContext = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.gwTableScopeDelete = new System.Windows.Forms.ToolStripMenuItem();
            this.gwDatabaseScopeDelete = new System.Windows.Forms.ToolStripMenuItem();
            this.gwTableScopeModify = new System.Windows.Forms.ToolStripMenuItem();
            this.gwDatabaseScopeModify = new System.Windows.Forms.ToolStripMenuItem();
            this.gwSelectedScopeModify = new System.Windows.Forms.ToolStripMenuItem();
            this.bAddProperty = new System.Windows.Forms.Button();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.DbList = new System.Windows.Forms.ComboBox();
            this.DbTree = new System.Windows.Forms.TreeView();
            this.toolStrip = new System.Windows.Forms.ToolStrip();
            this.toolStripLabel1 = new System.Windows.Forms.ToolStripLabel();
            this.ServersList = new System.Windows.Forms.ToolStripComboBox();
            this._Name = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this._Value = new System.Windows.Forms.DataGridViewTextBoxColumn();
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
            this.functionsToolStripMenuItem,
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
            this.addGlobalTablePropertyToolStripMenuItem,
            this.addPropertyToSelectedTablesToolStripMenuItem,
            this.toolStripSeparator1,
            this.addGlobalColumnPropertyToolStripMenuItem,
            this.addPropertyToSelectedColumnsToolStripMenuItem,
            this.toolStripSeparator2,
            this.preferencesToolStripMenuItem});
            this.editToolStripMenuItem.Name = "editToolStripMenuItem";
            this.editToolStripMenuItem.Size = new System.Drawing.Size(39, 20);
            this.editToolStripMenuItem.Text = "Edit";
            // 
            // addGlobalTablePropertyToolStripMenuItem
            // 
            this.addGlobalTablePropertyToolStripMenuItem.Name = "addGlobalTablePropertyToolStripMenuItem";
            this.addGlobalTablePropertyToolStripMenuItem.Size = new System.Drawing.Size(253, 22);
            this.addGlobalTablePropertyToolStripMenuItem.Text = "Add property at database scope";
            this.addGlobalTablePropertyToolStripMenuItem.Click += new System.EventHandler(this.gwScopeDatabaseAddProperty);
            // 
            // addPropertyToSelectedTablesToolStripMenuItem
            // 
            this.addPropertyToSelectedTablesToolStripMenuItem.Name = "addPropertyToSelectedTablesToolStripMenuItem";
            this.addPropertyToSelectedTablesToolStripMenuItem.Size = new System.Drawing.Size(253, 22);
            this.addPropertyToSelectedTablesToolStripMenuItem.Text = "Add property to selected tables";
            this.addPropertyToSelectedTablesToolStripMenuItem.Click += new System.EventHandler(this.gwScopeSelectedAddProperty);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(250, 6);
            // 
            // addGlobalColumnPropertyToolStripMenuItem
            // 
            this.addGlobalColumnPropertyToolStripMenuItem.Enabled = false;
            this.addGlobalColumnPropertyToolStripMenuItem.Name = "addGlobalColumnPropertyToolStripMenuItem";
            this.addGlobalColumnPropertyToolStripMenuItem.Size = new System.Drawing.Size(253, 22);
            this.addGlobalColumnPropertyToolStripMenuItem.Text = "Add property at table scope";
            this.addGlobalColumnPropertyToolStripMenuItem.Click += new System.EventHandler(this.gwScopeTableAddProperty);
            // 
            // addPropertyToSelectedColumnsToolStripMenuItem
            // 
            this.addPropertyToSelectedColumnsToolStripMenuItem.Enabled = false;
            this.addPropertyToSelectedColumnsToolStripMenuItem.Name = "addPropertyToSelectedColumnsToolStripMenuItem";
            this.addPropertyToSelectedColumnsToolStripMenuItem.Size = new System.Drawing.Size(253, 22);
            this.addPropertyToSelectedColumnsToolStripMenuItem.Text = "Add property to selected columns";
            this.addPropertyToSelectedColumnsToolStripMenuItem.Click += new System.EventHandler(this.gwScopeTableSelectedAddProperty);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(250, 6);
            // 
            // preferencesToolStripMenuItem
            // 
            this.preferencesToolStripMenuItem.Name = "preferencesToolStripMenuItem";
            this.preferencesToolStripMenuItem.Size = new System.Drawing.Size(253, 22);
            this.preferencesToolStripMenuItem.Text = "Options";
            this.preferencesToolStripMenuItem.Click += new System.EventHandler(this.preferencesToolStripMenuItem_Click);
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
            // functionsToolStripMenuItem
            // 
            this.functionsToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.generateLinqToSqlClassesToolStripMenuItem,
            this.gwAddORMExtendedProperties});
            this.functionsToolStripMenuItem.Name = "functionsToolStripMenuItem";
            this.functionsToolStripMenuItem.Size = new System.Drawing.Size(71, 20);
            this.functionsToolStripMenuItem.Text = "Functions";
            // 
            // generateLinqToSqlClassesToolStripMenuItem
            // 
            this.generateLinqToSqlClassesToolStripMenuItem.Name = "generateLinqToSqlClassesToolStripMenuItem";
            this.generateLinqToSqlClassesToolStripMenuItem.Size = new System.Drawing.Size(233, 22);
            this.generateLinqToSqlClassesToolStripMenuItem.Text = "Generate LinqToSql classes";
            this.generateLinqToSqlClassesToolStripMenuItem.Click += new System.EventHandler(this.generateLinqToSqlClassesToolStripMenuItem_Click);
            // 
            // gwAddORMExtendedProperties
            // 
            this.gwAddORMExtendedProperties.Name = "gwAddORMExtendedProperties";
            this.gwAddORMExtendedProperties.Size = new System.Drawing.Size(233, 22);
            this.gwAddORMExtendedProperties.Text = "Add ORM Extended Properties";
            this.gwAddORMExtendedProperties.Click += new System.EventHandler(this.gwAddORMExtendedProperties_Click);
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
            this.ProgressBar.Step = 1;
            this.ProgressBar.Style = System.Windows.Forms.ProgressBarStyle.Continuous;
            this.ProgressBar.Visible = false;
            // 
            // Iconos
            // 
            this.Iconos.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("Iconos.ImageStream")));
            this.Iconos.TransparentColor = System.Drawing.Color.Transparent;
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
            this.FieldDescription.Font = new System.Drawing.Font("Consolas", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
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
            this.DbProperties.ContextMenuStrip = this.ExPropContext;
            this.DbProperties.EditMode = System.Windows.Forms.DataGridViewEditMode.EditOnF2;
            this.DbProperties.Location = new System.Drawing.Point(11, 19);
            this.DbProperties.MultiSelect = false;
            this.DbProperties.Name = "DbProperties";
            this.DbProperties.Size = new System.Drawing.Size(620, 290);
            this.DbProperties.TabIndex = 8;
            this.DbProperties.CellBeginEdit += new System.Windows.Forms.DataGridViewCellCancelEventHandler(this.DbProperties_CellBeginEdit);
            this.DbProperties.CellContentDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.DbProperties_CellContentDoubleClick);
            this.DbProperties.UserDeletedRow += new System.Windows.Forms.DataGridViewRowEventHandler(this.DbProperties_UserDeletedRow);
            this.DbProperties.CellEndEdit += new System.Windows.Forms.DataGridViewCellEventHandler(this.DbProperties_CellEndEdit);
            this.DbProperties.CellMouseDoubleClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.DbProperties_CellMouseDoubleClick);
            this.DbProperties.KeyDown += new System.Windows.Forms.KeyEventHandler(this.DbProperties_KeyDown);
            // 
            // ExPropContext
            // 
            this.ExPropContext.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.gwTableScopeDelete,
            this.gwDatabaseScopeDelete,
            this.gwTableScopeModify,
            this.gwDatabaseScopeModify,
            this.gwSelectedScopeModify});
            this.ExPropContext.Name = "ExPropContext";
            this.ExPropContext.Size = new System.Drawing.Size(222, 114);
            this.ExPropContext.ItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.ExPropContext_ItemClicked);
            this.ExPropContext.Opening += new System.ComponentModel.CancelEventHandler(this.ExPropContext_Opening);
            // 
            // gwTableScopeDelete
            // 
            this.gwTableScopeDelete.Enabled = false;
            this.gwTableScopeDelete.Name = "gwTableScopeDelete";
            this.gwTableScopeDelete.Size = new System.Drawing.Size(221, 22);
            this.gwTableScopeDelete.Text = "Delete at table scope";
            this.gwTableScopeDelete.Click += new System.EventHandler(this.gwTableScopeDelete_Click);
            // 
            // gwDatabaseScopeDelete
            // 
            this.gwDatabaseScopeDelete.Enabled = false;
            this.gwDatabaseScopeDelete.Name = "gwDatabaseScopeDelete";
            this.gwDatabaseScopeDelete.Size = new System.Drawing.Size(221, 22);
            this.gwDatabaseScopeDelete.Text = "Delete at database scope";
            this.gwDatabaseScopeDelete.Click += new System.EventHandler(this.gwDatabaseScopeDelete_Click);
            // 
            // gwTableScopeModify
            // 
            this.gwTableScopeModify.Enabled = false;
            this.gwTableScopeModify.Name = "gwTableScopeModify";
            this.gwTableScopeModify.Size = new System.Drawing.Size(221, 22);
            this.gwTableScopeModify.Text = "Edit at table scope";
            this.gwTableScopeModify.Click += new System.EventHandler(this.gwTableScopeModify_Click);
            // 
            // gwDatabaseScopeModify
            // 
            this.gwDatabaseScopeModify.Enabled = false;
            this.gwDatabaseScopeModify.Name = "gwDatabaseScopeModify";
            this.gwDatabaseScopeModify.Size = new System.Drawing.Size(221, 22);
            this.gwDatabaseScopeModify.Text = "Edit at database scope";
            this.gwDatabaseScopeModify.ToolTipText = "Change property name or value in all tables";
            this.gwDatabaseScopeModify.Click += new System.EventHandler(this.gwDatabaseScopeModify_Click);
            // 
            // gwSelectedScopeModify
            // 
            this.gwSelectedScopeModify.Enabled = false;
            this.gwSelectedScopeModify.Name = "gwSelectedScopeModify";
            this.gwSelectedScopeModify.Size = new System.Drawing.Size(221, 22);
            this.gwSelectedScopeModify.Text = "Edit at selected tables scope";
            this.gwSelectedScopeModify.Click += new System.EventHandler(this.gwSelectedScopeModify_Click);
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
            this.DbList.TextChanged += new System.EventHandler(this.ComboDatabases_TextChanged);
            // 
            // DbTree
            // 
            this.DbTree.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.DbTree.CheckBoxes = true;
            this.DbTree.HideSelection = false;
            this.DbTree.ImageIndex = 1;
            this.DbTree.ImageList = this.Iconos;
            this.DbTree.Location = new System.Drawing.Point(7, 78);
            this.DbTree.Name = "DbTree";
            this.DbTree.SelectedImageIndex = 0;
            this.DbTree.ShowNodeToolTips = true;
            this.DbTree.Size = new System.Drawing.Size(261, 424);
            this.DbTree.TabIndex = 2;
            this.DbTree.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this.DbTree_AfterCheck);
            this.DbTree.BeforeExpand += new System.Windows.Forms.TreeViewCancelEventHandler(this.DbTree_BeforeExpand);
            this.DbTree.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.DbTree_AfterSelect);
            this.DbTree.KeyUp += new System.Windows.Forms.KeyEventHandler(this.DbView_KeyUp);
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
            this.ServersList.SelectedIndexChanged += new System.EventHandler(this.ServersList_SelectedIndexChanged);
            this.ServersList.TextChanged += new System.EventHandler(this.ServersList_TextChanged);
            // 
            // _Name
            // 
            this._Name.Frozen = true;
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
            // Mainform
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(931, 588);
            this.Controls.Add(this.groupBox3);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.statusStrip1);
            this.Controls.Add(this.toolStrip);
            this.Controls.Add(this.menuStrip1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MainMenuStrip = this.menuStrip1;
            this.MaximizeBox = false;
            this.Name = "Mainform";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "SQL Server Extended Properties Quick Editor";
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

        /// <summary>
        /// The executing assembly's title attribute when it is present and not empty; otherwise the
        /// file name of the assembly's CodeBase without its extension. The constructor puts it,
        /// with AssemblyVersion, into the window caption.
        /// </summary>
        public string AssemblyTitle
        {
            get
            {
                object[] attributes = System.Reflection.Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(System.Reflection.AssemblyTitleAttribute), false);
                if (attributes.Length > 0)
                {
                    System.Reflection.AssemblyTitleAttribute titleAttribute = (System.Reflection.AssemblyTitleAttribute)attributes[0];
                    if (titleAttribute.Title != "")
                    {
                        return titleAttribute.Title;
                    }
                }
                // CodeBase is a URI string, but GetFileNameWithoutExtension only needs the text
                // after the last separator, so a CodeBase ending in a path to App.exe gives App.
                return System.IO.Path.GetFileNameWithoutExtension(System.Reflection.Assembly.GetExecutingAssembly().CodeBase);
            }
        }

        public string AssemblyVersion
        {
            get
            {
                return System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
            }
        }

        /// <summary>
        /// These attribute readers each return the first matching attribute's text, or an empty
        /// string when the assembly has no such attribute.
        /// </summary>
        public string AssemblyDescription
        {
            get
            {
                object[] attributes = System.Reflection.Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(System.Reflection.AssemblyDescriptionAttribute), false);
                if (attributes.Length == 0)
                {
                    return "";
                }
                return ((System.Reflection.AssemblyDescriptionAttribute)attributes[0]).Description;
            }
        }

        public string AssemblyProduct
        {
            get
            {
                object[] attributes = System.Reflection.Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(System.Reflection.AssemblyProductAttribute), false);
                if (attributes.Length == 0)
                {
                    return "";
                }
                return ((System.Reflection.AssemblyProductAttribute)attributes[0]).Product;
            }
        }

        public string AssemblyCopyright
        {
            get
            {
                object[] attributes = System.Reflection.Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(System.Reflection.AssemblyCopyrightAttribute), false);
                if (attributes.Length == 0)
                {
                    return "";
                }
                return ((System.Reflection.AssemblyCopyrightAttribute)attributes[0]).Copyright;
            }
        }

        public string AssemblyCompany
        {
            get
            {
                object[] attributes = System.Reflection.Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(System.Reflection.AssemblyCompanyAttribute), false);
                if (attributes.Length == 0)
                {
                    return "";
                }
                return ((System.Reflection.AssemblyCompanyAttribute)attributes[0]).Company;
            }
        }

        #region Constructor

        /// <summary>
        /// Order matters here: InitializeComponent creates the controls that the later calls touch,
        /// LoadConfiguration fills ConfigValues before anything reads it, the database controls
        /// stay disabled until a connect enables them, and PopulateServers fills the server list.
        /// PopulateServers loads Servers.xml from the working directory, and nothing here catches
        /// its errors, so a missing or malformed file makes construction throw.
        /// </summary>
        public Mainform()
        {
            this.InitializeComponent();
            this.Text = String.Format("{0} v{1}", this.AssemblyTitle, this.AssemblyVersion);

            this.LoadConfiguration();
            this.DisableDatabaseControls();
            this.PopulateServers();
        }

        #endregion

        /// <summary>
        /// Load application setting values
        /// </summary>
        private void LoadConfiguration()
        {
            // The settings are copied into ConfigValues so the rest of the form reads one place.
            // preferencesToolStripMenuItem_Click calls this again after the Options dialog returns
            // OK. AddExtendedProperty reads OverrideProperties from Settings itself instead of
            // from ConfigValues.
            ConfigValues.DescriptionLabel = Properties.Settings.Default.DescriptionPropertyName;
            ConfigValues.SaveOnLostFocus = Properties.Settings.Default.SaveOnLostFocus;
            ConfigValues.ViewSystemDatabases = Properties.Settings.Default.IncludeSystemDatabases;
            ConfigValues.ViewSystemTables = Properties.Settings.Default.IncludeSystemTables;
            ConfigValues.OverrideProperties = Properties.Settings.Default.OverrideProperties;
        }

        /// <summary>
        /// Replaces $TableName$ with _currentTable's name and then $ColumnName$ with
        /// _currentColumn's name, each step only when that field is set. With table Orders and
        /// column Id, "$TableName$_$ColumnName$" becomes "Orders_Id"; with only the table set it
        /// becomes "Orders_$ColumnName$"; with neither set the text comes back unchanged.
        /// </summary>
        private string ParseValue(string value)
        {
            string result = value;
            if (this._currentTable != null)
            {
                result = this.ParseTableName(value, this._currentTable.Name); 
            }

            if (this._currentColumn != null)
            {
                result = this.ParseColumnName(result, this._currentColumn.Name);
            }

            return result;
        }

        /// <summary>
        /// These three helpers replace every occurrence with a case-sensitive String.Replace, so
        /// "$tablename$" stays as it is. A null value throws NullReferenceException.
        /// </summary>
        private string ParseTableName(string value, string maskValue)
        {
            return value.Replace("$TableName$", maskValue);
        }

        /// <summary>
        /// Used for database values only; on database Shop, "$DatabaseName$.Data" gives
        /// "Shop.Data".
        /// </summary>
        private string ParseDatabaseName(string value, string maskValue)
        {
            return value.Replace("$DatabaseName$", maskValue);
        }

        private string ParseColumnName(string value, string maskValue)
        {
            return value.Replace("$ColumnName$", maskValue);
        }

        #region UI helper methods....

        private void ShowinfoMessage(string message)
        {
            MessageBox.Show(message, "Information message", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
        }

        /// <summary>
        /// Returns OK or Cancel. Callers go ahead only on DialogResult.OK, so closing the box
        /// counts as Cancel.
        /// </summary>
        private DialogResult ShowConfirmationMessage(string message)
        {
            return MessageBox.Show(message, "Dialog confirmation", MessageBoxButtons.OKCancel, MessageBoxIcon.Question);
        }

        private void ShowAlertMessage(string message)
        {
            MessageBox.Show(message, "Alert", MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        private void ShowErrorMessage(string message)
        {
            MessageBox.Show(message, "Error notification", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        private void ShowWaitDialog(string message)
        {

        }

        /// <summary>
        /// Switches the tree, combo, description box, grid and the two buttons on or off together.
        /// The menus are not touched, so their handlers check for a current database or table
        /// themselves.
        /// </summary>
        private void EnableDatabaseControls()
        {
            this.DbTree.Enabled = true;
            this.DbList.Enabled = true;
            this.FieldDescription.Enabled = true;
            this.DbProperties.Enabled = true;
            this.bSaveDescription.Enabled = true;
            this.bAddProperty.Enabled = true;
        }

        private void DisableDatabaseControls()
        {
            this.DbTree.Enabled = false;
            this.DbList.Enabled = false;
            this.FieldDescription.Enabled = false;
            this.DbProperties.Enabled = false;
            this.bSaveDescription.Enabled = false;
            this.bAddProperty.Enabled = false;
        }

        /// <summary>
        /// Empties the tree, database list, grid and description. Disconnect calls it before
        /// disabling the same controls; the _current fields keep their objects.
        /// </summary>
        private void ClearDatabaseControls()
        {
            this.DbTree.Nodes.Clear();
            this.DbList.Items.Clear();
            this.DbList.Refresh();
            this.DbProperties.Rows.Clear();
            this.FieldDescription.Text = "";
        }

        private void EnableMenuItems()
        {
        }

        private void DisableMenuItems()
        {
        }

        /// <summary>
        /// Retrieve extended propierties and put them in DbProperties grid
        /// </summary>
        private void PopulateExtendedProperties(ExtendedPropertyCollection propCol)
        {
            // The description property is kept out of the grid and shown in the text box instead.
            // When it is absent, the text box keeps its previous text. An
            // InvalidOperationException is dropped without a message. While a grid edit ends, the
            // grid keeps its rows.
            try
            {
                // The collection is stored before the early return, so later calls such as
                // RemoveProperty and CellEndEdit work on the collection of the object updated
                // last, even when the grid's rows are left alone.
                this._currentPropertiesCollection = propCol;
                if (this._endingGridEdit)
                {
                    return;
                }

                this.DbProperties.Rows.Clear();
                foreach (ExtendedProperty item in propCol)
                {
                    if (item.Name != ConfigValues.DescriptionLabel)
                    {
                        // Value.ToString() needs a non-null value; a property with a null value
                        // throws NullReferenceException, which the general catch below turns into
                        // a message box after the rows added so far.
                        this.DbProperties.Rows.Add(new object[] { item.Name, item.Value.ToString() });
                    }
                }

                if (this._currentPropertiesCollection[ConfigValues.DescriptionLabel] != null)
                {
                    this.FieldDescription.Text = this._currentPropertiesCollection[ConfigValues.DescriptionLabel].Value.ToString();
                }
            }
            catch (InvalidOperationException)
            {
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Sets an existing property on _currentTable to value after replacing $TableName$ with the
        /// table's name and $ColumnName$ with _currentColumn's name, then alters the table. Both
        /// fields must be set, and the property must already exist, or the lookup yields null and
        /// the assignment throws; nothing here catches that.
        /// </summary>
        private void SetExtendedProperty(string extendedPropertyName, string value)
        {
            ExtendedPropertyCollection eCollection = this._currentTable.ExtendedProperties;
            string parsedValue = value;
            parsedValue = parsedValue.Replace("$TableName$", this._currentTable.Name);
            parsedValue = parsedValue.Replace("$ColumnName$", this._currentColumn.Name);
            eCollection[extendedPropertyName].Value = parsedValue;
            this._currentTable.Alter();
        }

        /// <summary>
        /// Deletes a ExtendedProperty attached to smoObject
        /// </summary>
        private void RemoveProperty(SqlSmoObject smoObject, string objectType, string name)
        {
            // Drops by name from _currentPropertiesCollection, the collection last shown in the
            // grid, then rebuilds the grid from it. The Drop acts on the server; a name missing
            // from the collection makes the lookup null, and the exception shows as a message.
            try
            {
                this._currentPropertiesCollection[name].Drop();
                this.PopulateExtendedProperties(this._currentPropertiesCollection);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Add a single new ExtendedProperty to smoObject
        /// </summary>
        private void AddSingleExtendedProperty(SqlSmoObject smoObject, string objectType)
        {
            // Adds one property called NewProperty followed by the current count plus one, with
            // value DefaultValue, to a database, table or column, then alters it and reloads the
            // grid. The count includes the description property, so an object holding the
            // description and one other property gets NewProperty3.
            ExtendedPropertyCollection eCollection = null;

            try
            {
                Database db;
                Table table;
                Column column;

                // With no node chosen yet, objectType is null and no case matches; eCollection
                // stays null, so PopulateExtendedProperties clears the grid and then shows the
                // exception from iterating a null collection.
                switch (objectType)
                {
                    case NODETYPE_DB:
                        db = (Database)smoObject;
                        eCollection = db.ExtendedProperties;
                        eCollection.Add(new ExtendedProperty(smoObject, string.Format("NewProperty{0}", eCollection.Count + 1), "DefaultValue"));
                        db.Alter();
                        break;
                    case NODETYPE_TABLE:
                        table = (Table)smoObject;
                        eCollection = table.ExtendedProperties;
                        eCollection.Add(new ExtendedProperty(smoObject, string.Format("NewProperty{0}", eCollection.Count + 1), "DefaultValue"));
                        table.Alter();
                        break;
                    case NODETYPE_COLUMN:
                        column = (Column)smoObject;
                        eCollection = column.ExtendedProperties;
                        eCollection.Add(new ExtendedProperty(smoObject, string.Format("NewProperty{0}", eCollection.Count + 1), "DefaultValue"));
                        column.Alter();
                        break;
                }

                this.PopulateExtendedProperties(eCollection);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Add a new ExtendedProperty to smoObject
        /// </summary>
        private void AddExtendedProperty(SqlSmoObject smoObject, string objectType, string name, string value)
        {
            // Adds name with value to a database or table, first replacing $DatabaseName$ or
            // $TableName$ with that object's own name: on table Order, "$TableName$s" is stored as
            // "Orders". When the name already exists it is replaced only if the OverrideProperties
            // setting is on, by dropping it and adding it again; otherwise the old value stays.
            // Column codes match no case. The grid is reloaded from this object's collection, so
            // in a loop over tables it ends up showing the last table handled.
            ExtendedPropertyCollection eCollection = null;
            try
            {
                switch (objectType)
                {
                    case NODETYPE_DB:
                        Database db = (Database)smoObject;
                        eCollection = db.ExtendedProperties;

                        if (eCollection[name] != null)   //if exists
                        {
                            // Read from Properties.Settings rather than ConfigValues, so the saved
                            // setting applies even before LoadConfiguration runs again.
                            if (Properties.Settings.Default.OverrideProperties)
                            {
                                //delete and reload
                                eCollection[name].Drop();
                                db.Alter();
                                eCollection.Add(new ExtendedProperty(db, name, ParseDatabaseName(value, db.Name)));
                                db.Alter();
                            }
                        }
                        else //doesn't exists
                        {
                            eCollection.Add(new ExtendedProperty(db, name, ParseDatabaseName(value, db.Name)));
                            db.Alter();
                        }

                        // The collection is read again from the object after Alter and handed to
                        // the grid, which also makes it the collection later grid actions use.
                        eCollection = db.ExtendedProperties;
                        this.PopulateExtendedProperties(eCollection);

                        break;
                    case NODETYPE_TABLE:
                        Table table = (Table)smoObject;
                        eCollection = table.ExtendedProperties;

                        if (eCollection[name] != null)  //if exists
                        {
                            if (Properties.Settings.Default.OverrideProperties)
                            {
                                //delete and reload
                                eCollection[name].Drop();
                                table.Alter();
                                eCollection.Add(new ExtendedProperty(table, name, ParseTableName(value, table.Name)));
                                table.Alter();
                            }
                        }
                        else //doesn't exists
                        {
                            eCollection.Add(new ExtendedProperty(table, name, ParseTableName(value, table.Name)));
                            table.Alter();
                        }
                        //refreshing
                        eCollection = table.ExtendedProperties;
                        this.PopulateExtendedProperties(eCollection);

                        break;
                }
            }
            catch (Exception ex)
            {
                this.ShowErrorMessage(ex.Message);
            }
            finally
            {
                // Runs on success and failure alike, so the progress bar ends up hidden after
                // every single add, also when this is called inside a scope loop.
                this.ProgressBar.Visible = false;
            }
        }

        /// <summary>
        /// Add new ExtendedProperty at a given scope (database ó selected)
        /// </summary>
        private void AddExtendedPropertyAtScope(string objectType, string name, string value, Scope scope)
        {
            // Each table in the scope goes through AddExtendedProperty, which catches and shows
            // its own errors, so one failing table shows an error box and the loop goes on with
            // the next; the success message appears at the end either way.
            if (scope == Scope.DatabaseScope)
            {
                // Every table of _currentDatabase is visited, including tables with IsSystemObject
                // set, which the tree lists only when ViewSystemTables is on.
                foreach (Table t in _currentDatabase.Tables)
                {
                    this.AddExtendedProperty(t, NODETYPE_TABLE, name, value);
                }

                ShowinfoMessage("Edit operation finished sucessfully.");
            }
            
            // Only the first-level children of the tree's first root are scanned, which are the
            // table nodes PopulateTables adds. Checking the database node checks all of them
            // through DbTree_AfterCheck, so that selects every listed table; column checkboxes are
            // never read.
            if (scope == Scope.SelectedScope)
            {
                //Get only checked nodes
                List<TreeNode> tableNodes = DbTree.Nodes[0].Nodes.OfType<TreeNode>().Where(c => c.Checked).ToList();

                foreach (TreeNode t in tableNodes)
                {
                    // The tag keeps name and schema apart, while the node text joins them as
                    // schema.name, so the table is found with Tables[name, schema] rather than by
                    // node text.
                    Hashtable elementTag = (Hashtable)t.Tag;
                    Table table = _currentDatabase.Tables[elementTag["Name"].ToString(), elementTag["Schema"].ToString()];
                    this.AddExtendedProperty(table, NODETYPE_TABLE, name, value);
                }

                ShowinfoMessage("Edit operation finished sucessfully.");
            }
        }

        /// <summary>
        /// Update a ExtendedProperty
        /// </summary>
        private void UpdateProperty(SqlSmoObject smoObject, string objectType, string name, string value, bool isName)
        {
            // When isName is true, value is the new name. The property is dropped and added again
            // under that name with its old value, so the new name must not already exist on the
            // object. Otherwise value replaces the property's value after placeholder
            // substitution, with the table's or column's own name. A missing name changes nothing.
            ExtendedPropertyCollection eCollection = null;
            try
            {
                switch (objectType)
                {
                    case NODETYPE_DB:
                        Database db = (Database)smoObject;
                        eCollection = db.ExtendedProperties;

                        if (isName)
                        { 
                            if (eCollection[name] != null)
                            {
                                // The old value is read before the drop and the new property is
                                // built on the same object under the new name, so only the name
                                // changes; the value is not passed through any placeholder
                                // replacement.
                                string propertyValue = eCollection[name].Value.ToString();
                                eCollection[name].Drop();
                                eCollection.Add(new ExtendedProperty(smoObject, value, propertyValue));
                            }
                        }
                        else
                        { 
                            if (eCollection[name] != null)
                            {
                                // For a database only ParseValue runs, so $DatabaseName$ is left
                                // as written while $TableName$ and $ColumnName$ take the names of
                                // _currentTable and _currentColumn when those are set.
                                eCollection[name].Value = this.ParseValue(value);
                            }
                        }

                        db.Alter();
                        break;
                    case NODETYPE_TABLE:
                        Table table = (Table)smoObject;
                        eCollection = table.ExtendedProperties;

                        if (isName)
                        { 
                            if (eCollection[name] != null)
                            {
                                string propertyValue = eCollection[name].Value.ToString();
                                eCollection[name].Drop();
                                eCollection.Add(new ExtendedProperty(smoObject, value, propertyValue));
                            }
                        }
                        else
                        {
                            if (eCollection[name] != null)
                            {
                                // The table's own name replaces $TableName$ first, so ParseValue
                                // then only sees $ColumnName$. On table Orders, "$TableName$Id"
                                // becomes "OrdersId" whatever _currentTable holds.
                                eCollection[name].Value = this.ParseValue(this.ParseTableName(value, table.Name));
                            }
                        }

                        table.Alter();
                        break;
                    case NODETYPE_COLUMN:
                        Column column = (Column)smoObject;
                        eCollection = column.ExtendedProperties;

                        if (isName)
                        {
                            if (eCollection[name] != null)
                            {
                                string propertyValue = eCollection[name].Value.ToString();
                                eCollection[name].Drop();
                                eCollection.Add(new ExtendedProperty(smoObject, value, propertyValue));
                            }
                        }
                        else
                        {
                            if (eCollection[name] != null)
                            {
                                // For a column, $ColumnName$ takes this column's name first;
                                // ParseValue may then replace $TableName$ with _currentTable's
                                // name, which in table scope is the table whose columns are being
                                // walked. On column Total of table Orders,
                                // "$TableName$.$ColumnName$" becomes "Orders.Total".
                                eCollection[name].Value = this.ParseValue(this.ParseColumnName(value, column.Name));
                            }
                        }

                        column.Alter();
                        break;
                }

                // Each call reloads the grid from this object's collection; in a scope loop the
                // grid ends showing the last object updated. Errors from any step show in an error
                // box and leave the grid as it was.
                this.PopulateExtendedProperties(eCollection);
                
            }
            catch (Exception ex)
            {
                this.ShowErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Update a ExtendedProperty at a given scope (database, selected tables, or the columns of the current table)
        /// </summary>
        private void UpdatePropertyAtScope(string objectType, string name, string value, Scope scope, bool isName)
        {
            // The scope alone chooses the targets: TableScope walks the columns of _currentTable,
            // DatabaseScope every table of _currentDatabase, and SelectedScope the checked table
            // nodes. Each object goes through UpdateProperty, which catches and reports its own
            // errors, and each scope ends with one success message.
            if (scope == Scope.TableScope)
            {
                foreach (Column c in this._currentTable.Columns)
                {
                    this.UpdateProperty(c, NODETYPE_COLUMN, name, value, isName);
                }

                ShowinfoMessage("Edit operation finished sucessfully.");
            }

            if (scope == Scope.DatabaseScope)
            {
                foreach (Table t in _currentDatabase.Tables)
                {
                    this.UpdateProperty(t, NODETYPE_TABLE, name, value, isName);
                }

                ShowinfoMessage("Edit operation finished sucessfully.");
            }

            if (scope == Scope.SelectedScope)
            {
                //Get only checked nodes
                List<TreeNode> tableNodes = DbTree.Nodes[0].Nodes.OfType<TreeNode>().Where(c => c.Checked).ToList();

                foreach (TreeNode t in tableNodes)
                {
                    Hashtable elementTag = (Hashtable)t.Tag;
                    Table table = _currentDatabase.Tables[elementTag["Name"].ToString(), elementTag["Schema"].ToString()];
                    this.UpdateProperty(table, NODETYPE_TABLE, name, value, isName);

                }

                ShowinfoMessage("Edit operation finished sucessfully.");
            }
        }

        /// <summary>
        /// Delete 
        /// </summary>
        private void DeleteGlobalProperty(SqlSmoObject smoObject, string objectType, string name)
        {
            // For a database, name is dropped from every table of db that has it, not from the
            // database itself; for a table, from every column. The progress bar's maximum is the
            // child count and it steps once per child. Afterwards the grid reloads from
            // _currentTable or _currentColumn, so that field must be set, or the
            // NullReferenceException shows as a message; the bar is hidden in every case.
            try
            {
                ExtendedPropertyCollection eCollection = null;
                switch (objectType)
                {
                    case NODETYPE_DB:
                        Database db = (Database)smoObject;
                        // With 40 tables the maximum is 40, and each table steps the bar by one
                        // whether or not it held the property.
                        ProgressBar.Maximum = db.Tables.Count;
                        ProgressBar.Value = 0;
                        ProgressBar.Visible = true;
                        foreach (Table t in db.Tables)
                        {
                            eCollection = t.ExtendedProperties;
                            if (eCollection[name] != null)
                            {
                                eCollection[name].Drop();
                                t.Alter();
                            }

                            ProgressBar.PerformStep();
                        }
                        this.PopulateExtendedProperties(this._currentTable.ExtendedProperties);
                        break;
                    case NODETYPE_TABLE:
                        Table table = (Table)smoObject;
                        ProgressBar.Maximum = table.Columns.Count;
                        ProgressBar.Value = 0;
                        ProgressBar.Visible = true;
                        foreach (Column c in table.Columns)
                        {
                            eCollection = c.ExtendedProperties;
                            if (eCollection[name] != null)
                            {
                                eCollection[name].Drop();
                                c.Alter();
                            }
                            ProgressBar.PerformStep();
                        }
                        this.PopulateExtendedProperties(this._currentColumn.ExtendedProperties);
                        break;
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

        private void AddORMExtendedForeingKeyProperties()
        { 
        }

        /// <summary>
        /// Creates ORM.ReverseEngineer predefined extended propierties in all tables of a given database
        /// </summary>
        private void AddORMExtendedProperties(Scope scope)
        {
            // Only DatabaseScope adds anything; for any other scope the method goes straight to
            // the message. Each property goes through AddExtendedProperty, so an existing one
            // keeps its value unless OverrideProperties is on, and placeholders are resolved at
            // creation: on database Shop, ORM_ContextName is stored as ShopDataContext. Each table
            // then gets its seven properties, e.g. ORM_EntityPluralName "Orders" on table Order.
            try
            {
                switch (scope)
                {
                    case Scope.DatabaseScope:
                        //Database
                        this.AddExtendedProperty(this._currentDatabase, NODETYPE_DB, ORM_CONNECTIONSTRING, "");
                        this.AddExtendedProperty(this._currentDatabase, NODETYPE_DB, ORM_CONTEXT_IMPORTS, "");
                        this.AddExtendedProperty(this._currentDatabase, NODETYPE_DB, ORM_CONTEXT_NAME, "$DatabaseName$DataContext");
                        this.AddExtendedProperty(this._currentDatabase, NODETYPE_DB, ORM_CONTEXT_NAMESPACE, "$DatabaseName$.Data");
                        this.AddExtendedProperty(this._currentDatabase, NODETYPE_DB, ORM_ENTITY_IMPORTS, "");
                        this.AddExtendedProperty(this._currentDatabase, NODETYPE_DB, ORM_ENTITY_NAMESPACE, "$DatabaseName$.Entities");
                        this.AddExtendedProperty(this._currentDatabase, NODETYPE_DB, ORM_GENERATE_MULTIPLE_FILES, "true");
                        this.AddExtendedProperty(this._currentDatabase, NODETYPE_DB, ORM_INCLUDE_PREVENT_DEBUG, "false");
                        this.AddExtendedProperty(this._currentDatabase, NODETYPE_DB, ORM_IS_SEALED, "true");
                        this.AddExtendedProperty(this._currentDatabase, NODETYPE_DB, ORM_IS_SERIALIZABLE, "true");
                        this.AddExtendedProperty(this._currentDatabase, NODETYPE_DB, ORM_SAVEPATH, @"c:\temp");
                        this.AddExtendedProperty(this._currentDatabase, NODETYPE_DB, ORM_INCLUDE_CRUD_FUNCTIONS, "false");
                        this.AddExtendedProperty(this._currentDatabase, NODETYPE_DB, ORM_OVERRIDE_CRUD_OPERATIONS, "false");
                        this._currentDatabase.Alter();

                        foreach (Table t in this._currentDatabase.Tables)
                        {
                            this.AddExtendedProperty(t, NODETYPE_TABLE, ORM_CRUD_DELETE, "");
                            this.AddExtendedProperty(t, NODETYPE_TABLE, ORM_CRUD_INSERT, "");
                            this.AddExtendedProperty(t, NODETYPE_TABLE, ORM_CRUD_UPDATE, "");
                            this.AddExtendedProperty(t, NODETYPE_TABLE, ORM_ENTITY_NAME, "$TableName$");
                            this.AddExtendedProperty(t, NODETYPE_TABLE, ORM_ENTITY_PLURALNAME, "$TableName$s");
                            // This writes the same name that the database got above, so
                            // GetIsSealedOption(Table) finds it on the table first and the table's
                            // value wins over the database's.
                            this.AddExtendedProperty(t, NODETYPE_TABLE, ORM_IS_SEALED, "true");
                            this.AddExtendedProperty(t, NODETYPE_TABLE, ORM_ENTITY_IS_SERIALIZED, "true");
                        }

                        break;
                }
                this.ShowConfirmationMessage("Extended properties added successfully.");
            }
            catch (Exception)
            {
                throw;
            }
        }

        #endregion

        #region Server and database population

        private void PopulateServers()
        {
            // Servers.xml needs a root whose Server children each carry a Name attribute, and
            // GetServerConnectionString also expects a ConnectionString child element in each. A
            // Server without Name makes Attribute return null and .Value throw. Names are added in
            // file order; the list is filled only here, from the constructor.
            XElement ad = XElement.Load("Servers.xml");
            IEnumerable<XElement> servers = ad.Elements("Server");

            foreach (XElement x in servers)
            {
                this.ServersList.Items.Add(x.Attribute("Name").Value);
            }

        }

        /// <summary>
        /// Point to a server and populate databases to show
        /// </summary>
        private void PopulateDatabases()
        {
            try
            {
                // The maximum counts every database, system ones included, and the bar steps once
                // per database, so it fills completely even when system databases are left out of
                // the list.
                ProgressBar.Maximum = _serverObject.Databases.Count;
                ProgressBar.Value = 0;
                ProgressBar.Visible = true;

                this.DbList.Items.Clear();
                foreach (Database dbase in this._serverObject.Databases)
                {
                    // System databases are listed only when ViewSystemDatabases is on; all others
                    // are added in the order the server collection returns them.
                    if (!dbase.IsSystemObject)
                    {
                        this.DbList.Items.Add(dbase.Name);
                    }
                    else
                    {
                        if (ConfigValues.ViewSystemDatabases)
                        {
                            DbList.Items.Add(dbase.Name);
                        }
                    }

                    ProgressBar.PerformStep();
                }

                // The second entry is selected, which raises TextChanged and loads its tables.
                // With one entry or none, nothing is selected. Mono keeps the combo's text when
                // its items are cleared and raises no TextChanged for the same text, as on a
                // connect after a disconnect, so the tables are loaded here then.
                if (DbList.Items.Count > 1)
                {
                    string shownName = DbList.Text;
                    DbList.SelectedIndex = 1;
                    if (DbList.Text == shownName)
                    {
                        this.PopulateTables(false);
                    }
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

        /// <param name="refresh">Delete database from memory and load again</param>
        private void PopulateTables(bool refresh)
        {
            try
            {
                // The combo's text is taken as the database name. A name the server does not have
                // leaves _currentDatabase null, and the first use of it throws, which the catch
                // below shows as a message; _currentDatabase stays null until a valid name is
                // chosen.
                string databaseName = this.DbList.Text;
                this._currentDatabase = this._serverObject.Databases[databaseName];

                // Refresh discards SMO's cached database and table data so changes made elsewhere
                // show; View > Refresh passes true, the combo's TextChanged passes false.
                if (refresh)
                {
                    this._currentDatabase.Refresh();
                    this._currentDatabase.Tables.Refresh();
                }

                ProgressBar.Maximum = _currentDatabase.Tables.Count;
                ProgressBar.Value = 0;
                ProgressBar.Visible = true;

                this.DbTree.Nodes.Clear();
                // The tree always gets one root, the database, whose tag holds only Type and Name.
                // GetSelectedTables and the selected-scope methods read Nodes[0]'s children as the
                // list of tables, so that root must stay first.
                TreeNode dbNode = this.DbTree.Nodes.Add(databaseName);
                dbNode.ImageIndex = 1;
                dbNode.SelectedImageIndex = 1;

                Hashtable dbNodeTag = new Hashtable();
                dbNodeTag.Add("Type", NODETYPE_DB);
                dbNodeTag.Add("Name", databaseName);
                dbNode.Tag = dbNodeTag;

                foreach (Table table in this._currentDatabase.Tables)
                {
                    if (refresh)
                    {
                        table.Refresh();
                        table.Columns.Refresh();
                    }

                    // System tables get a node only when ViewSystemTables is on; both branches
                    // build the same node, so a change to one branch belongs in the other too.
                    if (table.IsSystemObject)
                    {
                        if (ConfigValues.ViewSystemTables)
                        {
                            // Node text is schema.name, e.g. dbo.Orders. The blank child gives the
                            // node an expand box; DbTree_BeforeExpand replaces it with the real
                            // columns through PopulateColumns.
                            TreeNode tNode = dbNode.Nodes.Add(table.Schema + "." + table.Name);
                            tNode.ImageIndex = 5;
                            tNode.SelectedImageIndex = 5;
                            tNode.Nodes.Add(" "); //Adding fake children
                            Hashtable tNodeTag = new Hashtable();
                            tNodeTag.Add("Type", NODETYPE_TABLE);
                            tNodeTag.Add("Schema", table.Schema);
                            tNodeTag.Add("Name", table.Name);
                            tNode.Tag = tNodeTag;
                        }
                    }
                    else
                    {
                        TreeNode tNode = dbNode.Nodes.Add(table.Schema + "." + table.Name);
                        tNode.ImageIndex = 5;
                        tNode.SelectedImageIndex = 5;
                        tNode.Nodes.Add(" "); //Adding fake children
                        Hashtable tNodeTag = new Hashtable();
                        tNodeTag.Add("Type", NODETYPE_TABLE);
                        tNodeTag.Add("Schema", table.Schema);
                        tNodeTag.Add("Name", table.Name);
                        tNode.Tag = tNodeTag;
                    }

                    ProgressBar.PerformStep();
                }

                // Only the root opens, showing the table list; tables stay closed so their columns
                // are not read until asked for.
                dbNode.Expand();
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

        private void PopulateColumns(TreeNode tableNode, bool refresh)
        {
            try
            {
                // Clearing first removes the blank placeholder and any columns from an earlier
                // expand, so each expand rebuilds the list from scratch. Only SqlException is
                // caught here; other errors reach DbTree_BeforeExpand, which shows them.
                tableNode.Nodes.Clear();
                Hashtable nodeTag = (Hashtable)tableNode.Tag;
                // The table is looked up by name and schema from the node's tag, so it must still
                // exist in the SMO database loaded by PopulateTables.
                Table table = this._currentDatabase.Tables[nodeTag["Name"].ToString(), nodeTag["Schema"].ToString()];

                foreach (Column column in table.Columns)
                {
                    if (refresh)
                    {
                        column.Refresh();
                    }

                    //Add table childre
                    TreeNode colNode = tableNode.Nodes.Add(column.Name);
                    // The tooltip shows the column's data type text; it appears because the tree
                    // has ShowNodeToolTips on.
                    colNode.ToolTipText = column.DataType.ToString();
                    // Columns in the primary key get Iconos image 3, all others image 0, both for
                    // normal and selected state.
                    if (column.InPrimaryKey) //Primary key
                    {
                        colNode.ImageIndex = 3;
                        colNode.SelectedImageIndex = 3;
                    }
                    else
                    {
                        colNode.ImageIndex = 0;
                        colNode.SelectedImageIndex = 0;
                    }

                    // Column tags hold no table or schema; SetCurrentObject and
                    // GetColumnDescription take those from the parent table node's tag.
                    Hashtable colNodeTag = new Hashtable();
                    colNodeTag.Add("Type", NODETYPE_COLUMN);
                    colNodeTag.Add("Name", column.Name);
                    colNode.Tag = colNodeTag;
                }
            }
            catch (SqlException exsql)
            {
                MessageBox.Show(exsql.Message);
            }
        }

        #endregion

        #region Generation

        /// <summary>
        /// Finds the table a foreign key points to in _currentDatabase by name and schema. The
        /// generator calls it for every key in the table being written.
        /// </summary>
        public Table GetReferencedTable(ForeignKey foreignKey)
        {
            return _currentDatabase.Tables[foreignKey.ReferencedTable, foreignKey.ReferencedTableSchema];
        }

        /// <summary>
        /// The table must carry ORM_EntityName; when it does not, the lookup yields null and .Value
        /// throws, which stops the whole generation with an error message. AddORMExtendedProperties
        /// creates it as the table's own name.
        /// </summary>
        public string GetEntityName(Table table)
        {
            return table.ExtendedProperties[ORM_ENTITY_NAME].Value.ToString();
        }

        /// <summary>
        /// Same rule with ORM_EntityPluralName, which AddORMExtendedProperties creates as the table
        /// name plus "s".
        /// </summary>
        public string GetEntityPluralName(Table table)
        {
            return table.ExtendedProperties[ORM_ENTITY_PLURALNAME].Value.ToString();
        }

        /// <summary>
        /// ORM_ReferenceName and ORM_ReferencePluralName are optional column properties. These
        /// return null when the column lacks them, and the entity generator then falls back to
        /// entity names with numbers.
        /// </summary>
        public string GetColumnReferenceName(Column column)
        { 
            if (column.ExtendedProperties["ORM_ReferenceName"]!=null)
            {
                return column.ExtendedProperties["ORM_ReferenceName"].Value.ToString();
            }

            return null;
        }

        public string GetColumnReferencePluralName(Column column)
        {
            if (column.ExtendedProperties["ORM_ReferencePluralName"] != null)
            {
                return column.ExtendedProperties["ORM_ReferencePluralName"].Value.ToString();
            }

            return null;
        }

        /// <summary>
        /// Removes every "Enum" in the name, so StatusEnum gives Status.
        /// </summary>
        public string GetParsedEnumColumnName(Column column)
        { 
            return column.Name.Replace("Enum", "");
        }

        /// <summary>
        /// Removes every "FK_", not just a leading one: FK_Order_Customer gives Order_Customer.
        /// </summary>
        public string ParseForeignkeyName(string value)
        {
            return value.Replace("FK_", "");
        }

        public string ParseParameterName(string name)
        { 
            return name.Replace("@", "");
        }

        /// <summary>
        /// Maps the lower-cased name of the column's SqlDataType to C# type text; an enum member
        /// such as NVarCharMax becomes "nvarcharmax" and so matches a case label. Types with no
        /// case give System.Object, and a null column gives an empty string.
        /// </summary>
        public string GetClrType(Column column)
        {
            string colType = string.Empty;

            if (column!=null)
            {
                // Timestamp columns map to byte[], while binary and image types map to
                // System.Data.Linq.Binary.
                switch (column.DataType.SqlDataType.ToString().ToLower())
                {
                    case "xml":
                        colType = "XElement";
                        break;
                    case "binary":
                    case "varbinary":
                    case "varbinarymax":
                    case "image":
                        colType = "System.Data.Linq.Binary";
                        break;
                    case "varchar":
                    case "varcharmax":
                    case "nvarchar":
                    case "nvarcharmax":
                    case "char":
                    case "nchar":
                    case "text":
                    case "ntext":
                        colType = "string";
                        break;
                    case "timestamp":
                        colType = "byte[]";
                        break;
                    case "datetime":
                    case "date":
                    case "smalldatetime":
                        colType = "System.DateTime";
                        break;
                    case "datetimeoffset":
                        colType = "System.DateTimeOffset";
                        break;
                    case "decimal":
                    case "money":
                    case "smallmoney":
                    case "numeric":
                        colType = "decimal";
                        break;
                    case "float":
                    case "real":
                        colType = "double";
                        break;
                    case "bigint":
                        colType = "long";
                        break;
                    case "int":
                        colType = "int";
                        break;
                    case "smallint":
                        colType = "short";
                        break;
                    case "tinyint":
                        colType = "byte";
                        break;
                    case "bit":
                        colType = "bool";
                        break;
                    case "uniqueidentifier":
                        colType = "System.Guid";
                        break;
                    case "time":
                        colType = "System.TimeSpan";
                        break;
                    default:
                        colType = "System.Object";
                        break;
                }
            }

            return colType;
        }

        /// <summary>
        /// Same mapping as GetClrType except for tinyint, then wraps the result in System.Nullable
        /// when the column allows nulls. Only string, System.Object, XElement and
        /// System.Data.Linq.Binary stay unwrapped: a nullable int column gives
        /// System.Nullable&lt;int&gt;, a nullable nvarchar column gives string. A null column gives
        /// null.
        /// </summary>
        public string GetNullableClrType(Column column)
        {
            string colType = string.Empty;
            if (column != null)
            {
                switch (column.DataType.SqlDataType.ToString().ToLower())
                {
                    case "xml":
                        colType = "XElement";
                        break;
                    case "binary":
                    case "varbinary":
                    case "varbinarymax":
                    case "image":
                        colType = "System.Data.Linq.Binary";
                        break;
                    case "varchar":
                    case "varcharmax":
                    case "nvarchar":
                    case "nvarcharmax":
                    case "char":
                    case "nchar":
                    case "text":
                    case "ntext":
                        colType = "string";
                        break;
                    case "timestamp":
                        colType = "byte[]";
                        break;
                    case "datetime":
                    case "date":
                    case "smalldatetime":
                        colType = "System.DateTime";
                        break;
                    case "datetimeoffset":
                        colType = "System.DateTimeOffset";
                        break;
                    case "decimal":
                    case "money":
                    case "smallmoney":
                    case "numeric":
                        colType = "decimal";
                        break;
                    case "float":
                    case "real":
                        colType = "double";
                        break;
                    case "bigint":
                        colType = "long";
                        break;
                    case "int":
                        colType = "int";
                        break;
                    case "smallint":
                        colType = "short";
                        break;
                    case "tinyint":
                        // A tinyint whose name contains Enum becomes an enum type name: all "Enum"
                        // text is removed and one is appended, so StatusEnum stays StatusEnum and
                        // OrderEnumType gives OrderTypeEnum; when nullable, that name is wrapped
                        // too. Other tinyints give Byte.
                        if (column.Name.Contains("Enum"))
                        {
                            colType = column.Name.Replace("Enum", "")+ "Enum";
                        }
                        else
                        {
                            colType = "Byte"; 
                        }
                        break;
                    case "bit":
                        colType = "bool";
                        break;
                    case "uniqueidentifier":
                        colType = "System.Guid";
                        break;
                    case "time":
                        colType = "System.TimeSpan";
                        break;
                    default:
                        colType = "System.Object";
                        break;
                }

                // Decides wrapping from the mapped text, so adding a new reference type to the
                // switch means adding it to this list as well.
                bool isNullable = (column.Nullable && colType != "string" && colType != "System.Object" && colType != "XElement" && colType != "System.Data.Linq.Binary");
                return isNullable ? String.Format("System.Nullable<{0}>", colType) : colType;
            }
            return null;
        }

        /// <summary>
        /// Builds a DbType text from the column's data type text, a length when that text contains
        /// "char" (MAX when MaximumLength is -1), then NOT NULL and IDENTITY as they apply. If the
        /// type text is nchar with MaximumLength 10 and the column allows no nulls, the result is
        /// "nchar(10) NOT NULL".
        /// </summary>
        public string GetDbTypeAttribute(Column column)
        {
            string dbType = column.DataType.ToString();
            // The test is on the text, so any type whose name contains "char" gets a length.
            if (column.DataType.ToString().Contains("char"))
            {
                dbType = dbType + string.Format("({0})", column.DataType.MaximumLength == -1 ? "MAX" : column.DataType.MaximumLength.ToString());
            }
            
            if (!column.Nullable)
            {
                dbType = dbType + " NOT NULL";
            }
            
            if (column.Identity)
            {
                dbType = dbType + " IDENTITY";
            }
            
            return dbType;
        }

        /// <summary>
        /// Same as GetDbTypeAttribute without the NOT NULL and IDENTITY parts; the stored procedure
        /// wrappers use it for their Parameter attributes.
        /// </summary>
        public string GetSimpleDbType(Column column)
        {
            string dbType = column.DataType.ToString();
            if (column.DataType.ToString().Contains("char"))
            {
                dbType = dbType + string.Format("({0})", column.DataType.MaximumLength == -1 ? "MAX" : column.DataType.MaximumLength.ToString());
            }
            return dbType;
        }

        /// <summary>
        /// Joins the key's column names with ", ", e.g. "OrderId, LineNo" for a two-column key.
        /// </summary>
        public string GetColumnKeyList(ForeignKeyColumnCollection keys)
        {
            List<string> colNames = new List<string>();

            foreach (ForeignKeyColumn key in keys)
            {
                colNames.Add(key.Name);
            }

            return string.Join(", ", colNames.ToArray());
        }

        /// <summary>
        /// level is a count of spaces, not of nesting steps: Indent("x", 4) gives "    x".
        /// </summary>
        public string Indent(string value, int level)
        {
            string ident = new string(' ', level);
            return ident + value;
        }

        /// <summary>
        /// The context namespace, name, entity namespace and save path getters all read the
        /// database property first and fall back to the matching LqGen setting when it is absent.
        /// </summary>
        public string GetContextNamespace()
        {
            if (this._currentDatabase.ExtendedProperties[ORM_CONTEXT_NAMESPACE]!=null)
            {
                return this._currentDatabase.ExtendedProperties[ORM_CONTEXT_NAMESPACE].Value.ToString();
            }

            return Properties.Settings.Default.LqGenContextNamespace;
        }

        public string GetContextName()
        {
            if (this._currentDatabase.ExtendedProperties[ORM_CONTEXT_NAME] != null)
            {
                return this._currentDatabase.ExtendedProperties[ORM_CONTEXT_NAME].Value.ToString();
            }

            return Properties.Settings.Default.LqGenContextName;
        }

        public string GetEntityNamespace()
        {
            if (this._currentDatabase.ExtendedProperties[ORM_ENTITY_NAMESPACE] != null)
            {
                return this._currentDatabase.ExtendedProperties[ORM_ENTITY_NAMESPACE].Value.ToString();
            }

            return Properties.Settings.Default.LqGenEntityNamespace;
        }

        public string GetSavePath()
        {
            if (this._currentDatabase.ExtendedProperties[ORM_SAVEPATH] != null)
            {
                return this._currentDatabase.ExtendedProperties[ORM_SAVEPATH].Value.ToString();
            }

            return Properties.Settings.Default.LqGenSavePath;
        }

        /// <summary>
        /// Falls back to an empty string, so without the property the DataContext file starts with
        /// an empty line.
        /// </summary>
        public string GetContextImports()
        {
            if (this._currentDatabase.ExtendedProperties[ORM_CONTEXT_IMPORTS] != null)
            {
                return this._currentDatabase.ExtendedProperties[ORM_CONTEXT_IMPORTS].Value.ToString();
            }

            return string.Empty;
        }

        /// <summary>
        /// Has no fallback: the database must carry ORM_EntityImports, or the null lookup throws
        /// and generation stops with an error message.
        /// </summary>
        public string GetEntityImports()
        {
            return this._currentDatabase.ExtendedProperties[ORM_ENTITY_IMPORTS].Value.ToString();
        }

        public bool GetGenerateMultipleClassesOption()
        {
            if (this._currentDatabase.ExtendedProperties[ORM_GENERATE_MULTIPLE_FILES] != null)
            {
                // Convert.ToBoolean parses the stored text, accepting "true" or "False" in any
                // case; other text, including an empty string, throws FormatException and ends
                // generation with an error message.
                return Convert.ToBoolean(this._currentDatabase.ExtendedProperties[ORM_GENERATE_MULTIPLE_FILES].Value);
            }

            return Properties.Settings.Default.LqGenGenerateMultipleClasses;
        }

        /// <summary>
        /// ORM_OnlySelectedTables is not among the properties AddORMExtendedProperties creates, so
        /// unless someone adds it the LqGenOnlySelectedTables setting decides.
        /// </summary>
        public bool GetOnlySelectedTablesOption()
        {
            if (this._currentDatabase.ExtendedProperties[ORM_ONLY_SELECTED] != null)
            {
                return Convert.ToBoolean(this._currentDatabase.ExtendedProperties[ORM_ONLY_SELECTED].Value);
            }

            return Properties.Settings.Default.LqGenOnlySelectedTables;
        }

        /// <summary>
        /// Returns the database property's value when present, else the LqGenIsSealed setting; the
        /// if/else pairs reduce to that. The DataContext class uses this one, entity classes use
        /// the table overload.
        /// </summary>
        public bool GetIsSealedOption()
        {
            //database override class properties
            if (this._currentDatabase.ExtendedProperties[ORM_IS_SEALED] != null)
            {
                if (Convert.ToBoolean(this._currentDatabase.ExtendedProperties[ORM_IS_SEALED].Value))
                {
                    return true; 
                }
                else
                {
                    return false;
                }
            }

            //general settings
            if (Properties.Settings.Default.LqGenIsSealed)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Precedence is table property, then database property, then setting. With ORM_IsSealed
        /// "false" on the table and "true" on the database, the entity class is not sealed.
        /// </summary>
        public bool GetIsSealedOption(Table table)
        {
            //table override database properties
            if (table.ExtendedProperties[ORM_IS_SEALED] != null)
            {
                if (Convert.ToBoolean(table.ExtendedProperties[ORM_IS_SEALED].Value))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
               
            //database override class properties
            if (this._currentDatabase.ExtendedProperties[ORM_IS_SEALED] != null)
            {
                if (Convert.ToBoolean(this._currentDatabase.ExtendedProperties[ORM_IS_SEALED].Value))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }

            //general settings
            if (Properties.Settings.Default.LqGenIsSealed)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Database ORM_IsSerializable first, then the LqGenIsSerializable setting.
        /// </summary>
        public bool GetIsSerializableOption()
        {
            //database override class properties
            if (this._currentDatabase.ExtendedProperties[ORM_IS_SERIALIZABLE] != null)
            {
                if (Convert.ToBoolean(this._currentDatabase.ExtendedProperties[ORM_IS_SERIALIZABLE].Value))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }

            //general settings
            if (Properties.Settings.Default.LqGenIsSerializable)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// When this returns false, GetDatacontextClassCode writes only partial Insert, Update and
        /// Delete declarations for every table and ignores the ORM_Crud_ properties.
        /// </summary>
        public bool GetIncludeCRUDFunctionsOption()
        {
            //Class
            if (this._currentDatabase.ExtendedProperties[ORM_INCLUDE_CRUD_FUNCTIONS] != null)
            {
                if (Convert.ToBoolean(this._currentDatabase.ExtendedProperties[ORM_INCLUDE_CRUD_FUNCTIONS].Value))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }

            //General
            if (Properties.Settings.Default.LqGenIncludeCRUD)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Decides, for tables whose CRUD procedure exists, whether a private method calling the
        /// wrapper is written instead of a partial declaration.
        /// </summary>
        public bool GetOverrideCRUDOperationsOption()
        { 
            if (this._currentDatabase.ExtendedProperties[ORM_OVERRIDE_CRUD_OPERATIONS] != null)
            {
                if (Convert.ToBoolean(this._currentDatabase.ExtendedProperties[ORM_OVERRIDE_CRUD_OPERATIONS].Value))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }

            if (Properties.Settings.Default.LqGenOverriteCRUD)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Takes a Table, unlike the tree-node method of the same name below. The property name
        /// comes from Settings directly, and a table without that property makes .Value throw.
        /// </summary>
        public string GetTableDescription(Table table)
        {
            return table.ExtendedProperties[Properties.Settings.Default.DescriptionPropertyName].Value.ToString();
        }

        /// <summary>
        /// The value is written verbatim as the first argument of the generated parameterless
        /// constructor's base call, so it must be C# expression text that yields a connection
        /// string, such as a property access.
        /// </summary>
        public string GetConnectionAccessCode()
        {
            return this._currentDatabase.ExtendedProperties[ORM_CONNECTIONSTRING].Value.ToString();
        }

        /// <summary>
        /// Precedence is the table's ORM_IsSerialized, then the database's ORM_IsSerializable, then
        /// the LqGenIsSerializable setting; each present property decides alone.
        /// </summary>
        public bool GetIsSerializableOption(Table table)
        {
            //Table
            if (table.ExtendedProperties[ORM_ENTITY_IS_SERIALIZED] != null)
            {
                if (Convert.ToBoolean(table.ExtendedProperties[ORM_ENTITY_IS_SERIALIZED].Value))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }

            //Class
            if (this._currentDatabase.ExtendedProperties[ORM_IS_SERIALIZABLE] != null)
            {
                if (Convert.ToBoolean(this._currentDatabase.ExtendedProperties[ORM_IS_SERIALIZABLE].Value))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }

            //General
            if (Properties.Settings.Default.LqGenIsSerializable)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Database property first, then the LqGenPreventDebug setting. When true, each generated
        /// constructor and change-notification method gets a DebuggerNonUserCode attribute.
        /// </summary>
        public bool GetPreventingDebugOption()
        {
            //Class
            if (this._currentDatabase.ExtendedProperties[ORM_INCLUDE_PREVENT_DEBUG] != null)
            {
                return Convert.ToBoolean(this._currentDatabase.ExtendedProperties[ORM_INCLUDE_PREVENT_DEBUG].Value);
            }

            //General
            return Properties.Settings.Default.LqGenPreventDebug;
        }

        /// <summary>
        /// Extra Column attribute text for keys the server fills in. An identity column always gets
        /// the fixed DbType text "Int NOT NULL IDENTITY", a ROWGUIDCOL column a fixed
        /// uniqueidentifier text; identity is tested first, and any other column gets nothing.
        /// </summary>
        public string GetAttributePrimaryKey(Column column)
        {
            if (column.Identity)
            {
                return ", AutoSync=AutoSync.OnInsert, IsDbGenerated=true, DbType=\"Int NOT NULL IDENTITY\"";
            }

            if (column.RowGuidCol)
            {
                return ", AutoSync=AutoSync.OnInsert, IsDbGenerated=true, DbType=\"uniqueidentifier not null\"";
            }

            return string.Empty;
        }

        /// <summary>
        /// Inverts foreign keys over the whole database: each referenced table maps to the keys,
        /// from any table, that point at it. With Order holding two keys to Customer, Customer's
        /// list has both, adjacent and in Order's key order. GetEntityClassCode calls this once per
        /// class it writes.
        /// </summary>
        public Dictionary<Table, List<ForeignKey>> GetReverseForeignKeys()
        {
            Dictionary<Table, List<ForeignKey>> foreignKeys = new Dictionary<Table, List<ForeignKey>>();
            foreach (Table table in _currentDatabase.Tables)
            {
                foreach (ForeignKey foreignKey in table.ForeignKeys)
                {
                    Table referenceTable = _currentDatabase.Tables[foreignKey.ReferencedTable, foreignKey.ReferencedTableSchema];
                    // The first key to a table creates its list; later ones append, so list order
                    // follows table order, then key order.
                    if (foreignKeys.ContainsKey(referenceTable))
                    {
                        //Agregate to existing key
                        foreignKeys[referenceTable].Add(foreignKey);
                    }
                    else
                    {
                        //Create new one and AddItem to list
                        List<ForeignKey> keys = new List<ForeignKey>();
                        keys.Add(foreignKey);
                        foreignKeys.Add(referenceTable, keys);
                    }
                }
            }

            return foreignKeys;
        }

        public string GetDatacontextClassCode(List<Table> tables)
        {
            try
            {
                // Builds the DataContext text: using lines, namespace, a class with five
                // constructors, one Table<T> property per table, then per table either
                // stored-procedure wrappers or partial Insert, Update and Delete declarations. The
                // option getters are called at each use, so each one reads the database property
                // again.
                StringBuilder sb = new StringBuilder();

                // The imports text comes first, exactly as stored, so GenerateUniqueFile can treat
                // everything before the first "namespace " as using lines.
                sb.AppendLine(this.GetContextImports());
                sb.AppendLine();
                sb.AppendLine(String.Format("namespace {0}", this.GetContextNamespace())); //DataContext namespace
                sb.AppendLine("{");
                sb.AppendLine(this.Indent(String.Format("[DatabaseAttribute(Name=\"{0}\")]", this._currentDatabase.Name), 2));
                // A class that is not sealed gets "public  partial class" with a double space,
                // which compiles the same.
                sb.AppendLine(this.Indent(String.Format("public {0} partial class  {1} : DataContext", this.GetIsSealedOption() ? "sealed" : "", this.GetContextName()), 2));
                sb.AppendLine(this.Indent("{", 2));
                sb.AppendLine(this.Indent("private static MappingSource mappingSource = new AttributeMappingSource( );", 4));
                sb.AppendLine(this.Indent("#region Constructors", 4));

                if (this.GetPreventingDebugOption())
                {
                    sb.AppendLine(this.Indent("[System.Diagnostics.DebuggerNonUserCodeAttribute()]", 4));
                }

                // The first constructor passes the ORM_ConnectionStringName text as the base
                // call's first argument; the other four take the connection from their own
                // parameters.
                sb.AppendLine(this.Indent(String.Format("public {0}() : base( {1}, mappingSource)", this.GetContextName(), this.GetConnectionAccessCode()), 4));
                sb.AppendLine(this.Indent("{", 4));
                sb.AppendLine(this.Indent("OnCreated( );", 6));
                sb.AppendLine(this.Indent("}", 4));

                if (this.GetPreventingDebugOption())
                {
                    sb.AppendLine(this.Indent("[System.Diagnostics.DebuggerNonUserCodeAttribute()]", 4));
                }

                sb.AppendLine(this.Indent(String.Format("public {0}( string connection ) : base( connection, mappingSource )", this.GetContextName()), 4));
                sb.AppendLine(this.Indent("{", 4));
                sb.AppendLine(this.Indent("OnCreated( );", 6));
                sb.AppendLine(this.Indent("}", 4));

                if (this.GetPreventingDebugOption())
                {
                    sb.AppendLine(this.Indent("[System.Diagnostics.DebuggerNonUserCodeAttribute()]", 4));
                }

                sb.AppendLine(this.Indent(String.Format("public {0}( string connection, MappingSource mappingSource) : base( connection, mappingSource )", this.GetContextName()), 4));
                sb.AppendLine(this.Indent("{", 4));
                sb.AppendLine(this.Indent("OnCreated( );", 6));
                sb.AppendLine(this.Indent("}", 4));

                if (this.GetPreventingDebugOption())
                {
                    sb.AppendLine(this.Indent("[System.Diagnostics.DebuggerNonUserCodeAttribute()]", 4));
                }

                sb.AppendLine(this.Indent(String.Format("public {0}( IDbConnection connection ) : base( connection, mappingSource )", this.GetContextName()), 4));
                sb.AppendLine(this.Indent("{", 4));
                sb.AppendLine(this.Indent("OnCreated( );", 6));
                sb.AppendLine(this.Indent("}", 4));

                if (this.GetPreventingDebugOption())
                {
                    sb.AppendLine(this.Indent("[System.Diagnostics.DebuggerNonUserCodeAttribute()]", 4));
                }

                sb.AppendLine(this.Indent(String.Format("public {0}( IDbConnection connection, MappingSource mappingSource) : base( connection, mappingSource )", this.GetContextName()), 4));
                sb.AppendLine(this.Indent("{", 4));
                sb.AppendLine(this.Indent("OnCreated( );", 6));
                sb.AppendLine(this.Indent("}", 4));
                sb.AppendLine(this.Indent("#endregion", 4));
                sb.AppendLine(this.Indent("#region Extensibility", 4));
                sb.AppendLine(this.Indent("partial void OnCreated();", 4));
                sb.AppendLine(this.Indent("#endregion", 4));
                sb.AppendLine(this.Indent("#region Tables", 4));

                //Create Table<Entity> public class properties
                foreach (Table t in tables)
                { //the return type of this property is always IQueryable

                    // Each table gives one property, "public Table<Order> Orders" returning
                    // this.GetTable<Order>() for entity Order with plural Orders; both names must
                    // be valid C# identifiers.
                    sb.AppendLine(this.Indent("///", 4));
                    sb.AppendLine(this.Indent(String.Format("///Table {0}", t.Name), 4));
                    sb.AppendLine(this.Indent("///", 4));
                    sb.AppendLine(this.Indent(String.Format("public Table<{0}> {1}", this.GetEntityName(t), this.GetEntityPluralName(t)), 4));
                    sb.AppendLine(this.Indent("{", 4));
                    sb.AppendLine(this.Indent("get", 6));
                    sb.AppendLine(this.Indent("{", 6));
                    sb.AppendLine(this.Indent(String.Format("return this.GetTable<{0}>();", this.GetEntityName(t)), 8));
                    sb.AppendLine(this.Indent("}", 6));
                    sb.AppendLine(this.Indent("}", 4));
                }

                sb.AppendLine(this.Indent("#endregion", 4));
                sb.AppendLine(this.Indent("#region Functions", 4));

                // Per table, each ORM_Crud_ property names a stored procedure. A missing property,
                // or a name matching no procedure in _currentDatabase, falls back to a partial
                // declaration; a match produces a wrapper method.
                if (this.GetIncludeCRUDFunctionsOption())
                {
                    foreach (Table t in tables)
                    {
                        sb.AppendLine(this.Indent("#region " + t.Name, 6));
                        sb.AppendLine(this.Indent("//Insert", 6));

                        //Extended Properties Class.Table to associate to the SP that performs the INSERT
                        if (t.ExtendedProperties[ORM_CRUD_INSERT] != null)
                        {
                            //Store Procedure + Function = FunctionName
                            string FunctionName = t.ExtendedProperties[ORM_CRUD_INSERT].Value.ToString();
                            //Extended Properties Not Empty
                            if (_currentDatabase.StoredProcedures.OfType<StoredProcedure>().Where(c => c.Name == FunctionName).Count() > 0)
                            {
                                //Get parameters for Storedprocedure
                                StoredProcedureParameterCollection parameters = _currentDatabase.StoredProcedures.OfType<StoredProcedure>().Where(c => c.Name == FunctionName).Single().Parameters;
                                // Procedures are matched by name alone, so when two schemas hold a
                                // procedure of that name Single throws and generation stops.
                                // paramsCounter starts at 1, so the last parameter, where it
                                // equals Count, gets the closing text instead of a comma.
                                int paramsCounter = 1;

                                // With override on, a private Insert method calls the Crear
                                // wrapper, passing each entity property named like a parameter
                                // without "@" and cast to that column's type. Every parameter name
                                // must therefore match a column of the table.
                                if (this.GetOverrideCRUDOperationsOption())
                                {
                                    sb.AppendLine(this.Indent(string.Format("private void Insert{0}({0} obj)", this.GetEntityName(t)), 6));
                                    sb.AppendLine(this.Indent("{", 6));
                                    sb.AppendLine(this.Indent(String.Format("this.Crear{0}(", this.GetEntityName(t)), 10));

                                    foreach (Parameter p in parameters)
                                    {
                                        // With parameters @Id (int, not null) and @Name
                                        // (nvarchar), the lines read "(int) obj.Id," then
                                        // "(string) obj.Name);".
                                        sb.AppendLine(this.Indent(String.Format("({0}) obj.{1}{2}",
                                                                        this.GetNullableClrType(t.Columns[p.Name.Replace("@", "")]),
                                                                        p.Name.Replace("@", ""),
                                                                        paramsCounter < parameters.Count ? "," : ");"),
                                                                  14));
                                        paramsCounter++;
                                    }

                                    sb.AppendLine(this.Indent("}", 6));
                                }
                                else //partial
                                {
                                    sb.AppendLine(this.Indent(String.Format("partial void Insert{0}({0} instance);", this.GetEntityName(t)), 6));
                                }

                                //Basic SP element identation
                                sb.AppendLine(this.Indent(String.Format("[Function(Name=\"{0}.{1}\")]", t.Schema, FunctionName), 6));
                                // The Function attribute above joins the table's schema with the
                                // procedure name, e.g. dbo.InsertOrder for a procedure InsertOrder
                                // on a dbo table. The wrapper returns ISingleResult of the entity,
                                // and its parameters follow one per line.
                                sb.AppendLine(this.Indent(String.Format("public ISingleResult<{0}> Crear{0}(", this.GetEntityName(t)), 6));
                                paramsCounter = 1;

                                //Function parameter list
                                foreach (Parameter p in parameters)
                                {
                                    // Each line reads [Parameter(Name="Id", DbType="...")] int Id,
                                    // with the DbType text from GetSimpleDbType; the last line
                                    // ends with ")" instead of ",". The column lookup must
                                    // succeed, as GetSimpleDbType reads the column's data type.
                                    sb.AppendLine(this.Indent(String.Format("[Parameter(Name=\"{0}\", DbType=\"{1}\")] {2} {0}{3}",
                                                                        ParseParameterName(p.Name),
                                                                        GetSimpleDbType(t.Columns[ParseParameterName(p.Name)]),
                                                                        GetNullableClrType(t.Columns[ParseParameterName(p.Name)]),
                                                                        parameters.Count > paramsCounter ? "," : ")"),
                                                      14));
                                    paramsCounter++;
                                }

                                sb.AppendLine(this.Indent("{", 6));
                                // The body passes the parameters to ExecuteMethodCall in the same
                                // order as declared, closing the call with ");" after the last
                                // one.
                                sb.AppendLine(this.Indent("IExecuteResult result = ExecuteMethodCall(this, (MethodInfo) MethodInfo.GetCurrentMethod(),", 8));
                                paramsCounter = 1;

                                foreach (Parameter p in parameters)
                                {
                                    sb.AppendLine(this.Indent(String.Format("{0}{1}", ParseParameterName(p.Name), parameters.Count > paramsCounter ? "," : ");"), 14));
                                    paramsCounter++;
                                }

                                sb.AppendLine(this.Indent(String.Format("return (ISingleResult<{0}>) result.ReturnValue;", this.GetEntityName(t)), 8));
                                sb.AppendLine(this.Indent("}", 6));
                            }
                            else
                            {
                                //generate default code
                                sb.AppendLine(this.Indent(String.Format("partial void Insert{0}({0} instance);", this.GetEntityName(t)), 6));
                            }
                        }
                        else
                        {
                            //generate default code
                            sb.AppendLine(this.Indent(String.Format("partial void Insert{0}({0} instance);", this.GetEntityName(t)), 6));
                        }

                        // The update branch has the same shape as insert, with Update and
                        // Actualizar methods, and the wrapper returns int? taken from ReturnValue.
                        sb.AppendLine(this.Indent("//Update", 6));

                        if (t.ExtendedProperties[ORM_CRUD_UPDATE] != null)
                        {
                            string FunctionName = t.ExtendedProperties[ORM_CRUD_UPDATE].Value.ToString();
                            if (_currentDatabase.StoredProcedures.OfType<StoredProcedure>().Where(c => c.Name == FunctionName).Count() > 0)
                            {
                                //Loading parameter list
                                StoredProcedureParameterCollection parameters = _currentDatabase.StoredProcedures.OfType<StoredProcedure>().Where(c => c.Name == FunctionName).Single().Parameters;
                                int paramsCounter = 1;

                                if (this.GetOverrideCRUDOperationsOption())
                                {
                                    sb.AppendLine(this.Indent(String.Format("private void Update{0}({0} obj)", this.GetEntityName(t)), 6));
                                    sb.AppendLine(this.Indent("{", 6));
                                    sb.AppendLine(this.Indent(String.Format("this.Actualizar{0}(", this.GetEntityName(t)), 10));

                                    foreach (Parameter p in parameters)
                                    {
                                        sb.AppendLine(this.Indent(String.Format("({0}) obj.{1}{2}",
                                                                        this.GetNullableClrType(t.Columns[p.Name.Replace("@", "")]),
                                                                        p.Name.Replace("@", ""),
                                                                        paramsCounter < parameters.Count ? "," : ");"),
                                                                14));
                                        paramsCounter++;
                                    }

                                    sb.AppendLine(this.Indent("}", 6));
                                }
                                else //partial
                                {
                                    sb.AppendLine(this.Indent(String.Format("partial void Update{0}({0} instance);", this.GetEntityName(t)), 6));
                                }

                                sb.AppendLine(this.Indent(String.Format("[Function(Name=\"{0}.{1}\")]", t.Schema, FunctionName), 6));
                                // Here the wrapper's return type is int?, and the generated body
                                // casts ReturnValue to int? rather than to a result set.
                                sb.AppendLine(this.Indent(String.Format("public int? Actualizar{0}(", this.GetEntityName(t)), 6));
                                paramsCounter = 1;

                                foreach (Parameter p in parameters)
                                {
                                    sb.AppendLine(this.Indent(String.Format("[Parameter(Name=\"{0}\", DbType=\"{1}\")] {2} {0}{3}",
                                                                    ParseParameterName(p.Name),
                                                                    this.GetSimpleDbType(t.Columns[ParseParameterName(p.Name)]),
                                                                    this.GetNullableClrType(t.Columns[ParseParameterName(p.Name)]),
                                                                    parameters.Count > paramsCounter ? "," : ")"),
                                                      14));
                                    paramsCounter++;
                                }

                                sb.AppendLine(this.Indent("{", 6));
                                sb.AppendLine(this.Indent("IExecuteResult result = ExecuteMethodCall(this, (MethodInfo) MethodInfo.GetCurrentMethod(),", 8));
                                paramsCounter = 1;

                                foreach (Parameter p in parameters)
                                {
                                    sb.AppendLine(this.Indent(String.Format("{0}{1}", ParseParameterName(p.Name), parameters.Count > paramsCounter ? "," : ");"), 14));
                                    paramsCounter++;
                                }

                                sb.AppendLine(this.Indent(String.Format("return (int?) result.ReturnValue;", this.GetEntityName(t)), 8));
                                sb.AppendLine(this.Indent("}", 6));
                            }
                            else
                            {
                                //generate default code
                                sb.AppendLine(this.Indent(String.Format("partial void Update{0}({0} instance);", this.GetEntityName(t)), 6));
                            }
                        }
                        else
                        {
                            //generate default code
                            sb.AppendLine(this.Indent(String.Format("partial void Update{0}({0} instance);", this.GetEntityName(t)), 6));
                        }

                        // The delete branch has the same shape again, with Delete and Eliminar
                        // methods and an int? return.
                        sb.AppendLine(this.Indent("//Delete", 6));

                        if (t.ExtendedProperties[ORM_CRUD_DELETE] != null)
                        {
                            string FunctionName = t.ExtendedProperties[ORM_CRUD_DELETE].Value.ToString();
                            if (_currentDatabase.StoredProcedures.OfType<StoredProcedure>().Where(c => c.Name == FunctionName).Count() > 0)
                            {
                                //Loading parameter list
                                StoredProcedureParameterCollection parameters = _currentDatabase.StoredProcedures.OfType<StoredProcedure>().Where(c => c.Name == FunctionName).Single().Parameters;
                                int paramsCounter = 1;

                                if (this.GetOverrideCRUDOperationsOption()) 
                                {
                                    sb.AppendLine(this.Indent(String.Format("private void Delete{0}({0} obj)", this.GetEntityName(t)), 6));
                                    sb.AppendLine(this.Indent("{", 6));
                                    sb.AppendLine(this.Indent(String.Format("this.Eliminar{0}(", this.GetEntityName(t)), 10));

                                    foreach (Parameter p in parameters)
                                    {
                                        sb.AppendLine(this.Indent(String.Format("({0}) obj.{1}{2}",
                                                                                this.GetNullableClrType(t.Columns[p.Name.Replace("@","")]),
                                                                                p.Name.Replace("@", ""),
                                                                                paramsCounter < parameters.Count ? "," : ");"),
                                                                 14));
                                        paramsCounter++;
                                    }

                                    sb.AppendLine(this.Indent("}", 6));
                                }
                                else //partial
                                {
                                    sb.AppendLine(this.Indent(String.Format("partial void Delete{0}({0} instance);", this.GetEntityName(t)), 6));
                                }

                                sb.AppendLine(this.Indent(String.Format("[Function(Name=\"{0}.{1}\")]", t.Schema, FunctionName), 6));
                                // Same parameter listing rules as the insert and update wrappers:
                                // one Parameter attribute per line, a comma after all but the
                                // last.
                                sb.AppendLine(this.Indent(String.Format("public int? Eliminar{0}(", this.GetEntityName(t)), 6));
                                paramsCounter = 1;

                                foreach (Parameter p in parameters)
                                {
                                    sb.AppendLine(this.Indent(String.Format("[Parameter(Name=\"{0}\", DbType=\"{1}\")] {2} {0}{3}",
                                                                                ParseParameterName(p.Name),
                                                                                this.GetSimpleDbType(t.Columns[ParseParameterName(p.Name)]),
                                                                                this.GetNullableClrType(t.Columns[ParseParameterName(p.Name)]),
                                                                                parameters.Count > paramsCounter ? "," : ")"),
                                                      14));
                                    paramsCounter++;
                                }

                                sb.AppendLine(this.Indent("{", 6));
                                sb.AppendLine(this.Indent("IExecuteResult result = ExecuteMethodCall(this, (MethodInfo) MethodInfo.GetCurrentMethod(),", 8));
                                paramsCounter = 1;

                                foreach (Parameter p in parameters)
                                {
                                    sb.AppendLine(this.Indent(String.Format("{0}{1}", ParseParameterName(p.Name), parameters.Count > paramsCounter ? "," : ");"), 14));
                                    paramsCounter++;
                                }

                                sb.AppendLine(this.Indent(String.Format("return (int?) result.ReturnValue;", this.GetEntityName(t)), 8));
                                sb.AppendLine(this.Indent("}", 6));
                            }
                            else
                            {
                                //generate default code
                                sb.AppendLine(this.Indent(String.Format("partial void Delete{0}({0} instance);", this.GetEntityName(t)), 6));
                            }
                        }
                        else
                        {
                            //generate default code
                            sb.AppendLine(this.Indent(String.Format("partial void Delete{0}({0} instance);", this.GetEntityName(t)), 6));
                        }

                        sb.AppendLine(this.Indent("#endregion", 6));
                    } //foreach
                }
                else
                { //if not include CRUD
                    // Without CRUD functions every table gets only its three partial declarations,
                    // inside a region named after the table.
                    foreach (Table t in tables)
                    {
                        sb.AppendLine(this.Indent("#region " + t.Name, 6));
                        sb.AppendLine(this.Indent(String.Format("partial void Insert{0}( {0} instance );", this.GetEntityName(t)), 6));
                        sb.AppendLine(this.Indent(String.Format("partial void Update{0}( {0} instance );", this.GetEntityName(t)), 6));
                        sb.AppendLine(this.Indent(String.Format("partial void Delete{0}( {0} instance );", this.GetEntityName(t)), 6));
                        sb.AppendLine(this.Indent("#endregion", 6));
                    }
                }

                sb.AppendLine(this.Indent("#endregion", 4));
                sb.AppendLine(this.Indent("}", 2));
                sb.AppendLine("}");
                return sb.ToString();
            }
            catch (Exception)
            {
                
                throw;
            }
        } //method


        public string GetEntityClassCode(Table table, List<Table> tables)
        {
            // Builds one entity class: column fields, EntityRef fields for keys this table holds,
            // EntitySet fields for keys pointing at it, Initialize, column properties, association
            // properties, serialization hooks, change notification and partial declarations.
            // Association names are computed by the same rule in several passes, which must stay
            // alike so that field, initializer and property names agree.
            Dictionary<Table, List<ForeignKey>> reverseKeys = this.GetReverseForeignKeys();
            StringBuilder sb = new StringBuilder();

            sb.AppendLine(this.GetEntityImports());
            sb.AppendLine();
            sb.AppendLine(String.Format("namespace {0}", this.GetEntityNamespace())); //DataContext namespace
            sb.AppendLine("{");
            sb.AppendLine(this.Indent("///<Summary>", 2));
            // The class summary is written with an empty text line.
            sb.AppendLine(this.Indent(String.Format("///{0}", ""), 2));
            sb.AppendLine(this.Indent("///</Summary>", 2));
            // Table attribute as schema.name, e.g. [Table(Name="dbo.Order")].
            sb.AppendLine(this.Indent(String.Format("[Table(Name=\"{0}.{1}\")]", table.Schema, table.Name), 2));
            
            // With serialization on, the class gets DataContract and KnownType of itself, and
            // every column property later gets a DataMember order.
            if (this.GetIsSerializableOption(table))
            {
                sb.AppendLine(this.Indent(String.Format("[DataContract()][KnownType(typeof({0}))]", this.GetEntityName(table)), 2));
            }

            if (GetIsSealedOption(table))
            {
                sb.AppendLine(this.Indent(String.Format("public sealed partial class {0} : INotifyPropertyChanging, INotifyPropertyChanged", this.GetEntityName(table)), 2));
            }
            else
            {
                sb.AppendLine(this.Indent(String.Format("public partial class {0} : INotifyPropertyChanging, INotifyPropertyChanged", this.GetEntityName(table)), 2));
            }

            sb.AppendLine(this.Indent("{", 2));
            
            // These working names are shared by all the passes below; counter and previousColumn
            // are reset before each pass so numbering starts fresh.
            int counter = 1;
            string previousColumn = string.Empty;
            string parentEntityName = string.Empty;
            string thisKeyName = string.Empty;
            string otherKeyName = string.Empty;
            string fkname = string.Empty;
            string parentPluralName = string.Empty;
            string antecesorEntity = string.Empty;
            string oneToNFKName = string.Empty;
            string entityName = string.Empty;
            string entityPluralName = string.Empty;
            
            sb.AppendLine(this.Indent("#region Fields", 6));
            
            foreach (Column column in table.Columns)
            {
                // One private field per column, typed by GetNullableClrType, e.g. "private
                // System.Nullable<int> _Quantity;" for a nullable int column Quantity.
                sb.AppendLine(this.Indent(String.Format("private {0} _{1};", this.GetNullableClrType(column), column.Name), 6));
            }

            //Scann EntityClient antecesores
            counter = 1;
            previousColumn = string.Empty;

            if (table.ForeignKeys.Count > 0)
            {
                foreach (ForeignKey foreignKey in table.ForeignKeys)
                {
                    // EntityRef naming rule: the first key column's ORM_ReferenceName when set;
                    // otherwise the referenced entity name, with counter appended only when that
                    // name equals the one just before. With two adjacent keys from Order to
                    // Customer and no reference names, the fields are _Customer and _Customer1.
                    parentEntityName = this.GetEntityName(this.GetReferencedTable(foreignKey));
                    fkname = parentEntityName;

                    // The reference name is read from the first column of the key on
                    // foreignKey.Parent, the table that holds the key.
                    string referencedName = this.GetColumnReferenceName(foreignKey.Parent.Columns[foreignKey.Columns[0].Name]);
                    if (referencedName != null)
                    {
                        fkname = referencedName;
                    }
                    else 
                    { 
                        if (!String.IsNullOrEmpty(previousColumn))
                        {
                            if (previousColumn == fkname)
                            {
                                fkname = parentEntityName + counter;
                                counter++;
                                previousColumn = fkname;
                            }
                            else
                            {
                                fkname = parentEntityName;
                                previousColumn = fkname;
                            }
                        }
                        else
                        {
                            fkname = parentEntityName;
                            previousColumn = fkname;
                        }
                    }

                    // e.g. "private EntityRef<Customer> _Customer;" — the type is always the
                    // referenced entity, only the field name varies.
                    sb.AppendLine(this.Indent(String.Format("private EntityRef<{0}> _{1};", parentEntityName, fkname), 6));
                }
            }

            //Scann EntitySet antecesores
            counter = 1;
            previousColumn = string.Empty;
            if (reverseKeys.ContainsKey(table))
            {
                foreach (ForeignKey foreignKey in reverseKeys[table])
                {
                    // For keys that point at this table, foreignKey.Parent is the table holding
                    // the key, so the set is typed by that entity and named by its plural, or by
                    // the first key column's ORM_ReferencePluralName; adjacent equal names are
                    // numbered, e.g. _Orders then _Orders1.
                    parentPluralName = this.GetEntityPluralName(foreignKey.Parent);
                    antecesorEntity = this.GetEntityName(foreignKey.Parent);
                    oneToNFKName = parentPluralName;
                    string oneToNameReferenceName = this.GetColumnReferencePluralName(foreignKey.Parent.Columns[foreignKey.Columns[0].Name]);
                    if (oneToNameReferenceName != null)
                    {
                        oneToNFKName = oneToNameReferenceName;
                    }
                    else
                    {
                        if (!String.IsNullOrEmpty(previousColumn))
                        {
                            if (previousColumn == oneToNFKName)
                            {
                                oneToNFKName = parentPluralName + counter;
                                counter++;
                                previousColumn = oneToNFKName;
                            }
                            else
                            {
                                oneToNFKName = parentPluralName;
                                previousColumn = oneToNFKName;
                            }
                        }
                        else
                        {
                            oneToNFKName = parentPluralName;
                            previousColumn = oneToNFKName;
                        }
                    }

                    // e.g. "private EntitySet<Order> _Orders;" on Customer.
                    sb.AppendLine(this.Indent(String.Format("private EntitySet<{0}> _{1};", antecesorEntity, oneToNFKName), 6));
                }
            }

            // serializing is set by the generated OnSerializing and cleared by OnSerialized;
            // EntitySet getters read it to return null for sets never loaded.
            sb.AppendLine(this.Indent("private bool serializing;", 6));

            sb.AppendLine(this.Indent("#endregion", 6));
            sb.AppendLine(this.Indent("#region Ctors", 6));
            
            if (this.GetPreventingDebugOption())
            {
                sb.AppendLine(this.Indent("[System.Diagnostics.DebuggerNonUserCodeAttribute()]", 6));
            }
            
            // The constructor only calls Initialize, which OnDeserializing also calls, so sets and
            // refs get set up on both paths.
            sb.AppendLine(this.Indent(String.Format("public {0}()", this.GetEntityName(table)), 6));
            sb.AppendLine(this.Indent("{", 6));
            sb.AppendLine(this.Indent("this.Initialize();", 8));
            sb.AppendLine(this.Indent("}", 6));
            sb.AppendLine(this.Indent("private void Initialize()", 6));
            sb.AppendLine(this.Indent("{", 6));

            //Scann EntitySet antecesores
            counter = 1;
            previousColumn = string.Empty;

            if (reverseKeys.ContainsKey(table))
            {
                foreach (ForeignKey foreignKey in reverseKeys[table])
                {
                    parentPluralName = this.GetEntityPluralName(foreignKey.Parent);
                    antecesorEntity = this.GetEntityName(foreignKey.Parent);

                    // This pass must name sets exactly as the field pass above did, since it
                    // assigns the fields declared there.
                    oneToNFKName = parentPluralName;

                    //Adding support for reference name
                    string oneToNFKReferenceName = this.GetColumnReferencePluralName(foreignKey.Parent.Columns[foreignKey.Columns[0].Name]);
                    if (oneToNFKReferenceName != null)
                    {
                        oneToNFKName = oneToNFKReferenceName;
                    }
                    else
                    {
                        if (!String.IsNullOrEmpty(previousColumn))
                        {
                            if (previousColumn == oneToNFKName)
                            {
                                oneToNFKName = parentPluralName + counter;
                                counter++;
                                previousColumn = oneToNFKName;
                            }
                            else
                            {
                                oneToNFKName = parentPluralName;
                                previousColumn = oneToNFKName;
                            }
                        }
                        else
                        {
                            oneToNFKName = parentPluralName;
                            previousColumn = oneToNFKName;
                        }
                    }

                    // Each EntitySet is built with attach_ and detach_ callbacks bearing the same
                    // computed name; those methods are written in the EntitySet Associations
                    // region below.
                    sb.AppendLine(this.Indent(String.Format("this._{0} = new EntitySet<{1}>(", oneToNFKName, antecesorEntity), 8));
                    sb.AppendLine(this.Indent(String.Format("new Action<{0}>(this.attach_{1}),", antecesorEntity, oneToNFKName), 14));
                    sb.AppendLine(this.Indent(String.Format("new Action<{0}>(this.detach_{1}));", antecesorEntity, oneToNFKName), 14));
                }
            }

            //Scann EntityRef antecesores
            counter = 1;
            previousColumn = string.Empty;

            if (table.ForeignKeys.Count > 0)
            {
                foreach (ForeignKey foreignKey in table.ForeignKeys)
                {
                    parentEntityName = this.GetEntityName(this.GetReferencedTable(foreignKey));
                    fkname = parentEntityName;

                    //Adding support for reference name
                    string fkNameReferenceName = this.GetColumnReferenceName(foreignKey.Parent.Columns[foreignKey.Columns[0].Name]);
                    if (fkNameReferenceName != null)
                    {
                        fkname = fkNameReferenceName;
                    }
                    else
                    {
                        if (!String.IsNullOrEmpty(previousColumn))
                        {
                            if (previousColumn == fkname)
                            {
                                fkname = parentEntityName + counter;
                                counter++;
                                previousColumn = fkname;
                            }
                            else
                            {
                                fkname = parentEntityName;
                                previousColumn = fkname;
                            }
                        }
                        else
                        {
                            fkname = parentEntityName;
                            previousColumn = fkname;
                        }
                    }

                    // e.g. "this._Customer = default( EntityRef<Customer>);", with the same
                    // numbered names as the fields.
                    sb.AppendLine(this.Indent(String.Format("this._{1} = default( EntityRef<{0}>);", parentEntityName, fkname), 8));
                }
            }

            sb.AppendLine(this.Indent("OnCreated( );", 8));
            sb.AppendLine(this.Indent("}", 6));
            sb.AppendLine(this.Indent("#endregion", 6));
            sb.AppendLine(this.Indent("#region Columns", 6));
            // DataMember orders run 1, 2, 3 in column order; the counter advances whether or not
            // serialization is on.
            int serializableCounter = 1;
            foreach (Column column in table.Columns)
            {
                if (this.GetIsSerializableOption(table))
                {
                    sb.AppendLine(this.Indent(String.Format("[DataMember(Order={0})]", serializableCounter), 6));
                }
                // For a non-null identity primary key Id the attribute reads
                // [Column(Storage="_Id", Name="Id" , AutoSync=AutoSync.OnInsert,
                // IsDbGenerated=true, DbType="Int NOT NULL IDENTITY", IsPrimaryKey=true,
                // CanBeNull=false)].
                sb.AppendLine(this.Indent(String.Format("[Column(Storage=\"_{0}\", Name=\"{0}\" {1}{2}{3})]",
                                                column.Name,
                                                GetAttributePrimaryKey(column),
                                                column.InPrimaryKey ? ", IsPrimaryKey=true" : "",
                                                column.Nullable?"":", CanBeNull=false"),
                                 6));
                // The generated setter acts only when the value differs: On<Column>Changing,
                // PropertyChanging, assignment, PropertyChanged with the column name, then
                // On<Column>Changed.
                sb.AppendLine(this.Indent(String.Format("public {0} {1}", this.GetNullableClrType(column), column.Name), 6));
                sb.AppendLine(this.Indent("{", 6));
                sb.AppendLine(this.Indent("get", 8));
                sb.AppendLine(this.Indent("{", 8));
                sb.AppendLine(this.Indent(String.Format("return this._{0};", column.Name), 10));
                sb.AppendLine(this.Indent("}", 8));
                sb.AppendLine(this.Indent("set", 8));
                sb.AppendLine(this.Indent("{", 8));
                sb.AppendLine(this.Indent(String.Format("if (this._{0} != value)", column.Name), 10));
                sb.AppendLine(this.Indent("{", 10));
                sb.AppendLine(this.Indent(String.Format("this.On{0}Changing(value);", column.Name), 12));
                sb.AppendLine(this.Indent("this.OnPropertyChanging();", 12));
                sb.AppendLine(this.Indent(String.Format("this._{0} = value;", column.Name), 12));
                sb.AppendLine(this.Indent(String.Format("this.OnPropertyChanged(\"{0}\");", column.Name), 12));
                sb.AppendLine(this.Indent(String.Format("this.On{0}Changed();", column.Name), 12));
                sb.AppendLine(this.Indent("}", 10));
                sb.AppendLine(this.Indent("}", 8));
                sb.AppendLine(this.Indent("}", 6));
                serializableCounter++;
            }

            sb.AppendLine(this.Indent("#endregion", 6));
            sb.AppendLine(this.Indent("#region EntityRef Associations", 6));
            
            counter = 1;
            previousColumn = string.Empty;
            
            //Generated one-to-one tables association
            foreach (ForeignKey foreignKey in table.ForeignKeys)
            {
                // One association property per key this table holds. The name follows the
                // EntityRef rule above; parentPluralName is the collection on the parent that
                // holds this entity, taken from the column's ORM_ReferencePluralName when an
                // ORM_ReferenceName exists.
                entityName = this.GetEntityName(table);
                entityPluralName = this.GetEntityPluralName(table);
                parentEntityName = this.GetEntityName(this.GetReferencedTable(foreignKey));
                parentPluralName = this.GetEntityPluralName(this.GetReferencedTable(foreignKey));
                fkname = parentEntityName;

                //This scann only associated table class like Order.Customer
                string referenceName = this.GetColumnReferenceName(foreignKey.Parent.Columns[foreignKey.Columns[0].Name]);
                string referencePluralName = this.GetColumnReferencePluralName(foreignKey.Parent.Columns[foreignKey.Columns[0].Name]);
                if (referenceName != null)
                {
                    fkname = referenceName;
                    parentPluralName = referencePluralName;
                }
                else
                {
                    // Without reference names the parent's collection is named by this table's
                    // plural, e.g. Customer.Orders for Order.
                    parentPluralName = this.GetEntityPluralName(table);//symmetric strategy
                    if (!String.IsNullOrEmpty(previousColumn))
                    {
                        if (previousColumn == fkname)
                        {
                            fkname = this.GetEntityName(this.GetReferencedTable(foreignKey)) + counter;
                            counter++;
                            previousColumn = fkname;
                        }
                        else
                        {
                            fkname = this.GetEntityName(this.GetReferencedTable(foreignKey));
                            previousColumn = fkname;
                        }
                    }
                    else
                    {
                        fkname = this.GetEntityName(this.GetReferencedTable(foreignKey));
                        previousColumn = fkname;
                    }
                }

                // ThisKey is the key's first column; OtherKey is the first primary-key column of
                // the referenced table, so a key of several columns contributes only its first.
                thisKeyName = foreignKey.Columns[0].Name;
                // First throws InvalidOperationException when the referenced table has no
                // primary-key column, which stops generation with an error message.
                otherKeyName = this.GetReferencedTable(foreignKey).Columns.OfType<Column>().Where(c => c.InPrimaryKey).First().Name;

                // For key FK_Order_Customer on column CustomerId to Customer.Id:
                // [Association(Name="Order_Customer", Storage="_Customer", ThisKey="CustomerId",
                // OtherKey="Id", IsForeignKey=true)].
                sb.AppendLine(this.Indent(String.Format("[Association(Name=\"{0}\", Storage=\"_{1}\", ThisKey=\"{2}\", OtherKey=\"{3}\", {4})]",
                                                this.ParseForeignkeyName(foreignKey.Name),
                                                fkname,
                                                thisKeyName,
                                                otherKeyName,
                                                "IsForeignKey=true"),
                                 6));
                sb.AppendLine(this.Indent(String.Format("public {0} {1}", parentEntityName, fkname), 6));
                sb.AppendLine(this.Indent("{", 6));
                sb.AppendLine(this.Indent("get", 8));
                sb.AppendLine(this.Indent("{", 8));
                sb.AppendLine(this.Indent(String.Format("return this._{0}.Entity;", fkname), 10));
                sb.AppendLine(this.Indent("}", 8));
                sb.AppendLine(this.Indent("set", 8));
                sb.AppendLine(this.Indent("{", 8));
                // The generated setter removes this entity from the old parent's collection,
                // stores the new parent, adds this entity to its collection and copies the
                // parent's key into the foreign key column, or resets that column when the new
                // parent is null.
                sb.AppendLine(this.Indent(String.Format("{0} previousValue = this._{1}.Entity;", parentEntityName, fkname), 10));
                sb.AppendLine(this.Indent(String.Format("if ((previousValue != value) || (this._{0}.HasLoadedOrAssignedValue == false))", fkname), 10));
                sb.AppendLine(this.Indent("{", 10));
                sb.AppendLine(this.Indent("this.OnPropertyChanging();", 12));
                sb.AppendLine(this.Indent("if ((previousValue != null))", 12));
                sb.AppendLine(this.Indent("{", 12));
                sb.AppendLine(this.Indent(String.Format("this._{0}.Entity = null;", fkname), 14));
                // e.g. "previousValue.Orders.Remove(this);" for an Order whose parent is a
                // Customer.
                sb.AppendLine(this.Indent(String.Format("previousValue.{0}.Remove(this);", parentPluralName), 14)); //parent plural name == entityRefSetPluralName
                sb.AppendLine(this.Indent("}", 12));
                sb.AppendLine(this.Indent(String.Format("this._{0}.Entity = value;", fkname), 12));
                sb.AppendLine(this.Indent("if ((value != null))", 12));
                sb.AppendLine(this.Indent("{", 12));
                sb.AppendLine(this.Indent(String.Format("value.{0}.Add(this);", parentPluralName), 14));
                // e.g. "this.CustomerId = value.Id;", keeping the key column in step with the
                // reference.
                sb.AppendLine(this.Indent(String.Format("this.{0} = value.{1};", thisKeyName, otherKeyName), 14)); ;
                sb.AppendLine(this.Indent("}else{", 12));
                // e.g. "this.CustomerId = default(System.Nullable<int>);" for a nullable int key
                // column.
                sb.AppendLine(this.Indent(String.Format("this.{0} = default({1});", thisKeyName, this.GetNullableClrType(table.Columns[thisKeyName]) ), 14));
                sb.AppendLine(this.Indent("}", 12));
                sb.AppendLine(this.Indent(String.Format("this.OnPropertyChanged(\"{0}\");", fkname), 12));
                sb.AppendLine(this.Indent("}", 10));
                sb.AppendLine(this.Indent("}", 8));
                sb.AppendLine(this.Indent("}", 6));
            }

            sb.AppendLine(this.Indent("#endregion", 6));
            sb.AppendLine(this.Indent("#region EntitySet Associations", 6));

            counter = 1;
            previousColumn = string.Empty;
            
            //Generated one-to-n tables association
            if (reverseKeys.ContainsKey(table))
            {
                foreach (ForeignKey foreignKey in reverseKeys[table])
                {
                    // Set properties for keys pointing at this table. entityName here is the
                    // back-reference property on the child: the key column's ORM_ReferenceName
                    // when a plural reference name exists, else this entity's own name, e.g.
                    // Customer.
                    parentPluralName = this.GetEntityPluralName(foreignKey.Parent);
                    parentEntityName = this.GetEntityName(foreignKey.Parent);
                    fkname = parentPluralName;
                    // Both reference names are read from the first key column on the child table.
                    string referencePluralName = this.GetColumnReferencePluralName(foreignKey.Parent.Columns[foreignKey.Columns[0].Name]);
                    string referenceName = this.GetColumnReferenceName(foreignKey.Parent.Columns[foreignKey.Columns[0].Name]);

                    if (referencePluralName != null)
                    {
                        fkname = referencePluralName;
                        entityName = referenceName;
                    }
                    else
                    {
                        if (!String.IsNullOrEmpty(previousColumn))
                        {
                            if (previousColumn == fkname)
                            {
                                fkname = parentPluralName + counter;
                                counter++;
                                previousColumn = fkname;
                            }
                            else
                            {
                                fkname = parentPluralName;
                                previousColumn = fkname;
                            }
                        }
                        else
                        {
                            fkname = parentPluralName;
                            previousColumn = fkname;
                        }
                        entityName = this.GetEntityName(table);
                    }

                    thisKeyName = foreignKey.Columns[0].Name;
                    otherKeyName = this.GetReferencedTable(foreignKey).Columns.OfType<Column>().Where(c => c.InPrimaryKey).First().Name;

                    // In this format OtherKey takes the child's key column and ThisKey this
                    // table's primary key, e.g. OtherKey="CustomerId", ThisKey= "Id" for
                    // Customer.Orders.
                    sb.AppendLine(this.Indent(String.Format("[Association(Name=\"{0}\", Storage=\"_{1}\", OtherKey=\"{2}\", ThisKey= \"{3}\")]",
                                                this.ParseForeignkeyName(foreignKey.Name),
                                                fkname,
                                                thisKeyName,
                                                otherKeyName),
                                     6));
                    sb.AppendLine(this.Indent(String.Format("public EntitySet<{0}> {1}", parentEntityName, fkname), 6));
                    sb.AppendLine(this.Indent("{", 6));
                    sb.AppendLine(this.Indent("get", 8));
                    sb.AppendLine(this.Indent("{", 8));
                    // While serializing, a set never loaded or assigned returns null, so unloaded
                    // children stay out of the serialized output.
                    sb.AppendLine(this.Indent(String.Format("if ((this.serializing && (this._{0}.HasLoadedOrAssignedValues == false)))", fkname), 10));
                    sb.AppendLine(this.Indent("{", 10));
                    sb.AppendLine(this.Indent("return null;", 12));
                    sb.AppendLine(this.Indent("}", 10));
                    sb.AppendLine(this.Indent(String.Format("return this._{0};", fkname), 10));
                    sb.AppendLine(this.Indent("}", 8));
                    sb.AppendLine(this.Indent("set", 8));
                    sb.AppendLine(this.Indent("{", 8));
                    sb.AppendLine(this.Indent(String.Format("this._{0}.Assign(value);", fkname), 10));
                    sb.AppendLine(this.Indent("}", 8));
                    sb.AppendLine(this.Indent("}", 6));
                    // attach_ sets the child's back-reference to this entity and detach_ sets it
                    // to null, e.g. attach_Orders(Order entity) sets entity.Customer; both raise
                    // PropertyChanging first.
                    sb.AppendLine(this.Indent(String.Format("private void attach_{0}({1} entity)", fkname, parentEntityName), 6));
                    sb.AppendLine(this.Indent("{", 6));
                    sb.AppendLine(this.Indent("this.OnPropertyChanging();", 8));
                    sb.AppendLine(this.Indent(String.Format("entity.{0} = this;", entityName), 8));
                    sb.AppendLine(this.Indent("}", 6));
                    sb.AppendLine(this.Indent(String.Format("private void detach_{0}({1} entity)", fkname, parentEntityName), 6));
                    sb.AppendLine(this.Indent("{", 6));
                    sb.AppendLine(this.Indent("this.OnPropertyChanging();", 8));
                    sb.AppendLine(this.Indent(String.Format("entity.{0} = null;", entityName), 8));
                    sb.AppendLine(this.Indent("}", 6));
                }
            }

            sb.AppendLine(this.Indent("#endregion", 6));
            sb.AppendLine(this.Indent("#region Serialization", 6));
            // OnDeserializing rebuilds sets and refs through Initialize; OnSerializing and
            // OnSerialized raise and lower the serializing flag around serialization.
            sb.AppendLine(this.Indent("[OnDeserializing()]", 6));
            sb.AppendLine(this.Indent("[System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Never)]", 6));
            sb.AppendLine(this.Indent("public void OnDeserializing(StreamingContext context)", 6));
            sb.AppendLine(this.Indent("{", 6));
            sb.AppendLine(this.Indent("this.Initialize();", 8));
            sb.AppendLine(this.Indent("}", 6));
            sb.AppendLine(this.Indent("[OnSerializing()]", 6));
            sb.AppendLine(this.Indent("[System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Never)]", 6));
            sb.AppendLine(this.Indent("public void OnSerializing(StreamingContext context)", 6));
            sb.AppendLine(this.Indent("{", 6));
            sb.AppendLine(this.Indent("this.serializing = true;", 8));
            sb.AppendLine(this.Indent("}", 6));
            sb.AppendLine(this.Indent("[OnSerialized()]", 6));
            sb.AppendLine(this.Indent("[System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Never)]", 6));
            sb.AppendLine(this.Indent("public void OnSerialized(StreamingContext context)", 6));
            sb.AppendLine(this.Indent("{", 6));
            sb.AppendLine(this.Indent("this.serializing = false;", 8));
            sb.AppendLine(this.Indent("}", 6));
            sb.AppendLine(this.Indent("#endregion", 6));
            sb.AppendLine(this.Indent("#region PropertyChange event handling", 6));
            // PropertyChanging is always raised with one shared empty-name argument, while
            // PropertyChanged carries the property's name.
            sb.AppendLine(this.Indent("private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);", 6));
            sb.AppendLine(this.Indent("public event PropertyChangingEventHandler PropertyChanging;", 6));
            sb.AppendLine(this.Indent("public event PropertyChangedEventHandler PropertyChanged;", 6));

            if (this.GetPreventingDebugOption())
            {
                sb.AppendLine(this.Indent("[System.Diagnostics.DebuggerNonUserCodeAttribute()]", 6));
            }
            
            sb.AppendLine(this.Indent("protected void OnPropertyChanging()", 6));
            sb.AppendLine(this.Indent("{", 6));
            sb.AppendLine(this.Indent("if (this.PropertyChanging != null) this.PropertyChanging(this, emptyChangingEventArgs);", 8));
            sb.AppendLine(this.Indent("}", 6));

            if (this.GetPreventingDebugOption())
            {
                sb.AppendLine(this.Indent("[System.Diagnostics.DebuggerNonUserCodeAttribute()]", 6));
            }

            sb.AppendLine(this.Indent("protected void OnPropertyChanged(string propertyName)", 6));
            sb.AppendLine(this.Indent("{", 6));
            sb.AppendLine(this.Indent("if (this.PropertyChanged != null) this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));", 8));
            sb.AppendLine(this.Indent("}", 6));
            sb.AppendLine(this.Indent("#endregion", 6));
            sb.AppendLine(this.Indent("#region Extensibility methods", 6));
            sb.AppendLine(this.Indent("partial void OnLoaded();", 6));
            sb.AppendLine(this.Indent("partial void OnValidate(System.Data.Linq.ChangeAction action);", 6));
            sb.AppendLine(this.Indent("partial void OnCreated();", 6));

            // Declares every On<Column>Changing and On<Column>Changed that the column setters
            // call; partial methods without a body compile away.
            foreach (Column column in table.Columns)
            {
                sb.AppendLine(this.Indent(String.Format("partial void On{0}Changing({1} value);", column.Name, this.GetNullableClrType(column)), 6));
                sb.AppendLine(this.Indent(String.Format("partial void On{0}Changed();", column.Name), 6));
            }

            sb.AppendLine(this.Indent("#endregion", 6));
            sb.AppendLine(this.Indent("}", 2));
            sb.AppendLine("}");
            return sb.ToString();
        }

        public void GenerateMultipleFiles(string savePath, List<Table> tables)
        {
            // The bar's maximum is the table count; it steps once for the context file and once
            // for each table.
            ProgressBar.Maximum = tables.Count;
            ProgressBar.Value = 0;
            ProgressBar.Visible = true;

            //1. Generate DataContext class
            string contextPath = savePath + "\\" + this.GetContextName() + ".cs";
            // The path is joined with a backslash, and StreamWriter overwrites an existing file of
            // the same name.
            using (StreamWriter sw = new StreamWriter(contextPath))
            {
                sw.Write(this.GetDatacontextClassCode(tables));
                sw.Flush();
            }

            ProgressBar.PerformStep();

            //Create one EntityClass file per table
            foreach (Table t in tables)
            {
                // Each table's file is named after its entity name, so two tables with the same
                // ORM_EntityName write the same file.
                ProgressBar.PerformStep();
                string entityPath = savePath + "\\" + this.GetEntityName(t) + ".cs";
                using (StreamWriter sw = new StreamWriter(entityPath))
                {
                    sw.Write(this.GetEntityClassCode(t, tables));
                    sw.Flush();
                }
            }

            ProgressBar.Value = 0;
            ProgressBar.Visible = false;
        }

        public void GenerateMultipleFiles(string savePath)
        {
            //Clean directory before start generation
            if (Directory.Exists(savePath))
            {
                // An existing folder with files at its top level is deleted with all contents,
                // subfolders included, and recreated only if the user answers OK. On Cancel
                // generation still goes ahead into the folder as it is, overwriting files of the
                // same names; a folder holding only subfolders is left alone.
                if (Directory.GetFiles(savePath).Count() > 0)
                {
                    if (ShowConfirmationMessage("All files will be deleted. Are you agree?") == DialogResult.OK)
                    {
                        Directory.Delete(savePath, true);
                        Directory.CreateDirectory(savePath);
                    }
                }
            }
            else
            {
                Directory.CreateDirectory(savePath);
            }

            this.GenerateMultipleFiles(savePath, this.GetSelectedTables());
            this.ShowinfoMessage("Generation code was successful.");
        }

        /// <summary>
        /// The tables to generate, all tree tables or only the checked ones.
        /// </summary>
        public List<Table> GetSelectedTables()
        {
            // Every first-level node under the root, or only the checked ones when
            // GetOnlySelectedTablesOption is true, mapped back to SMO tables in tree order. With
            // an empty tree Nodes[0] throws, which GenerateLinqToSqlClasses shows as an error.
            List<TreeNode> tableNodes = DbTree.Nodes[0].Nodes.OfType<TreeNode>().ToList();
            if (this.GetOnlySelectedTablesOption())
            {
                tableNodes = tableNodes.Where(c => c.Checked).ToList();
            }

            List<Table> selectedTables = new List<Table>();

            foreach (TreeNode t in tableNodes)
            {
                Hashtable elementTag = (Hashtable)t.Tag;
                string schema = elementTag["Schema"].ToString();
                string name = elementTag["Name"].ToString();
                // Looked up by name and schema from the tag; a table removed since the tree was
                // built gives null in the list.
                selectedTables.Add(_currentDatabase.Tables[name, schema]);
            }

            return selectedTables;
        }

        /// <summary>
        /// Writes the DataContext and the entity classes of the same tables into one file,
        /// &lt;savePath&gt;\&lt;ContextName&gt;.cs. Each class's code starts with its using lines; the
        /// file has them once, at the top.
        /// </summary>
        public void GenerateUniqueFile(string savePath)
        {
            // CreateDirectory does nothing when the folder exists, and unlike the multi-file path
            // nothing is deleted first.
            Directory.CreateDirectory(savePath);
            List<Table> tables = this.GetSelectedTables();
            List<string> classes = new List<string>();
            classes.Add(this.GetDatacontextClassCode(tables));
            foreach (Table t in tables)
            {
                classes.Add(this.GetEntityClassCode(t, tables));
            }

            List<string> imports = new List<string>();
            StringBuilder body = new StringBuilder();
            foreach (string code in classes)
            {
                // IndexOf finds the first "namespace ", which is the generated namespace line
                // unless the imports text itself holds that word. The text before it is split on
                // line breaks, trimmed and stripped of blank entries; the rest, from the namespace
                // on, goes into the body.
                int namespaceStart = code.IndexOf("namespace ");
                imports.AddRange(code.Substring(0, namespaceStart).Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries).Select(i => i.Trim()));
                body.AppendLine(code.Substring(namespaceStart));
            }

            string contextPath = savePath + "\\" + this.GetContextName() + ".cs";
            using (StreamWriter sw = new StreamWriter(contextPath))
            {
                // Distinct keeps the first of each using line in order, so the DataContext's lines
                // come first and entity lines only add what is new.
                sw.WriteLine(String.Join(Environment.NewLine, imports.Distinct().ToArray()));
                sw.WriteLine();
                sw.Write(body.ToString());
            }

            this.ShowinfoMessage("Generation code was successful.");
        }

        #endregion

        #region Tools

        public void GenerateLinqToSqlClasses()
        {
            try
            {
                // The path comes from ORM_SavePath or the LqGenSavePath setting; every step needs
                // a connected server with a database chosen.
                string savePath = this.GetSavePath();

                // ORM_GenerateMultipleClasses or the setting picks one file per class or one file
                // for all. Any exception, such as a missing ORM_ property, is shown as an error
                // message.
                if (this.GetGenerateMultipleClassesOption())
                {
                    this.GenerateMultipleFiles(savePath);
                }
                else
                {
                    this.GenerateUniqueFile(savePath);
                }
            }
            catch (Exception ex)
            {
                this.ShowErrorMessage(ex.Message);
            }
        }

        #endregion

        /// <summary>
        /// Get the connection string of an specified server from xml configuration file
        /// </summary>
        private string GetServerConnectionString(string serverName)
        {
            // Servers.xml is read again on every call. Single throws unless exactly one Server has
            // that Name, and the chosen server must have a ConnectionString child element.
            XElement ad = XElement.Load("Servers.xml");
            XElement server = ad.Elements("Server").Where(p => p.Attribute("Name").Value == serverName).Single();
            return server.Element("ConnectionString").Value;
        }

        /// <summary>
        /// Gets information about database extended propierties
        /// </summary>
        private void GetDatabaseDescription(TreeNode node)
        {
            try
            {
                // Works only with a selected node. The grid is filled first; if the description
                // property is missing, an empty one is created on the database and Alter writes
                // it, so opening a database without one changes the server.
                if (DbTree.SelectedNode != null)
                {
                    ExtendedPropertyCollection eCollection = this._currentDatabase.ExtendedProperties;
                    this.PopulateExtendedProperties(eCollection);

                    //Load Description
                    if (eCollection[ConfigValues.DescriptionLabel] != null)
                    {
                        FieldDescription.Text = eCollection[ConfigValues.DescriptionLabel].Value.ToString();
                    }
                    else //Create Description extended property
                    {
                        // The new property is built with an empty value, which then goes into the
                        // description box.
                        ExtendedProperty descriptionProperty = new ExtendedProperty(this._currentDatabase, ConfigValues.DescriptionLabel, string.Empty);
                        eCollection.Add(descriptionProperty);
                        this._currentDatabase.Alter();
                        FieldDescription.Text = descriptionProperty.Value.ToString();
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Gets information about column extended propierties
        /// </summary>
        private void GetColumnDescription(TreeNode node)
        {
            try
            {
                if (DbTree.SelectedNode != null)
                {
                    // The column's table comes from the parent node's tag, and the column is found
                    // by node text, which is the column name. _currentTable and _currentColumn
                    // both change here, which ParseValue later relies on.
                    Hashtable tableNodeTags = (Hashtable)node.Parent.Tag;
                    Hashtable colNodeTags = (Hashtable)node.Tag;
                    string tableSchema = tableNodeTags["Schema"].ToString();
                    string tableName = tableNodeTags["Name"].ToString();

                    _currentTable = this._currentDatabase.Tables[tableName, tableSchema];
                    // Like the database and table cases, a column without the description property
                    // gets an empty one written through Alter.
                    _currentColumn = _currentTable.Columns[node.Text];

                    ExtendedPropertyCollection eCollection = _currentColumn.ExtendedProperties;
                    this.PopulateExtendedProperties(eCollection);

                    //Load Description
                    if (eCollection[ConfigValues.DescriptionLabel] != null)
                    {
                        FieldDescription.Text = eCollection[ConfigValues.DescriptionLabel].Value.ToString();
                    }
                    else //Create Description extended property
                    {
                        ExtendedProperty descriptionProperty = new ExtendedProperty(_currentColumn, ConfigValues.DescriptionLabel, string.Empty);
                        eCollection.Add(descriptionProperty);
                        _currentColumn.Alter();
                        FieldDescription.Text = descriptionProperty.Value.ToString();
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Gets information about table extended propierties
        /// </summary>
        private void GetTableDescription(TreeNode node)
        {
            try
            {
                if (DbTree.SelectedNode != null)
                {
                    Hashtable tableNodeTags = (Hashtable)node.Tag;
                    string tableSchema = tableNodeTags["Schema"].ToString();
                    string tableName = tableNodeTags["Name"].ToString();
                    // Only _currentTable changes here; _currentColumn keeps whatever column was
                    // chosen last.
                    _currentTable = this._currentDatabase.Tables[tableName, tableSchema];

                    ExtendedPropertyCollection eCollection = this._currentTable.ExtendedProperties;
                    this.PopulateExtendedProperties(eCollection);

                    //Load Description
                    if (eCollection[ConfigValues.DescriptionLabel] != null)
                    {
                        FieldDescription.Text = eCollection[ConfigValues.DescriptionLabel].Value.ToString();
                    }
                    else //Create Description extended property
                    {
                        ExtendedProperty descriptionProperty = new ExtendedProperty(this._currentTable, ConfigValues.DescriptionLabel, string.Empty);
                        eCollection.Add(descriptionProperty);
                        this._currentTable.Alter();
                        FieldDescription.Text = descriptionProperty.Value.ToString();
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Saves changes in ExtendedPropierty
        /// </summary>
        private void SaveObjectDescription(SqlSmoObject smoObject, string objectType)
        {
            ExtendedPropertyCollection eCollection = null;
            try
            {
                // Writes the description box into the description property and alters the object.
                // The property must exist, which the three Get...Description methods ensure when a
                // node is chosen; otherwise the null lookup throws and the message is shown.
                switch (objectType)
                {
                    case NODETYPE_DB:
                        Database db = (Database)smoObject;
                        eCollection = db.ExtendedProperties;
                        eCollection[ConfigValues.DescriptionLabel].Value = this.FieldDescription.Text;
                        db.Alter();
                        break;
                    case NODETYPE_TABLE:
                        Table table = (Table)smoObject;
                        eCollection = table.ExtendedProperties;
                        eCollection[ConfigValues.DescriptionLabel].Value = this.FieldDescription.Text;
                        table.Alter();
                        break;
                    case NODETYPE_COLUMN:
                        Column column = (Column)smoObject;
                        eCollection = column.ExtendedProperties;
                        eCollection[ConfigValues.DescriptionLabel].Value = this.FieldDescription.Text;
                        column.Alter();
                        break;
                }

                this.PopulateExtendedProperties(eCollection);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Resolves the SMO object behind a tree node. A database node maps to _currentDatabase. A
        /// table is found by name and schema. A column is found by name in the table of its parent
        /// node.
        /// </summary>
        private void SetCurrentObject(TreeNode node, string objectType)
        {
            Hashtable elementTag;
            switch (objectType)
            {
                case NODETYPE_DB:
                {
                    elementTag = (Hashtable)node.Tag;
                    string name = elementTag["Name"].ToString();

                    this._currentObject = this._currentDatabase;
                    this._currentObjectType = NODETYPE_DB;
                }
                break;
                case NODETYPE_TABLE:
                {
                    elementTag = (Hashtable)node.Tag;
                    string schema = elementTag["Schema"].ToString();
                    string name = elementTag["Name"].ToString();

                    this._currentObject = this._currentDatabase.Tables[name, schema];
                    this._currentObjectType = NODETYPE_TABLE;
                }
                break;
                case NODETYPE_COLUMN:
                {
                    elementTag = (Hashtable)node.Tag;
                    string name = elementTag["Name"].ToString();
                    Hashtable tableTag = (Hashtable)node.Parent.Tag;
                    this._currentObject = this._currentDatabase.Tables[tableTag["Name"].ToString(), tableTag["Schema"].ToString()].Columns[name];
                    this._currentObjectType = NODETYPE_COLUMN;
                }
                break;
            }
        }

        #region server and database methods

        private void Connect()
        {
        }

        private void Disconnect()
        {
            try
            {
                // Runs only when a ServerConnection exists. The fields are cleared so the next
                // connect builds new objects, since ActivateServerConnection creates _conn and
                // _serverObject only when they are null; _currentDatabase and the other selection
                // fields keep their old objects.
                if (this._serverConn != null)
                {
                    this._serverConn.Disconnect();
                    this._serverConnected = false;
                    // Only SqlException is caught in this method; other exceptions go to the
                    // caller.
                    this._serverConn = null;
                    this._conn = null;
                    this._serverObject = null;
                    this.ClearDatabaseControls();
                    this.DisableDatabaseControls();
                }
            }
            catch (SqlException ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// connects to a Server and Populate its databases
        /// </summary>
        private void ActivateServerConnection()
        {
            try
            {
                // Always disconnects first, so connecting again, to the same or another server,
                // replaces the whole chain.
                this.Disconnect();
                if (!String.IsNullOrEmpty(this._currentServerConnectionString))
                {
                    // After the Disconnect above these are null, so each connect builds a new
                    // SqlConnection and SMO Server.
                    if (this._conn == null)
                    {
                        this._conn = new SqlConnection(this._currentServerConnectionString);
                    }

                    this._serverConn = new ServerConnection(_conn);

                    if (this._serverObject == null)
                    {
                        this._serverObject = new Server(_serverConn);
                    }

                    // PopulateDatabases catches and shows its own errors, so the connected flag
                    // and the enabled controls are set even when listing the databases failed.
                    this.PopulateDatabases();
                    this._serverConnected = true;
                    this.EnableDatabaseControls();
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
            catch (Exception ex2)
            {
                MessageBox.Show(ex2.Message);
            }

        }

        #endregion

        #region Mainform events

        private void Main_Load(object sender, EventArgs e)
        {
        }

        private void Mainform_Resize(object sender, EventArgs e)
        {
        }

        private void disconnectToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.Disconnect();
        }

        private void exitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Disposing the form closes its window and, through Dispose(bool), the open
            // SqlConnection.
            this.Dispose();
        }

        private void connectToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.ActivateServerConnection();
        }

        private void aboutToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Shown without an owner and not modal, so each click opens another About window.
            About f = new About();
            f.Show();
        }

        private void refreshToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Reloads the tables of the database in the combo with SMO refresh on, replacing the
            // whole tree; nothing happens before a connect.
            if (this._serverConnected)
            {
                this.PopulateTables(true);
            }
        }

        private void ExPropContext_Opening(object sender, CancelEventArgs e)
        {
            // Enables the context items by the chosen object's type: database turns all off; table
            // turns on database-scope delete, database-scope edit and selected-scope edit; column
            // turns on table-scope delete and table-scope edit. With no object chosen, no case
            // matches and the items keep their last state.
            switch (this._currentObjectType)
            {
                case NODETYPE_DB:
                    this.ExPropContext.Items["gwTableScopeDelete"].Enabled = false;
                    this.ExPropContext.Items["gwDatabaseScopeDelete"].Enabled = false;
                    this.ExPropContext.Items["gwDatabaseScopeModify"].Enabled = false;
                    //Table scope
                    this.ExPropContext.Items["gwTableScopeModify"].Enabled = false;
                    this.ExPropContext.Items["gwDatabaseScopeModify"].Enabled = false;
                    this.ExPropContext.Items["gwSelectedScopeModify"].Enabled = false;
                    break;
                case NODETYPE_TABLE:
                    this.ExPropContext.Items["gwTableScopeDelete"].Enabled = false;
                    this.ExPropContext.Items["gwDatabaseScopeDelete"].Enabled = true;
                    this.ExPropContext.Items["gwDatabaseScopeModify"].Enabled = true;

                    //Table scope
                    this.ExPropContext.Items["gwTableScopeModify"].Enabled = false;
                    this.ExPropContext.Items["gwDatabaseScopeModify"].Enabled = true;
                    this.ExPropContext.Items["gwSelectedScopeModify"].Enabled = true;
                    break;
                case NODETYPE_COLUMN:
                    //Column
                    this.ExPropContext.Items["gwTableScopeDelete"].Enabled = true;
                    this.ExPropContext.Items["gwDatabaseScopeDelete"].Enabled = false;
                    this.ExPropContext.Items["gwDatabaseScopeModify"].Enabled = false;

                    //Table scope
                    this.ExPropContext.Items["gwTableScopeModify"].Enabled = true;
                    this.ExPropContext.Items["gwDatabaseScopeModify"].Enabled = false;
                    this.ExPropContext.Items["gwSelectedScopeModify"].Enabled = false;
                    break;
            }
        }

        private void ExPropContext_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            // The delete work happens here, keyed on the clicked item's Name. Both cases need
            // exactly one selected grid row, and a row counts as selected only when picked as a
            // whole, e.g. by its header, since the grid keeps its default selection mode.
            switch (e.ClickedItem.Name)
            {
                //Column only
                case "gwTableScopeDelete":
                    if (this._currentDatabase != null)
                    {
                        // The two tests together mean exactly one row; MultiSelect is off on the
                        // grid as well.
                        if (this.DbProperties.SelectedRows.Count > 0 && this.DbProperties.SelectedRows.Count == 1)
                        {
                            if (ShowConfirmationMessage("Are you sure to delete this property in all tables of the current database?") == DialogResult.OK)
                            {
                                // The property named in the row's first cell is dropped from every
                                // column of _currentTable in the table case, and from every table
                                // of _currentDatabase in the database case.
                                string name = this.DbProperties.SelectedRows[0].Cells[0].Value.ToString();
                                this.DeleteGlobalProperty(this._currentTable, NODETYPE_TABLE, name);
                            }
                        }
                    }
                    else
                    {
                        ShowAlertMessage("None database object selected.");
                    }
                    break;
                case "gwDatabaseScopeDelete":
                    if (this._currentDatabase != null)
                    {
                        if (this.DbProperties.SelectedRows.Count > 0 && this.DbProperties.SelectedRows.Count == 1)
                        {
                            if (ShowConfirmationMessage("Are you sure to delete this property in all tables of the current database?") == DialogResult.OK)
                            {
                                string name = this.DbProperties.SelectedRows[0].Cells[0].Value.ToString();
                                this.DeleteGlobalProperty(this._currentDatabase, NODETYPE_DB, name);
                            }
                        }
                    }
                    else
                    {
                        ShowAlertMessage("None database object selected.");
                    }
                    break;
            }
        }

        private void gwScopeDatabaseAddProperty(object sender, EventArgs e)
        {
            // Adds the property to every table of the database, not to the database itself. An
            // empty name shows an alert, while an empty value is accepted.
            if (this._currentDatabase != null)
            {
                CreatePropertyForm f = new CreatePropertyForm();
                if (f.ShowDialog() == DialogResult.OK)
                {
                    string pName = f.PropertyName;
                    string pValue = f.PropertyDefaultValue;

                    // Only the name is checked; the value is passed on as the dialog gave it.
                    if (!String.IsNullOrEmpty(pName))
                    {
                        this.AddExtendedPropertyAtScope(NODETYPE_DB, pName, pValue, Scope.DatabaseScope);
                    }
                    else
                    {
                        ShowAlertMessage("Name or defaultValue fields are empty or are invalid.");
                    }
                }
            }
            else
            {
                ShowAlertMessage("None database object selected.");
            }
        }

        private void gwScopeTableAddProperty(object sender, EventArgs e)
        {
            // Adds the property to _currentTable alone, with $TableName$ resolved to that table's
            // name.
            if (this._currentTable != null)
            {
                CreatePropertyForm f = new CreatePropertyForm();
                if (f.ShowDialog() == DialogResult.OK)
                {
                    string pName = f.PropertyName;
                    string pValue = f.PropertyDefaultValue;

                    if (!String.IsNullOrEmpty(pName))
                    {
                        this.AddExtendedProperty(this._currentTable, NODETYPE_TABLE, pName, pValue);
                    }
                    else
                    {
                        ShowAlertMessage("Name or defaultValue fields are empty.");
                    }
                }
            }
            else
            {
                ShowAlertMessage("None table object selected.");
            }
        }

        private void gwScopeSelectedAddProperty(object sender, EventArgs e)
        {
            // Same dialog as the database case, but only the checked table nodes get the property.
            if (this._currentDatabase != null)
            {
                CreatePropertyForm f = new CreatePropertyForm();
                if (f.ShowDialog() == DialogResult.OK)
                {
                    string pName = f.PropertyName;
                    string pValue = f.PropertyDefaultValue;

                    if (!String.IsNullOrEmpty(pName))
                    {
                        this.AddExtendedPropertyAtScope(NODETYPE_DB, pName, pValue, Scope.SelectedScope);
                    }
                    else
                    {
                        ShowAlertMessage("Name or defaultValue fields are empty or are invalid.");
                    }
                }
            }
            else
            {
                ShowAlertMessage("None database object selected.");
            }
        }

        private void gwScopeTableSelectedAddProperty(object sender, EventArgs e)
        {
        }

        private void generateLinqToSqlClassesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.GenerateLinqToSqlClasses();
        }

        private void preferencesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Settings are copied into ConfigValues again only on OK. The tree and grid are not
            // rebuilt, so changed view filters take effect on the next table or database load.
            Options o = new Options();
            if (o.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                this.LoadConfiguration();
            }
        }

        #region TableScopeDelete/Modify

        private void gwTableScopeDelete_Click(object sender, EventArgs e)
        {
            //Do nothing at all

        }

        #endregion

        #region DatabaseScopeDelete/Modify

        private void gwDatabaseScopeDelete_Click(object sender, EventArgs e)
        {
            //Do nothing at all
            
        }
        #endregion

        #region TableScopeModify

        private void gwTableScopeModify_Click(object sender, EventArgs e)
        {
            this.ModifyPropertyAtScope(Scope.TableScope);
        }

        #endregion
        
        #region SelectedScopeModify
        private void gwSelectedScopeModify_Click(object sender, EventArgs e)
        {
            this.ModifyPropertyAtScope(Scope.SelectedScope);
        }

        /// <summary>
        /// Renames the property of the selected row and/or changes its value, through
        /// EditPropertyForm, on every object of the scope.
        /// </summary>
        private void ModifyPropertyAtScope(Scope scope)
        {
            // The dialog is prefilled from the selected row: its name as old and new name, its
            // value as old value. After OK, a checked name box renames the property across the
            // scope, refused when either name is empty or both are equal, and a refusal also skips
            // the value step. A checked value box then sets the new value across the scope, so
            // doing both shows the success message twice.
            if(DbProperties.SelectedRows.Count > 0)
            {
                EditPropertyForm f = new EditPropertyForm();
                f.fOldName.Text = DbProperties.SelectedRows[0].Cells[0].Value.ToString();
                f.fNewName.Text = DbProperties.SelectedRows[0].Cells[0].Value.ToString();
                f.fOldValue.Text = DbProperties.SelectedRows[0].Cells[1].Value.ToString();

                if (f.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    // The renamed property keeps its old value on every object; objects without
                    // the old name are left alone.
                    if (f.fCheckNames.Checked)
                    {
                        if (string.IsNullOrEmpty(f.OldName) || string.IsNullOrEmpty(f.NewName))
                        {
                            ShowAlertMessage("Can't edit because OldName or NewName has invalid values.");
                            return;
                        }
                        if (f.OldName == f.NewName)
                        {
                            ShowAlertMessage("Can't edit because OldName or NewName values are identical.");
                            return;
                        }
                        //Update property names
                        this.UpdatePropertyAtScope(NODETYPE_TABLE, f.OldName, f.NewName, scope, true);
                    }   

                    // Values go through UpdateProperty's placeholder rules, so "$TableName$
                    // entity" on table Order is stored as "Order entity".
                    if(f.fCheckValues.Checked)
                    {
                        // Update property values, under the new name when it was changed above
                        this.UpdatePropertyAtScope(NODETYPE_TABLE, f.fCheckNames.Checked ? f.NewName : f.OldName, f.NewValue, scope, false);
                    }
                }
            }
        }

        #endregion
        
        #region DatabaseScopeModify

        private void gwDatabaseScopeModify_Click(object sender, EventArgs e)
        {
            this.ModifyPropertyAtScope(Scope.DatabaseScope);
        }

        #endregion

        #region ORM Tooling
        private void gwAddORMExtendedProperties_Click(object sender, EventArgs e)
        {
            AddORMExtendedProperties(Scope.DatabaseScope);
        }
        #endregion
        #endregion

        #region DbTree events

        private void DbView_Click(object sender, EventArgs e)
        {
            
        }

        private void DbView_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            try
            {
                // Any mouse click on a node selects it and loads it. SetCurrentObject points the
                // grid handlers at the node's object; the Get...Description call fills the grid
                // and description and sets _currentTable or _currentColumn.
                this.DbTree.SelectedNode = e.Node;

                if (e.Node.Tag != null)
                {
                    Hashtable nodeTag = (Hashtable)e.Node.Tag;
                    // Only DB, TBL and COL codes load anything; the other cases do nothing.
                    switch (nodeTag["Type"].ToString())
                    {
                        case NODETYPE_DB: //Database
                            this.SetCurrentObject(e.Node, NODETYPE_DB);
                            this.GetDatabaseDescription(e.Node);
                            break;
                        case NODETYPE_TABLE: //Table
                            this.SetCurrentObject(e.Node, NODETYPE_TABLE);
                            this.GetTableDescription(e.Node);
                            break;
                        case NODETYPE_COLUMN: //column
                            this.SetCurrentObject(e.Node, NODETYPE_COLUMN);
                            this.GetColumnDescription(e.Node);
                            break;
                        case NODETYPE_FK: //foreign key
                            break;
                        case NODETYPE_IX: //primary key
                            break;
                        case NODETYPE_PROP: //properties
                            break;
                        case NODETYPE_XPROP: //extended properties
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
                // Same work as the mouse handler, for whichever node is selected when the key
                // event fires. Key down and key up both run it, so one key press loads the node
                // twice.
                if (DbTree.SelectedNode != null)
                {
                    TreeNode node = DbTree.SelectedNode;
                    if (DbTree.SelectedNode.Tag != null)
                    {
                        Hashtable nodeTag = (Hashtable)node.Tag;
                        switch (nodeTag["Type"].ToString())
                        {
                            case NODETYPE_DB: //Database
                                this.SetCurrentObject(node, NODETYPE_DB);
                                this.GetDatabaseDescription(node);
                                break;
                            case NODETYPE_TABLE: //Table
                                this.SetCurrentObject(node, NODETYPE_TABLE);
                                this.GetTableDescription(node);
                                break;
                            case NODETYPE_COLUMN: //column
                                this.SetCurrentObject(node, NODETYPE_COLUMN);
                                this.GetColumnDescription(node);
                                break;
                            case NODETYPE_FK: //foreign key
                                break;
                            case NODETYPE_IX: //primary key
                                break;
                            case NODETYPE_PROP: //properties
                                break;
                            case NODETYPE_XPROP: //extended properties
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
                // Same handling as on key up; each run reloads the grid and may create a missing
                // description property on the server.
                if (DbTree.SelectedNode != null)
                {
                    TreeNode node = DbTree.SelectedNode;
                    if (DbTree.SelectedNode.Tag != null)
                    {
                        Hashtable nodeTag = (Hashtable)node.Tag;
                        switch (nodeTag["Type"].ToString())
                        {
                            case NODETYPE_DB: //Database
                                this.SetCurrentObject(node, NODETYPE_DB);
                                this.GetDatabaseDescription(node);
                                break;
                            case NODETYPE_TABLE: //Table
                                this.SetCurrentObject(node, NODETYPE_TABLE);
                                this.GetTableDescription(node);
                                break;
                            case NODETYPE_COLUMN: //column
                                this.SetCurrentObject(node, NODETYPE_COLUMN);
                                this.GetColumnDescription(node);
                                break;
                            case NODETYPE_FK: //foreign key
                                break;
                            case NODETYPE_IX: //primary key
                                break;
                            case NODETYPE_PROP: //properties
                                break;
                            case NODETYPE_XPROP: //extended properties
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
                // Expanding also selects the node. A table's columns are rebuilt with SMO refresh
                // each time it opens, so closing and reopening re-reads them from the server.
                this.DbTree.SelectedNode = e.Node;
                if (e.Node.Tag != null)
                {
                    Hashtable nodeTag = (Hashtable)e.Node.Tag;
                    switch (nodeTag["Type"].ToString())
                    {
                        case NODETYPE_DB: //Database
                            break;
                        case NODETYPE_TABLE: //Table
                            // Only table nodes load children; the database node's children already
                            // exist, and column nodes have none.
                            PopulateColumns(e.Node, true);
                            break;
                        case NODETYPE_COLUMN: //column
                            break;
                        case NODETYPE_FK: //foreign key
                            break;
                        case NODETYPE_IX: //primary key
                            break;
                        case NODETYPE_PROP: //properties
                            break;
                        case NODETYPE_XPROP: //extended properties
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void DbTree_AfterExpand(object sender, TreeViewEventArgs e)
        {
        }

        private void DbTree_AfterSelect(object sender, TreeViewEventArgs e)
        {
        }

        private void DbTree_AfterCheck(object sender, TreeViewEventArgs e)
        {
            try
            {
                // Checking the database root sets every table node to the same state. Each child's
                // change raises AfterCheck again, but table nodes do nothing, so it stops there;
                // column checkboxes affect no scope.
                if (e.Node.Tag != null)
                {
                    Hashtable nodeTag = (Hashtable)e.Node.Tag;
                    switch (nodeTag["Type"].ToString())
                    {
                        case NODETYPE_DB: //Database
                            //Check all childs
                            foreach (TreeNode t in e.Node.Nodes)
                            {
                                // Assigning Checked on a node raises AfterCheck for that node as
                                // well.
                                t.Checked = e.Node.Checked;
                            }
                            break;
                        case NODETYPE_TABLE: //Table
                            break;
                        case NODETYPE_COLUMN: //column
                            break;
                        case NODETYPE_FK: //foreign key
                            break;
                        case NODETYPE_IX: //primary key
                            break;
                        case NODETYPE_PROP: //properties
                            break;
                        case NODETYPE_XPROP: //extended properties
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        #endregion

        #region Button events

        private void bAddProperty_Click(object sender, EventArgs e)
        {
            // Adds NewPropertyN to the object last chosen in the tree, reloading the grid from it.
            this.AddSingleExtendedProperty(this._currentObject, this._currentObjectType);
        }

        private void bRemoveProperty_Click(object sender, EventArgs e)
        {
            MessageBox.Show("Are you sure to remove this property?.", "Remove confirmation", MessageBoxButtons.YesNo);
        }
         
        #endregion

        #region Controls events

        private void bSaveObjectDescription_Click(object sender, EventArgs e)
        {
            // The tree's selected node chooses the type, while the object comes from the _current
            // fields; these match after the node has been clicked or keyed.
            TreeNode node = DbTree.SelectedNode;
            if (node == null || node.Tag == null)
            {
                return;
            }
            Hashtable nodeTag = (Hashtable)node.Tag;
            switch (nodeTag["Type"].ToString())
            {
                case NODETYPE_DB: //Database
                    this.SaveObjectDescription(this._currentDatabase, NODETYPE_DB);
                    break;
                case NODETYPE_TABLE: //Table
                    this.SaveObjectDescription(this._currentTable, NODETYPE_TABLE);
                    break;
                case NODETYPE_COLUMN: //column
                    this.SaveObjectDescription(this._currentColumn, NODETYPE_COLUMN);
                    break;
                case NODETYPE_FK: //foreign key
                    break;
                case NODETYPE_IX: //primary key
                    break;
                case NODETYPE_PROP: //properties
                    break;
                case NODETYPE_XPROP: //extended properties
                    break;
            }

        }

        private void ComboDatabases_TextChanged(object sender, EventArgs e)
        {
            // Runs on every text change, typing included, so each keystroke tries to load a
            // database of that name; a name the server lacks shows the error from PopulateTables.
            this.PopulateTables(false);
        }

        private void fTableDesc_Leave(object sender, EventArgs e)
        {
            // With SaveOnLostFocus on, leaving the description box saves it to the selected node's
            // object, the same dispatch as the Save button.
            if (ConfigValues.SaveOnLostFocus)
            {
                if (DbTree.SelectedNode != null)
                {
                    TreeNode node = DbTree.SelectedNode;
                    if (DbTree.SelectedNode.Tag != null)
                    {
                        Hashtable nodeTag = (Hashtable)node.Tag;
                        switch (nodeTag["Type"].ToString())
                        {
                            case NODETYPE_DB: //Database
                                this.SaveObjectDescription(this._currentDatabase, NODETYPE_DB);
                                break;
                            case NODETYPE_TABLE: //Table
                                this.SaveObjectDescription(this._currentTable, NODETYPE_TABLE);
                                break;
                            case NODETYPE_COLUMN: //column
                                this.SaveObjectDescription(this._currentColumn, NODETYPE_COLUMN);
                                break;
                            case NODETYPE_FK: //foreign key
                                break;
                            case NODETYPE_IX: //primary key
                                break;
                            case NODETYPE_PROP: //properties
                                break;
                            case NODETYPE_XPROP: //extended properties
                                break;
                        }
                    }
                }
            }
        }

        private void ServersList_TextChanged(object sender, EventArgs e)
        {
        }

        private void ServersList_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Only stores the server's connection string; connecting is a separate menu step. An
            // unknown name in Servers.xml throws from the Single lookup.
            this._currentServerConnectionString = GetServerConnectionString(this.ServersList.SelectedItem.ToString());
        }
        #endregion

        #region DataGrid events
        //Remember the name of the property before it is modified in the grid
        private void DbProperties_CellBeginEdit(object sender, DataGridViewCellCancelEventArgs e)
        {
            // Remembers the row's name before any edit. If that name is the description property,
            // the edit is ended at once so the description is only changed through its text box.
            this._propertyOldName = this.DbProperties.Rows[e.RowIndex].Cells[0].Value.ToString();
            if (this._propertyOldName == ConfigValues.DescriptionLabel)
            {
                this.DbProperties.EndEdit();
            }
        }
        
        private void DbProperties_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            // Read after the edit is committed: the row's name and the edited cell's new text.
            // Column 0 is a rename from _propertyOldName to the new text; any other column sets
            // the value under the row's current name.
            string propertyNewName = this.DbProperties.Rows[e.RowIndex].Cells[0].Value.ToString();
            string propertyNewValue = this.DbProperties.Rows[e.RowIndex].Cells[e.ColumnIndex].Value.ToString();

            // While the flag is set, every PopulateExtendedProperties call returns before touching
            // the rows, the one at the end included, so the grid keeps the typed text rather than
            // the stored value. UpdateProperty catches its own errors, so the flag is always
            // cleared again.
            this._endingGridEdit = true;
            // we don't need to handle Description property
            if (e.ColumnIndex == 0)
            {
                if (this._propertyOldName != ConfigValues.DescriptionLabel)
                {
                    this.UpdateProperty(this._currentObject, this._currentObjectType, this._propertyOldName, propertyNewValue, true);
                }
            }
            else
            {
                this.UpdateProperty(this._currentObject, this._currentObjectType, propertyNewName, propertyNewValue, false);
            }

            // This stores the current collection again; the rows themselves wait for the next
            // load.
            this.PopulateExtendedProperties(this._currentPropertiesCollection);
            this._endingGridEdit = false;
        }

        private void DbProperties_UserDeletedRow(object sender, DataGridViewRowEventArgs e)
        {
            // The row is already gone from the grid; the property named in its first cell is
            // dropped from the collection last shown.
            string key = e.Row.Cells[0].Value.ToString();
            this.RemoveProperty(this._currentObject, this._currentObjectType, key);
        }

        private void DbProperties_KeyDown(object sender, KeyEventArgs e)
        {
            // Mono's grid removes the selected row on Delete without raising UserDeletedRow, so the
            // property is dropped here. Handled keeps .NET's grid from deleting the row itself.
            if (e.KeyCode == Keys.Delete && this.DbProperties.SelectedRows.Count > 0)
            {
                // The event passes the selected row, which is still present; RemoveProperty then
                // rebuilds the grid from the collection, which removes the row.
                this.DbProperties_UserDeletedRow(sender, new DataGridViewRowEventArgs(this.DbProperties.SelectedRows[0]));
                e.Handled = true;
            }
        }
   
        private void DbProperties_CellContentDoubleClick(object sender, DataGridViewCellEventArgs e)
        {

        }

        private void DbProperties_CellMouseDoubleClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            // Only a cell of the value column, not its header, opens the text dialog. Names are
            // edited in place with F2, which is the grid's edit mode.
            // Under Mono the double-click also begins the cell's own edit; it is ended before the
            // dialog's text is put in the cell, so that it does not write the old text back.
            if (e.ColumnIndex > 0 && e.RowIndex >= 0)
            {
                EditText dlg = new EditText();
                dlg.SetText(this.DbProperties.Rows[e.RowIndex].Cells[e.ColumnIndex].Value.ToString());
                if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    // Ending any open edit first keeps the grid from writing its own text over the
                    // dialog's text.
                    this.DbProperties.EndEdit();
                    this.DbProperties.Rows[e.RowIndex].Cells[e.ColumnIndex].Value = dlg.EditedText;
                    // Saves the dialog's text the same way as an in-place value edit; for a value
                    // column CellEndEdit uses the row's name and never reads _propertyOldName.
                    this.DbProperties_CellEndEdit(sender, new DataGridViewCellEventArgs(e.ColumnIndex, e.RowIndex));
                }
                // The dialog is disposed whether it returned OK or not.
                dlg.Dispose();
            }
        }
        #endregion

    }
}
