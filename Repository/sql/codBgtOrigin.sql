-- 預算來源資料表，欄位同 codBgtOrigin.cs
CREATE TABLE codBgtOrigin (
    codCodeVer int NOT NULL,
    orgCode nvarchar(20) NOT NULL PRIMARY KEY,
    orgName nvarchar(100) NULL,
    orgAliasNo nvarchar(20) NULL,
    orgAliasName nvarchar(100) NULL,
    orgCreateDate datetime NULL,
    orgStopFlag nvarchar(1) NULL,
    orgStopDate datetime NULL,
    orgKind nvarchar(10) NULL
);
