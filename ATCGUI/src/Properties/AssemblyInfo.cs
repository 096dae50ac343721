using System.Reflection;

[assembly: AssemblyTitle("ATCGUI")]
[assembly: AssemblyVersion("8.12.0.0")]
[assembly: AssemblyFileVersion("8.12.0.0")]
