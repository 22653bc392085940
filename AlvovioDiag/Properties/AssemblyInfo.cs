using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

// General information about an assembly is controlled through the following 
// set of attributes. Change these attribute values to modify the information
// associated with an assembly.
[assembly: AssemblyTitle("Os")]
[assembly: AssemblyDescription("Collects information from the Os.")]

// This assembly is dynamically loaded; for completeness it is marked with ComVisible(false).
[assembly: ComVisible(false)]
