/*
 * Runs the built program twice in one fresh temporary folder, then opens the SQLite file it leaves
 * there and checks the employee table's row count and smallest firstname. The second run starts
 * from the database the first one left, so the final counts also show that rows do not pile up
 * across runs.
 */
using System.Diagnostics;
using System.Data.SQLite;
using System.IO;
using Xunit;

public class TestTests
{
    // Runs the built program as a user does, in a terminal made by util-linux's script, since Console.ReadKey needs one.
    private static string RunProgram(string folder)
    {
        ProcessStartInfo info = new ProcessStartInfo("script");
        // With script's -q, -e and -c flags, the banner is dropped, the command's exit code is
        // passed on and the command comes as an argument.
        info.ArgumentList.Add("-qec");
        info.ArgumentList.Add("dotnet \"" + typeof(Test).Assembly.Location + "\"");
        // The typescript log goes to /dev/null so nothing is written into the folder.
        info.ArgumentList.Add("/dev/null");
        info.WorkingDirectory = folder;
        info.RedirectStandardInput = true;
        info.RedirectStandardOutput = true;
        using (Process process = Process.Start(info))
        {
            // Gives the program's closing key read a key so it can exit.
            process.StandardInput.Write("x");
            process.StandardInput.Flush();
            // Reading everything before WaitForExit keeps a full output pipe from stalling the
            // child.
            string output = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            // The captured output becomes the failure message.
            Assert.True(process.ExitCode == 0, output);
            return output;
        }
    }

    [Fact]
    public void MainRebuildsTheTableAndDeletesRowsBelow1000()
    {
        // A random folder starts with no database, so the first run builds one from nothing.
        string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        Directory.CreateDirectory(folder);
        try
        {
            Assert.Contains("Test Succeffuly completed!!", RunProgram(folder));
            Assert.Contains("Test Succeffuly completed!!", RunProgram(folder));

            using (SQLiteConnection connection = new SQLiteConnection("Data Source=" + Path.Combine(folder, "SqliteTest.db")))
            {
                connection.Open();
                SQLiteCommand command = connection.CreateCommand();
                command.CommandText = "SELECT count(*), min(firstname) FROM employee";
                using (SQLiteDataReader reader = command.ExecuteReader())
                {
                    Assert.True(reader.Read());
                    Assert.Equal(9000, reader.GetInt32(0));
                    Assert.Equal("1000", reader.GetString(1));
                }
            }
        }
        finally
        {
            // Deletes the database too.
            Directory.Delete(folder, true);
        }
    }
}
