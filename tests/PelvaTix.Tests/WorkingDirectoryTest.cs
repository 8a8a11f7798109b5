using System;
using System.IO;

namespace PelvaTix.Tests
{
    /// <summary>
    /// Runs each test of a class in a temp working directory of its own, with an empty Resources
    /// folder, since the program reads and writes its files relative to the working directory.
    /// The directory goes when the test ends.
    /// </summary>
    public class WorkingDirectoryTest : IDisposable
    {
        string oldDirectory = Environment.CurrentDirectory;
        protected string directory = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        public WorkingDirectoryTest()
        {
            Directory.CreateDirectory(Path.Combine(directory, "Resources"));
            Environment.CurrentDirectory = directory;
        }

        public virtual void Dispose()
        {
            Environment.CurrentDirectory = oldDirectory;
            Directory.Delete(directory, true);
        }
    }
}
