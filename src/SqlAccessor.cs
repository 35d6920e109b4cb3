using System;
using System.Collections;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;

namespace Obvifen.PRIVAVEX.DataAccess
{
	/// <summary>
	/// Runs stored procedures on SQL Server for the Vault objects. The connection string is read
	/// from appSettings by key; database errors leave as SqlException so that VaultException can
	/// classify them.
	/// </summary>
	public class SqlAccessor
	{
		#region Public Enumerations

		/// <summary>Parameter types as the Vault objects name them.</summary>
		public enum DataTypes
		{
			String,
			VarChar,
			TYPE_VARCHAR,
			Integer,
			Int,
			TYPE_BIGINT,
			DateTime
		}

		/// <summary>Direction of a stored procedure parameter.</summary>
		public enum ParamDirections
		{
			Input,
			Output
		}

		#endregion

		#region Parameter

		/// <summary>
		/// One stored procedure parameter: name (with the @), type, direction, value and size.
		/// </summary>
		public class Parameter
		{
			public string Name;
			public DataTypes DataType;
			public ParamDirections Direction;
			public object Value;
			public int Size;

			public Parameter(string name, DataTypes dataType, ParamDirections direction, object value, int size)
			{
				Name = name;
				DataType = dataType;
				Direction = direction;
				Value = value;
				Size = size;
			}
		}

		#endregion

		private string connectionString;

		#region Constructors

		/// <summary>Uses the appSettings key ConnectionString.</summary>
		public SqlAccessor() : this("")
		{
		}

		/// <summary>Uses the connection string kept in appSettings under the given key.</summary>
		public SqlAccessor(string connectionStringKey)
		{
			if (connectionStringKey == null || connectionStringKey.Length == 0)
			{
				connectionStringKey = "ConnectionString";
			}
			connectionString = ConfigurationSettings.AppSettings[connectionStringKey];
		}

		#endregion

		#region Stored Procedures

		/// <summary>
		/// Runs the procedure on a connection of its own; closing the reader closes the connection.
		/// </summary>
		public SqlDataReader RunSPReturnDataReader(string spName, ref ArrayList parameters)
		{
			SqlConnection conn = new SqlConnection(connectionString);
			try
			{
				conn.Open();
				return BuildCommand(spName, parameters, conn, null).ExecuteReader(CommandBehavior.CloseConnection);
			}
			catch
			{
				conn.Close();
				throw;
			}
		}

		/// <summary>Runs the procedure on a connection of its own.</summary>
		public void RunSP(string spName, ref ArrayList parameters)
		{
			using (SqlConnection conn = new SqlConnection(connectionString))
			{
				conn.Open();
				BuildCommand(spName, parameters, conn, null).ExecuteNonQuery();
			}
		}

		/// <summary>Runs the procedure in the caller's connection and transaction.</summary>
		public void RunSP(string spName, ref ArrayList parameters, ref SqlConnection conn, ref SqlTransaction trans)
		{
			BuildCommand(spName, parameters, conn, trans).ExecuteNonQuery();
		}

		/// <summary>
		/// Runs the procedure on a connection of its own and returns the integer output parameter
		/// named outputName, which is added here.
		/// </summary>
		public int RunSPReturnNumber(string spName, string outputName, ref ArrayList parameters)
		{
			SqlConnection conn = new SqlConnection(connectionString);
			SqlTransaction trans = null;
			try
			{
				conn.Open();
				return RunSPReturnNumber(spName, outputName, ref parameters, ref conn, ref trans);
			}
			finally
			{
				conn.Close();
			}
		}

		/// <summary>
		/// Runs the procedure in the caller's connection and transaction and returns the integer
		/// output parameter named outputName, which is added here.
		/// </summary>
		public int RunSPReturnNumber(string spName, string outputName, ref ArrayList parameters, ref SqlConnection conn, ref SqlTransaction trans)
		{
			SqlCommand command = BuildCommand(spName, parameters, conn, trans);
			SqlParameter output = command.Parameters.Add(outputName, SqlDbType.Int);
			output.Direction = ParameterDirection.Output;
			command.ExecuteNonQuery();
			return Convert.ToInt32(output.Value);
		}

		private static SqlCommand BuildCommand(string spName, ArrayList parameters, SqlConnection conn, SqlTransaction trans)
		{
			SqlCommand command = new SqlCommand(spName, conn, trans);
			command.CommandType = CommandType.StoredProcedure;
			foreach (Parameter parameter in parameters)
			{
				SqlParameter sqlParameter = command.Parameters.Add(parameter.Name, ToSqlDbType(parameter.DataType), parameter.Size);
				sqlParameter.Direction = parameter.Direction == ParamDirections.Output ? ParameterDirection.Output : ParameterDirection.Input;
				sqlParameter.Value = parameter.Value == null ? DBNull.Value : parameter.Value;
			}
			return command;
		}

		private static SqlDbType ToSqlDbType(DataTypes dataType)
		{
			switch (dataType)
			{
				case DataTypes.Integer:
				case DataTypes.Int:
					return SqlDbType.Int;
				case DataTypes.TYPE_BIGINT:
					return SqlDbType.BigInt;
				case DataTypes.DateTime:
					return SqlDbType.DateTime;
				default:
					return SqlDbType.VarChar;
			}
		}

		#endregion

		#region Field Helpers

		/// <summary>The column's text; "" for DBNull.</summary>
		public static string GetStringValue(SqlDataReader reader, string field)
		{
			return ToStringValue(reader[field]);
		}

		/// <summary>The column's text; "" for DBNull.</summary>
		public static string GetStringValue(DataRowView row, string field)
		{
			return ToStringValue(row[field]);
		}

		/// <summary>The column as an integer; 0 for DBNull.</summary>
		public static int GetIntValue(SqlDataReader reader, string field)
		{
			return ToIntValue(reader[field]);
		}

		/// <summary>The column as an integer; 0 for DBNull.</summary>
		public static int GetIntValue(DataRowView row, string field)
		{
			return ToIntValue(row[field]);
		}

		/// <summary>True when the value fits a varchar of maxLength.</summary>
		public static bool IsValidVarChar(string value, int maxLength)
		{
			return value == null || value.Length <= maxLength;
		}

		private static string ToStringValue(object value)
		{
			return value == DBNull.Value ? "" : value.ToString();
		}

		private static int ToIntValue(object value)
		{
			return value == DBNull.Value ? 0 : Convert.ToInt32(value);
		}

		#endregion
	}
}
