-- Tables, view, table types and stored procedures that Privobex.TelbeRo.Data.DB calls.
-- Run once on an empty SQL Server database; stubs/SqlServer implements the same procedures.

CREATE TABLE Configuration (
    Key_Name VARCHAR(100) NOT NULL PRIMARY KEY,
    Value_Text VARCHAR(MAX) NOT NULL
);
CREATE TABLE Events (
    Event_Id INT IDENTITY PRIMARY KEY,
    Event_Code VARCHAR(30) NOT NULL,
    Feed_Id INT NULL,
    Detail1_Name VARCHAR(100) NULL, Detail1_Value VARCHAR(MAX) NULL,
    Detail2_Name VARCHAR(100) NULL, Detail2_Value VARCHAR(MAX) NULL,
    Detail3_Name VARCHAR(100) NULL, Detail3_Value VARCHAR(MAX) NULL,
    Detail4_Name VARCHAR(100) NULL, Detail4_Value VARCHAR(MAX) NULL,
    Event_Date DATETIME NOT NULL DEFAULT GETDATE()
);
CREATE TABLE Executions (
    Execution_Id INT IDENTITY PRIMARY KEY,
    ExecutionName_Text VARCHAR(200) NOT NULL,
    ExecutionRunState_Code CHAR(1) NOT NULL,
    ExecutionStatus_Code CHAR(1) NOT NULL,
    Start_Date DATETIME NOT NULL,
    End_Date DATETIME NULL
);
CREATE TABLE ScopedExecutionLogs (
    Execution_Id INT NOT NULL REFERENCES Executions,
    Scope_Sequence INT NOT NULL,
    Scope_Name VARCHAR(200) NOT NULL,
    Parent_Scope_Sequence INT NULL,
    Start_Date DATETIME NOT NULL,
    End_Date DATETIME NULL,
    HighestLogEntry_Level INT NULL,
    PRIMARY KEY (Execution_Id, Scope_Sequence)
);
CREATE TABLE ScopedExecutionLogEntries (
    Execution_Id INT NOT NULL REFERENCES Executions,
    Scope_Sequence INT NOT NULL,
    LogEntry_Sequence INT NOT NULL,
    LogEntry_Level INT NOT NULL,
    LogEntry_Text VARCHAR(MAX) NOT NULL,
    LogEntry_Date DATETIME NOT NULL,
    PRIMARY KEY (Execution_Id, LogEntry_Sequence)
);
CREATE TABLE Cwes (
    Cwe_Id INT NOT NULL PRIMARY KEY,
    Title_Text VARCHAR(500) NOT NULL
);
CREATE TABLE Vulnerabilities (
    Vulnerability_Id INT IDENTITY PRIMARY KEY,
    UniqueId_Text VARCHAR(50) NOT NULL UNIQUE,
    Ecosystem_Name VARCHAR(50) NOT NULL,
    Source_Name VARCHAR(50) NOT NULL,
    External_Id VARCHAR(100) NOT NULL,
    Modified_Date DATETIME NOT NULL,
    Published_Date DATETIME NULL,
    Withdrawn_Date DATETIME NULL,
    Summary_Text VARCHAR(MAX) NULL,
    Details_Text VARCHAR(MAX) NULL,
    CVSSScore_Text VARCHAR(200) NULL,
    References_Text VARCHAR(MAX) NULL,
    CveId_Text VARCHAR(50) NULL,
    CweNumbers_Csv VARCHAR(500) NULL,
    UNIQUE (Source_Name, External_Id)
);
CREATE TABLE VulnerabilityPackages (
    Vulnerability_Id INT NOT NULL REFERENCES Vulnerabilities,
    PUrl_Text VARCHAR(200) NOT NULL,
    AffectedVersions_Text VARCHAR(MAX) NULL
);
CREATE TABLE VulnerabilityAnalysis (
    VulnerabilityAnalysis_Id INT IDENTITY PRIMARY KEY,
    Vulnerability_Id INT NOT NULL UNIQUE REFERENCES Vulnerabilities,
    Author_Text VARCHAR(200) NOT NULL,
    Analysis_Text VARCHAR(MAX) NOT NULL
);
GO

