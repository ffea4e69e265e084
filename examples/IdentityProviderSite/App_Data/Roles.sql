-- The roles of the site's users, in the tables of Mono's SqliteRoleProvider (start.sh makes the
-- database with sqlite3).
CREATE TABLE Roles (Rolename TEXT NOT NULL, ApplicationName TEXT NOT NULL);
CREATE TABLE UsersInRoles (Username TEXT NOT NULL, Rolename TEXT NOT NULL, ApplicationName TEXT NOT NULL);
INSERT INTO Roles VALUES ('Managers', '/');
INSERT INTO UsersInRoles VALUES ('alice', 'Managers', '/');
