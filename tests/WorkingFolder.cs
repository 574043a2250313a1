using System.IO;
using System.Runtime.CompilerServices;

namespace Common.Client.Tests
{
    internal static class WorkingFolder
    {
        /// <summary>
        /// The tests run as a program started from another folder than its own, so the libraries
        /// must find the files beside the program.
        /// </summary>
        [ModuleInitializer]
        internal static void MoveAway()
        {
            Directory.SetCurrentDirectory(Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "Common.Client.Tests")).FullName);
        }
    }
}
