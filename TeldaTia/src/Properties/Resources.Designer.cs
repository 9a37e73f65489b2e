namespace TeldaTia.Properties {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("TeldaTia.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }
        
        internal static global::System.Drawing.Bitmap textbutton_down {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("textbutton_down")));
            }
        }
        
        internal static global::System.Drawing.Bitmap textbutton_up {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("textbutton_up")));
            }
        }
        
        internal static global::System.Drawing.Bitmap upload_bg {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("upload_bg")));
            }
        }
    }
}
