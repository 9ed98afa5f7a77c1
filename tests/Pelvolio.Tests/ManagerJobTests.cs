/*
 * Drives the MetadataManager's main window through the Harness. Each test opens it over the shop
 * catalog with chosen settings, usually already connected to the server "Test". It then clicks
 * menu items, context-menu items or grid cells, and answers the dialogs they open through Dialogs.
 * The result is read back from catalog.xml on disk, or from the tree, grid and description box.
 * Every Open first resets all MetadataManager settings to their defaults, so one test's settings
 * can't carry into the next through the shared settings object.
 */
using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.Linq;
using Xunit;

namespace Pelvolio.Tests
{
    /// <summary>
    /// The MetadataManager's property-editing jobs, each through the real Mainform against a
    /// catalog, with its change read back from the catalog file.
    /// </summary>
    public class ManagerJobTests
    {
        /// <summary>
        /// Opens a main window over the shop catalog with every setting at its default but for the
        /// given name, value pairs. It then connects to "Test", so the database list and tree are
        /// loaded before the test body runs.
        /// </summary>
        private static Harness Open(params object[] settings)
        {
            return StartTests.Connected("Manager", settings);
        }

        /// <summary>
        /// Answers the edit dialog. A null name or value leaves its check box cleared and its text
        /// box empty, so EditProperty(null, "x") fills only the value side. The dialog is always
        /// closed with OK.
        /// </summary>
        private static Func<Form, string> EditProperty(string newName, string newValue)
        {
            return f =>
            {
                Dialogs.Fill(f, "fCheckNames", newName != null);
                Dialogs.Fill(f, "fNewName", newName ?? "");
                Dialogs.Fill(f, "fCheckValues", newValue != null);
                Dialogs.Fill(f, "fNewValue", newValue ?? "");
                return "OK";
            };
        }

        /// <summary>
        /// With no server picked, Connect shows a single message box; its caption is empty, so the
        /// entry reads ": " followed by the text.
        /// </summary>
        [Fact]
        public void ConnectWithNoServerPickedSaysSo()
        {
            using (Harness h = StartTests.Open("Manager"))
            {
                Assert.Equal(new[] { ": Server is not selected." }, h.Click("connectToolStripMenuItem"));
            }
        }

        /// <summary>
        /// With both settings on, the system databases master and tempdb join the list in the order
        /// asserted, and the system schema's table shows in the tree.
        /// </summary>
        [Fact]
        public void SystemDatabasesAndTablesAreListedOnlyWithTheirSettings()
        {
            using (Harness h = Open("IncludeSystemDatabases", true, "IncludeSystemTables", true))
            {
                Assert.Equal(new[] { "master", "Archive", "tempdb", "Shop" }, h.Get<ComboBox>("DbList").Items.Cast<string>());
                // The second entry is loaded, whichever it is.
                h.Get<ComboBox>("DbList").SelectedIndex = 3;
                // Index 3 is Shop in the list asserted above. Selecting it reloads the tree, which
                // includes sys.Hidden because IncludeSystemTables is on.
                Assert.Contains("sys.Hidden", h.Tree.Nodes[0].Nodes.Cast<TreeNode>().Select(n => n.Text));
            }
        }

        [Fact]
        public void SelectingTheDatabaseShowsItsProperties()
        {
            using (Harness h = Open())
            {
                // Select with no path clicks the root node, the database itself. Its description
                // fills the box, while the grid lists no rows for it.
                h.Select();

                Assert.Equal("Shop data", h.Description.Text);
                Assert.Empty(h.Rows);

                // A database without a description gets an empty one.
                h.Get<ComboBox>("DbList").SelectedIndex = 0;
                // Index 0 is Archive. The root is clicked again after the reload, so the box
                // reflects that database.
                h.Select();
                Assert.Equal("", h.Description.Text);
            }
        }

