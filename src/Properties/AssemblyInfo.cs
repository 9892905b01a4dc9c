using System.Reflection;
using System.Runtime.Versioning;

[assembly: AssemblyTitle("Module RSF")]
[assembly: AssemblyProduct("preface")]
[assembly: AssemblyVersion("4.0.0.0")]
[assembly: TargetFramework(".NETFramework,Version=v4.8")]
