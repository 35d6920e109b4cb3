/*
 * Runs ProgramInformation against the test database. It covers loading by name or id, reporting
 * missing records and keys, inserting then updating, refusing invalid fields, saving inside a
 * caller's transaction and filling from a data row. Outcomes are read through MessageNumber,
 * MessageCode and MessageText; only a connection failure throws. Where a record must not clash
 * with ones left by earlier runs, its name gets a random suffix.
 */
using System.Data;
using System.Data.SqlClient;
using Xunit;

namespace Obvifen.PRIVAVEX.Vault.Toolkit.Tests
{
	public class ProgramInformationTests
	{
		/// <summary>
		/// Saves a new record in PROGRAM scope with a fixed description and returns it, now holding
		/// its assigned id.
		/// </summary>
		private static ProgramInformation Saved(string name, string value)
		{
			ProgramInformation info = new ProgramInformation { Name = name, Value = value, Scope = "PROGRAM", Description = "saved by a test" };
			info.Save();
			return info;
		}

		[Fact]
		public void LoadFindsTheRecordByNameOrById()
		{
			// Eight hex digits from a new GUID keep the name unique for each run.
			string name = "Test.Load." + System.Guid.NewGuid().ToString("N").Substring(0, 8);
			ProgramInformation saved = Saved(name, "blue");

			ProgramInformation byName = new ProgramInformation();
			byName.Load(name);
			// A MessageNumber of 0 accompanies a successful load.
			Assert.Equal(0, byName.MessageNumber);
			Assert.Equal(saved.ProgramInformationId, byName.ProgramInformationId);
			Assert.Equal("blue", byName.Value);
			Assert.Equal("saved by a test", byName.Description);
			Assert.Equal("PROGRAM", byName.Scope);

			ProgramInformation byId = new ProgramInformation();
			byId.Load(saved.ProgramInformationId);
			Assert.Equal(name, byId.Name);
			Assert.Equal("Program Information loaded successfully.", byId.MessageText);

			// Loading a second id into the same object replaces the values read the first time.
			ProgramInformation other = Saved(name + ".other", "red");
			byName.Load(other.ProgramInformationId);
			Assert.Equal("red", byName.Value);

			byName.ConnectionStringKey = "NoSuchConnection";
			// A bad connection key throws rather than setting a message.
			Assert.Throws<VaultException>(() => byName.Load(name));
		}

		[Fact]
		public void LoadReportsAMissingRecordAndMissingKeys()
		{
			ProgramInformation missing = new ProgramInformation();
			missing.Load("Test.Missing");
			// The test pairs 1000 with the not-found code and expects the object to stay unloaded.
			Assert.Equal(1000, missing.MessageNumber);
			Assert.Equal("Toolkit.ProgramInformation.Load.ProgramInformationNotFound", missing.MessageCode);
			Assert.False(missing.Loaded);

			ProgramInformation neither = new ProgramInformation();
			neither.Load();
			// With neither a name nor an id set, the test expects 100 and the text asking for one.
			Assert.Equal(100, neither.MessageNumber);
			Assert.Equal("A valid ProgramInformation Name or ID needs to be specified.", neither.MessageText);
		}

		[Fact]
		public void SaveInsertsThenUpdatesTheLoadedRecord()
		{
			ProgramInformation info = Saved("Test.Save", "1");
			Assert.True(info.Loaded);
			// The first Save inserts the record and marks the object loaded, so the next Save
			// updates it.
			Assert.Equal("Program Information Record: Test.Save was created successfully.", info.MessageText);

			info.Value = "2";
			info.Save();
			Assert.Equal("Toolkit.ProgramInformation.SaveExisting.ProgramInformationUpdateSuccessful", info.MessageCode);
			ProgramInformation again = new ProgramInformation();
			again.Load(info.ProgramInformationId);
			Assert.Equal("2", again.Value);
		}

		/// <summary>
		/// Each row breaks one rule and names the code expected for it. A null description stands
		/// for one of 2001 characters, and the long name has 54 characters.
		/// </summary>
		[Theory]
		[InlineData("", "v", "PROGRAM", "", "Toolkit.ProgramInformation.IsValidName.NameNotSpecified")]
		[InlineData("Test.Invalid.Name.That.Is.Longer.Than.Fifty.Characters", "v", "PROGRAM", "", "Toolkit.ProgramInformation.IsValidName.NameTooLong")]
		[InlineData("Test.Invalid", " ", "PROGRAM", "", "Toolkit.ProgramInformation.IsValidValue.ValueNotSpecified")]
		[InlineData("Test.Invalid", "v", "", "", "Toolkit.ProgramInformation.IsValidScope.ScopeNotSpecified")]
		[InlineData("Test.Invalid", "v", "PROGRAM", null, "Toolkit.ProgramInformation.IsValidDescription.DescriptionTooLong")]
		public void InvalidRecordsAreRefusedAndNothingIsWritten(string name, string value, string scope, string description, string code)
		{
			// When the row gives null, Description becomes 2001 'd' characters.
			ProgramInformation info = new ProgramInformation { Name = name, Value = value, Scope = scope, Description = description ?? new string('d', 2001) };
			info.Save();
			Assert.Equal(100, info.MessageNumber);
			Assert.Equal(code, info.MessageCode);
			// Refused records are not marked loaded.
			Assert.False(info.Loaded);

			ProgramInformation check = new ProgramInformation();
			// No record named Test.Invalid exists afterwards.
			check.Load("Test.Invalid");
			Assert.Equal(1000, check.MessageNumber);
		}

		[Fact]
		public void SaveInTheCallersTransactionLastsOnlyWhenCommitted()
		{
			string name = "Test.Committed." + System.Guid.NewGuid().ToString("N").Substring(0, 8);
			// One connection carries two transactions, one after the other.
			using (SqlConnection conn = Db.Open())
			{
				SqlConnection c = conn;
				SqlTransaction trans = conn.BeginTransaction();
				// Saved inside this transaction, the record is gone after the rollback.
				new ProgramInformation { Name = "Test.RolledBack", Value = "x", Scope = "PROGRAM" }.Save(ref c, ref trans);
				trans.Rollback();

				trans = conn.BeginTransaction();
				ProgramInformation saved = new ProgramInformation { Name = name, Value = "y", Scope = "PROGRAM" };
				saved.Save(ref c, ref trans);
				trans.Commit();
				// A save in a committed transaction marks the object loaded, so the plain Save
				// below updates the same record.
				Assert.True(saved.Loaded);
				saved.Value = "z";
				saved.Save();
			}

			ProgramInformation rolledBack = new ProgramInformation();
			rolledBack.Load("Test.RolledBack");
			Assert.Equal(1000, rolledBack.MessageNumber);
			ProgramInformation committed = new ProgramInformation();
			committed.Load(name);
			Assert.Equal("z", committed.Value);
		}

		[Fact]
		public void SetValuesReadsARowByColumnName()
		{
			DataTable table = new DataTable();
			// Every column is added as a string, so SetValues has to convert the id "7" to the int
			// 7.
			foreach (string column in new[] { "ProgramInformationID", "Name", "Value", "Descr", "Scope" }) table.Columns.Add(column);
			// A DBNull in Descr is read as an empty description.
			table.Rows.Add("7", "Color", "red", System.DBNull.Value, "GOLD");

			ProgramInformation info = new ProgramInformation();
			info.SetValues(table.DefaultView[0]);
			Assert.Equal(7, info.ProgramInformationId);
			Assert.Equal("red", info.Value);
			Assert.Equal("", info.Description);
			Assert.Equal("GOLD", info.Scope);
			Assert.True(info.Loaded);
		}
	}
}
