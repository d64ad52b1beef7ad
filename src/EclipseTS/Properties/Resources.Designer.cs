namespace EclipseTS.Properties {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("EclipseTS.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string ELE_NO_WI_FOUND {
            get {
                return ResourceManager.GetString("ELE_NO_WI_FOUND", resourceCulture);
            }
        }
        
        internal static string ELE_UPDATED_FAILED {
            get {
                return ResourceManager.GetString("ELE_UPDATED_FAILED", resourceCulture);
            }
        }
        
        internal static string ELE_UPDATED_SUCCESS {
            get {
                return ResourceManager.GetString("ELE_UPDATED_SUCCESS", resourceCulture);
            }
        }
        
        internal static string ELE_UPDATED_TITLE {
            get {
                return ResourceManager.GetString("ELE_UPDATED_TITLE", resourceCulture);
            }
        }
        
        internal static string ENTER_PROJECT_NAME {
            get {
                return ResourceManager.GetString("ENTER_PROJECT_NAME", resourceCulture);
            }
        }
        
        internal static string ENTER_TEAM_NAME {
            get {
                return ResourceManager.GetString("ENTER_TEAM_NAME", resourceCulture);
            }
        }
        
        internal static string INVALID_XML_DATA {
            get {
                return ResourceManager.GetString("INVALID_XML_DATA", resourceCulture);
            }
        }
        
        internal static string MAKE_CONNECTION_FIRST {
            get {
                return ResourceManager.GetString("MAKE_CONNECTION_FIRST", resourceCulture);
            }
        }
        
        internal static string TFS_CONNECTION_CLEAR_CONFIG {
            get {
                return ResourceManager.GetString("TFS_CONNECTION_CLEAR_CONFIG", resourceCulture);
            }
        }
        
        internal static string TFS_CONNECTION_ERROR_TITLE {
            get {
                return ResourceManager.GetString("TFS_CONNECTION_ERROR_TITLE", resourceCulture);
            }
        }
        
        internal static string TFS_CONNECTION_NOT_AVAILABLE {
            get {
                return ResourceManager.GetString("TFS_CONNECTION_NOT_AVAILABLE", resourceCulture);
            }
        }
        
        internal static string TFS_MUST_BE_CONNECTED {
            get {
                return ResourceManager.GetString("TFS_MUST_BE_CONNECTED", resourceCulture);
            }
        }
        
        internal static string TFS_NO_QUERY_SELECTED {
            get {
                return ResourceManager.GetString("TFS_NO_QUERY_SELECTED", resourceCulture);
            }
        }
        
        internal static string TFS_NO_QUERY_TITLE {
            get {
                return ResourceManager.GetString("TFS_NO_QUERY_TITLE", resourceCulture);
            }
        }
        
        internal static string TFS_NOT_CONNECTED {
            get {
                return ResourceManager.GetString("TFS_NOT_CONNECTED", resourceCulture);
            }
        }
        
        internal static string TFS_ONE_QUERY_SELECTED {
            get {
                return ResourceManager.GetString("TFS_ONE_QUERY_SELECTED", resourceCulture);
            }
        }
        
        internal static string TFS_REQUIRE_LINKED_QUERY {
            get {
                return ResourceManager.GetString("TFS_REQUIRE_LINKED_QUERY", resourceCulture);
            }
        }
    }
}
