using System.Reflection;

[assembly: AssemblyTitle("ObleNix")]
[assembly: AssemblyProduct("ObleNix")]
[assembly: AssemblyVersion("1.0.0.0")]
[assembly: AssemblyFileVersion("1.0.0.0")]