-- A vulnerability whose External_Id starts with MAL- is a malicious package.
CREATE VIEW Vulnerabilities_Extended AS
SELECT v.*, a.Analysis_Text, a.Author_Text, a.VulnerabilityAnalysis_Id,
       CAST(CASE WHEN a.VulnerabilityAnalysis_Id IS NULL THEN 'N' ELSE 'Y' END AS CHAR(1)) AS HasAnalysis_Indicator
  FROM Vulnerabilities v
  LEFT JOIN VulnerabilityAnalysis a ON a.Vulnerability_Id = v.Vulnerability_Id;
GO

CREATE TYPE LogEntries_Table AS TABLE (
    LogEntry_Sequence INT NOT NULL,
    LogEntry_Level INT NOT NULL,
    LogEntry_Text VARCHAR(MAX) NOT NULL,
    LogEntry_Date DATETIME NOT NULL
);
CREATE TYPE Packages_Table AS TABLE (
    PUrl_Text VARCHAR(200) NOT NULL,
    AffectedVersions_Text VARCHAR(MAX) NULL
);
GO

CREATE PROCEDURE HandleError AS
BEGIN
    DECLARE @Message NVARCHAR(4000) = ERROR_MESSAGE();
    IF XACT_STATE() <> 0 ROLLBACK;
    IF @Message IS NOT NULL RAISERROR(@Message, 16, 1);
END
GO

CREATE PROCEDURE Configuration_GetConfiguration AS
    SELECT Key_Name, Value_Text FROM Configuration ORDER BY Key_Name;
GO
CREATE PROCEDURE Configuration_GetValue @Key_Name VARCHAR(100) AS
    SELECT Key_Name, Value_Text FROM Configuration WHERE Key_Name = @Key_Name;
GO
CREATE PROCEDURE Configuration_GetOrAddValue @Key_Name VARCHAR(100), @Value_Text VARCHAR(MAX) OUTPUT AS
BEGIN
    IF NOT EXISTS (SELECT * FROM Configuration WHERE Key_Name = @Key_Name)
        INSERT INTO Configuration (Key_Name, Value_Text) VALUES (@Key_Name, @Value_Text);
    SELECT @Value_Text = Value_Text FROM Configuration WHERE Key_Name = @Key_Name;
END
GO
CREATE PROCEDURE Configuration_SetValue @Key_Name VARCHAR(100), @Value_Text VARCHAR(MAX) AS
BEGIN
    UPDATE Configuration SET Value_Text = @Value_Text WHERE Key_Name = @Key_Name;
    IF @@ROWCOUNT = 0
        INSERT INTO Configuration (Key_Name, Value_Text) VALUES (@Key_Name, @Value_Text);
END
GO

CREATE PROCEDURE Events_RaiseEvent
    @Event_Code VARCHAR(30), @Feed_Id INT = NULL,
    @Detail1_Name VARCHAR(100) = NULL, @Detail1_Value VARCHAR(MAX) = NULL,
    @Detail2_Name VARCHAR(100) = NULL, @Detail2_Value VARCHAR(MAX) = NULL,
    @Detail3_Name VARCHAR(100) = NULL, @Detail3_Value VARCHAR(MAX) = NULL,
    @Detail4_Name VARCHAR(100) = NULL, @Detail4_Value VARCHAR(MAX) = NULL
AS
    INSERT INTO Events (Event_Code, Feed_Id, Detail1_Name, Detail1_Value, Detail2_Name, Detail2_Value, Detail3_Name, Detail3_Value, Detail4_Name, Detail4_Value)
    VALUES (@Event_Code, @Feed_Id, @Detail1_Name, @Detail1_Value, @Detail2_Name, @Detail2_Value, @Detail3_Name, @Detail3_Value, @Detail4_Name, @Detail4_Value);
GO