        [Fact]
        public void DoubleClickOnAValueEditsItInTheTextDialog()
        {
            using (Harness h = Open())
            {
                // First the header double-click is checked to open nothing. Then cell (0, 1), the
                // first property's value, is put into edit mode before the real double-click.
                h.Select("dbo.Customer");
                // .NET's grid raises a double-click on the column's header with row -1: it opens nothing.
                Assert.Empty(Dialogs.Answer(() => h.Call("DbProperties_CellMouseDoubleClick", h.Grid, new DataGridViewCellMouseEventArgs(1, -1, 0, 0, new MouseEventArgs(MouseButtons.Left, 2, 0, 0, 0)))));
                // Under Mono the double-click also begins the cell's own edit.
                h.BeginEdit(0, 1);

                // A double-click on row 0, column 1 opens the text dialog. The answer writes a
                // two-line value joined by CRLF into its fText box and closes with OK.
                Dialogs.Answer(() => h.Call("DbProperties_CellMouseDoubleClick", h.Grid, new DataGridViewCellMouseEventArgs(1, 0, 0, 0, new MouseEventArgs(MouseButtons.Left, 2, 0, 0, 0))),
                    f => { Dialogs.Fill(f, "fText", "Marketing\r\nand sales"); return "OK"; });

                // The grid shows the new value at once. The catalog file is read back only after
                // Disconnect has run.
                Assert.Contains("Owner=Marketing\r\nand sales", h.Rows);
                h.Click("disconnectToolStripMenuItem");
                Assert.Contains("Owner=Marketing\r\nand sales", Harness.Properties(Harness.Table(h.Catalog, "Customer")));
            }
        }

        [Fact]
        public void AddPropertyAtDatabaseScopeReachesEveryTableAndKeepsExistingValues()
        {
            using (Harness h = Open())
            {
                h.Select("dbo.Order");
                // $TableName$ is resolved per table, so Line gets "Line team" and Hidden gets
                // "Hidden team"; database scope covers the system table too. With
                // OverrideProperties at its default, Customer keeps its existing Owner=Sales.
                h.Click("addGlobalTablePropertyToolStripMenuItem", Dialogs.NameAndValue("Owner", "$TableName$ team"));

                XElement catalog = h.Catalog;
                Assert.Contains("Owner=Sales", Harness.Properties(Harness.Table(catalog, "Customer")));
                Assert.Contains("Owner=Line team", Harness.Properties(Harness.Table(catalog, "Line")));
                Assert.Contains("Owner=Hidden team", Harness.Properties(Harness.Table(catalog, "Hidden")));
            }
        }

        /// <summary>
        /// This is the same job as the test above, but with OverrideProperties on. Customer's
        /// Owner=Sales is replaced by "Customer team".
        /// </summary>
        [Fact]
        public void OverridePropertiesReplacesExistingValues()
        {
            using (Harness h = Open("OverrideProperties", true))
            {
                h.Select("dbo.Order");
                h.Click("addGlobalTablePropertyToolStripMenuItem", Dialogs.NameAndValue("Owner", "$TableName$ team"));

                Assert.Contains("Owner=Customer team", Harness.Properties(Harness.Table(h.Catalog, "Customer")));
            }
        }

        [Fact]
        public void AddPropertyToSelectedTablesReachesTheCheckedOnes()
        {
            using (Harness h = Open())
            {
                // Only the node's check box marks the table for this job; no node is clicked with
                // the mouse first.
                h.Node("dbo.Order").Checked = true;
                h.Click("addPropertyToSelectedTablesToolStripMenuItem", Dialogs.NameAndValue("Audit", "yes"));

                XElement catalog = h.Catalog;
                Assert.Contains("Audit=yes", Harness.Properties(Harness.Table(catalog, "Order")));
                Assert.DoesNotContain("Audit=yes", Harness.Properties(Harness.Table(catalog, "Line")));

                // Checking the database checks every table.
                h.Tree.Nodes[0].Checked = true;
                Assert.All(h.Tree.Nodes[0].Nodes.Cast<TreeNode>(), n => Assert.True(n.Checked));
            }
        }

        [Fact]
        public void AddPropertyWithAnEmptyNameGivesTheAlert()
        {
            using (Harness h = Open())
            {
                // The create dialog gets an empty name. The list shows the dialog's type name
                // first, then the alert as caption: text, in the order they opened.
                Assert.Equal(new[] { "CreatePropertyForm", "Alert: Name or defaultValue fields are empty or are invalid." },
                    h.Click("addGlobalTablePropertyToolStripMenuItem", Dialogs.NameAndValue("", "x")));
            }
        }

        [Fact]
        public void DeleteAtTableScopeDropsFromEveryColumnOfTheTable()
        {
            using (Harness h = Open())
            {
                // Two names make Select expand Customer and click its Name column. SelectRow then
                // picks the Owner row that the context menu acts on.
                h.Select("dbo.Customer", "Name");
                h.SelectRow("Owner");
                h.ContextClick("gwTableScopeDelete");

                // Table scope removes Owner from each column of Customer. Name keeps only its
                // description, and the table's own Owner=Sales stays.
                Assert.Equal(new[] { "MS_Description=Full name" }, Harness.Properties(Harness.Column(h.Catalog, "Customer", "Name")));
                Assert.Contains("Owner=Sales", Harness.Properties(Harness.Table(h.Catalog, "Customer")));
            }
        }

