-- Schema of SqlArtifactStorage: the artifacts and the four stored procedures it calls.
CREATE SCHEMA ArtifactStore
GO
CREATE TABLE ArtifactStore.Artifacts (
    ArtifactId nvarchar(64) NOT NULL PRIMARY KEY,
    Kind tinyint NOT NULL,
    ExpirationTime datetime NOT NULL,
    Data nvarchar(max) NULL
)
GO
CREATE PROCEDURE ArtifactStore.CreateArtifact @ArtifactId nvarchar(64), @ExpirationTime datetime, @Kind tinyint, @Data nvarchar(max)
AS
INSERT INTO ArtifactStore.Artifacts (ArtifactId, Kind, ExpirationTime, Data) VALUES (@ArtifactId, @Kind, @ExpirationTime, @Data)
GO
CREATE PROCEDURE ArtifactStore.DeleteArtifact @ArtifactId nvarchar(64)
AS
DELETE FROM ArtifactStore.Artifacts WHERE ArtifactId = @ArtifactId
GO
CREATE PROCEDURE ArtifactStore.GetArtifact @ArtifactId nvarchar(64)
AS
SELECT ArtifactId, Kind, ExpirationTime, Data FROM ArtifactStore.Artifacts WHERE ArtifactId = @ArtifactId
GO
CREATE PROCEDURE ArtifactStore.Expire
AS
DELETE FROM ArtifactStore.Artifacts WHERE ExpirationTime < GETUTCDATE()
GO
