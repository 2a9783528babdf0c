/*
 * Gives each test its own empty folder under the temp directory, named by a new GUID, and deletes
 * it with everything inside on Dispose.
 */
using System;
using System.IO;

namespace C2Common.Tests
{
    /// <summary>
    /// A fresh folder under the temp folder, deleted with the test.
    /// </summary>
    sealed class TestFolder : IDisposable
    {
        public readonly string Path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "C2CommonTests", Guid.NewGuid().ToString("N"));

        public TestFolder()
        {
            Directory.CreateDirectory(Path);
        }

        public string Combine(params string[] parts)
        {
            return System.IO.Path.Combine(Path, System.IO.Path.Combine(parts));
        }

        public void Dispose()
        {
            // An IOException, such as from a file still held open, leaves the folder behind rather
            // than failing the test; other exceptions still propagate.
            try { Directory.Delete(Path, true); } catch (IOException) { }
        }
    }
}
