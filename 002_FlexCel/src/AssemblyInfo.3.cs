using System.Reflection;

[assembly: AssemblyVersion("6.13.2.0")]
