/*
 * Tests of the Extended program's main form, with expectations that follow Catalogs.Shop. Each
 * test opens a harness, optionally with settings given as name, value pairs. It selects tree nodes
 * and grid rows and clicks menu items. It then checks the strings that Click or ContextClick
 * returns and the extended properties read back from the catalog file through h.Catalog.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using Xunit;

namespace Pelvolio.Tests
{
    /// <summary>
    /// The older program's jobs, each through its real Mainform against a catalog, with its change
    /// read back from the catalog file.
    /// </summary>
    public class ExtendedJobTests
    {
        /// <summary>
        /// Every test but the one-database one opens through here; that test passes its own catalog
        /// to StartTests.Open and calls Connect itself.
        /// </summary>
        private static Harness Open(params object[] settings)
        {
            return StartTests.Connected("Extended", settings);
        }

        [Fact]
        public void SystemDatabasesAreListedOnlyWithTheirSetting()
        {
            using (Harness h = Open("IncludeSystemDatabases", true))
            {
                // The expected order is the catalog's own, master, Archive, tempdb, Shop, so the
                // system databases appear in place among the user ones rather than apart.
                Assert.Equal(new[] { "master", "Archive", "tempdb", "Shop" }, h.Get<ComboBox>("DbList").Items.Cast<string>());
            }
        }

        [Fact]
        public void AServerWithOneDatabaseListsAndLoadsItWithoutAnError()
        {
            // With master a system database and no settings given, Solo is the one database to
            // pick; its table has no Schema attribute, so the stub names it dbo.One.
            string catalog = "<Server><Database Name='master' IsSystemObject='true' /><Database Name='Solo'><Table Name='One' /></Database></Server>";
            using (Harness h = StartTests.Open("Extended", catalog))
            {
                Assert.Empty(h.Connect());

                Assert.Equal("Solo", h.Get<ComboBox>("DbList").Text);
                Assert.Equal("dbo.One", h.Node("dbo.One").Text);
            }
        }

        /// <summary>
        /// Customer already has Owner=Sales: without the override it is kept, with it $TableName$
        /// team becomes Owner=Customer team. Line had no Owner, so it gets Owner=Line team in both
        /// cases.
        /// </summary>
        [Theory]
        [InlineData(false, "Owner=Sales")]
        [InlineData(true, "Owner=Customer team")]
        public void AddPropertyToAllTablesReplacesTheTableNameAndKeepsExistingUnlessOverridden(bool globalOverride, string customer)
        {
            using (Harness h = Open("GlobalPropertiesOverride", globalOverride))
            {
                // No table is selected yet.
                Assert.Equal(new[] { "GlobalProperty" }, h.Click("addGlobalTablePropertyToolStripMenuItem", Dialogs.NameAndValue("Owner", "$TableName$ team")));

                XElement catalog = h.Catalog;
                Assert.Contains(customer, Harness.Properties(Harness.Table(catalog, "Customer")));
                Assert.Contains("Owner=Line team", Harness.Properties(Harness.Table(catalog, "Line")));
            }
        }

        [Fact]
        public void AddPropertyToAllColumnsReplacesTheColumnName()
        {
            using (Harness h = Open())
            {
                // The table is selected, none of its columns.
                h.Select("dbo.Customer");
                // Every column of Customer gets Caption with its own name put in place of
                // $ColumnName$, such as Notes caption and Id caption.
                Assert.Equal(new[] { "GlobalProperty" }, h.Click("addGlobalColumnPropertyToolStripMenuItem", Dialogs.NameAndValue("Caption", "$ColumnName$ caption")));

                Assert.Contains("Caption=Notes caption", Harness.Properties(Harness.Column(h.Catalog, "Customer", "Notes")));
                Assert.Contains("Caption=Id caption", Harness.Properties(Harness.Column(h.Catalog, "Customer", "Id")));
                // The grid still shows just Owner=Sales, so the column-wide job added no row at
                // table level.
                Assert.Equal(new[] { "Owner=Sales" }, h.Rows);
            }
        }

        [Fact]
        public void AddPropertyToAllWithAnEmptyValueSaysSoAndCancelDoesNothing()
        {
            using (Harness h = Open())
            {
                h.Select("dbo.Order");
                // An empty value raises a second dialog whose caption part is empty; with Cancel
                // as the dialog's answer, the job ends with no such message.
                Assert.Equal(new[] { "GlobalProperty", ": Name or defaultValue fields are empty." },
                    h.Click("addGlobalTablePropertyToolStripMenuItem", Dialogs.NameAndValue("Audit", "")));
                Assert.Equal(new[] { "GlobalProperty" }, h.Click("addGlobalTablePropertyToolStripMenuItem", Dialogs.NameAndValue("Audit", "yes", "Cancel")));

                Assert.DoesNotContain(h.Catalog.Descendants("ExtendedProperty"), p => (string)p.Attribute("Name") == "Audit");
            }
        }

        [Fact]
        public void DeletePropertyOnAllTablesAndAllColumnsFromTheEditMenu()
        {
            using (Harness h = Open())
            {
                h.Select("dbo.Customer", "Name");
                h.SelectRow("Owner");
                // With Owner selected on the Name column, confirming deletes Owner from each
                // column of Customer, leaving Name only its description.
                Assert.Equal(new[] { ": Are you sure to delete this property in all colums of the selected table?" }, h.Click("deletePropertyOnALLTableColumnsToolStripMenuItem"));
                Assert.Equal(new[] { "MS_Description=Full name" }, Harness.Properties(Harness.Column(h.Catalog, "Customer", "Name")));

                h.Select("dbo.Customer");
                h.SelectRow("Owner");
                // The handler answers Cancel to the confirmation, so Order keeps Owner=Sales; the
                // next Click, with the default answer, removes it from every table.
                h.Click("deletePropertyOnALLTablesToolStripMenuItem", f => "Cancel");
                Assert.Contains("Owner=Sales", Harness.Properties(Harness.Table(h.Catalog, "Order")));
                h.Click("deletePropertyOnALLTablesToolStripMenuItem");
                Assert.DoesNotContain("Owner=Sales", Harness.Properties(Harness.Table(h.Catalog, "Order")));
            }
        }

        [Fact]
        public void DeleteAtTableAndDatabaseScopeFromTheGridMenu()
        {
            using (Harness h = Open())
            {
                h.Select("dbo.Customer", "Name");
                h.SelectRow("Owner");
                Assert.Equal(new[] { ": Are you sure to delete this property in all columns of the current table?" }, h.ContextClick("gwTableScopeDelete"));
                Assert.Equal(new[] { "MS_Description=Full name" }, Harness.Properties(Harness.Column(h.Catalog, "Customer", "Name")));

                h.Select("dbo.Customer");
                h.SelectRow("Owner");
                h.ContextClick("gwDatabaseScopeDelete");
                Assert.DoesNotContain("Owner=Sales", Harness.Properties(Harness.Table(h.Catalog, "Order")));
            }
        }

        [Fact]
        public void RefreshAboutAndExit()
        {
            using (Harness h = Open())
            {
                XElement catalog = h.Catalog;
                // The table is written straight into the catalog file without a Schema, so after
                // Refresh the first tree node must list it as dbo.Coupon, read from the file anew.
                Harness.Table(catalog, "Order").AddAfterSelf(new XElement("Table", new XAttribute("Name", "Coupon")));
                catalog.Save(System.IO.Path.Combine(h.Folder, "catalog.xml"));
                h.Click("refreshToolStripMenuItem");
                Assert.Contains("dbo.Coupon", h.Tree.Nodes[0].Nodes.Cast<TreeNode>().Select(n => n.Text));

                h.Click("aboutToolStripMenuItem");
                // About is found among the open forms by type name and closed so it does not stay
                // open after the test.
                Form about = Application.OpenForms.Cast<Form>().Single(f => f.GetType().Name == "About");
                Assert.Contains("Pelvolio.SqlServerManagementExtended", about.Text);
                about.Close();

                h.Click("exitToolStripMenuItem");
                Assert.True(h.Form.IsDisposed);
            }
        }
    }
}
