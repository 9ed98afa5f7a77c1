namespace Pelvolio.SqlServer.MetadataManager.Properties {
    
    
    /// <summary>
    /// User-scoped settings, so that the Options dialog can save them. LoadConfiguration copies the
    /// first five into ConfigValues; the LqGen settings stand where the database has no ORM property.
    /// </summary>
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        /// <summary>
        /// Name of the extended property shown as the description.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("MS_Description")]
        public string DescriptionPropertyName {
            get {
                return ((string)(this["DescriptionPropertyName"]));
            }
            set {
                this["DescriptionPropertyName"] = value;
            }
        }
        
        /// <summary>
        /// Whether the description is saved when its box loses the focus.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool SaveOnLostFocus {
            get {
                return ((bool)(this["SaveOnLostFocus"]));
            }
            set {
                this["SaveOnLostFocus"] = value;
            }
        }
        
        /// <summary>
        /// Whether system databases are listed.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool IncludeSystemDatabases {
            get {
                return ((bool)(this["IncludeSystemDatabases"]));
            }
            set {
                this["IncludeSystemDatabases"] = value;
            }
        }
        
        /// <summary>
        /// Whether system tables are shown in the tree.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool IncludeSystemTables {
            get {
                return ((bool)(this["IncludeSystemTables"]));
            }
            set {
                this["IncludeSystemTables"] = value;
            }
        }
        
        /// <summary>
        /// Whether adding a property that exists replaces its value.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool OverrideProperties {
            get {
                return ((bool)(this["OverrideProperties"]));
            }
            set {
                this["OverrideProperties"] = value;
            }
        }
        
        /// <summary>
        /// Namespace of the DataContext when the database has no ORM_ContextNamespace.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Data")]
        public string LqGenContextNamespace {
            get {
                return ((string)(this["LqGenContextNamespace"]));
            }
            set {
                this["LqGenContextNamespace"] = value;
            }
        }
        
        /// <summary>
        /// Name of the DataContext when the database has no ORM_ContextName.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("DataContext")]
        public string LqGenContextName {
            get {
                return ((string)(this["LqGenContextName"]));
            }
            set {
                this["LqGenContextName"] = value;
            }
        }
        
        /// <summary>
        /// Namespace of the entities when the database has no ORM_EntityNamespace.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Entities")]
        public string LqGenEntityNamespace {
            get {
                return ((string)(this["LqGenEntityNamespace"]));
            }
            set {
                this["LqGenEntityNamespace"] = value;
            }
        }
        
        /// <summary>
        /// Folder of the generated classes when the database has no ORM_SavePath.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Generated")]
        public string LqGenSavePath {
            get {
                return ((string)(this["LqGenSavePath"]));
            }
            set {
                this["LqGenSavePath"] = value;
            }
        }
        
        /// <summary>
        /// Whether each class gets a file of its own.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool LqGenGenerateMultipleClasses {
            get {
                return ((bool)(this["LqGenGenerateMultipleClasses"]));
            }
            set {
                this["LqGenGenerateMultipleClasses"] = value;
            }
        }
        
        /// <summary>
        /// Whether only the checked tables are generated.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool LqGenOnlySelectedTables {
            get {
                return ((bool)(this["LqGenOnlySelectedTables"]));
            }
            set {
                this["LqGenOnlySelectedTables"] = value;
            }
        }
        
        /// <summary>
        /// Whether generated classes are sealed.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool LqGenIsSealed {
            get {
                return ((bool)(this["LqGenIsSealed"]));
            }
            set {
                this["LqGenIsSealed"] = value;
            }
        }
        
        /// <summary>
        /// Whether generated entities are data contracts.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool LqGenIsSerializable {
            get {
                return ((bool)(this["LqGenIsSerializable"]));
            }
            set {
                this["LqGenIsSerializable"] = value;
            }
        }
        
        /// <summary>
        /// Whether CRUD functions are generated from stored procedures.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool LqGenIncludeCRUD {
            get {
                return ((bool)(this["LqGenIncludeCRUD"]));
            }
            set {
                this["LqGenIncludeCRUD"] = value;
            }
        }
        
        /// <summary>
        /// Whether the CRUD functions replace the DataContext's own operations.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool LqGenOverriteCRUD {
            get {
                return ((bool)(this["LqGenOverriteCRUD"]));
            }
            set {
                this["LqGenOverriteCRUD"] = value;
            }
        }
        
        /// <summary>
        /// Whether generated members are marked as non-user code.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool LqGenPreventDebug {
            get {
                return ((bool)(this["LqGenPreventDebug"]));
            }
            set {
                this["LqGenPreventDebug"] = value;
            }
        }
    }
}
