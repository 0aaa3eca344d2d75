// A stand-in for SQL Server, which can't be had on these machines: a connection to an in-memory
// SQLite database (Microsoft.Data.Sqlite) that takes the T-SQL the lookups send. Three-part names
// name the object in its one database, IsNull becomes ifnull, #name is a temp table of the
// connection, and CREATE PROCEDURE keeps a procedure that EXECUTE runs with its arguments bound.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

namespace Stubs
{
    /// <summary>
    /// A connection to the stand-in's in-memory database, handed to DataLib in place of a SqlConnection
    /// </summary>
    public class SqlServerStandIn : SqliteConnection
    {
        internal readonly Dictionary<string, Procedure> Procedures = new Dictionary<string, Procedure>(StringComparer.OrdinalIgnoreCase);

        /// <summary>Constructor</summary>
        public SqlServerStandIn() : base("Data Source=:memory:")
        {
        }

        // IDbConnection.CreateCommand comes here; the queries that Microsoft.Data.Sqlite runs for
        // itself call CreateCommand() and pass untouched.
        protected override DbCommand CreateDbCommand()
        {
            return new TSqlCommand { Connection = this };
        }
    }

    internal class Procedure
    {
        internal List<string> ParameterNames = new List<string>();
        internal string Body;
    }

    internal class TSqlCommand : SqliteCommand
    {
        private static readonly Regex CreateProcedure = new Regex(@"^\s*CREATE\s+PROC(?:EDURE)?\s+([\w.]+)(.*?)\s+AS\s+(.*)$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
        private static readonly Regex Execute = new Regex(@"^\s*(EXEC(?:UTE)?\s+)?([\w.]+)(.*)$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
        private static readonly Regex Argument = new Regex(@"'(?:[^']|'')*'|[^,\s]+");
        private static readonly Regex ParameterName = new Regex(@"@\w+");
        // Each rewrite passes over 'text' literals: the first alternative matches them whole.
        private static readonly Regex ThreePartName = new Regex(@"'(?:[^']|'')*'|\b\w+\.\w+\.(\w+)\b");
        private static readonly Regex TempTable = new Regex(@"'(?:[^']|'')*'|(?<![\w\[])#(\w+)");
        private static readonly Regex IsNull = new Regex(@"'(?:[^']|'')*'|\bIsNull\s*\(", RegexOptions.IgnoreCase);

        public override SqliteDataReader ExecuteReader(CommandBehavior behavior)
        {
            CommandText = Translate(CommandText);
            return base.ExecuteReader(behavior);
        }

        private string Translate(string text)
        {
            Dictionary<string, Procedure> procedures = ((SqlServerStandIn)Connection).Procedures;

            Match match = CreateProcedure.Match(text);
            if (match.Success)
            {
                Procedure procedure = new Procedure { Body = match.Groups[3].Value };
                foreach (Match name in ParameterName.Matches(match.Groups[2].Value))
                    procedure.ParameterNames.Add(name.Value);

                procedures[LastPart(match.Groups[1].Value)] = procedure;
                return ";";
            }

            match = Execute.Match(text);
            string procedureName = LastPart(match.Groups[2].Value);
            if (match.Groups[1].Success || procedures.ContainsKey(procedureName))
            {
                Procedure procedure;
                if (!procedures.TryGetValue(procedureName, out procedure))
                    throw new InvalidOperationException("Could not find stored procedure '" + procedureName + "'.");

                MatchCollection arguments = Argument.Matches(match.Groups[3].Value);
                for (int i = 0; i < arguments.Count; i++)
                    Parameters.AddWithValue(procedure.ParameterNames[i], Literal(arguments[i].Value));

                text = procedure.Body;
            }

            text = Rewrite(ThreePartName, text, "$1");
            text = Rewrite(TempTable, text, "temp.[#$1]");
            return Rewrite(IsNull, text, "ifnull(");
        }

        private static string Rewrite(Regex regex, string text, string replacement)
        {
            return regex.Replace(text, match => match.Value.StartsWith("'") ? match.Value : match.Result(replacement));
        }

        private static string LastPart(string name)
        {
            return name.Substring(name.LastIndexOf('.') + 1);
        }

        private static object Literal(string argument)
        {
            long number;
            double real;

            if (argument.StartsWith("'"))
                return argument.Substring(1, argument.Length - 2).Replace("''", "'");
            if (string.Equals(argument, "True", StringComparison.OrdinalIgnoreCase))
                return 1L;
            if (string.Equals(argument, "False", StringComparison.OrdinalIgnoreCase))
                return 0L;
            if (long.TryParse(argument, NumberStyles.Integer, CultureInfo.InvariantCulture, out number))
                return number;
            if (double.TryParse(argument, NumberStyles.Float, CultureInfo.InvariantCulture, out real))
                return real;
            return argument;
        }
    }
}
