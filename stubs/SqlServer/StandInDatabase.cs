// Stands in for the database engine of a SQL Server: an in-memory SQLite database does the real
// work. T-SQL is passed on as it stands, save for the few forms SQLite lacks: CREATE SCHEMA (an
// attached database of that name), CREATE PROCEDURE (the body is kept and run when a remote procedure
// call names it, with the call's parameters bound by name), the "(max)" length and GETUTCDATE().
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace Solmeren.Stubs.SqlServer
{
    /// <summary>One result set: column names and declared types, and the rows.</summary>
    public sealed class ResultSet
    {
        public readonly List<string> Names = new List<string>();
        public readonly List<string> Types = new List<string>();
        public readonly List<object[]> Rows = new List<object[]>();
    }

    /// <summary>What a batch or a procedure call gives back.</summary>
    public sealed class BatchResult
    {
        public readonly List<ResultSet> Sets = new List<ResultSet>();
        public int RecordsAffected;
    }

    public sealed class StandInDatabase
    {
        /// <summary>The datetime text form SQLite compares as text; GETUTCDATE() and datetime parameters use it.</summary>
        public const string DateTimeFormat = "yyyy-MM-dd HH:mm:ss.fff";

        static readonly Regex CreateSchema = new Regex(@"^\s*CREATE\s+SCHEMA\s+\[?(\w+)\]?\s*;?\s*$", RegexOptions.IgnoreCase);
        static readonly Regex CreateProcedure = new Regex(@"^\s*CREATE\s+PROC(?:EDURE)?\s+([\w.\[\]]+)(.*?)\bAS\b(.*)$", RegexOptions.IgnoreCase | RegexOptions.Singleline);

        readonly SqliteConnection connection;
        readonly Dictionary<string, string> procedures = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        static StandInDatabase()
        {
            SqliteFunction.RegisterFunction(typeof(GetUtcDate));
        }

        public StandInDatabase()
        {
            connection = new SqliteConnection("Data Source=:memory:");
            connection.Open();
        }

        /// <summary>Runs a script of batches separated by GO lines, as sqlcmd sends them; "--" comments are dropped.</summary>
        public void RunScript(string script)
        {
            script = Regex.Replace(script, "--[^\n]*", string.Empty);
            foreach (string batch in Regex.Split(script, @"^\s*GO\s*$", RegexOptions.Multiline | RegexOptions.IgnoreCase))
            {
                if (batch.Trim().Length != 0)
                {
                    Execute(batch, null);
                }
            }
        }

        /// <summary>Runs one batch; parameters are bound by name (with their '@').</summary>
        public BatchResult Execute(string batch, IDictionary<string, object> parameters)
        {
            lock (connection)
            {
                Match match = CreateSchema.Match(batch);
                if (match.Success)
                {
                    return Run("ATTACH DATABASE ':memory:' AS " + match.Groups[1].Value, null);
                }
                match = CreateProcedure.Match(batch);
                if (match.Success)
                {
                    procedures[Unquote(match.Groups[1].Value)] = match.Groups[3].Value;
                    return new BatchResult();
                }
                return Run(batch, parameters);
            }
        }

        /// <summary>Runs a stored procedure's body with the call's parameters.</summary>
        public BatchResult Call(string procedure, IDictionary<string, object> parameters)
        {
            lock (connection)
            {
                string body;
                if (!procedures.TryGetValue(Unquote(procedure), out body))
                {
                    throw new InvalidOperationException("Could not find stored procedure '" + procedure + "'.");
                }
                return Run(body, parameters);
            }
        }

        static string Unquote(string name)
        {
            return name.Replace("[", string.Empty).Replace("]", string.Empty);
        }

        BatchResult Run(string text, IDictionary<string, object> parameters)
        {
            var result = new BatchResult();
            using (var command = connection.CreateCommand())
            {
                command.CommandText = Regex.Replace(text, @"\(\s*max\s*\)", string.Empty, RegexOptions.IgnoreCase);
                if (parameters != null)
                {
                    foreach (var parameter in parameters)
                    {
                        object value = parameter.Value is DateTime
                            ? ((DateTime)parameter.Value).ToString(DateTimeFormat, CultureInfo.InvariantCulture)
                            : parameter.Value ?? DBNull.Value;
                        command.Parameters.Add(new SqliteParameter(parameter.Key, value));
                    }
                }
                using (var reader = command.ExecuteReader())
                {
                    do
                    {
                        if (reader.FieldCount == 0)
                        {
                            continue;
                        }
                        var set = new ResultSet();
                        for (int i = 0; i < reader.FieldCount; i++)
                        {
                            set.Names.Add(reader.GetName(i));
                            set.Types.Add(reader.GetDataTypeName(i));
                        }
                        while (reader.Read())
                        {
                            var row = new object[reader.FieldCount];
                            for (int i = 0; i < row.Length; i++)
                            {
                                // The raw stored value; the TDS writer converts it to the column's type.
                                row[i] = reader.IsDBNull(i) ? null : reader.GetValue(i);
                            }
                            set.Rows.Add(row);
                        }
                        result.Sets.Add(set);
                    }
                    while (reader.NextResult());
                    result.RecordsAffected = Math.Max(reader.RecordsAffected, 0);
                }
            }
            return result;
        }

        /// <summary>T-SQL's GETUTCDATE(), in the text form datetime values are kept in.</summary>
        [SqliteFunction(Name = "GETUTCDATE", Arguments = 0, FuncType = FunctionType.Scalar)]
        sealed class GetUtcDate : SqliteFunction
        {
            public override object Invoke(object[] args)
            {
                return DateTime.UtcNow.ToString(DateTimeFormat, CultureInfo.InvariantCulture);
            }
        }
    }
}
