/*
 * Runs a small SQLite timing test against the file SqliteTest.db. It rebuilds an employee table
 * and times inserting rows inside one transaction. It then reads the rows back and, in a second
 * transaction, updates and deletes rows one by one until it reaches firstname "1000". Both elapsed
 * times are printed to the console.
 */
using System;
using System.Data;
using System.Data.SQLite;

public class Test
{
    public Test()
    {}

    /// <summary>
    /// Builds the parameter through the command's own factory, so it works through the IDbCommand
    /// interface whatever the provider is.
    /// </summary>
    private static void AddParameter(IDbCommand command, string name, object value)
    {
        IDbDataParameter parameter = command.CreateParameter();
        parameter.ParameterName = name;
        parameter.Value = value;
        command.Parameters.Add(parameter);
    }

    public static void Main(string[] args)
    {
        string sConnection = @"Data Source=SqliteTest.db;version=3;";
        IDbConnection dbcon;
        dbcon = new SQLiteConnection(sConnection);
        dbcon.Open();

        IDbCommand dbcmdInsert, dbcmdUpdate;
        dbcmdInsert = dbcon.CreateCommand();
        dbcmdUpdate = dbcon.CreateCommand();
        string sql;

        // DROP fails when the table does not exist yet, such as on a first run, and the empty
        // catch lets the rebuild go on.
        try
        {
            sql = "DROP TABLE employee";
            dbcmdInsert.CommandText = sql;
            dbcmdInsert.ExecuteNonQuery();
        }
        catch{}

        sql = "CREATE TABLE employee ( firstname varchar(32), lastname varchar(32))";
        dbcmdInsert.CommandText = sql;
        dbcmdInsert.ExecuteNonQuery();

        // The unique index makes any insert with an already stored firstname throw.
        sql = "CREATE UNIQUE INDEX i_toto ON employee ( firstname ) ";
        dbcmdInsert.CommandText = sql;
        dbcmdInsert.ExecuteNonQuery();

        sql = "DELETE FROM employee ";
        dbcmdInsert.CommandText = sql;
        dbcmdInsert.ExecuteNonQuery();

        // Wrapping all inserts in one transaction commits them together rather than one by one.
        sql = "BEGIN TRANSACTION";
        dbcmdInsert.CommandText = sql;
        dbcmdInsert.ExecuteNonQuery();

        DateTime start = DateTime.Now;
        int steps = 10000;

        // With i from 1 up to steps - 1, this inserts 9999 rows whose two columns both hold i as
        // text.
        for (int i=1; i<steps; i++)
        {
            sql = "INSERT INTO employee VALUES( @firstname, @lastname)";
            dbcmdInsert.CommandText = sql;
            // The command is reused on every pass, so old parameters must be cleared or the names
            // would pile up.
            dbcmdInsert.Parameters.Clear();
            AddParameter(dbcmdInsert, "@firstname", i.ToString());
            AddParameter(dbcmdInsert, "@lastname", i.ToString());
            dbcmdInsert.ExecuteNonQuery();
        }
        dbcmdInsert.Parameters.Clear();
        Console.WriteLine("Insertion de " + steps + " enregistrements en " + (DateTime.Now - start).ToString());

        sql = "COMMIT TRANSACTION";
        dbcmdInsert.CommandText = sql;
        dbcmdInsert.ExecuteNonQuery();

        sql = "SELECT firstname, lastname FROM employee";
        dbcmdInsert.CommandText = sql;
        IDataReader reader = dbcmdInsert.ExecuteReader();

        start = DateTime.Now;
        sql = "BEGIN TRANSACTION";
        dbcmdUpdate.CommandText = sql;
        dbcmdUpdate.ExecuteNonQuery();

        int maxUpdate = 1000;
        string _firstname;
        string _lastname;
        while (reader.Read())
        {
            _firstname = reader.GetString(0);
            _lastname = reader.GetString(1);

            // Every firstname is a number in text form, so the parse holds, and the loop stops at
            // the row "1000" without touching it.
            if (int.Parse(_firstname) == maxUpdate)
                break;

            sql = "UPDATE employee SET firstname = firstname WHERE firstname = @firstname";
            dbcmdUpdate.CommandText = sql;
            dbcmdUpdate.Parameters.Clear();
            AddParameter(dbcmdUpdate, "@firstname", _firstname);
            dbcmdUpdate.ExecuteNonQuery();

            // No clear happens before this, so the DELETE reuses the @firstname parameter set for
            // the UPDATE.
            sql = "DELETE FROM employee WHERE firstname = @firstname";
            dbcmdUpdate.CommandText = sql;
            dbcmdUpdate.ExecuteNonQuery();
        }
        dbcmdUpdate.Parameters.Clear();
        reader.Close();

        sql = "COMMIT TRANSACTION";
        dbcmdUpdate.CommandText = sql;
        dbcmdUpdate.ExecuteNonQuery();

        Console.WriteLine("Update de " + maxUpdate + " enregistrements en " + (DateTime.Now - start).ToString());
        reader.Close();
        reader = null;

         // clean up
        dbcmdInsert.Dispose();
        dbcmdInsert = null;

        // clean up
        dbcon.Close();
        dbcon = null;

        Console.WriteLine("Test Succeffuly completed!!");

        // Keeps the console open until a key is pressed.
        Console.ReadKey();

    }
}
