// Stand-in for SQL Server at SMO's surface (see README.md): not Microsoft's SMO.
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.SqlServer.Management.Smo
{
    public class Table : NamedSmoObject
    {
        private readonly Database database;

        internal Table(Database database, XElement element) : base(database.Server, element)
        {
            this.database = database;
            // A missing Schema attribute reads as dbo, here and in FindElement, so both find the
            // same element.
            this.Schema = (string)element.Attribute("Schema") ?? "dbo";
            this.ReadState(element);
            this.Columns = new ColumnCollection(this);
            this.ForeignKeys = new ForeignKeyCollection(element.Elements("ForeignKey").Select(e => new ForeignKey(this, e)));
        }

        public string Schema { get; private set; }

        public bool IsSystemObject { get; private set; }

        public ColumnCollection Columns { get; private set; }

        public ForeignKeyCollection ForeignKeys { get; private set; }

        internal override XElement FindElement()
        {
            return this.database.FindElement().Elements("Table")
                .FirstOrDefault(e => (string)e.Attribute("Name") == this.Name && ((string)e.Attribute("Schema") ?? "dbo") == this.Schema);
        }

        internal override void ReadState(XElement element)
        {
            base.ReadState(element);
            this.IsSystemObject = Flag(element, "IsSystemObject");
        }
    }

    public class ForeignKey
    {
        internal ForeignKey(Table parent, XElement element)
        {
            this.Parent = parent;
            this.Name = (string)element.Attribute("Name");
            this.ReferencedTable = (string)element.Attribute("ReferencedTable");
            this.ReferencedTableSchema = (string)element.Attribute("ReferencedTableSchema") ?? "dbo";
            this.Columns = new ForeignKeyColumnCollection(element.Elements("Column").Select(e => new ForeignKeyColumn((string)e.Attribute("Name"))));
        }

        public string Name { get; private set; }

        public Table Parent { get; private set; }

        public string ReferencedTable { get; private set; }

        public string ReferencedTableSchema { get; private set; }

        public ForeignKeyColumnCollection Columns { get; private set; }
    }

    /// <summary>
    /// A column of a foreign key, named as the column of the key's own table.
    /// </summary>
    public class ForeignKeyColumn
    {
        /// <summary>
        /// SMO's ForeignKeyColumn also has a ReferencedColumn; this stub keeps only the name.
        /// </summary>
        internal ForeignKeyColumn(string name)
        {
            this.Name = name;
        }

        public string Name { get; private set; }
    }
}
