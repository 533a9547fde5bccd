namespace Solveto.Properties {
    using System;
    
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal Resources() {
        }
        
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("Solveto.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }
        
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string ConnectingHtml {
            get {
                return ResourceManager.GetString("ConnectingHtml", resourceCulture);
            }
        }
        
        internal static string ErrorDialogSendFailed {
            get {
                return ResourceManager.GetString("ErrorDialogSendFailed", resourceCulture);
            }
        }
        
        internal static string ErrorDialogSendSucceeded {
            get {
                return ResourceManager.GetString("ErrorDialogSendSucceeded", resourceCulture);
            }
        }
        
        internal static string FileTypeAllFilesFilter {
            get {
                return ResourceManager.GetString("FileTypeAllFilesFilter", resourceCulture);
            }
        }
        
        internal static string HelpAboutMenu {
            get {
                return ResourceManager.GetString("HelpAboutMenu", resourceCulture);
            }
        }
        
        internal static string HelpMenu {
            get {
                return ResourceManager.GetString("HelpMenu", resourceCulture);
            }
        }
        
        internal static string PathExistsException {
            get {
                return ResourceManager.GetString("PathExistsException", resourceCulture);
            }
        }
        
        internal static string RegisterConfirmClear {
            get {
                return ResourceManager.GetString("RegisterConfirmClear", resourceCulture);
            }
        }
        
        internal static string RegisterExpired {
            get {
                return ResourceManager.GetString("RegisterExpired", resourceCulture);
            }
        }
        
        internal static string RegisterInvalidKey {
            get {
                return ResourceManager.GetString("RegisterInvalidKey", resourceCulture);
            }
        }
        
        internal static string RegisterServerError {
            get {
                return ResourceManager.GetString("RegisterServerError", resourceCulture);
            }
        }
        
        internal static string RegisterStateRegistered {
            get {
                return ResourceManager.GetString("RegisterStateRegistered", resourceCulture);
            }
        }
        
        internal static string RegisterStateTrial {
            get {
                return ResourceManager.GetString("RegisterStateTrial", resourceCulture);
            }
        }
        
        internal static string RegisterStateTrialExpired {
            get {
                return ResourceManager.GetString("RegisterStateTrialExpired", resourceCulture);
            }
        }
    }
}
