/*
 * Runs each SQL query file in ./input/ against a Sybase ASE server and saves its result set as
 * ./output/<name>.csv. ExportQueries drives the loop: it reads the file, calls ExecuteQuery, which
 * returns the rows as string lists with the column names as the first list, and then passes them
 * to WriteToCSV. An AseException from one query is printed and the loop moves on to the next file;
 * other exceptions are not caught here.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Sybase.Data.AseClient;
namespace SybaseQueryTool
{
    class Program
    {
        static void Main(string[] args)
        {
            ExportQueries();
            // The pause keeps the console window open so the timing output can be read.
            Console.WriteLine("Press any key to continue...");
            Console.ReadKey();
        }
        static void ExportQueries()
        {
            // The 60 here is the connection timeout in seconds. It is separate from the
            // 3600-second command timeout passed to ExecuteQuery.
            string connection = MakeConnectionString("127.0.0.1", "5025", "queryuser", "<password>", "bsddb", "60");
            string[] files = Directory.GetFiles("./input/");
            foreach (string file in files)
            {
                try
                {
                    var stopWatch = Stopwatch.StartNew();
                    string Query = File.ReadAllText(file);
                    Console.WriteLine("For Query {0}", Path.GetFileNameWithoutExtension(file));
                    // The query may run for up to 3600 seconds before the command times out.
                    List<List<string>> results = ExecuteQuery(connection, Query, 3600);
                    // The first list holds the headers, so 3 lists mean 2 data rows.
                    int count = results.Count - 1;
                    Console.WriteLine("Count: {0}", count);
                    // The ./output/ folder must already exist. Otherwise the StreamWriter
                    // exception is not an AseException and is not caught.
                    WriteToCSV("./output/" + Path.GetFileNameWithoutExtension(file) + ".csv", results);
                    Console.WriteLine("Completed {0} ", Path.GetFileNameWithoutExtension(file));
                    stopWatch.Stop();
                    // The elapsed time also covers reading the file and writing the CSV. For
                    // example, 1000 rows in 2.5 s prints 400 rows per second.
                    Console.WriteLine("It took {0:0.00} seconds that is {1:0} rows per second", stopWatch.ElapsedMilliseconds / 1000.0, count / stopWatch.Elapsed.TotalSeconds);
                    Console.WriteLine("=============================================");
                }
                catch (AseException ae)
                {
                    Console.WriteLine("----------------------Error In Query Message:");
                    Console.WriteLine(ae.Message);
                }
            }
        }
        public static void WriteToCSV(string filename, List<List<string>> towrite)
        {
            StreamWriter csvStream = new StreamWriter(filename);
            foreach (List<string> row in towrite)
            {
                // Fields are separated by commas, and values are written as they are, unquoted.
                csvStream.Write(String.Join(",", row));
                // Every row ends with a bare "\n", whatever the platform.
                csvStream.Write("\n");
            }
            csvStream.Close();
        }
        public static string MakeConnectionString(string serverIP, string serverPort, string userId, string password, string database, string timeoutSeconds)
        {
            // Each value except the timeout is wrapped in single quotes inside the connection
            // string.
            return String.Format("Data Source='{0}';Port='{1}';UID='{2}';PWD='{3}';Database='{4}';Connection Timeout={5}", serverIP, serverPort, userId, password, database, timeoutSeconds);
        }
        public static List<List<string>> ExecuteQuery(string connection, string Query, int timeoutSeconds)
        {
            List<List<string>> table = new List<List<string>>();
            using (AseConnection myConn = new AseConnection(connection))
            {
                myConn.Open();
                using (AseCommand myCmd = new AseCommand(Query))
                {
                    myCmd.Connection = myConn;
                    myCmd.CommandTimeout = timeoutSeconds;

                    // The headers are read before any row, so table[0] holds the column names even
                    // when the query returns no rows.
                    AseDataReader myReader = myCmd.ExecuteReader();
                    List<string> headers = new List<string>(myReader.FieldCount);
                    for (int x = 0; x < myReader.FieldCount; x++)
                    {
                        headers.Add(myReader.GetName(x));
                    }
                    table.Add(headers);
                    while (myReader.Read())
                    {
                        List<string> row = new List<string>(myReader.FieldCount);
                        for (int x = 0; x < myReader.FieldCount; x++)
                        {
                            // A database NULL comes back as DBNull, whose ToString gives an empty
                            // string, so it becomes an empty CSV field.
                            row.Add(myReader.GetValue(x).ToString());
                        }
                        table.Add(row);
                    }
                }
            }
            return table;
        }
    }
}
