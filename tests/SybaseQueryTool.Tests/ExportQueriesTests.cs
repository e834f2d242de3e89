/*
 * Exercises the program's non-public static ExportQueries by reflection, with a fresh temporary
 * folder as the working directory and the console captured. Run lays out input/ and output/,
 * writes one .sql file per query, swaps Console.Out and the current directory, and restores both
 * in a finally block even when the call throws. Csv then reads back a file the export produced.
 * The tests check header rows, NULL cells, a query with no rows, and that one rejected query
 * neither writes a file nor stops the next.
 */
using System;
using System.IO;
using System.Reflection;
using Xunit;

namespace SybaseQueryTool.Tests
{
    // Runs the program's own ExportQueries against the stand-in server started by stubs/ase-server.sh.
    public class ExportQueriesTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own folder.
        /// </summary>
        readonly string folder = Directory.CreateTempSubdirectory().FullName;

        // Writes each name and query pair to input/, runs ExportQueries from the folder and returns what it printed.
        string Run(params string[] namesAndQueries)
        {
            Directory.CreateDirectory(Path.Combine(folder, "input"));
            Directory.CreateDirectory(Path.Combine(folder, "output"));
            // Arguments pair up as name then query; Run("bad", "SELEC nonsense", "good", "SELECT 1
            // AS id") writes input/bad.sql and input/good.sql.
            for (int i = 0; i < namesAndQueries.Length; i += 2)
            {
                File.WriteAllText(Path.Combine(folder, "input", namesAndQueries[i] + ".sql"), namesAndQueries[i + 1]);
            }
            // Console.Out and the working directory are process-wide, so both are saved here and
            // put back in the finally block.
            TextWriter console = Console.Out;
            string directory = Directory.GetCurrentDirectory();
            StringWriter output = new StringWriter();
            Console.SetOut(output);
            Directory.SetCurrentDirectory(folder);
            try
            {
                // The assembly-qualified name makes Type.GetType search the SybaseQueryTool
                // assembly; Invoke passes no arguments, so ExportQueries must take none.
                Type program = Type.GetType("SybaseQueryTool.Program, SybaseQueryTool");
                program.GetMethod("ExportQueries", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
            }
            finally
            {
                Console.SetOut(console);
                Directory.SetCurrentDirectory(directory);
            }
            return output.ToString();
        }

        string Csv(string name)
        {
            return File.ReadAllText(Path.Combine(folder, "output", name + ".csv"));
        }

        [Fact]
        public void ExportsEachQueryWithHeaderRowFirst()
        {
            string output = Run("two", "SELECT 1 AS id, 'alpha' AS name UNION ALL SELECT 2, NULL",
                "empty", "SELECT 1 AS id FROM DUAL WHERE 1=0");
            // The second row's NULL becomes an empty cell after its comma, and every line ends
            // with a bare newline.
            Assert.Equal("id,name\n1,alpha\n2,\n", Csv("two"));
            // With no rows returned, the header still appears, so column names are written before
            // any row is read.
            Assert.Equal("id\n", Csv("empty"));
            Assert.Contains("For Query two\nCount: 2\nCompleted two", output);
            Assert.Contains("For Query empty\nCount: 0\nCompleted empty", output);
        }

        [Fact]
        public void ReportsRejectedQueryAndGoesOn()
        {
            string output = Run("bad", "SELEC nonsense", "good", "SELECT 1 AS id");
            // The expected text is the server's own syntax error, which reaches the program
            // through the wrapped exception's Message.
            Assert.Contains("----------------------Error In Query Message:\nYou have an error in your SQL syntax", output);
            Assert.False(File.Exists(Path.Combine(folder, "output", "bad.csv")));
            Assert.Equal("id\n1\n", Csv("good"));
        }
    }
}
