-- The Vault Toolkit's tables and stored procedures on PostgreSQL. Each procedure is a function
-- that the SQL Server stand-in calls by name, with the parameter names the toolkit sends
-- (without the @); result columns carry the names the toolkit reads.

CREATE TABLE ProgramWebsite (
	Url varchar PRIMARY KEY,
	ProgramUrn varchar NOT NULL
);

-- Scope is the customer segment a value applies to; PROGRAM is the program default.
CREATE TABLE ProgramInformation (
	ProgramInformationID serial PRIMARY KEY,
	Name varchar NOT NULL,
	Value varchar NOT NULL,
	Descr varchar,
	Scope varchar NOT NULL
);

CREATE TABLE RestrictedWord (
	Word varchar PRIMARY KEY
);

CREATE TABLE ErrorLog (
	ErrorID serial PRIMARY KEY,
	ErrorDate timestamp,
	LogonUser varchar,
	Source varchar,
	CurrentTask varchar,
	ErrorNumber int,
	ErrorMessage varchar,
	TargetSite varchar,
	StackTrace varchar,
	Severity int,
	BatchID int
);

CREATE FUNCTION GetProgramUrnByUrl(Url varchar)
RETURNS TABLE (ProgramUrn varchar) LANGUAGE sql AS $$
	SELECT w.ProgramUrn FROM ProgramWebsite w WHERE w.Url = $1;
$$;

-- Only for a urn that a known website maps to; the segment's rows come before the PROGRAM rows.
CREATE FUNCTION GetProgramInformationList(SegmentValueCode varchar, ProgramUrn varchar)
RETURNS SETOF ProgramInformation LANGUAGE sql AS $$
	SELECT p.* FROM ProgramInformation p
	WHERE p.Scope IN ($1, 'PROGRAM')
		AND EXISTS (SELECT 1 FROM ProgramWebsite w WHERE w.ProgramUrn = $2)
	ORDER BY p.Scope = 'PROGRAM', p.ProgramInformationID;
$$;

CREATE FUNCTION GetProgramInformation(Name varchar)
RETURNS SETOF ProgramInformation LANGUAGE sql AS $$
	SELECT p.* FROM ProgramInformation p WHERE p.Name = $1 ORDER BY p.ProgramInformationID;
$$;

CREATE FUNCTION GetProgramInformationById(ProgramInformationId bigint)
RETURNS SETOF ProgramInformation LANGUAGE sql AS $$
	SELECT p.* FROM ProgramInformation p WHERE p.ProgramInformationID = $1;
$$;

CREATE FUNCTION SaveNewProgramInformation(Name varchar, Value varchar, Description varchar, Scope varchar, OUT ProgramInformationId int)
LANGUAGE sql AS $$
	INSERT INTO ProgramInformation (Name, Value, Descr, Scope) VALUES ($1, $2, $3, $4)
	RETURNING ProgramInformationID;
$$;

CREATE FUNCTION SaveExistingProgramInformation(ProgramInformationId varchar, Name varchar, Value varchar, Description varchar, Scope varchar)
RETURNS void LANGUAGE sql AS $$
	UPDATE ProgramInformation SET Name = $2, Value = $3, Descr = $4, Scope = $5
	WHERE ProgramInformationID = $1::int;
$$;

CREATE FUNCTION GetRestrictedWordList()
RETURNS TABLE (Word varchar) LANGUAGE sql AS $$
	SELECT r.Word FROM RestrictedWord r ORDER BY r.Word;
$$;

CREATE FUNCTION CreateError(ErrorDate timestamp, LogonUser varchar, Source varchar, CurrentTask varchar, ErrorNumber int,
	ErrorMessage varchar, TargetSite varchar, StackTrace varchar, Severity int, BatchID int, OUT ErrorID int)
LANGUAGE sql AS $$
	INSERT INTO ErrorLog (ErrorDate, LogonUser, Source, CurrentTask, ErrorNumber, ErrorMessage, TargetSite, StackTrace, Severity, BatchID)
	VALUES ($1, $2, $3, $4, $5, $6, $7, $8, $9, $10)
	RETURNING ErrorID;
$$;
