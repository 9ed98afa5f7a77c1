/*
 * LinqGenHelper is a public class whose parameterless constructor has an empty body.
 */
namespace Pelvolio.SqlServer.MetadataManager.code
{
    public class LinqGenHelper
    {
        public LinqGenHelper()
        {

        }

    }
}
