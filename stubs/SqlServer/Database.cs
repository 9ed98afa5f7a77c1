// Stand-in for SQL Server at SMO's surface (see README.md): not Microsoft's SMO.
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.SqlServer.Management.Smo
{
    public class Database : NamedSmoObject
    {
        internal Database(Server server, XElement element) : base(server, element)
        {
            this.ReadState(element);
            this.Tables = new TableCollection(this);
            // Unlike SMO's StoredProcedure, these have no Schema, so the catalog's Schema
            // attribute is not read.
            this.StoredProcedures = new StoredProcedureCollection(element.Elements("StoredProcedure").Select(e => new StoredProcedure(e)));
        }

        public bool IsSystemObject { get; private set; }

        public TableCollection Tables { get; private set; }

        public StoredProcedureCollection StoredProcedures { get; private set; }

        internal override XElement FindElement()
        {
            return this.FindChild(this.Server.Catalog.Root, "Database");
        }

        internal override void ReadState(XElement element)
        {
            base.ReadState(element);
            this.IsSystemObject = Flag(element, "IsSystemObject");
        }
    }
}
