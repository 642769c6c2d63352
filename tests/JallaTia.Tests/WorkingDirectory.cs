using System;
using System.IO;
using Xunit;

namespace JallaTia.Tests
{
    [CollectionDefinition(Name, DisableParallelization = true)]
    public class WorkingDirectory
    {
        public const string Name = "Working directory";
    }

    /// <summary>
    /// Runs each test in a new working directory. The code builds its paths as
    /// Environment.CurrentDirectory + @"\name", which on Linux is one file named "wd\name" beside
    /// it, so the directory sits in a folder of its own that is removed afterwards.
    /// </summary>
    [Collection(WorkingDirectory.Name)]
    public abstract class InWorkingDirectory : IDisposable
    {
        private readonly string previous = Environment.CurrentDirectory;
        private readonly string root = Path.Combine(Path.GetTempPath(), "jallatia-" + Guid.NewGuid().ToString("N"));

        protected InWorkingDirectory()
        {
            Environment.CurrentDirectory = Directory.CreateDirectory(Path.Combine(root, "wd")).FullName;
        }

        /// <summary>The path the code computes for a file beside the program.</summary>
        protected static string CodePath(string name)
        {
            return Environment.CurrentDirectory + @"\" + name;
        }

        public void Dispose()
        {
            Environment.CurrentDirectory = previous;
            Directory.Delete(root, true);
        }
    }
}
