// Stand-in for the Jet OLE DB provider (System.Data.OleDb with Microsoft.Jet.OLEDB.4.0), which
// Mono lacks: it holds only the members that AccessDBUtil calls and hands the work to SQLite
// through Mono.Data.Sqlite. The Data Source file is an SQLite database; when it does not exist it
// is created and the .sql file of the same name beside it is run. Built only off Windows.
using System;
using System.Data;
using System.IO;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
    public class OleDbConnection
    {
        internal SqliteConnection Inner;

        private string _file;

        public OleDbConnection(string connectionString)
        {
            Match m = Regex.Match(connectionString, @"Data Source\s*=\s*([^;]+)", RegexOptions.IgnoreCase);
            _file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, m.Groups[1].Value.Trim());
            Inner = new SqliteConnection("Data Source=" + _file);
        }

        public void Open()
        {
            string schema = File.Exists(_file) ? null : File.ReadAllText(Path.ChangeExtension(_file, ".sql"));
            Inner.Open();
            if (schema != null)
            {
                using (SqliteCommand create = new SqliteCommand(schema, Inner))
                {
                    create.ExecuteNonQuery();
                }
            }
        }

        public void Close()
        {
            Inner.Close();
        }
    }

    public class OleDbParameterCollection
    {
        private SqliteParameterCollection _inner;

        internal OleDbParameterCollection(SqliteParameterCollection inner)
        {
            _inner = inner;
        }

        /// <summary>
        /// OLE DB parameters are positional '?', so the name is not handed on.
        /// </summary>
        public void AddWithValue(string parameterName, object value)
        {
            _inner.Add(new SqliteParameter { Value = value });
        }
    }

    public class OleDbCommand
    {
        internal SqliteCommand Inner;

        public OleDbCommand(string cmdText, OleDbConnection connection)
        {
            // Jet's "select top N ..." is SQLite's "select ... limit N".
            cmdText = Regex.Replace(cmdText, @"^\s*select\s+top\s+(\d+)\s+(.*)$", "select $2 limit $1",
                RegexOptions.IgnoreCase | RegexOptions.Singleline);
            Inner = new SqliteCommand(cmdText, connection.Inner);
            Parameters = new OleDbParameterCollection(Inner.Parameters);
        }

        public OleDbParameterCollection Parameters;

        public int ExecuteNonQuery()
        {
            return Inner.ExecuteNonQuery();
        }

        public object ExecuteScalar()
        {
            return Inner.ExecuteScalar();
        }
    }

    public class OleDbDataAdapter
    {
        internal SqliteDataAdapter Inner;

        public OleDbDataAdapter(string selectCommandText, OleDbConnection selectConnection)
        {
            SelectCommand = new OleDbCommand(selectCommandText, selectConnection);
            Inner = new SqliteDataAdapter(SelectCommand.Inner);
        }

        public OleDbCommand SelectCommand;

        public int Fill(DataSet dataSet, string srcTable)
        {
            return Inner.Fill(dataSet, srcTable);
        }

        public int Update(DataTable dataTable)
        {
            return Inner.Update(dataTable);
        }
    }

    public class OleDbCommandBuilder
    {
        private SqliteCommandBuilder _inner;

        public OleDbCommandBuilder(OleDbDataAdapter adapter)
        {
            _inner = new SqliteCommandBuilder(adapter.Inner);
        }

        public string QuotePrefix
        {
            get { return _inner.QuotePrefix; }
            set { _inner.QuotePrefix = value; }
        }

        public string QuoteSuffix
        {
            get { return _inner.QuoteSuffix; }
            set { _inner.QuoteSuffix = value; }
        }
    }
}
