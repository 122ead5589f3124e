-- Mail server and account rules of an account's theme (Belvador.AccountTheme).
CREATE TABLE [AccountTheme] (
    [AccountThemeID] BIGINT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [AccountID] BIGINT NULL,
    [Domain] NVARCHAR(255) NULL,
    [Theme] NVARCHAR(255) NULL,
    [SMTP] NVARCHAR(255) NULL,
    [SMTPPort] INT NULL,
    [SMTPUser] NVARCHAR(255) NULL,
    [SMTPPassword] NVARCHAR(1000) NULL,
    [SMTPUseSSL] BIT NULL,
    [SMTPFriendlyName] NVARCHAR(255) NULL,
    [SMTPDefaultFrom] NVARCHAR(255) NULL,
    [MaxFailedLogins] INT NULL,
    [CurrentEULA] NVARCHAR(50) NULL,
    [PasswordLifetime] INT NULL,
    [MinPasswordLength] INT NULL
);
GO
