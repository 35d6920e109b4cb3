-- The example's data: the website the example runs under (127.0.0.1, looked up without dots),
-- program variables with a segment override, and a few restricted words.
INSERT INTO ProgramWebsite (Url, ProgramUrn) VALUES ('127001', 'urn:program:example');

INSERT INTO ProgramInformation (Name, Value, Descr, Scope) VALUES
	('WelcomeText', 'Welcome to the program', 'Greeting on the home page', 'PROGRAM'),
	('WelcomeText', 'Welcome back, Gold member', 'Greeting for the GOLD segment', 'GOLD'),
	('SupportPhone', '555-0100', 'Support line', 'PROGRAM');

INSERT INTO RestrictedWord (Word) VALUES ('darn'), ('heck'), ('drat');
