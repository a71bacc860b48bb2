-- Schema of the globalisation database (SQL Server).
CREATE TABLE [dbo].[CountryInfo] (
    [CountryCode] NVARCHAR(10) NOT NULL PRIMARY KEY,
    [CountryName] NVARCHAR(50) NOT NULL,
    [RegionLabel] NVARCHAR(50) NULL,
    [PostCodeLabel] NVARCHAR(50) NULL,
    [IsInEU] BIT NOT NULL DEFAULT 0,
    [IsDisabled] BIT NOT NULL DEFAULT 0,
    [AddressFields] NVARCHAR(500) NOT NULL,
    [DiallingCode] INT NULL,
    [DiallingExitCodes] NVARCHAR(50) NULL,
    [DiallingTrunkCode] INT NULL,
    [LanguageCode] NVARCHAR(50) NULL,
    [CurrencyCode] NVARCHAR(3) NULL,
    [CurrencyFormat] NVARCHAR(20) NULL,
    [ShortDateFormat] NVARCHAR(20) NULL,
    [LongDateFormat] NVARCHAR(20) NULL,
    [TimeFormat] NVARCHAR(20) NULL,
    [DefaultTimezone] NVARCHAR(50) NULL,
    [ContinentCode] NVARCHAR(5) NULL
);
CREATE TABLE [dbo].[RegionInfo] (
    [RegionID] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [CountryCode] NVARCHAR(10) NOT NULL REFERENCES [dbo].[CountryInfo] ([CountryCode]),
    [RegionName] NVARCHAR(100) NOT NULL,
    [RegionCode] NVARCHAR(10) NULL
);
CREATE TABLE [dbo].[DistrictInfo] (
    [DistrictID] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [RegionID] INT NOT NULL REFERENCES [dbo].[RegionInfo] ([RegionID]),
    [PostalCode] NVARCHAR(20) NOT NULL
);
CREATE TABLE [dbo].[StreetType] (
    [Type] NVARCHAR(50) NOT NULL PRIMARY KEY
);
