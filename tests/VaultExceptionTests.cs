/*
 * Checks that VaultException writes its error to the database once and records the user, the task,
 * the stack trace and any SQL details. Rows are read back through the GetErrors procedure.
 */
using System;
using System.Collections;
using System.Data.SqlClient;
using Obvifen.PRIVAVEX.DataAccess;
using Xunit;

namespace Obvifen.PRIVAVEX.Vault.Toolkit.Tests
{
	public class VaultExceptionTests
	{
		[Fact]
		public void HandledExceptionWritesOneErrorRow()
		{
			// A GUID in the message lets GetErrors find only this test's row.
			string message = "Test.Handled failure " + Guid.NewGuid();
			// With these arguments the exception is handled as it is built, so it already has an
			// id.
			VaultException ex = new VaultException(new InvalidOperationException(message), "tester", "testing", true, false);
			Assert.True(ex.ExceptionHandled);
			Assert.True(ex.ExceptionID > 0);

			// Later Handle calls still return true but add no row, as the single-row check below
			// shows.
			Assert.True(ex.Handle(ex, "someone else"));
			Assert.True(ex.Handle(ex));
			var rows = Db.Rows("GetErrors", "@ErrorMessage", SqlAccessor.DataTypes.VarChar, message);
			Assert.Single(rows);
			Assert.Equal(ex.ExceptionID, rows[0]["ErrorID"]);
			Assert.Equal("tester", rows[0]["LogonUser"]);
			Assert.Equal("testing", rows[0]["CurrentTask"]);

			Exception caught;
			// Throwing and then catching gives the exception a stack trace to store.
			try { throw new InvalidOperationException(message + " wrapped"); } catch (Exception e) { caught = e; }
			Assert.True(new VaultException("while testing").Handle(caught, "tester"));
			rows = Db.Rows("GetErrors", "@ErrorMessage", SqlAccessor.DataTypes.VarChar, message + " wrapped");
			Assert.Single(rows);
			Assert.Equal(caught.StackTrace, rows[0]["StackTrace"]);
		}

		[Fact]
		public void SqlExceptionIsClassifiedWithItsDetails()
		{
			ArrayList parameters = new ArrayList();
			parameters.Add(new SqlAccessor.Parameter("@Name", SqlAccessor.DataTypes.VarChar, SqlAccessor.ParamDirections.Input, "Test.Sql", 50));
			string procedure = "NoSuchProcedure_" + Guid.NewGuid().ToString("N");
			// Calling a procedure that does not exist makes SqlAccessor throw a SqlException.
			SqlException sqlEx = Assert.Throws<SqlException>(() => new SqlAccessor().RunSP(procedure, ref parameters));

			// Built with these three arguments, the exception is not handled until Handle is
			// called.
			VaultException ex = new VaultException(sqlEx, "", "calling a missing procedure");
			Assert.False(ex.ExceptionHandled);
			Assert.True(ex.Handle(sqlEx));
			Assert.True(ex.ExceptionID > 0);
			// AdditionalInfo carries the SQL error number and the procedure name.
			Assert.Contains("SQL Error Number - 50000", ex.AdditionalInfo);
			Assert.Contains("Stored Procedure - " + procedure, ex.AdditionalInfo);

			var rows = Db.Rows("GetErrors", "@ErrorMessage", SqlAccessor.DataTypes.VarChar, sqlEx.Message);
			Assert.Single(rows);
			// The stored error message ends with AdditionalInfo.
			Assert.EndsWith(ex.AdditionalInfo, (string)rows[0]["ErrorMessage"]);
		}
	}
}
