using System.Reflection;
using System.Runtime.InteropServices;

[assembly: AssemblyTitle("USB Monitor")]
[assembly: AssemblyProduct("USB Monitor")]
[assembly: ComVisible(false)]

// The wildcard lets the compiler fill Build and Revision from the build time, which FrmMain_Load
// shows as the build date in the title.
[assembly: AssemblyVersion("1.0.*")]
