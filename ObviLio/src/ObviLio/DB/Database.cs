using System;
using System.IO;
using System.Threading;
using ObviLio.Data;
using SQLite;

namespace ObviLio.DB
{
    /// <summary>
    /// The local SQLite database, a file in the Personal folder. The connection follows that
    /// folder, so a new folder gets its own database.
    /// </summary>
    public static class Database
    {
        public const string FileName = "ObviLio.db3";
        /// <summary>
        /// False until the tables exist; set back to false after DropTables.
        /// </summary>
        public static bool initialized;
        static SQLiteAsyncConnection connection;
        static string connectionPath;
        static readonly object locker = new object();
        static readonly Type[] Tables = { typeof(AppUser), typeof(PreUseCheckUserForm), typeof(PreUseCheckUserFormItem), typeof(PreUseCheckUserFormItemIssue),
            typeof(PreUseCheckTemplateForm), typeof(PreUseCheckTemplateItem), typeof(PreUseCheckTemplateItemReference) };

        public static string DatabasePath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal, Environment.SpecialFolderOption.Create), FileName);

        public static SQLiteAsyncConnection GetConnection(CancellationToken cancellationToken = default)
        {
            cancellationToken.ThrowIfCancellationRequested();
            string path = DatabasePath;
            lock (locker)
            {
                if (connection == null || connectionPath != path)
                {
                    connection = new SQLiteAsyncConnection(path);
                    connectionPath = path;
                    initialized = false;
                }
                if (!initialized)
                {
                    using (var db = new SQLiteConnection(path))
                    {
                        db.CreateTables(CreateFlags.None, Tables);
                    }
                    initialized = true;
                }
                return connection;
            }
        }

        /// <summary>
        /// Drops every table; returns the number dropped, or null when it failed.
        /// </summary>
        public static int? DropTables()
        {
            try
            {
                lock (locker)
                {
                    using (var db = new SQLiteConnection(DatabasePath))
                    {
                        foreach (Type table in Tables)
                        {
                            db.DropTable(db.GetMapping(table));
                        }
                        return Tables.Length;
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                return null;
            }
        }
    }
}
