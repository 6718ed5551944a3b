using System;
using System.IO;
using ElmeDor;

namespace ElmeDor.Tests
{
    /// <summary>A database folder of its own for each test, with Parameters.sqlite3 made by the program's own CREATE statements.</summary>
    public sealed class TestFolder : IDisposable
    {
        public TestFolder()
        {
            Path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "ElmeDorTests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path);
        }

        public string Path { get; }

        /// <summary>The connection string the program builds for the folder's Parameters.sqlite3.</summary>
        public string Parameters => "Data Source=" + Path + "\\Parameters.sqlite3";

        public string CreateParameters()
        {
            SoftDatabase.RunQuery(Parameters, "CREATE TABLE IF NOT EXISTS Parameters ( id INTEGER PRIMARY KEY AUTOINCREMENT, parameter VARCHAR(200))");
            SoftDatabase.RunQuery(Parameters, "CREATE TABLE IF NOT EXISTS Devices ( id INTEGER PRIMARY KEY AUTOINCREMENT, manufacturer STRING, model STRING, value STRING, parameter INTEGER, FOREIGN KEY(parameter) REFERENCES Parameters(id))");
            return Parameters;
        }

        public void Dispose()
        {
            try { Directory.Delete(Path, true); } catch (IOException) { }
            try { File.Delete(Path + "\\Parameters.sqlite3"); } catch (IOException) { }
        }
    }
}