-- Run states: R running, C complete. Statuses: S success, W warning, E error.
CREATE PROCEDURE Executions_BeginExecution @ExecutionName_Text VARCHAR(200), @Execution_Id INT = NULL OUTPUT AS
BEGIN
    INSERT INTO Executions (ExecutionName_Text, ExecutionRunState_Code, ExecutionStatus_Code, Start_Date)
    VALUES (@ExecutionName_Text, 'R', 'S', GETDATE());
    SET @Execution_Id = SCOPE_IDENTITY();
END
GO
CREATE PROCEDURE Executions_CompleteExecution @Execution_Id INT, @ExecutionStatus_Code CHAR(1) = NULL AS
BEGIN
    UPDATE ScopedExecutionLogs SET End_Date = GETDATE() WHERE Execution_Id = @Execution_Id AND End_Date IS NULL;
    UPDATE Executions
       SET ExecutionRunState_Code = 'C', End_Date = GETDATE(),
           ExecutionStatus_Code = COALESCE(@ExecutionStatus_Code,
               (SELECT CASE WHEN MAX(LogEntry_Level) >= 3 THEN 'E' WHEN MAX(LogEntry_Level) = 2 THEN 'W' ELSE 'S' END
                  FROM ScopedExecutionLogEntries WHERE Execution_Id = @Execution_Id))
     WHERE Execution_Id = @Execution_Id;
END
GO
CREATE PROCEDURE Executions_FailExecutions AS
    UPDATE Executions SET ExecutionRunState_Code = 'C', ExecutionStatus_Code = 'E', End_Date = GETDATE() WHERE ExecutionRunState_Code = 'R';
GO
CREATE PROCEDURE Executions_CreateLogScope
    @Execution_Id INT, @Scope_Name VARCHAR(200), @Parent_Scope_Sequence INT, @Start_Date DATETIME, @Scope_Sequence INT = NULL OUTPUT
AS
BEGIN
    IF COALESCE(@Scope_Sequence, 0) = 0
        SELECT @Scope_Sequence = COALESCE(MAX(Scope_Sequence), 0) + 1 FROM ScopedExecutionLogs WHERE Execution_Id = @Execution_Id;
    INSERT INTO ScopedExecutionLogs (Execution_Id, Scope_Sequence, Scope_Name, Parent_Scope_Sequence, Start_Date)
    VALUES (@Execution_Id, @Scope_Sequence, @Scope_Name, @Parent_Scope_Sequence, COALESCE(@Start_Date, GETDATE()));
END
GO
CREATE PROCEDURE Executions_CompleteLogScope
    @Execution_Id INT, @Scope_Sequence INT, @End_Date DATETIME, @HighestLogEntry_Level INT = NULL, @SetHighest_Indicator CHAR(1) = NULL
AS
    UPDATE ScopedExecutionLogs
       SET End_Date = COALESCE(@End_Date, GETDATE()),
           HighestLogEntry_Level = CASE WHEN @SetHighest_Indicator = 'Y' THEN @HighestLogEntry_Level
               ELSE (SELECT MAX(LogEntry_Level) FROM ScopedExecutionLogEntries e WHERE e.Execution_Id = @Execution_Id AND e.Scope_Sequence = @Scope_Sequence) END
     WHERE Execution_Id = @Execution_Id AND Scope_Sequence = @Scope_Sequence;
GO
CREATE PROCEDURE Executions_AddLogEntry
    @Execution_Id INT, @Scope_Sequence INT, @LogEntry_Level INT, @LogEntry_Text VARCHAR(MAX), @LogEntry_Date DATETIME, @LogEntry_Sequence INT = NULL
AS
BEGIN
    IF COALESCE(@LogEntry_Sequence, 0) = 0
        SELECT @LogEntry_Sequence = COALESCE(MAX(LogEntry_Sequence), 0) + 1 FROM ScopedExecutionLogEntries WHERE Execution_Id = @Execution_Id;
    INSERT INTO ScopedExecutionLogEntries (Execution_Id, Scope_Sequence, LogEntry_Sequence, LogEntry_Level, LogEntry_Text, LogEntry_Date)
    VALUES (@Execution_Id, COALESCE(@Scope_Sequence, 0), @LogEntry_Sequence, @LogEntry_Level, @LogEntry_Text, COALESCE(@LogEntry_Date, GETDATE()));
