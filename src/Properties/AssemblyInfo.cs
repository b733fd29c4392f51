/*
 * The game assembly's descriptive attributes (the project builds with GenerateAssemblyInfo off),
 * read by Lobby.Tools.AssemblyInfoAccessor for the version line.
 */
using System.Reflection;

[assembly: AssemblyTitle("Game")]
#if DEBUG
[assembly: AssemblyConfiguration("Debug")]
#else
[assembly: AssemblyConfiguration("Release")]
#endif
