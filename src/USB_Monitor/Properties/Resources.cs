/*
 * Gives typed access to the assembly's embedded resources through a ResourceManager that is
 * created on demand, plus a Culture value that callers may set.
 */
namespace USB_Monitor.Properties
{
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0"), global::System.Diagnostics.DebuggerNonUserCodeAttribute(), global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;
        private static global::System.Globalization.CultureInfo resourceCulture;
        internal Resources()
        {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                // The manager is created on first access and cached. Without a lock, two threads
                // arriving together may each build one, and the later assignment is kept.
                if ((resourceMan == null))
                {
                    global::System.Resources.ResourceManager temp;
                    // The base name must match the embedded resource's namespace-qualified name,
                    // or lookups throw MissingManifestResourceException.
                    temp = new global::System.Resources.ResourceManager("USB_Monitor.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture
        {
            get
            {
                // The value is null until set, and this class only stores it.
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }
    }
}