END
GO
-- The entries are numbered after the execution's last entry, in the table's order.
CREATE PROCEDURE Executions_AddLogEntries
    @Execution_Id INT, @Scope_Sequence INT, @LogEntries_Table LogEntries_Table READONLY, @Start_Sequence INT
AS
BEGIN
    DECLARE @Last_Sequence INT = (SELECT COALESCE(MAX(LogEntry_Sequence), 0) FROM ScopedExecutionLogEntries WHERE Execution_Id = @Execution_Id);
    INSERT INTO ScopedExecutionLogEntries (Execution_Id, Scope_Sequence, LogEntry_Sequence, LogEntry_Level, LogEntry_Text, LogEntry_Date)
    SELECT @Execution_Id, COALESCE(@Scope_Sequence, 0), @Last_Sequence + ROW_NUMBER() OVER (ORDER BY LogEntry_Sequence), LogEntry_Level, LogEntry_Text, COALESCE(LogEntry_Date, GETDATE())
      FROM @LogEntries_Table;
END
GO
CREATE PROCEDURE Executions_GetExecutions AS
    SELECT * FROM Executions ORDER BY Execution_Id DESC;
GO
CREATE PROCEDURE Executions_GetLogEntries @Execution_Id INT AS
BEGIN
    SELECT * FROM Executions WHERE Execution_Id = @Execution_Id;
    SELECT * FROM ScopedExecutionLogs WHERE Execution_Id = @Execution_Id ORDER BY Scope_Sequence;
    SELECT * FROM ScopedExecutionLogEntries WHERE Execution_Id = @Execution_Id ORDER BY LogEntry_Sequence;
END
GO

CREATE PROCEDURE Vulnerabilities_CreateOrUpdateCwe @Cwe_Id INT, @Title_Text VARCHAR(500) AS
BEGIN
    UPDATE Cwes SET Title_Text = @Title_Text WHERE Cwe_Id = @Cwe_Id;
    IF @@ROWCOUNT = 0
        INSERT INTO Cwes (Cwe_Id, Title_Text) VALUES (@Cwe_Id, @Title_Text);
END
GO
-- ActionTaken_Code: N when Modified_Date is unchanged, C when created, U when updated; an update
-- replaces the packages.
CREATE PROCEDURE Vulnerabilities_CreateOrUpdateVulnerability
    @Ecosystem_Name VARCHAR(50), @Source_Name VARCHAR(50), @External_Id VARCHAR(100),
    @Modified_Date DATETIME, @Published_Date DATETIME, @Withdrawn_Date DATETIME,
    @Summary_Text VARCHAR(MAX), @Details_Text VARCHAR(MAX), @CVSSScore_Text VARCHAR(200), @References_Text VARCHAR(MAX),
    @CveId_Text VARCHAR(50), @CweNumbers_Csv VARCHAR(500), @Packages_Table Packages_Table READONLY,
    @UniqueId_Text VARCHAR(50) OUTPUT, @ActionTaken_Code CHAR(1) OUTPUT
