/*
 * Opens a SQLite database file and copies the first row of a query onto a new object. Each Open
 * runs the embedded Schema.sql script before returning the connection. First opens its own
 * connection for each call and disposes the connection, command and reader when it returns. DbPath
 * is read once, at type initialization, from the SQLiteDbPath app setting, falling back to
 * Common.db in the base directory; assigning it later changes where later calls open.
 */
using System;
using System.Configuration;
using System.IO;
using System.Reflection;
using Mono.Data.Sqlite;

namespace Common.Env
{
    /// <summary>
    /// SQLite 数据库访问
    /// 数据库文件位置取配置 SQLiteDbPath，默认为程序目录下的 Common.db
    /// </summary>
    public static class SQLiteWrapper
    {
        /// <summary>
        /// 数据库文件路径
        /// </summary>
        public static string DbPath { get; set; } = ConfigurationManager.AppSettings["SQLiteDbPath"] ?? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Common.db");

        /// <summary>
        /// 打开连接，并建立库中尚无的表
        /// </summary>
        public static SqliteConnection Open()
        {
            var connection = new SqliteConnection($"Data Source={DbPath}");
            connection.Open();
            // The script runs on every open, so it has to succeed against a database that already
            // has its tables.
            using (var reader = new StreamReader(typeof(SQLiteWrapper).Assembly.GetManifestResourceStream("Common.Env.Schema.sql")))
            using (var command = new SqliteCommand(reader.ReadToEnd(), connection))
            {
                command.ExecuteNonQuery();
            }
            return connection;
        }

        /// <summary>
        /// 查询第一行，按列名（不区分大小写）赋给 T 的属性；无数据返回 null
        /// </summary>
        public static T First<T>(string sql) where T : class, new()
        {
            using (var connection = Open())
            using (var command = new SqliteCommand(sql, connection))
            using (var reader = command.ExecuteReader())
            {
                if (!reader.Read())
                {
                    return null;
                }

                var result = new T();
                for (var i = 0; i < reader.FieldCount; i++)
                {
                    var property = typeof(T).GetProperty(reader.GetName(i), BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                    // Columns with no writable property of that name, and NULL values, are skipped
                    // and leave the property at its default.
                    if (property != null && property.CanWrite && !reader.IsDBNull(i))
                    {
                        property.SetValue(result, Convert.ChangeType(reader.GetValue(i), property.PropertyType));
                    }
                }
                return result;
            }
        }
    }
}
