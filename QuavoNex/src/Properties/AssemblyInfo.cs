using System.Reflection;

[assembly: AssemblyTitle("QuavoNex")]
[assembly: AssemblyProduct("Norberio MCR4x Manager")]
[assembly: AssemblyCompany("Norberio")]
[assembly: AssemblyVersion("1.0.0.0")]
[assembly: AssemblyFileVersion("1.0.0.0")]
