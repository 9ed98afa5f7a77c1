/*
 * Tests the behavior both programs share, each test a theory run once for "Manager" and once for
 * "Extended". Each run goes through a Harness that puts Servers.xml and the catalog in a fresh
 * working folder. Open resets the chosen program's settings store to defaults with the given
 * overrides before the main window is built, and Connected adds the Server > Connect step;
 * ManagerJobTests reuses both. Results are checked on the server and database lists, the tree, the
 * grid and the catalog file as written.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using Manager = Pelvolio.SqlServer.MetadataManager.Mainform;
using Extended = Pelvolio.SqlServerManagementExtended.Mainform;

namespace Pelvolio.Tests
{
    /// <summary>
    /// Both programs: servers listed from Servers.xml, Server &gt; Connect, a missing catalog, and
    /// the jobs they share, each through the real Mainform with its change read from the catalog.
    /// </summary>
    public class StartTests
    {
        /// <summary>
        /// Feeds each theory through MemberData. Open compares against the exact text "Manager", so
        /// any other name opens the older program.
        /// </summary>
        public static readonly TheoryData<string> Programs = new TheoryData<string> { "Manager", "Extended" };

        /// <summary>
        /// Opens a main window over the catalog, with the program's settings at their defaults but
        /// for the given name, value pairs.
        /// </summary>
        internal static Harness Open(string program, string catalog = Catalogs.Shop, params object[] settings)
        {
            // Settings are reset before the Harness is created, since its constructor builds and
            // shows the form.
            if (program == "Manager")
            {
                Settings.SetManager(settings);
            }
            else
            {
                Settings.SetExtended(settings);
            }

            // The factory runs inside the Harness constructor after the working directory has
            // moved to the new folder. The window therefore finds Servers.xml and catalog.xml
            // there.
            return new Harness(() => program == "Manager" ? (Form)new Manager() : new Extended(), catalog);
        }

        [Theory]
        [MemberData(nameof(Programs))]
        public void ConnectListsUserDatabasesAndLoadsTheSecond(string program)
        {
            using (Harness h = Open(program))
            {
                ToolStripComboBox servers = h.Get<ToolStripComboBox>("ServersList");
                // Before Connect, ServersList holds both servers from Servers.xml in file order,
                // and the tree is still disabled.
                Assert.Equal(new[] { "Test", "Missing" }, servers.Items.Cast<string>());
                Assert.False(h.Tree.Enabled);

                // A successful Connect opens no dialog, so the list of seen dialogs is empty.
                Assert.Empty(h.Connect());

                ComboBox databases = h.Get<ComboBox>("DbList");
                Assert.Equal(new[] { "Archive", "Shop" }, databases.Items.Cast<string>());
                Assert.Equal("Shop", databases.Text);
                Assert.Equal("Shop", h.Tree.Nodes[0].Text);
                // Only the MetadataManager hides system tables.
                Assert.Equal(new[] { "dbo.Customer", "dbo.Order", "sales.Line", "sys.Hidden" }.Take(program == "Manager" ? 3 : 4),
                    h.Tree.Nodes[0].Nodes.Cast<TreeNode>().Select(n => n.Text));
                Assert.True(h.Tree.Enabled);
            }
        }

        [Theory]
        [MemberData(nameof(Programs))]
        public void MissingCatalogShowsAnErrorNamingIt(string program)
        {
            using (Harness h = Open(program))
            {
                // Missing points at missing.xml, which the Harness never writes. Connect must show
                // exactly one message box naming that file and leave the tree disabled.
                string message = h.Connect("Missing").Single();

                Assert.Contains("missing.xml", message);
                Assert.False(h.Tree.Enabled);
            }
        }
    
        /// <summary>
        /// Opens over the shop catalog, then runs Server &gt; Connect to "Test". The dialogs seen
        /// by that Connect are dropped, so a test that expects an error calls Open and Connect
        /// itself.
        /// </summary>
        internal static Harness Connected(string program, params object[] settings)
        {
            Harness h = Open(program, Catalogs.Shop, settings);
            h.Connect();
            return h;
        }

        [Theory]
        [MemberData(nameof(Programs))]
        public void DisconnectClearsAndDisablesTheControlsAndConnectAgainLoadsTheTree(string program)
        {
            using (Harness h = Connected(program))
            {
                // Disconnect opens no dialog and empties the tree and the database list. It also
                // disables the tree and bAddProperty.
                Assert.Empty(h.Click("disconnectToolStripMenuItem"));

                Assert.Empty(h.Tree.Nodes);
                Assert.Empty(h.Get<ComboBox>("DbList").Items);
                Assert.False(h.Tree.Enabled);
                Assert.False(h.Get<Button>("bAddProperty").Enabled);

                Assert.Empty(h.Connect());
                Assert.Equal("Shop", h.Get<ComboBox>("DbList").Text);
                // Only the first three table names are compared, because the older program also
                // lists sys.Hidden.
                Assert.Equal(new[] { "dbo.Customer", "dbo.Order", "sales.Line" }, h.Tree.Nodes[0].Nodes.Cast<TreeNode>().Select(n => n.Text).Take(3));
            }
        }

        [Theory]
        [MemberData(nameof(Programs))]
        public void AnotherDatabaseReloadsTheTreeAndExpandingListsColumns(string program)
        {
            using (Harness h = Connected(program))
            {
                // Index 0 is Archive, whose tree holds the single table dbo.Old. Index 1 switches
                // back to Shop.
                h.Get<ComboBox>("DbList").SelectedIndex = 0;
                Assert.Equal(new[] { "dbo.Old" }, h.Tree.Nodes[0].Nodes.Cast<TreeNode>().Select(n => n.Text));
                h.Get<ComboBox>("DbList").SelectedIndex = 1;

                // The columns are listed under a table node once it is expanded.
                h.Node("dbo.Customer").Expand();

                TreeNode[] columns = h.Node("dbo.Customer").Nodes.Cast<TreeNode>().ToArray();
                Assert.Equal(new[] { "Id", "Name", "Notes" }, columns.Select(c => c.Text));
                // Id gets image index 3 and both nvarchar columns get 0. Each column's SQL type
                // name is its tooltip.
                Assert.Equal(new[] { 3, 0, 0 }, columns.Select(c => c.ImageIndex));
                Assert.Equal(new[] { "int", "nvarchar", "nvarchar" }, columns.Select(c => c.ToolTipText));
            }
        }

        [Theory]
        [MemberData(nameof(Programs))]
        public void SelectingShowsPropertiesAndCreatesAMissingDescription(string program)
        {
            using (Harness h = Connected(program))
            {
                // Name's description, Full name, goes to the box rather than the grid, which lists
                // only Owner.
                h.Select("dbo.Customer", "Name");
                Assert.Equal("Full name", h.Description.Text);
                Assert.Equal(new[] { "Owner=Sales" }, h.Rows);
                h.Select("dbo.Customer", "Id");
                Assert.Equal("", h.Description.Text);

                // Keys: the selection moves, and the node it stops on is shown.
                h.Tree.SelectedNode = h.Node("dbo.Order");
                // The test sets SelectedNode to Order itself and sends KeyUp with Down to the
                // tree's handler. The handler then shows Order, which has no description.
                h.Call("DbView_KeyUp", h.Tree, new KeyEventArgs(Keys.Down));
                Assert.Equal("", h.Description.Text);
                Assert.Equal(new[] { "Owner=Sales" }, h.Rows);
                // MS_Description= is appended after Owner=Sales in the file; this is the missing
                // description being created.
                Assert.Equal(new[] { "Owner=Sales", "MS_Description=" }, Harness.Properties(Harness.Table(h.Catalog, "Order")));
            }
        }

        [Theory]
        [MemberData(nameof(Programs))]
        public void SaveChangesAndLeavingTheBoxWriteTheDescription(string program)
        {
            using (Harness h = Connected(program, "SaveOnLostFocus", true))
            {
                // With the database node selected, no table or column is saved.
                h.Select();
                // Save with the database node selected writes the database's description to the
                // Database element last in the file.
                h.Get<Button>("bSaveDescription").PerformClick();
                Assert.Contains("MS_Description=Shop data", Harness.Properties(h.Catalog.Elements("Database").Last()));

                h.Select("dbo.Customer");
                h.Description.Text = "Clients";
                h.Get<Button>("bSaveDescription").PerformClick();
                Assert.Contains("MS_Description=Clients", Harness.Properties(Harness.Table(h.Catalog, "Customer")));

                h.Select("dbo.Customer", "Notes");
                h.Description.Text = "Remarks";
                // The Leave handler is called directly. With SaveOnLostFocus on, it writes the
                // column's description to the file.
                h.Call("fTableDesc_Leave", h.Description, EventArgs.Empty);
                Assert.Contains("MS_Description=Remarks", Harness.Properties(Harness.Column(h.Catalog, "Customer", "Notes")));
            }
        }

        [Theory]
        [MemberData(nameof(Programs))]
        public void LeavingTheBoxSavesNothingWithoutSaveOnLostFocus(string program)
        {
            using (Harness h = Connected(program))
            {
                h.Select("dbo.Customer");
                h.Description.Text = "Clients";
                // This is the same Leave with the flag at its default, false. The file keeps
                // Customer's Buyers.
                h.Call("fTableDesc_Leave", h.Description, EventArgs.Empty);

                Assert.Contains("MS_Description=Buyers", Harness.Properties(Harness.Table(h.Catalog, "Customer")));
            }
        }

        [Theory]
        [MemberData(nameof(Programs))]
        public void AddPropertyAddsANumberedDefault(string program)
        {
            using (Harness h = Connected(program))
            {
                h.Select("dbo.Customer");
                // The numbers asserted here and below match the count of properties already on the
                // element plus one. Customer has Owner and MS_Description, so the new property is
                // NewProperty3.
                h.Get<Button>("bAddProperty").PerformClick();

                Assert.Equal(new[] { "Owner=Sales", "NewProperty3=DefaultValue" }, h.Rows);
                Assert.Contains("NewProperty3=DefaultValue", Harness.Properties(Harness.Table(h.Catalog, "Customer")));
            }
        }

        [Theory]
        [MemberData(nameof(Programs))]
        public void AddPropertyGoesToTheColumnOfTheClickedNodesOwnTable(string program)
        {
            using (Harness h = Connected(program))
            {
                h.Node("dbo.Customer").Expand();
                // Order is clicked between expanding Customer and clicking Customer's Id. The
                // property must land on Customer.Id, not on Order's Id.
                h.Select("dbo.Order");
                h.Select("dbo.Customer", "Id");
                Assert.Empty(Dialogs.Answer(() => h.Get<Button>("bAddProperty").PerformClick()));

                // Clicking Id created its empty MS_Description, so the new property is
                // NewProperty2.
                Assert.Equal(new[] { "MS_Description=", "NewProperty2=DefaultValue" }, Harness.Properties(Harness.Column(h.Catalog, "Customer", "Id")));
                Assert.Empty(Harness.Properties(Harness.Column(h.Catalog, "Order", "Id")));
            }
        }

        [Theory]
        [MemberData(nameof(Programs))]
        public void GridRenamesChangesAndDropsProperties(string program)
        {
            using (Harness h = Connected(program))
            {
                h.Select("dbo.Customer", "Name");
                // Name already has MS_Description and Owner, so the added property is
                // NewProperty3.
                Assert.Empty(Dialogs.Answer(() => h.Get<Button>("bAddProperty").PerformClick()));

                // Enter ends the edit of a row that is not the last, and the grid moves down; the
                // grid keeps its rows as edited.
                Assert.Empty(h.EditCell("Owner", 0, "Team", Keys.Enter));
                Assert.Equal(new[] { "Team=Sales", "NewProperty3=DefaultValue" }, h.Rows);

                // A value edit replaces the placeholders of the current table and column.
                Assert.Empty(h.EditCell("NewProperty3", 1, "$TableName$.$ColumnName$", Keys.Tab));
                // In the file, Team follows NewProperty3: the rename removed Owner and added Team
                // at the end.
                Assert.Equal(new[] { "MS_Description=Full name", "NewProperty3=Customer.Name", "Team=Sales" }, Harness.Properties(Harness.Column(h.Catalog, "Customer", "Name")));

                h.SelectRow("Team");
                // Delete goes through the grid's OnKeyDown, so the form's KeyDown handler drops
                // Team from both the grid and the file without any dialog.
                Assert.Empty(h.Press(Keys.Delete));
                Assert.Equal(new[] { "NewProperty3=Customer.Name" }, h.Rows);
                Assert.Equal(new[] { "MS_Description=Full name", "NewProperty3=Customer.Name" }, Harness.Properties(Harness.Column(h.Catalog, "Customer", "Name")));
            }
        }
    }
}
