#pragma warning disable 1591

namespace CatLock.Properties {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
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
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("CatLock.Properties.Resources", typeof(Resources).Assembly);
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
        internal static System.Drawing.Icon appicon {
            get {
                object obj = ResourceManager.GetObject("appicon", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        internal static System.Drawing.Bitmap arrow {
            get {
                object obj = ResourceManager.GetObject("arrow", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        internal static System.Drawing.Bitmap CatLockIcon {
            get {
                object obj = ResourceManager.GetObject("CatLockIcon", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        internal static System.Drawing.Bitmap catsLockHashTag {
            get {
                object obj = ResourceManager.GetObject("catsLockHashTag", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        internal static System.Drawing.Bitmap catsLockLogo {
            get {
                object obj = ResourceManager.GetObject("catsLockLogo", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        internal static System.Drawing.Bitmap Got_It_Rollover {
            get {
                object obj = ResourceManager.GetObject("Got_It_Rollover", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        internal static System.Drawing.Bitmap GotItImage {
            get {
                object obj = ResourceManager.GetObject("GotItImage", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        internal static System.Drawing.Bitmap RegisterButton_White {
            get {
                object obj = ResourceManager.GetObject("RegisterButton_White", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        internal static System.Drawing.Bitmap RegisterImage {
            get {
                object obj = ResourceManager.GetObject("RegisterImage", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        internal static System.Drawing.Bitmap SpeechBubbleImage {
            get {
                object obj = ResourceManager.GetObject("SpeechBubbleImage", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        internal static System.Drawing.Bitmap TextBoxImage {
            get {
                object obj = ResourceManager.GetObject("TextBoxImage", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        internal static byte[] VAG_Round_Book {
            get {
                object obj = ResourceManager.GetObject("VAG_Round_Book", resourceCulture);
                return ((byte[])(obj));
            }
        }
        internal static byte[] VAG_Round_Regular {
            get {
                object obj = ResourceManager.GetObject("VAG_Round_Regular", resourceCulture);
                return ((byte[])(obj));
            }
        }
        internal static byte[] VAG_Rounded_Black {
            get {
                object obj = ResourceManager.GetObject("VAG_Rounded_Black", resourceCulture);
                return ((byte[])(obj));
            }
        }
        internal static byte[] VAG_Rounded_Bold {
            get {
                object obj = ResourceManager.GetObject("VAG_Rounded_Bold", resourceCulture);
                return ((byte[])(obj));
            }
        }
        internal static byte[] VAG_Rounded_Light {
            get {
                object obj = ResourceManager.GetObject("VAG_Rounded_Light", resourceCulture);
                return ((byte[])(obj));
            }
        }
        internal static System.Drawing.Bitmap dorberioLogo {
            get {
                object obj = ResourceManager.GetObject("dorberioLogo", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        internal static System.Drawing.Bitmap dorberioLogoOutline {
            get {
                object obj = ResourceManager.GetObject("dorberioLogoOutline", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
    }
}
#pragma warning restore 1591
