/*
 * Exercises the EllaTix data layer on SQLite. It uses a mapped Reading class and a database method
 * with one SQL body per DBMS, and saves, loads, lists, deletes and queries through them. Most
 * tests go through OnTestDatabase, which picks the SQLite provider for the call, points it at a
 * fresh temporary file, creates the ExceptionLog and Reading tables, and then runs the test body.
 * Dispose deletes the file afterwards. The remaining tests call OnDatabase alone to reach an empty
 * or unopenable database, then check the SQLite error texts and the event-log fallback of
 * exception logging.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using EllaTix;
using Xunit;

namespace Tests.EllaTixFramework
{
    /// <summary>
    /// The names given to DBClass and DBProp match the table and columns that Schema creates.
    /// </summary>
    [DBClass("Reading")]
    public class Reading : BaseDBObject
    {
        /// <summary>
        /// Fields start at MinValue; the CRUD test shows an unset Count and Date come back as
        /// MinValue. A ReadingID of long.MinValue is the key before Save, which the tests expect
        /// Save to replace with the inserted row's key.
        /// </summary>
        long _ReadingID = long.MinValue;
        string _Name = string.Empty;
        DateTime _Date = DateTime.MinValue;
        int _Count = int.MinValue;

        [DBProp("ReadingID", IsPrimaryKey = true)]
        public long ReadingID { get { return _ReadingID; } set { _ReadingID = value; } }

        [DBProp("Name", MaxLength = 255)]
        public string Name { get { return _Name; } set { _Name = value; } }

        [DBProp("Date")]
        public DateTime Date { get { return _Date; } set { _Date = value; } }

        [DBProp("Count", AllowNull = true)]
        public int Count { get { return _Count; } set { _Count = value; } }

        /// <summary>
        /// Active has no backing field with a start value, so a new Reading starts as false.
        /// </summary>
        [DBProp("Active")]
        public bool Active { get; set; }
    }

    [DBMethod("Reading_CountAbove")]
    [DBMethodBody(DBMS.SQLServer2008, "SELECT SUM([Count]) FROM dbo.[Reading] WHERE [Count] > @Min AND Name = @Name")]
    [DBMethodBody(DBMS.SQLite, "SELECT SUM(Count) FROM Reading WHERE Count > @Min AND Name = @Name")]
    class SumCountAbove : BaseDBMethod
    {
        [DBMethodParam("Min", typeof(int))]
        public int Min { get; private set; }

        [DBMethodParam("Name", typeof(string))]
        public string Name { get; private set; }

        /// <summary>
        /// Builds the method object with both parameters and returns the query's single value as a
        /// long.
        /// </summary>
        public static long Exec(int min, string name)
        {
            return new SumCountAbove { Min = min, Name = name }.ToScalarValue<long>();
        }
    }

    /// <summary>
    /// Each test runs on its own SQLite file, through UsingProvider so that the provider is this thread's only.
    /// </summary>
    [Collection("Database")]
    public class DatabaseTests : IDisposable
    {
        /// <summary>
        /// xUnit builds one instance per test, so each test gets its own file name and never shares
        /// a database.
        /// </summary>
        readonly string _File = Path.Combine(Path.GetTempPath(), "ellatix-" + Guid.NewGuid().ToString("N") + ".db");

        /// <summary>
        /// The script runs as one multi-statement command; its ExceptionLog columns match the
        /// properties the logging test reads back.
        /// </summary>
        const string Schema = @"
CREATE TABLE ExceptionLog (ExceptionLogID INTEGER PRIMARY KEY, ExceptionDate DATETIME, InnerException VARCHAR, StackTrace VARCHAR, Message VARCHAR, Source VARCHAR);
CREATE TABLE Reading (ReadingID INTEGER PRIMARY KEY, Name VARCHAR, Date DATETIME, Count INTEGER NULL, Active BIT);";

        /// <summary>
        /// The connection string is set inside the UsingProvider callback, so it changes only the
        /// provider chosen for this call.
        /// </summary>
        void OnDatabase(string connectionString, Action action)
        {
            Database.UsingProvider("SQLite", () =>
            {
                Database.DefaultProvider.ConnectionString = connectionString;
                action();
            });
        }

        void OnTestDatabase(Action action)
        {
            // Pooling=False leaves no pooled connection holding the file once the test ends.
            OnDatabase("Data Source=" + _File + ";Pooling=False", () =>
            {
                // The schema is created on every call, so each test starts with empty tables in a
                // new file.
                Database.ExecuteNonQuery(Schema);
                action();
            });
        }

        public void Dispose()
        {
            // File.Delete does nothing when the file was never created, as in the tests that only
            // reach an unopenable path.
            File.Delete(_File);
        }

        [Fact]
        public void ExceptionLogIsStoredAndLoadedBackById()
        {
            OnTestDatabase(() =>
            {
                Exception ex;
                // Throwing and catching gives the exception a stack trace that names this test
                // method, which the StackTrace assertion checks.
                try { throw new InvalidOperationException("sensor 42 lost", new TimeoutException("no answer")); }
                catch (Exception e) { ex = e; }

                ExceptionLog logged = ExceptionLog.Log(ex);
                ExceptionLog loaded = ExceptionLog.Load(logged.ExceptionLogID);

                Assert.NotEqual(long.MinValue, logged.ExceptionLogID);
                Assert.Equal("sensor 42 lost", loaded.Message);
                Assert.Contains("no answer", loaded.InnerException);
                Assert.Contains("ExceptionLogIsStoredAndLoadedBackById", loaded.StackTrace);
                // Compares only up to whole seconds ("s" format), so any sub-second difference
                // after the round trip does not fail the test.
                Assert.Equal(logged.ExceptionDate.ToString("s"), loaded.ExceptionDate.ToString("s"));
            });
        }

        [Fact]
        public void DBClassObjectIsSavedUpdatedListedAndDeleted()
        {
            OnTestDatabase(() =>
            {
                Reading first = new Reading { Name = "first", Date = new DateTime(2024, 5, 6, 7, 8, 9), Count = 3, Active = true };
                first.Save();
                Reading second = new Reading { Name = "second" };
                second.Save();
                // Both Save calls on new objects inserted rows, so each got its own key.
                Assert.NotEqual(first.ReadingID, second.ReadingID);

                Reading loaded = BaseDBObject.Load<Reading>(first.ReadingID);
                Assert.Equal(new DateTime(2024, 5, 6, 7, 8, 9), loaded.Date);
                Assert.True(loaded.Active);
                loaded.Name = "renamed";
                loaded.Save();   // a loaded object updates, it does not insert again

                List<Reading> all = BaseDBObject.LoadAll<Reading>();
                Assert.Equal(2, all.Count);
                Assert.Equal("renamed", all.Single(r => r.ReadingID == first.ReadingID).Name);
                Reading unset = all.Single(r => r.ReadingID == second.ReadingID);
                Assert.Equal(int.MinValue, unset.Count);      // MinValue is stored as NULL and comes back as MinValue
                Assert.Equal(DateTime.MinValue, unset.Date);
                // LoadByForeignKey filters on the named column; only the second row has Name
                // "second".
                Assert.Single(BaseDBObject.LoadByForeignKey<Reading>("Name", "second"));

                loaded.Delete();
                // Load returns null for a key that no longer exists, rather than throwing.
                Assert.Null(BaseDBObject.Load<Reading>(first.ReadingID));
                Assert.Single(BaseDBObject.LoadAll<Reading>());
            });
        }

        [Fact]
        public void ForceInsertKeepsTheKeyAndRefusesItTwice()
        {
            OnTestDatabase(() =>
            {
                Reading sensor = new Reading { ReadingID = 150123, Name = "device id" };
                // ForceInsert writes the row with the key already set on the object; a second call
                // repeats the same primary key, which the next assertion expects to throw.
                sensor.ForceInsert();

                Assert.Equal("device id", BaseDBObject.Load<Reading>(150123).Name);
                Assert.ThrowsAny<Exception>(() => sensor.ForceInsert());
            });
        }

        [Fact]
        public void DBMethodRunsItsSQLiteBodyWithParameters()
        {
            OnTestDatabase(() =>
            {
                foreach (int count in new[] { 1, 5, 7 })
                    new Reading { Name = "a", Count = count }.Save();
                new Reading { Name = "b", Count = 9 }.Save();

                // Only the "a" rows above 2 are summed, 5 + 7 = 12; the row with 9 is left out by
                // its name "b".
                Assert.Equal(12, SumCountAbove.Exec(2, "a"));
                Assert.Equal(0, SumCountAbove.Exec(100, "a"));   // SUM of no rows is NULL: the default
            });
        }

        [Fact]
        public void SQLiteErrorTextsReachTheCaller()
        {
            // The gateway service creates its database when it sees these texts.
            OnDatabase("Data Source=" + _File + ";Pooling=False", () =>
            {
                // No schema was created on this connection, so reading the Reading table must
                // fail.
                Exception noTable = Assert.ThrowsAny<Exception>(() => BaseDBObject.LoadAll<Reading>());
                Assert.Contains("no such table", noTable.Message.ToLower());
            });
            // The path puts a folder under the database file's own name, which cannot exist, so
            // SQLite cannot open it.
            OnDatabase("Data Source=" + Path.Combine(_File, "missing", "x.db"), () =>
            {
                Exception noFile = Assert.ThrowsAny<Exception>(() => Database.ExecuteNonQuery("SELECT 1;"));
                Assert.Contains("unable to open database file", noFile.Message.ToLower());
            });
        }

        [Fact]
        public void ExceptionLogFallsBackToTheEventLogWhenTheDatabaseCannotBeOpened()
        {
            // A GUID in the message lets the assertions find this run's entries in a log file that
            // may hold earlier runs.
            string marker = "unreachable database " + Guid.NewGuid();
            OnDatabase("Data Source=" + Path.Combine(_File, "missing", "x.db"), () =>
            {
                ExceptionLog.Log(new Exception(marker));
                new Exception("inner").Log(marker + " context");
            });

            // With the database unopenable, both calls are expected to have written to
            // RIEventLog.log in the test's base directory, each message on its own "Message: "
            // line.
            string log = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "RIEventLog.log"));
            Assert.Contains("Message: " + marker, log);
            Assert.Contains("Message: " + marker + " context", log);
        }
    }
}
