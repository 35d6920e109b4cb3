/*
 * Two small subclasses map the association base classes onto member, group and role columns,
 * parameters and procedure names, and the tests drive Save, Delete and SetValues through them,
 * both on the base's own connection and in a caller's transaction, checking messages, refusals of
 * zero ids and the rows GetMemberGroups returns. Each test uses its own member id, 101 to 106, so
 * their rows never mix.
 */
using System.Data;
using System.Data.SqlClient;
using Obvifen.PRIVAVEX.DataAccess;
using Xunit;

namespace Obvifen.PRIVAVEX.Vault.Toolkit.Tests
{
	/// <summary>A caller's two-way association: a member in a group.</summary>
	public class MemberGroup : VaultAssociationBase
	{
		/// <summary>
		/// The constructor writes the base's firstId and secondId fields directly; MemberId has
		/// only a setter.
		/// </summary>
		public MemberGroup(int memberId, int groupId) { firstId = memberId; secondId = groupId; }
		public int MemberId { set { firstId = value; } }
		public int GroupId { get { return secondId; } set { secondId = value; } }
		/// <summary>
		/// The tests expect messages that join these field names with a slash, as MemberID/GroupID,
		/// and SetValues to read a row with these column names.
		/// </summary>
		protected override string FIRSTIDFIELD { get { return "MemberID"; } }
		protected override string SECONDIDFIELD { get { return "GroupID"; } }
		protected override string ASSOCIATIONIDFIELD { get { return "MemberGroupID"; } }
		protected override string FIRSTIDPARAM { get { return "@MemberID"; } }
		protected override string SECONDIDPARAM { get { return "@GroupID"; } }
		protected override string ASSOCIATIONIDPARAMETER { get { return "@MemberGroupID"; } }
		protected override string SP_SAVEEXISTINGNAME { get { return "SaveExistingMemberGroup"; } }
		protected override string SP_SAVENEWNAME { get { return "SaveNewMemberGroup"; } }
		protected override string SP_DELETENAME { get { return "DeleteMemberGroup"; } }
	}

	/// <summary>A caller's three-way association: a member in a group with a role.</summary>
	public class MemberGroupRole : VaultTriAssociationBase
	{
		public MemberGroupRole(int memberId, int groupId, int roleId) { firstId = memberId; secondId = groupId; thirdId = roleId; }
		public int RoleId { get { return thirdId; } set { thirdId = value; } }
		protected override string FIRSTIDFIELD { get { return "MemberID"; } }
		protected override string SECONDIDFIELD { get { return "GroupID"; } }
		protected override string THIRDIDFIELD { get { return "RoleID"; } }
		/// <summary>
		/// Shares the MemberGroupID association id column with MemberGroup, and the rows
		/// GetMemberGroups returns carry its RoleID.
		/// </summary>
		protected override string ASSOCIATIONIDFIELD { get { return "MemberGroupID"; } }
		protected override string FIRSTIDPARAM { get { return "@MemberID"; } }
		protected override string SECONDIDPARAM { get { return "@GroupID"; } }
		protected override string THIRDIDPARAM { get { return "@RoleID"; } }
		protected override string ASSOCIATIONIDPARAMETER { get { return "@MemberGroupID"; } }
		protected override string SP_SAVEEXISTINGNAME { get { return "SaveExistingMemberGroupRole"; } }
		protected override string SP_SAVENEWNAME { get { return "SaveNewMemberGroupRole"; } }
		protected override string SP_DELETENAME { get { return "DeleteMemberGroupRole"; } }
	}

	public class AssociationTests
	{
		private static System.Collections.Generic.List<System.Collections.Generic.Dictionary<string, object>> Groups(int memberId)
		{
			return Db.Rows("GetMemberGroups", "@MemberID", SqlAccessor.DataTypes.Int, memberId);
		}

		[Fact]
		public void AssociationIsInsertedUpdatedAndDeleted()
		{
			MemberGroup link = new MemberGroup(101, 1);
			link.Save();
			Assert.True(link.Loaded);
			// A first Save inserts, sets Loaded and reports the new AssociationId in a created
			// message.
			Assert.Equal("MemberID/GroupID Association record: " + link.AssociationId + " was created successfully.", link.MessageText);

			link.GroupId = 2;
			link.Save();
			Assert.Equal(2, Groups(101)[0]["GroupID"]);
			// Changing GroupId and saving again updates the same row in place: the association id
			// stays the same.
			Assert.Equal(link.AssociationId, Groups(101)[0]["MemberGroupID"]);

			link.Delete();
			Assert.Equal(0, link.MessageNumber);
			Assert.Empty(Groups(101));
		}

