// Stand-in for SQL Server at SMO's surface (see README.md): not Microsoft's SMO.
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.SqlServer.Management.Smo
{
    public class StoredProcedure
    {
        internal StoredProcedure(XElement element)
        {
            this.Name = (string)element.Attribute("Name");
            this.Parameters = new StoredProcedureParameterCollection(element.Elements("Parameter").Select(e => new Parameter((string)e.Attribute("Name"))));
        }

        public string Name { get; private set; }

        public StoredProcedureParameterCollection Parameters { get; private set; }
    }

    public class Parameter
    {
        internal Parameter(string name)
        {
            this.Name = name;
        }

        /// <summary>
        /// With its "@", as in "@Id".
        /// </summary>
        public string Name { get; private set; }
    }
}
