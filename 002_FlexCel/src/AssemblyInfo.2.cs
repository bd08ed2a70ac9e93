using System.Reflection;

#region Assembly info

[assembly: AssemblyVersion("7.23.0.0")]
[assembly: AssemblyFileVersion("7.23.0.0")]

#endregion