		[Fact]
		public void AssociationInTheCallersTransactionLastsOnlyWhenCommitted()
		{
			using (SqlConnection conn = Db.Open())
			{
				SqlConnection c = conn;
				SqlTransaction trans = conn.BeginTransaction();
				new MemberGroup(102, 1).Save(ref c, ref trans);
				// Rolling back the caller's transaction removes the row that Save wrote in it.
				trans.Rollback();
				Assert.Empty(Groups(102));

				trans = conn.BeginTransaction();
				MemberGroup link = new MemberGroup(0, 2);
				// With MemberId 0 this first Save is refused and writes nothing, so after MemberId
				// becomes 102 the next Save is still a create and gives the created message.
				link.Save(ref c, ref trans);
				link.MemberId = 102;
				link.Save(ref c, ref trans);
				Assert.Equal("MemberID/GroupID Association record: " + link.AssociationId + " was created successfully.", link.MessageText);
				link.GroupId = 3;
				link.Save(ref c, ref trans);
				trans.Commit();
				Assert.Equal(3, Groups(102)[0]["GroupID"]);

				trans = conn.BeginTransaction();
				link.Delete(ref c, ref trans);
				trans.Commit();
			}
			// Checked after the using block has disposed the connection, so only what was
			// committed is seen.
			Assert.Empty(Groups(102));
		}

		[Fact]
		public void ZeroIdsAreRefusedWithTheirMessage()
		{
			MemberGroup link = new MemberGroup(0, 1);
			link.Save();
			// A zero MemberId is refused before saving: message 100, text naming the MemberID
			// field, Loaded false; once set to 103, Save creates normally.
			Assert.Equal(100, link.MessageNumber);
			Assert.Equal("Please assign a valid MemberID property.", link.MessageText);
			Assert.False(link.Loaded);

			link.MemberId = 103;
			link.Save();
			Assert.Equal("MemberID/GroupID Association record: " + link.AssociationId + " was created successfully.", link.MessageText);
			link.Delete();

			MemberGroupRole role = new MemberGroupRole(103, 1, 0);
			role.Delete();
			Assert.Equal(100, role.MessageNumber);
			Assert.Equal("Please assign a valid RoleID property.", role.MessageText);
			// Repeating Delete, and calling it with a null connection and transaction, gives the
			// same message rather than a failure, so the zero-id check comes before any use of the
			// connection.
			role.Delete();
			Assert.Equal("Please assign a valid RoleID property.", role.MessageText);
			SqlConnection noConnection = null;
			SqlTransaction noTransaction = null;
			role.Delete(ref noConnection, ref noTransaction);
			Assert.Equal("Please assign a valid RoleID property.", role.MessageText);
			Assert.Empty(Groups(103));
		}

		[Fact]
		public void SetValuesReadsTheIdsFromARow()
		{
			DataTable table = new DataTable();
			// One row holding all four columns serves both classes: MemberGroup takes
			// MemberGroupID 9 and GroupID 5 from it, and MemberGroupRole also takes RoleID 6 and
			// becomes Loaded.
			foreach (string column in new[] { "MemberGroupID", "MemberID", "GroupID", "RoleID" }) table.Columns.Add(column, typeof(int));
			table.Rows.Add(9, 104, 5, 6);

			MemberGroup link = new MemberGroup(0, 0);
			link.SetValues(table.DefaultView[0]);
			Assert.Equal(9, link.AssociationId);
			Assert.Equal(5, link.GroupId);
			MemberGroupRole role = new MemberGroupRole(0, 0, 0);
			role.SetValues(table.DefaultView[0]);
			Assert.Equal(6, role.RoleId);
			Assert.True(role.Loaded);
		}

		[Fact]
		public void TriAssociationIsInsertedUpdatedAndDeleted()
		{
			MemberGroupRole role = new MemberGroupRole(105, 1, 7);
			role.Save();
			Assert.True(role.Loaded);
			Assert.Equal("MemberID/GroupID/RoleID Association record: " + role.AssociationId + " was created successfully.", role.MessageText);

			role.RoleId = 8;
			role.Save();
			// For the three-way association a second Save reports updated rather than created.
			Assert.Equal("MemberID/GroupID/RoleID Association record: " + role.AssociationId + " was updated successfully.", role.MessageText);
			Assert.Equal(8, Groups(105)[0]["RoleID"]);

			role.Delete();
			Assert.Empty(Groups(105));
		}

		[Fact]
		public void TriAssociationInTheCallersTransactionLastsOnlyWhenCommitted()
		{
			using (SqlConnection conn = Db.Open())
			{
				SqlConnection c = conn;
				SqlTransaction trans = conn.BeginTransaction();
				// Same rollback check as for the two-way association, then a committed change from
				// role 2 to 3 and a committed delete.
				new MemberGroupRole(106, 1, 1).Save(ref c, ref trans);
				trans.Rollback();
				Assert.Empty(Groups(106));

				trans = conn.BeginTransaction();
				MemberGroupRole role = new MemberGroupRole(106, 1, 2);
				role.Save(ref c, ref trans);
				role.RoleId = 3;
				role.Save(ref c, ref trans);
				trans.Commit();
				Assert.Equal(3, Groups(106)[0]["RoleID"]);

				trans = conn.BeginTransaction();
				role.Delete(ref c, ref trans);
				trans.Commit();
			}
			Assert.Empty(Groups(106));
		}
	}
}
