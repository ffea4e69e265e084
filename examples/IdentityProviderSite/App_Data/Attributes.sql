-- The site's table for SqlAttributeStore (run by the SQL Server stand-in that start.sh starts):
-- one value per user and claim parameter; varchar, which the store reads.
CREATE TABLE Attributes (
    UserName varchar(64) NOT NULL,
    Claim varchar(64) NOT NULL,
    Value varchar(256) NOT NULL
)
GO
INSERT INTO Attributes (UserName, Claim, Value) VALUES ('alice', 'EmployeeNumber', 'E-1001')
GO