AS
BEGIN
    SET NOCOUNT ON;
    BEGIN TRY
        BEGIN TRANSACTION;
        DECLARE @Vulnerability_Id INT, @Existing_Date DATETIME;
        SELECT @Vulnerability_Id = Vulnerability_Id, @Existing_Date = Modified_Date, @UniqueId_Text = UniqueId_Text
          FROM Vulnerabilities WHERE Source_Name = @Source_Name AND External_Id = @External_Id;

        IF @Vulnerability_Id IS NOT NULL AND @Existing_Date = @Modified_Date
            SET @ActionTaken_Code = 'N';
        ELSE
        BEGIN
            IF @Vulnerability_Id IS NULL
            BEGIN
                SET @ActionTaken_Code = 'C';
                SET @UniqueId_Text = LOWER(LEFT(REPLACE(CONVERT(VARCHAR(36), NEWID()), '-', ''), 16));
                INSERT INTO Vulnerabilities (UniqueId_Text, Ecosystem_Name, Source_Name, External_Id, Modified_Date)
                VALUES (@UniqueId_Text, @Ecosystem_Name, @Source_Name, @External_Id, @Modified_Date);
                SET @Vulnerability_Id = SCOPE_IDENTITY();
            END
            ELSE
                SET @ActionTaken_Code = 'U';

            UPDATE Vulnerabilities
               SET Ecosystem_Name = @Ecosystem_Name, Modified_Date = @Modified_Date, Published_Date = @Published_Date, Withdrawn_Date = @Withdrawn_Date,
                   Summary_Text = @Summary_Text, Details_Text = @Details_Text, CVSSScore_Text = @CVSSScore_Text, References_Text = @References_Text,
                   CveId_Text = @CveId_Text, CweNumbers_Csv = @CweNumbers_Csv
             WHERE Vulnerability_Id = @Vulnerability_Id;

            DELETE FROM VulnerabilityPackages WHERE Vulnerability_Id = @Vulnerability_Id;
            INSERT INTO VulnerabilityPackages (Vulnerability_Id, PUrl_Text, AffectedVersions_Text)
            SELECT @Vulnerability_Id, PUrl_Text, AffectedVersions_Text FROM @Packages_Table;
        END
        COMMIT;
    END TRY
    BEGIN CATCH
        EXEC HandleError;
    END CATCH
END
GO
CREATE PROCEDURE Vulnerabilities_CreateOrUpdateVulnerabilityAnalysis
    @UniqueId_Text VARCHAR(50), @Author_Text VARCHAR(200), @Analysis_Text VARCHAR(MAX), @VulnerabilityAnalysis_Id INT = NULL OUTPUT
AS
BEGIN
    DECLARE @Vulnerability_Id INT = (SELECT Vulnerability_Id FROM Vulnerabilities WHERE UniqueId_Text = @UniqueId_Text);
    IF @Vulnerability_Id IS NULL
    BEGIN
        RAISERROR('Vulnerability not found.', 16, 1);
        RETURN;
    END
    SET @VulnerabilityAnalysis_Id = COALESCE(@VulnerabilityAnalysis_Id, (SELECT VulnerabilityAnalysis_Id FROM VulnerabilityAnalysis WHERE Vulnerability_Id = @Vulnerability_Id));
    IF @VulnerabilityAnalysis_Id IS NULL
    BEGIN
        INSERT INTO VulnerabilityAnalysis (Vulnerability_Id, Author_Text, Analysis_Text) VALUES (@Vulnerability_Id, @Author_Text, @Analysis_Text);
        SET @VulnerabilityAnalysis_Id = SCOPE_IDENTITY();
    END
    ELSE
        UPDATE VulnerabilityAnalysis SET Author_Text = @Author_Text, Analysis_Text = @Analysis_Text WHERE VulnerabilityAnalysis_Id = @VulnerabilityAnalysis_Id;
END
GO
CREATE PROCEDURE Vulnerabilities_GetMaliciousPackages AS
BEGIN
    SELECT * INTO #Vulnerabilities FROM Vulnerabilities_Extended WHERE External_Id LIKE 'MAL-%';
    SELECT * FROM #Vulnerabilities ORDER BY Modified_Date DESC;
    SELECT p.* FROM VulnerabilityPackages p JOIN #Vulnerabilities v ON v.Vulnerability_Id = p.Vulnerability_Id ORDER BY p.Vulnerability_Id, p.PUrl_Text;
END
GO
CREATE PROCEDURE Vulnerabilities_GetVulnerabilitites
    @Search_Text VARCHAR(200) = NULL, @Ecosystem_Name VARCHAR(50) = NULL,
    @IncludeWithdrawn_Indicator CHAR(1) = NULL, @IncludeMaliciousPackages_Indicator CHAR(1) = NULL,
    @ShowOnlyPrivobexAnalysis_Indicator CHAR(1) = NULL, @IncludeNoScore_Indicator CHAR(1) = NULL,
    @Skip_Count INT = NULL, @Take_Count INT = NULL
