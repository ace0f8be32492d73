using System.Reflection;

// Company and product name the settings folder: LocalApplicationData\Norberio\AlvoNix.
[assembly: AssemblyTitle("AlvoNix")]
[assembly: AssemblyCompany("Norberio")]
[assembly: AssemblyProduct("AlvoNix")]
[assembly: AssemblyVersion("1.0.0.0")]
[assembly: AssemblyFileVersion("1.0.0.0")]
