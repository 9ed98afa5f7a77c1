using System.Windows.Forms;
using Pelvolio.SqlServer.MetadataManager;

namespace Pelvolio.SqlServerManagementExtended
{
    /// <summary>
    /// Edit &gt; Add Property to ALL: the MetadataManager's name and default value dialog, told
    /// as cancelled unless OK closed it.
    /// </summary>
    internal class GlobalProperty : CreatePropertyForm
    {
        public bool IsCancel
        {
            get { return this.DialogResult != DialogResult.OK; }
        }
    }
}
