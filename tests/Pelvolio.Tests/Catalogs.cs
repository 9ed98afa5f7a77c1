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
    }
}
