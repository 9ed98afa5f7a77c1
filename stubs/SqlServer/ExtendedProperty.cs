// Stand-in for SQL Server at SMO's surface (see README.md): not Microsoft's SMO.
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.SqlServer.Management.Smo
{
    /// <summary>
    /// A name and value on a database, table or column. A new one is stored by its parent's
    /// Alter; Drop removes it from its collection and from the catalog at once.
    /// </summary>
    public class ExtendedProperty
    {
        internal ExtendedPropertyCollection Collection;

        private readonly SqlSmoObject parent;

        public ExtendedProperty(SqlSmoObject parent, string name, object propertyValue)
        {
            this.parent = parent;
            this.Name = name;
            this.Value = propertyValue;
        }

        public string Name { get; private set; }

        public object Value { get; set; }

        public void Drop()
        {
            if (this.Collection != null)
            {
                this.Collection.Remove(this);
            }

            this.parent.FindElement().Elements("ExtendedProperty").Where(e => (string)e.Attribute("Name") == this.Name).Remove();
            this.parent.Server.Save();
        }
    }
}