        [Fact]
        public void DeleteAtDatabaseScopeDropsFromEveryTable()
        {
            using (Harness h = Open())
            {
                h.Select("dbo.Customer");
                h.SelectRow("Owner");
                // Database scope removes Owner from the tables Customer and Order. The Name column
                // of Customer keeps its Owner=Sales.
                h.ContextClick("gwDatabaseScopeDelete");

                XElement catalog = h.Catalog;
                Assert.DoesNotContain("Owner=Sales", Harness.Properties(Harness.Table(catalog, "Customer")));
                Assert.DoesNotContain("Owner=Sales", Harness.Properties(Harness.Table(catalog, "Order")));
                Assert.Contains("Owner=Sales", Harness.Properties(Harness.Column(catalog, "Customer", "Name")));
            }
        }

        [Fact]
        public void EditAtDatabaseScopeRenamesAndChangesTheValueInOneConfirmation()
        {
            using (Harness h = Open())
            {
                h.Select("dbo.Customer");
                h.SelectRow("Owner");
                // A single context click both renames Owner to Team and sets the value Support.
                // Afterwards Order has no entry starting with "Owner=".
                h.ContextClick("gwDatabaseScopeModify", EditProperty("Team", "Support"));

                XElement catalog = h.Catalog;
                Assert.Contains("Team=Support", Harness.Properties(Harness.Table(catalog, "Customer")));
                Assert.Contains("Team=Support", Harness.Properties(Harness.Table(catalog, "Order")));
                Assert.DoesNotContain(Harness.Properties(Harness.Table(catalog, "Order")), p => p.StartsWith("Owner="));
            }
        }

        [Fact]
        public void EditAtSelectedTablesScopeChangesOnlyTheCheckedTables()
        {
            using (Harness h = Open())
            {
                h.Select("dbo.Customer");
                // Customer is the clicked node, but only Order is checked. The job reaches Order
                // alone, with $TableName$ resolved to Order, and Customer keeps Owner=Sales.
                h.Node("dbo.Order").Checked = true;
                h.SelectRow("Owner");
                h.ContextClick("gwSelectedScopeModify", EditProperty(null, "$TableName$ support"));

                XElement catalog = h.Catalog;
                Assert.Contains("Owner=Order support", Harness.Properties(Harness.Table(catalog, "Order")));
                Assert.Contains("Owner=Sales", Harness.Properties(Harness.Table(catalog, "Customer")));
            }
        }

        /// <summary>
        /// An empty new name and a name equal to the old one each produce their own alert after the
        /// edit dialog. In both cases Order's Owner=Sales is left unchanged.
        /// </summary>
        [Theory]
        [InlineData("", "Alert: Can't edit because OldName or NewName has invalid values.")]
        [InlineData("Owner", "Alert: Can't edit because OldName or NewName values are identical.")]
        public void EditRenameAlertsOnEmptyOrIdenticalNames(string newName, string alert)
        {
            using (Harness h = Open())
            {
                h.Select("dbo.Customer");
                h.SelectRow("Owner");

                Assert.Equal(new[] { "EditPropertyForm", alert }, h.ContextClick("gwDatabaseScopeModify", EditProperty(newName, "Support")));
                Assert.Contains("Owner=Sales", Harness.Properties(Harness.Table(h.Catalog, "Order")));
            }
        }

        [Fact]
        public void EditAtTableScopeChangesEveryColumnOfTheTable()
        {
            // The self-closing Notes element in the shop catalog text is turned into one holding
            // Owner=Sales. Customer then has Name and Notes with Owner, and Id with no properties.
            string notes = "<Column Name='Notes' DataType='NVarCharMax' MaximumLength='-1'";
            using (Harness h = StartTests.Open("Manager", Catalogs.Shop.Replace(notes + " />", notes + "><ExtendedProperty Name='Owner' Value='Sales' /></Column>")))
            {
                // Open doesn't connect, because the catalog text was changed first; Connect is
                // called here.
                h.Connect();
                h.Select("dbo.Customer", "Name");
                h.SelectRow("Owner");
                // Columns without the property are passed over without an error.
                Assert.Equal(new[] { "EditPropertyForm", "Information message: Edit operation finished sucessfully.", "Information message: Edit operation finished sucessfully." },
                    h.ContextClick("gwTableScopeModify", EditProperty("Team", "$ColumnName$ support")));

                XElement catalog = h.Catalog;
                // $ColumnName$ is resolved per column: Name gets "Name support" and Notes "Notes
                // support". Notes holds only the renamed property afterwards.
                Assert.Contains("Team=Name support", Harness.Properties(Harness.Column(catalog, "Customer", "Name")));
                Assert.Equal(new[] { "Team=Notes support" }, Harness.Properties(Harness.Column(catalog, "Customer", "Notes")));
                Assert.Empty(Harness.Properties(Harness.Column(catalog, "Customer", "Id")));
                Assert.Contains("Owner=Sales", Harness.Properties(Harness.Table(catalog, "Customer")));
            }
        }

