using System;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using Manager = Pelvolio.SqlServer.MetadataManager.Mainform;
using Extended = Pelvolio.SqlServerManagementExtended.Mainform;

namespace Pelvolio.Tests
{
    /// <summary>
    /// Both programs: servers listed from Servers.xml, Server &gt; Connect, and a missing catalog.
    /// </summary>
    public class StartTests
    {
        public static readonly TheoryData<string> Programs = new TheoryData<string> { "Manager", "Extended" };

        /// <summary>
        /// Opens a main window over the catalog, with the program's settings at their defaults but
        /// for the given name, value pairs.
        /// </summary>
        internal static Harness Open(string program, string catalog = Catalogs.Shop, params object[] settings)
        {
            if (program == "Manager")
            {
                Settings.SetManager(settings);
            }
            else
            {
                Settings.SetExtended(settings);
            }

            return new Harness(() => program == "Manager" ? (Form)new Manager() : new Extended(), catalog);
        }

        [Theory]
        [MemberData(nameof(Programs))]
        public void ConnectListsUserDatabasesAndLoadsTheSecond(string program)
        {
            using (Harness h = Open(program))
            {
                ToolStripComboBox servers = h.Get<ToolStripComboBox>("ServersList");
                Assert.Equal(new[] { "Test", "Missing" }, servers.Items.Cast<string>());
                Assert.False(h.Tree.Enabled);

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
                string message = h.Connect("Missing").Single();

                Assert.Contains("missing.xml", message);
                Assert.False(h.Tree.Enabled);
            }
        }
    }
}
