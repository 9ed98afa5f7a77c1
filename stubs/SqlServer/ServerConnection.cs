// Stand-in for SQL Server at SMO's surface (see README.md): not Microsoft's SMO.
using System.Data.SqlClient;

namespace Microsoft.SqlServer.Management.Common
{
    /// <summary>
    /// Holds the connection whose Data Source names the XML catalog file that stands in for the
    /// server. Nothing is opened: the catalog is read by the Server built on this connection.
    /// </summary>
    public class ServerConnection
    {
        internal readonly SqlConnection Connection;

        public ServerConnection(SqlConnection sqlConnection)
        {
            this.Connection = sqlConnection;
        }

        public void Disconnect()
        {
            this.Connection.Close();
        }
    }
}
