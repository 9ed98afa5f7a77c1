// Stand-in for SQL Server at SMO's surface (see README.md): not Microsoft's SMO.
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Microsoft.SqlServer.Management.Common;

namespace Microsoft.SqlServer.Management.Smo
{
    /// <summary>
    /// The server's data is the XML catalog file named by the connection's Data Source, relative
    /// to the working directory. It is read here and by every Refresh, and written by Alter and Drop.
    /// </summary>
    public class Server
    {
        internal readonly string CatalogPath;
        internal XDocument Catalog;

        public Server(ServerConnection serverConnection)
        {
            string dataSource = serverConnection.Connection.DataSource;
            this.CatalogPath = Path.GetFullPath(dataSource);
            if (!File.Exists(this.CatalogPath))
            {
                throw new InvalidOperationException(String.Format("Failed to connect to server {0}: no catalog file {1}.", dataSource, this.CatalogPath));
            }

            this.Load();
            this.Databases = new DatabaseCollection(this.Catalog.Root.Elements("Database").Select(e => new Database(this, e)));
        }

        public DatabaseCollection Databases { get; private set; }

        internal void Load()
        {
            this.Catalog = XDocument.Load(this.CatalogPath);
        }

        internal void Save()
        {
            this.Catalog.Save(this.CatalogPath);
        }
    }
}