        [Fact]
        public void OptionsApplyAtOnceAndCancelDiscards()
        {
            using (Harness h = Open())
            {
                // The finally block puts every setting back to its default and saves. Without it,
                // the settings file would keep this test's choices for later tests and runs.
                try
                {
                    // As at a first start: no file of saved settings (where Mono keeps it), every
                    // setting at its default.
                    File.Delete((string)typeof(SettingsProvider).Assembly.GetType("System.Configuration.CustomizableFileSettingsProvider")
                        .GetProperty("UserLocalFullPath", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null));
                    Settings.Manager.Reload();

                    // A setting changed while the dialog is open is undone when the dialog is
                    // answered with Cancel, so the flag reads false again.
                    h.Click("preferencesToolStripMenuItem", f => { Settings.Manager["IncludeSystemTables"] = true; return "Cancel"; });
                    Assert.False((bool)Settings.Manager["IncludeSystemTables"]);

                    // With OK, both changes stay and are saved. This is checked by the Reload that
                    // follows.
                    h.Click("preferencesToolStripMenuItem", f =>
                    {
                        Settings.Manager["DescriptionPropertyName"] = "Owner";
                        Settings.Manager["IncludeSystemTables"] = true;
                        return "OK";
                    });
                    // Saved: read back, the changed settings hold and the others keep their values.
                    Settings.Manager.Reload();
                    Assert.True((bool)Settings.Manager["IncludeSystemTables"]);
                    // LqGenContextName was not touched, so it still reads DataContext after the
                    // reload.
                    Assert.Equal("DataContext", Settings.Manager["LqGenContextName"]);

                    // Refresh rereads with IncludeSystemTables now on, so sys.Hidden appears
                    // without reconnecting.
                    h.Click("refreshToolStripMenuItem");
                    Assert.Contains("sys.Hidden", h.Tree.Nodes[0].Nodes.Cast<TreeNode>().Select(n => n.Text));

                    // DescriptionPropertyName is now Owner. The box shows Customer's Owner value,
                    // Sales, and the grid lists MS_Description as an ordinary row.
                    h.Select("dbo.Customer");
                    Assert.Equal("Sales", h.Description.Text);
                    Assert.Equal(new[] { "MS_Description=Buyers" }, h.Rows);
                }
                finally
                {
                    Settings.SetManager();
                    Settings.Manager.Save();
                }
            }
        }

        [Fact]
        public void RefreshRereadsTheServer()
        {
            using (Harness h = Open())
            {
                XElement catalog = h.Catalog;
                // A Coupon table is written into the catalog file behind the open connection. Only
                // a reread by Refresh can bring it into the tree.
                Harness.Table(catalog, "Order").AddAfterSelf(new XElement("Table", new XAttribute("Schema", "dbo"), new XAttribute("Name", "Coupon")));
                catalog.Save(System.IO.Path.Combine(h.Folder, "catalog.xml"));

                h.Click("refreshToolStripMenuItem");

                Assert.Contains("dbo.Coupon", h.Tree.Nodes[0].Nodes.Cast<TreeNode>().Select(n => n.Text));
            }
        }

        [Fact]
        public void AboutOpensAndExitCloses()
        {
            using (Harness h = Open())
            {
                h.Click("aboutToolStripMenuItem");
                // The About window is still open when Click returns. It is found by type name
                // among the open forms and closed by hand.
                Form about = Application.OpenForms.Cast<Form>().Single(f => f.GetType().Name == "About");
                Assert.Contains("Pelvolio.SqlServer.MetadataManager", about.Text);
                about.Close();

                // Exit leaves the main window disposed, which the assertion checks before the
                // Harness disposes it again.
                h.Click("exitToolStripMenuItem");
                Assert.True(h.Form.IsDisposed);
            }
        }
    }
}
