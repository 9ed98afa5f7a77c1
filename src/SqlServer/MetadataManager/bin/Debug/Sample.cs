/*
 * Sample is declared with no members, so it holds no state or behavior.
 */
namespace Pelvolio.SqlServer.MetadataManager.bin.Debug
{
    class Sample
    {
    }
}
