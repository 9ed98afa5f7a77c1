using System.Linq;
using System.Xml.Linq;

namespace Pelvolio.Tests
{
    /// <summary>
    /// Catalog files of the SQL Server stand-in for the tests.
    /// </summary>
    internal static class Catalogs
    {
        /// <summary>
        /// Two system and two user databases. Shop, the second user database, has Customer, Order
        /// (pointing at Customer twice) and Line (pointing at Order), a system table and a stored
        /// procedure whose parameters carry Order's column names.
        /// </summary>
        public const string Shop = @"<Server>
  <Database Name='master' IsSystemObject='true' />
  <Database Name='Archive'>
    <Table Schema='dbo' Name='Old'><Column Name='Id' DataType='Int' Nullable='false' InPrimaryKey='true' /></Table>
  </Database>
  <Database Name='tempdb' IsSystemObject='true' />
  <Database Name='Shop'>
    <ExtendedProperty Name='MS_Description' Value='Shop data' />
    <Table Schema='dbo' Name='Customer'>
      <ExtendedProperty Name='MS_Description' Value='Buyers' />
      <ExtendedProperty Name='Owner' Value='Sales' />
      <Column Name='Id' DataType='Int' Nullable='false' Identity='true' InPrimaryKey='true' />
      <Column Name='Name' DataType='NVarChar' MaximumLength='50' Nullable='false'>
        <ExtendedProperty Name='MS_Description' Value='Full name' />
        <ExtendedProperty Name='Owner' Value='Sales' />
      </Column>
      <Column Name='Notes' DataType='NVarCharMax' MaximumLength='-1' />
    </Table>
    <Table Schema='dbo' Name='Order'>
      <ExtendedProperty Name='Owner' Value='Sales' />
      <Column Name='Id' DataType='Int' Nullable='false' Identity='true' InPrimaryKey='true' />
      <Column Name='BuyerId' DataType='Int' Nullable='false' />
      <Column Name='PayerId' DataType='Int' />
      <Column Name='Placed' DataType='DateTime' Nullable='false' />
      <ForeignKey Name='FK_Order_Buyer' ReferencedTableSchema='dbo' ReferencedTable='Customer'><Column Name='BuyerId' /></ForeignKey>
      <ForeignKey Name='FK_Order_Payer' ReferencedTableSchema='dbo' ReferencedTable='Customer'><Column Name='PayerId' /></ForeignKey>
    </Table>
    <Table Schema='sales' Name='Line'>
      <Column Name='Id' DataType='UniqueIdentifier' Nullable='false' RowGuidCol='true' InPrimaryKey='true' />
      <Column Name='OrderId' DataType='Int' Nullable='false' />
      <Column Name='Quantity' DataType='SmallInt' Nullable='false' />
      <ForeignKey Name='FK_Line_Order' ReferencedTableSchema='dbo' ReferencedTable='Order'><Column Name='OrderId' /></ForeignKey>
    </Table>
    <Table Schema='sys' Name='Hidden' IsSystemObject='true'>
      <Column Name='Id' DataType='Int' Nullable='false' InPrimaryKey='true' />
    </Table>
    <StoredProcedure Schema='dbo' Name='AddOrder'>
      <Parameter Name='@BuyerId' />
      <Parameter Name='@PayerId' />
      <Parameter Name='@Placed' />
    </StoredProcedure>
  </Database>
</Server>";
    

        /// <summary>
        /// The catalog with extended properties added to the Shop database (table null) or to one
        /// of its tables, as name, value pairs.
        /// </summary>
        public static string With(string catalog, string table, params string[] pairs)
        {
            XElement server = XElement.Parse(catalog);
            XElement shop = server.Elements("Database").Single(d => (string)d.Attribute("Name") == "Shop");
            XElement owner = table == null ? shop : shop.Elements("Table").Single(t => (string)t.Attribute("Name") == table);
            for (int i = 0; i < pairs.Length; i += 2)
            {
                owner.AddFirst(new XElement("ExtendedProperty", new XAttribute("Name", pairs[i]), new XAttribute("Value", pairs[i + 1])));
            }

            return server.ToString();
        }

        /// <summary>
        /// Shop with the ORM properties that LinqToSql generation reads. Customer is sealed by its
        /// table, Order is not serializable by its table and inserts through AddOrder, and Line's
        /// entity is OrderLine.
        /// </summary>
        public static string Orm(string savePath, bool multiple = true, bool includeCrud = true, bool overrideCrud = false, bool onlySelected = false, string databaseSealed = "false")
        {
            string catalog = With(Shop, null,
                "ORM_ConnectionStringName", "\"Data Source=shop\"",
                "ORM_ContextImports", "using System;\nusing System.Data;\nusing System.Data.Linq;\nusing System.Data.Linq.Mapping;\nusing System.Reflection;\nusing Shop.Entities;",
                "ORM_ContextName", "ShopDataContext",
                "ORM_ContextNamespace", "Shop.Data",
                "ORM_EntityImports", "using System;\nusing System.ComponentModel;\nusing System.Data.Linq;\nusing System.Data.Linq.Mapping;\nusing System.Runtime.Serialization;",
                "ORM_EntityNamespace", "Shop.Entities",
                "ORM_SavePath", savePath,
                "ORM_GenerateMultipleClasses", multiple.ToString(),
                "ORM_IncludeCRUDFunctions", includeCrud.ToString(),
                "ORM_OverrideCRUDOperations", overrideCrud.ToString(),
                "ORM_OnlySelectedTables", onlySelected.ToString(),
                "ORM_IsSerializable", "true");
            if (databaseSealed != null)
            {
                catalog = With(catalog, null, "ORM_IsSealed", databaseSealed);
            }

            catalog = With(catalog, "Customer", "ORM_EntityName", "Customer", "ORM_EntityPluralName", "Customers", "ORM_IsSealed", "true");
            catalog = With(catalog, "Order", "ORM_EntityName", "Order", "ORM_EntityPluralName", "Orders", "ORM_Crud_InsertFunction", "AddOrder", "ORM_IsSerialized", "false");
            return With(catalog, "Line", "ORM_EntityName", "OrderLine", "ORM_EntityPluralName", "Lines");
        }
    }
}
