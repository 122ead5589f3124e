-- Settings of the Enterprise server (Belvador.ConfigData).
CREATE TABLE [ConfigData] (
    [ConfigDataID] BIGINT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Key] NVARCHAR(255) NOT NULL,
    [Value] NVARCHAR(2000) NULL
);
GO
