/*
 * Tests of the Manager program's ORM functions. Each test builds a catalog with Catalogs.Orm or
 * Catalogs.With, opens and connects a harness, and clicks a Functions item. It then checks the
 * returned dialog strings and either the catalog's extended properties or the C# files written
 * under h.Folder in gen. The theories vary one ORM property or setting at a time.
 */
using System;
using System.CodeDom.Compiler;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Microsoft.CSharp;
using Xunit;

namespace Pelvolio.Tests
{
    /// <summary>
    /// The MetadataManager's Functions menu: ORM extended properties and LinqToSql classes.
    /// </summary>
    public class GenerationTests
    {
        private static Harness Open(string catalog, params object[] settings)
        {
            Harness h = StartTests.Open("Manager", catalog, settings);
            h.Connect();
            return h;
        }

        private static string Read(Harness h, string file)
        {
            // Catalogs.Orm("gen") stores gen as ORM_SavePath, and the tests expect the generated
            // files in gen under h.Folder.
            return File.ReadAllText(Path.Combine(h.Folder, "gen", file));
        }

        /// <summary>
        /// The save folder, holding a file from an earlier generation.
        /// </summary>
        private static string Stale(Harness h)
        {
            // The empty Stale.cs shows whether generation emptied the folder first: gone after a
            // confirmed run, kept after a declined one.
            string folder = Path.Combine(h.Folder, "gen");
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "Stale.cs"), "");
            return folder;
        }

        [Theory]
        [InlineData(false, "Sales.Entities")]
        [InlineData(true, "$DatabaseName$.Entities")]
        public void AddOrmPropertiesFillsTheDatabaseAndEveryTable(bool overrideProperties, string keptNamespace)
        {
            // The database's ORM_EntityNamespace and Line's ORM_EntityName are set beforehand, so
            // the theory shows which existing values the job keeps.
            string catalog = Catalogs.With(Catalogs.With(Catalogs.Shop, null, "ORM_EntityNamespace", "Sales.Entities"), "Line", "ORM_EntityName", "OrderLine");
            using (Harness h = Open(catalog, "OverrideProperties", overrideProperties))
            {
                Assert.Equal("Dialog confirmation: Extended properties added successfully.", h.Click("gwAddORMExtendedProperties").Last());

                XElement shop = h.Catalog.Elements("Database").Single(d => (string)d.Attribute("Name") == "Shop");
                Assert.Contains("ORM_ContextName=ShopDataContext", Harness.Properties(shop));
                Assert.Contains("ORM_ContextNamespace=Shop.Data", Harness.Properties(shop));
                // Kept, the namespace stays Sales.Entities; overridden, it becomes
                // $DatabaseName$.Entities with Shop put in, which gives Shop.Entities.
                Assert.Contains("ORM_EntityNamespace=" + keptNamespace.Replace("$DatabaseName$", "Shop"), Harness.Properties(shop));
                // Tables come in catalog order, Customer, Order, Line, Hidden: Line's entity name
                // falls back to the table name only when overridden, and the system table Hidden
                // gets properties too.
                XElement[] tables = shop.Elements("Table").ToArray();
                Assert.Contains("ORM_EntityPluralName=Customers", Harness.Properties(tables[0]));
                Assert.Contains("ORM_EntityName=" + (overrideProperties ? "Line" : "OrderLine"), Harness.Properties(tables[2]));
                Assert.Contains("ORM_EntityName=Hidden", Harness.Properties(tables[3]));
            }
        }

        [Fact]
        public void GenerateWritesTheContextAndAnEntityPerTableAfterEmptyingTheFolder()
        {
            using (Harness h = Open(Catalogs.Orm("gen")))
            {
                string folder = Stale(h);

                // The first string is the confirmation to delete the folder's files, which the
                // default answer accepts.
                Assert.Equal(new[] { "Dialog confirmation: All files will be deleted. Are you agree?", "Information message: Generation code was successful." },
                    h.Click("generateLinqToSqlClassesToolStripMenuItem"));

                // Stale.cs is gone; each entity file takes its ORM_EntityName, so Line's is
                // OrderLine.cs, and the context file takes ORM_ContextName.
                Assert.Equal(new[] { "Customer.cs", "Order.cs", "OrderLine.cs", "ShopDataContext.cs" }, Directory.GetFiles(folder).Select(Path.GetFileName).OrderBy(f => f));
                string context = Read(h, "ShopDataContext.cs");
                Assert.StartsWith("using System;", context);
                Assert.Contains("public  partial class  ShopDataContext : DataContext", context);
                Assert.Contains("public ShopDataContext() : base( \"Data Source=shop\", mappingSource)", context);
                // The table property is named by ORM_EntityPluralName and typed by ORM_EntityName:
                // Lines of OrderLine.
                Assert.Contains("public Table<OrderLine> Lines", context);
            }
        }

        [Fact]
        public void OnlySelectedTablesGeneratesTheCheckedOnesAndADeclinedConfirmationKeepsFiles()
        {
            using (Harness h = Open(Catalogs.Orm("gen", onlySelected: true)))
            {
                string folder = Stale(h);
                h.Node("dbo.Order").Checked = true;

                // Declining the deletion still generates: Stale.cs stays beside Order.cs and the
                // context, and the context has no Customer table.
                h.Click("generateLinqToSqlClassesToolStripMenuItem", f => "Cancel");

                Assert.Equal(new[] { "Order.cs", "ShopDataContext.cs", "Stale.cs" }, Directory.GetFiles(folder).Select(Path.GetFileName).OrderBy(f => f));
                Assert.DoesNotContain("Table<Customer>", Read(h, "ShopDataContext.cs"));
            }
        }

        [Theory]
        [InlineData(false, "partial void InsertOrder(Order instance);")]
        [InlineData(true, "private void InsertOrder(Order obj)")]
        public void CrudFunctionsFollowTheStoredProcedureAndTheOverrideOption(bool overrideCrud, string insert)
        {
            using (Harness h = Open(Catalogs.Orm("gen", overrideCrud: overrideCrud)))
            {
                h.Click("generateLinqToSqlClassesToolStripMenuItem");

                string context = Read(h, "ShopDataContext.cs");
                Assert.Contains(insert, context);
                // Order's ORM_Crud_InsertFunction names AddOrder, so a function is written for it,
                // while the form of InsertOrder follows overrideCrud.
                Assert.Contains("[Function(Name=\"dbo.AddOrder\")]", context);
                Assert.Contains("public ISingleResult<Order> CrearOrder(", context);
                // Each parameter, @ dropped, is typed from Order's column of that name: PayerId
                // has no Nullable attribute, so it reads as nullable and becomes
                // System.Nullable<int> with DbType int.
                Assert.Contains("[Parameter(Name=\"PayerId\", DbType=\"int\")] System.Nullable<int> PayerId,", context);
                // Update has no procedure, and Customer no CRUD property.
                Assert.Contains("partial void UpdateOrder(Order instance);", context);
                Assert.Contains("partial void InsertCustomer(Customer instance);", context);
            }
        }

        [Fact]
        public void WithoutCrudFunctionsOnlyPartialDeclarationsAreWritten()
        {
            using (Harness h = Open(Catalogs.Orm("gen", includeCrud: false)))
            {
                h.Click("generateLinqToSqlClassesToolStripMenuItem");

                string context = Read(h, "ShopDataContext.cs");
                // These declarations are spaced differently from those written with CRUD functions
                // on, so the exact text is checked.
                Assert.Contains("partial void InsertOrder( Order instance );", context);
                Assert.DoesNotContain("CrearOrder", context);
            }
        }

        [Fact]
        public void EntitiesCarryColumnsAndAssociationsNamedAlikeOnBothSides()
        {
            using (Harness h = Open(Catalogs.Orm("gen")))
            {
                h.Click("generateLinqToSqlClassesToolStripMenuItem");

                string line = Read(h, "OrderLine.cs");
                Assert.Contains("[Table(Name=\"sales.Line\")]", line);
                // Line's Id, a RowGuidCol key, is marked database-generated and synced on insert,
                // and its DbType adds not null because the column is not nullable.
                Assert.Contains("[Column(Storage=\"_Id\", Name=\"Id\" , AutoSync=AutoSync.OnInsert, IsDbGenerated=true, DbType=\"uniqueidentifier not null\", IsPrimaryKey=true, CanBeNull=false)]", line);
                // The association is named by the two table names and joins OrderId on this side
                // to Order's Id.
                Assert.Contains("[Association(Name=\"Line_Order\", Storage=\"_Order\", ThisKey=\"OrderId\", OtherKey=\"Id\", IsForeignKey=true)]", line);
                Assert.Contains("public Order Order", line);
                // Each side's setter updates the other: the line adds itself to value.Lines, and
                // the order sets entity.Order.
                Assert.Contains("value.Lines.Add(this);", line);

                string order = Read(h, "Order.cs");
                Assert.Contains("public EntitySet<OrderLine> Lines", order);
                Assert.Contains("entity.Order = this;", order);
                Assert.Contains("private System.Nullable<int> _PayerId;", order);
                // Two keys to one table: the second name gets a counter on both sides.
                Assert.Contains("public Customer Customer1", order);
                Assert.Contains("public EntitySet<Order> Orders1", Read(h, "Customer.cs"));
            }
        }

        [Theory]
        [InlineData("false", false, "public partial class Order")]
        [InlineData("true", false, "public sealed partial class Order")]
        [InlineData(null, true, "public sealed partial class Order")]
        [InlineData(null, false, "public partial class Order")]
        public void SealedFollowsTheTableThenTheDatabaseThenTheSettings(string databaseSealed, bool setting, string orderClass)
        {
            // Customer's own ORM_IsSealed=true seals it in every case. Order has none, so a
            // database value, false or true, decides; only databaseSealed null leaves the database
            // without ORM_IsSealed, and then LqGenIsSealed decides.
            using (Harness h = Open(Catalogs.Orm("gen", databaseSealed: databaseSealed), "LqGenIsSealed", setting))
            {
                h.Click("generateLinqToSqlClassesToolStripMenuItem");

                Assert.Contains(orderClass, Read(h, "Order.cs"));
                Assert.Contains("public sealed partial class Customer", Read(h, "Customer.cs"));
            }
        }

        [Fact]
        public void SerializableFollowsTheTableThenTheDatabase()
        {
            using (Harness h = Open(Catalogs.Orm("gen")))
            {
                h.Click("generateLinqToSqlClassesToolStripMenuItem");

                // Customer has no table setting, so the database's ORM_IsSerializable=true adds
                // DataContract and DataMember attributes; Order's ORM_IsSerialized=false leaves
                // them out.
                Assert.Contains("[DataContract()][KnownType(typeof(Customer))]", Read(h, "Customer.cs"));
                Assert.Contains("[DataMember(Order=2)]", Read(h, "Customer.cs"));
                Assert.DoesNotContain("[DataContract()]", Read(h, "Order.cs"));
            }
        }

        [Fact]
        public void OneFileHoldsEveryClassWithTheUsingLinesOnceAndCompiles()
        {
            using (Harness h = Open(Catalogs.Orm("gen", multiple: false, overrideCrud: true)))
            {
                Assert.Equal(new[] { "Information message: Generation code was successful." }, h.Click("generateLinqToSqlClassesToolStripMenuItem"));

                Assert.Equal(new[] { "ShopDataContext.cs" }, Directory.GetFiles(Path.Combine(h.Folder, "gen")).Select(Path.GetFileName));
                string code = Read(h, "ShopDataContext.cs");
                // One using System; at a line start, and no using line after any namespace: the
                // using lines appear once, at the top.
                Assert.Single(Regex.Matches(code, "^using System;", RegexOptions.Multiline).Cast<Match>());
                Assert.DoesNotMatch(new Regex(@"namespace[\s\S]*^using ", RegexOptions.Multiline), code);
                Assert.Equal(4, Regex.Matches(code, "^namespace ", RegexOptions.Multiline).Count);

                // The code is compiled in memory against the framework assemblies its using lines
                // need; overrideCrud is on, so the CRUD method bodies are compiled too.
                CompilerParameters parameters = new CompilerParameters(new[] { "System.dll", "System.Core.dll", "System.Data.dll", "System.Data.Linq.dll", "System.Runtime.Serialization.dll", "System.Xml.dll" });
                parameters.GenerateInMemory = true;
                CompilerResults results = new CSharpCodeProvider().CompileAssemblyFromSource(parameters, code);
                // Warnings are allowed; each error is listed with its line so a failure shows
                // where it lies.
                Assert.Empty(results.Errors.Cast<CompilerError>().Where(e => !e.IsWarning).Select(e => e.Line + ": " + e.ErrorText));
            }
        }
    }
}