AS
BEGIN
    SELECT v.* INTO #Vulnerabilities
      FROM Vulnerabilities_Extended v
     WHERE (@Search_Text IS NULL OR v.External_Id LIKE '%' + @Search_Text + '%' OR v.CveId_Text LIKE '%' + @Search_Text + '%' OR v.Summary_Text LIKE '%' + @Search_Text + '%'
            OR EXISTS (SELECT * FROM VulnerabilityPackages p WHERE p.Vulnerability_Id = v.Vulnerability_Id AND p.PUrl_Text LIKE '%' + @Search_Text + '%'))
       AND (@Ecosystem_Name IS NULL OR v.Ecosystem_Name = @Ecosystem_Name)
       AND (@IncludeWithdrawn_Indicator = 'Y' OR v.Withdrawn_Date IS NULL)
       AND (@IncludeMaliciousPackages_Indicator = 'Y' OR v.External_Id NOT LIKE 'MAL-%')
       AND (COALESCE(@ShowOnlyPrivobexAnalysis_Indicator, 'N') = 'N' OR v.HasAnalysis_Indicator = 'Y')
       AND (@IncludeNoScore_Indicator = 'Y' OR v.CVSSScore_Text IS NOT NULL)
     ORDER BY v.Modified_Date DESC, v.Vulnerability_Id DESC
    OFFSET COALESCE(@Skip_Count, 0) ROWS FETCH NEXT COALESCE(@Take_Count, 2147483647) ROWS ONLY;

    SELECT * FROM #Vulnerabilities ORDER BY Modified_Date DESC, Vulnerability_Id DESC;
    SELECT p.* FROM VulnerabilityPackages p JOIN #Vulnerabilities v ON v.Vulnerability_Id = p.Vulnerability_Id ORDER BY p.Vulnerability_Id, p.PUrl_Text;
END
GO
CREATE PROCEDURE Vulnerabilities_GetVulnerabilitityStatistics
    @Vulnerabilites_Count INT = NULL OUTPUT, @MaliciousPackages_Count INT = NULL OUTPUT, @PrivobexAnalysis_Count INT = NULL OUTPUT
AS
BEGIN
    SELECT @Vulnerabilites_Count = COUNT(*) FROM Vulnerabilities WHERE External_Id NOT LIKE 'MAL-%';
    SELECT @MaliciousPackages_Count = COUNT(*) FROM Vulnerabilities WHERE External_Id LIKE 'MAL-%';
    SELECT @PrivobexAnalysis_Count = COUNT(*) FROM VulnerabilityAnalysis;
END
GO
CREATE PROCEDURE Vulnerabilities_GetVulnerability @UniqueId_Text VARCHAR(50) AS
BEGIN
    SELECT * FROM Vulnerabilities_Extended WHERE UniqueId_Text = @UniqueId_Text;
    SELECT p.* FROM VulnerabilityPackages p JOIN Vulnerabilities v ON v.Vulnerability_Id = p.Vulnerability_Id
     WHERE v.UniqueId_Text = @UniqueId_Text ORDER BY p.PUrl_Text;
    SELECT c.Cwe_Id, c.Title_Text FROM Cwes c JOIN Vulnerabilities v ON v.UniqueId_Text = @UniqueId_Text
     WHERE ',' + REPLACE(v.CweNumbers_Csv, ' ', '') + ',' LIKE '%,' + CAST(c.Cwe_Id AS VARCHAR(10)) + ',%' ORDER BY c.Cwe_Id;
END
GO
CREATE PROCEDURE Vulnerabilities_GetVulnerabilityAnalysis @VulnerabilityAnalysis_Id VARCHAR(20) AS
    SELECT * FROM VulnerabilityAnalysis WHERE VulnerabilityAnalysis_Id = TRY_CAST(@VulnerabilityAnalysis_Id AS INT);
GO
CREATE PROCEDURE Vulnerabilities_GetVulnerabilityAnalysisByVulnerabilityId @UniqueId_Text VARCHAR(50) AS
    SELECT a.* FROM VulnerabilityAnalysis a JOIN Vulnerabilities v ON v.Vulnerability_Id = a.Vulnerability_Id WHERE v.UniqueId_Text = @UniqueId_Text;
GO
