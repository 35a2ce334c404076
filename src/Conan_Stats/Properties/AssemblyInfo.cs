using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

// The about box shows these, and the version is what Publish logs and Send bad logs tell the
// server and what the update check compares.
[assembly: AssemblyTitle("Conan Stats")]
[assembly: AssemblyDescription("Reads the game's combat logs and shows who did what")]
[assembly: AssemblyConfiguration("")]
[assembly: AssemblyCompany("statsmaker.example")]
[assembly: AssemblyProduct("Conan Stats")]
[assembly: AssemblyCopyright("Copyright © statsmaker.example 2010")]
[assembly: ComVisible(false)]
[assembly: AssemblyVersion("1.0.0.0")]
[assembly: AssemblyFileVersion("1.0.0.0")]
[assembly: InternalsVisibleTo("Conan_Stats.Tests")]
