/*
 * Test helpers that read rows back from the test database through SqlAccessor, and open raw
 * connections for tests that manage their own transactions.
 */
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.Data.SqlClient;
using Obvifen.PRIVAVEX.DataAccess;

namespace Obvifen.PRIVAVEX.Vault.Toolkit.Tests
{
	/// <summary>Reads the test database through the toolkit's SqlAccessor.</summary>
	public static class Db
	{
		/// <summary>
		/// Runs the procedure with one input parameter of size 255 and copies each row into a
		/// dictionary keyed by column name. The keys ignore case, so tests can index columns
		/// without matching it. The reader is disposed before the rows are returned.
		/// </summary>
		public static List<Dictionary<string, object>> Rows(string procedure, string parameter, SqlAccessor.DataTypes type, object value)
		{
			ArrayList parameters = new ArrayList();
			parameters.Add(new SqlAccessor.Parameter(parameter, type, SqlAccessor.ParamDirections.Input, value, 255));
			List<Dictionary<string, object>> rows = new List<Dictionary<string, object>>();
			using (SqlDataReader reader = new SqlAccessor().RunSPReturnDataReader(procedure, ref parameters))
			{
				while (reader.Read())
				{
					Dictionary<string, object> row = new Dictionary<string, object>(System.StringComparer.OrdinalIgnoreCase);
					for (int i = 0; i < reader.FieldCount; i++) row[reader.GetName(i)] = reader.GetValue(i);
					rows.Add(row);
				}
			}
			return rows;
		}

		/// <summary>
		/// Opens a connection from the ConnectionString app setting. The caller owns the connection
		/// and must dispose it.
		/// </summary>
		public static SqlConnection Open()
		{
			SqlConnection conn = new SqlConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
			conn.Open();
			return conn;
		}
	}
}
