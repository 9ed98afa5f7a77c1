using System.Windows.Forms;

namespace Pelvolio.SqlServer.MetadataManager {
    /// <summary>
    /// Process-wide settings with no initializers, so until assigned the flags read false and
    /// DescriptionLabel reads null; every form sees the same values.
    /// </summary>
    internal static class ConfigValues {
        /// <summary>
        /// Il testo nella label descrizione
        /// </summary>
        internal static string DescriptionLabel { get; set; }

        /// <summary>
        /// Se salvare alla perdita del focus
        /// </summary>
        internal static bool SaveOnLostFocus { get; set; }

        /// <summary>
        /// Se visualizzare i database di sistema
        /// </summary>
        internal static bool ViewSystemDatabases { get; set; }

        /// <summary>
        /// Se visualizzare le tabelle di sistema
        /// </summary>
        internal static bool ViewSystemTables { get; set; }

        /// <summary>
        /// Se sovrascrivere i properties
        /// </summary>
        internal static bool OverrideProperties { get; set; }
    
    }

    /// <summary>
    /// Whether an operation covers a whole database, one table or the current selection;
    /// DatabaseScope is the default value (zero) of an unassigned Scope.
    /// </summary>
    internal enum Scope {
        DatabaseScope,
        TableScope,
        SelectedScope
    }

    
}
