-- Data and procedures of the toolkit's tests, loaded after db/schema.sql.

INSERT INTO RestrictedWord (Word) VALUES ('darn'), ('heck');

-- Association records for the VaultAssociationBase and VaultTriAssociationBase tests.
CREATE TABLE MemberGroup (
	MemberGroupID serial PRIMARY KEY,
	MemberID int NOT NULL,
	GroupID int NOT NULL,
	RoleID int
);

CREATE FUNCTION SaveNewMemberGroup(MemberID int, GroupID int, OUT MemberGroupID int) LANGUAGE sql AS $$
	INSERT INTO MemberGroup (MemberID, GroupID) VALUES ($1, $2) RETURNING MemberGroupID;
$$;
CREATE FUNCTION SaveExistingMemberGroup(MemberGroupID int, MemberID int, GroupID int) RETURNS void LANGUAGE sql AS $$
	UPDATE MemberGroup SET MemberID = $2, GroupID = $3 WHERE MemberGroupID = $1;
$$;
CREATE FUNCTION DeleteMemberGroup(MemberID int, GroupID int) RETURNS void LANGUAGE sql AS $$
	DELETE FROM MemberGroup WHERE MemberID = $1 AND GroupID = $2;
$$;

CREATE FUNCTION SaveNewMemberGroupRole(MemberID int, GroupID int, RoleID int, OUT MemberGroupID int) LANGUAGE sql AS $$
	INSERT INTO MemberGroup (MemberID, GroupID, RoleID) VALUES ($1, $2, $3) RETURNING MemberGroupID;
$$;
CREATE FUNCTION SaveExistingMemberGroupRole(MemberGroupID int, MemberID int, GroupID int, RoleID int) RETURNS void LANGUAGE sql AS $$
	UPDATE MemberGroup SET MemberID = $2, GroupID = $3, RoleID = $4 WHERE MemberGroupID = $1;
$$;
CREATE FUNCTION DeleteMemberGroupRole(MemberID int, GroupID int, RoleID int) RETURNS void LANGUAGE sql AS $$
	DELETE FROM MemberGroup WHERE MemberID = $1 AND GroupID = $2 AND RoleID = $3;
$$;

CREATE FUNCTION GetMemberGroups(MemberID int) RETURNS SETOF MemberGroup LANGUAGE sql AS $$
	SELECT * FROM MemberGroup m WHERE m.MemberID = $1 ORDER BY m.MemberGroupID;
$$;

-- The rows that VaultException wrote, for the error logging tests.
CREATE FUNCTION GetErrors(ErrorMessage varchar) RETURNS SETOF ErrorLog LANGUAGE sql AS $$
	SELECT * FROM ErrorLog e WHERE e.ErrorMessage LIKE $1 || '%' ORDER BY e.ErrorID;
$$;

-- Program variables for the AppConfig tests, under the host the hosted example answers for.
INSERT INTO ProgramWebsite (Url, ProgramUrn) VALUES ('127001', 'urn:program:test');
INSERT INTO ProgramInformation (Name, Value, Descr, Scope) VALUES
	('Test.Greeting', 'Hello', NULL, 'PROGRAM'),
	('Test.Greeting', 'Hello, Gold member', NULL, 'GOLD'),
	('Test.Cached', 'first', NULL, 'PROGRAM');
