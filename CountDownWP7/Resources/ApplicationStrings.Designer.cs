namespace CountDownWP7.Resources {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class ApplicationStrings {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal ApplicationStrings() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("CountDownWP7.Resources.ApplicationStrings", typeof(ApplicationStrings).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        public static string TextAbout {
            get {
                return ResourceManager.GetString("TextAbout", resourceCulture);
            }
        }

        public static string TextAboutAndFeedback {
            get {
                return ResourceManager.GetString("TextAboutAndFeedback", resourceCulture);
            }
        }

        public static string TextAdd {
            get {
                return ResourceManager.GetString("TextAdd", resourceCulture);
            }
        }
        
        public static string TextAppTitle {
            get {
                return ResourceManager.GetString("TextAppTitle", resourceCulture);
            }
        }

        public static string TextCancel {
            get {
                return ResourceManager.GetString("TextCancel", resourceCulture);
            }
        }

        public static string TextDate {
            get {
                return ResourceManager.GetString("TextDate", resourceCulture);
            }
        }
        
        public static string TextDelete {
            get {
                return ResourceManager.GetString("TextDelete", resourceCulture);
            }
        }

        public static string TextEdit {
            get {
                return ResourceManager.GetString("TextEdit", resourceCulture);
            }
        }

        public static string TextItems {
            get {
                return ResourceManager.GetString("TextItems", resourceCulture);
            }
        }
        
        public static string TextLiveTile {
            get {
                return ResourceManager.GetString("TextLiveTile", resourceCulture);
            }
        }
        
        public static string TextNew {
            get {
                return ResourceManager.GetString("TextNew", resourceCulture);
            }
        }
        
        public static string TextOpen {
            get {
                return ResourceManager.GetString("TextOpen", resourceCulture);
            }
        }
        
        public static string TextSave {
            get {
                return ResourceManager.GetString("TextSave", resourceCulture);
            }
        }        
        public static string TextShow {
            get {
                return ResourceManager.GetString("TextShow", resourceCulture);
            }
        }

        public static string TextTime {
            get {
                return ResourceManager.GetString("TextTime", resourceCulture);
            }
        }

        public static string TextTimezone {
            get {
                return ResourceManager.GetString("TextTimezone", resourceCulture);
            }
        }

        public static string TextTitle {
            get {
                return ResourceManager.GetString("TextTitle", resourceCulture);
            }
        }

        public static string TextTrialEnd {
            get {
                return ResourceManager.GetString("TextTrialEnd", resourceCulture);
            }
        }
        
        public static  string TextTrialEndCaption {
                            get {
                return ResourceManager.GetString("TextTrialEndCaption", resourceCulture);
                            }
        }
    }
}
