-- Tables of a new database: the columns that the SQL in Repo/ uses.
CREATE TABLE how (name TEXT, filters TEXT);

CREATE TABLE task (priority INTEGER, object TEXT, ra TEXT, dec TEXT, how TEXT, moon_degree INTEGER,
    moon_phase_min INTEGER, moon_phase_max INTEGER, when_above INTEGER, when_culm INTEGER,
    when_culm_type TEXT, hours INTEGER, note TEXT, moon TEXT);

-- Deep-sky catalogue, designations padded as Repo/catalog.cs builds them: Messier numbers in OTHER.
CREATE TABLE SAC (OBJECT TEXT, OTHER TEXT, RA TEXT, DEC TEXT);
INSERT INTO SAC (OBJECT, OTHER, RA, DEC) VALUES
    ('NGC    1', '', '00 07.3', '+27 42'),
    ('NGC  224', 'M  31', '00 42.7', '+41 16'),
    ('NGC 1952', 'M   1', '05 34.5', '+22 01'),
    ('NGC 1976', 'M  42', '05 35.3', '-05 23'),
    ('IC  434', '', '05 41.0', '-02 24'),
    ('NGC 5194', 'M  51', '13 29.9', '+47 12'),
    ('NGC 6205', 'M  13', '16 41.7', '+36 28'),
    ('NGC 7000', '', '20 58.8', '+44 20');
