-- The part of the ASP.NET membership/role schema that Mono's SqlMembershipProvider and SqlRoleProvider call
-- for this site (schema check, get user, all users, delete user, roles for user; User.IsInRole uses the
-- roles for user), the application "/" and the staff roles.
-- Password: uppercase hex SHA-256 of the typed password, PasswordFormat 0 (code_src.utility checks it).
-- No accounts here: for a local run `./site.sh adduser <name> <role> <password>` creates one.
CREATE TABLE dbo.aspnet_Applications (
    ApplicationId uniqueidentifier NOT NULL DEFAULT NEWID() PRIMARY KEY,
    ApplicationName nvarchar(256) NOT NULL UNIQUE,
    LoweredApplicationName nvarchar(256) NOT NULL UNIQUE,
    Description nvarchar(256) NULL
);
CREATE TABLE dbo.aspnet_Users (
    ApplicationId uniqueidentifier NOT NULL REFERENCES dbo.aspnet_Applications (ApplicationId),
    UserId uniqueidentifier NOT NULL DEFAULT NEWID() PRIMARY KEY,
    UserName nvarchar(256) NOT NULL,
    LoweredUserName nvarchar(256) NOT NULL,
    IsAnonymous bit NOT NULL DEFAULT 0,
    LastActivityDate datetime NOT NULL DEFAULT GETUTCDATE(),
    UNIQUE (ApplicationId, LoweredUserName)
);
-- Login_verify counts FailedPasswordAttemptCount and sets IsLockedOut; proc_unlock_user clears both.
CREATE TABLE dbo.aspnet_Membership (
    ApplicationId uniqueidentifier NOT NULL REFERENCES dbo.aspnet_Applications (ApplicationId),
    UserId uniqueidentifier NOT NULL PRIMARY KEY REFERENCES dbo.aspnet_Users (UserId),
    Password nvarchar(128) NOT NULL,
    PasswordFormat int NOT NULL DEFAULT 0,
    Email nvarchar(256) NULL,
    PasswordQuestion nvarchar(256) NULL,
    IsApproved bit NOT NULL DEFAULT 1,
    IsLockedOut bit NOT NULL DEFAULT 0,
    CreateDate datetime NOT NULL DEFAULT GETUTCDATE(),
    LastLoginDate datetime NOT NULL DEFAULT GETUTCDATE(),
    LastPasswordChangedDate datetime NOT NULL DEFAULT GETUTCDATE(),
    LastLockoutDate datetime NOT NULL DEFAULT GETUTCDATE(),
    FailedPasswordAttemptCount int NOT NULL DEFAULT 0,
    Comment nvarchar(max) NULL
);
CREATE TABLE dbo.aspnet_Roles (
    ApplicationId uniqueidentifier NOT NULL REFERENCES dbo.aspnet_Applications (ApplicationId),
    RoleId uniqueidentifier NOT NULL DEFAULT NEWID() PRIMARY KEY,
    RoleName nvarchar(256) NOT NULL,
    LoweredRoleName nvarchar(256) NOT NULL,
    Description nvarchar(256) NULL,
    UNIQUE (ApplicationId, LoweredRoleName)
);
CREATE TABLE dbo.aspnet_UsersInRoles (
    UserId uniqueidentifier NOT NULL REFERENCES dbo.aspnet_Users (UserId),
    RoleId uniqueidentifier NOT NULL REFERENCES dbo.aspnet_Roles (RoleId),
    PRIMARY KEY (UserId, RoleId)
);

DECLARE @app uniqueidentifier = NEWID();
INSERT INTO dbo.aspnet_Applications (ApplicationId, ApplicationName, LoweredApplicationName) VALUES (@app, N'/', N'/');
INSERT INTO dbo.aspnet_Roles (ApplicationId, RoleName, LoweredRoleName) VALUES
    (@app, N'admin', N'admin'), (@app, N'user', N'user'), (@app, N'jtcp', N'jtcp'), (@app, N'guide', N'guide'),
    (@app, N'officer', N'officer'), (@app, N'poi', N'poi'), (@app, N'deo', N'deo'), (@app, N'pao', N'pao');
GO

-- Both providers call this before their first query: 'membership' and 'role manager', version '1'; 0 = installed.
CREATE PROCEDURE dbo.aspnet_CheckSchemaVersion
    @Feature nvarchar(128),
    @CompatibleSchemaVersion nvarchar(128)
AS
BEGIN
    IF LOWER(@Feature) IN (N'common', N'membership', N'role manager') AND @CompatibleSchemaVersion = N'1' RETURN 0;
    RETURN 1;
END
GO

-- Membership.GetUser(): one row of the user's data, return 0; -1 when there is no such user.
CREATE PROCEDURE dbo.aspnet_Membership_GetUserByName
    @ApplicationName nvarchar(256),
    @UserName nvarchar(256),
    @CurrentTimeUtc datetime = NULL,
    @UpdateLastActivity bit = 0
AS
BEGIN
    SET NOCOUNT ON;
    DECLARE @UserId uniqueidentifier;
    SELECT @UserId = u.UserId FROM dbo.aspnet_Users u
        INNER JOIN dbo.aspnet_Applications a ON a.ApplicationId = u.ApplicationId
        INNER JOIN dbo.aspnet_Membership m ON m.UserId = u.UserId
    WHERE a.LoweredApplicationName = LOWER(@ApplicationName) AND u.LoweredUserName = LOWER(@UserName);
    IF @UserId IS NULL RETURN -1;
    IF @UpdateLastActivity = 1
        UPDATE dbo.aspnet_Users SET LastActivityDate = ISNULL(@CurrentTimeUtc, GETUTCDATE()) WHERE UserId = @UserId;
    SELECT m.Email, m.PasswordQuestion, m.Comment, m.IsApproved, m.CreateDate, m.LastLoginDate, u.LastActivityDate,
        m.LastPasswordChangedDate, u.UserId, m.IsLockedOut, m.LastLockoutDate
    FROM dbo.aspnet_Users u INNER JOIN dbo.aspnet_Membership m ON m.UserId = u.UserId
    WHERE u.UserId = @UserId;
    RETURN 0;
END
GO

-- Membership.GetAllUsers(): one page of users by name; returns the total number of users.
CREATE PROCEDURE dbo.aspnet_Membership_GetAllUsers
    @ApplicationName nvarchar(256),
    @PageIndex int = 0,
    @PageSize int = 2147483647
AS
BEGIN
    SET NOCOUNT ON;
    DECLARE @Total int;
    SELECT @Total = COUNT(*) FROM dbo.aspnet_Users u
        INNER JOIN dbo.aspnet_Applications a ON a.ApplicationId = u.ApplicationId
        INNER JOIN dbo.aspnet_Membership m ON m.UserId = u.UserId
    WHERE a.LoweredApplicationName = LOWER(@ApplicationName);
    SELECT u.UserName, m.Email, m.PasswordQuestion, m.Comment, m.IsApproved, m.CreateDate, m.LastLoginDate,
        u.LastActivityDate, m.LastPasswordChangedDate, u.UserId, m.IsLockedOut, m.LastLockoutDate
    FROM dbo.aspnet_Users u
        INNER JOIN dbo.aspnet_Applications a ON a.ApplicationId = u.ApplicationId
        INNER JOIN dbo.aspnet_Membership m ON m.UserId = u.UserId
    WHERE a.LoweredApplicationName = LOWER(@ApplicationName)
    ORDER BY u.UserName
    OFFSET @PageIndex * @PageSize ROWS FETCH NEXT @PageSize ROWS ONLY;
    RETURN @Total;
END
GO

-- Membership.DeleteUser(): bit 1 of @TablesToDeleteFrom = membership, 2 = roles (4 profile, 8 web parts: not
-- kept here); the user row goes when nothing of it is left.
CREATE PROCEDURE dbo.aspnet_Users_DeleteUser
    @ApplicationName nvarchar(256),
    @UserName nvarchar(256),
    @TablesToDeleteFrom int = 15,
    @NumTablesDeletedFrom int = 0 OUTPUT
AS
BEGIN
    SET NOCOUNT ON;
    DECLARE @UserId uniqueidentifier;
    SET @NumTablesDeletedFrom = 0;
    SELECT @UserId = u.UserId FROM dbo.aspnet_Users u
        INNER JOIN dbo.aspnet_Applications a ON a.ApplicationId = u.ApplicationId
    WHERE a.LoweredApplicationName = LOWER(@ApplicationName) AND u.LoweredUserName = LOWER(@UserName);
    IF @UserId IS NULL RETURN 0;
    BEGIN TRANSACTION;
    IF (@TablesToDeleteFrom & 1) <> 0 AND EXISTS (SELECT 1 FROM dbo.aspnet_Membership WHERE UserId = @UserId)
    BEGIN
        DELETE FROM dbo.aspnet_Membership WHERE UserId = @UserId;
        SET @NumTablesDeletedFrom = @NumTablesDeletedFrom + 1;
    END
    IF (@TablesToDeleteFrom & 2) <> 0 AND EXISTS (SELECT 1 FROM dbo.aspnet_UsersInRoles WHERE UserId = @UserId)
    BEGIN
        DELETE FROM dbo.aspnet_UsersInRoles WHERE UserId = @UserId;
        SET @NumTablesDeletedFrom = @NumTablesDeletedFrom + 1;
    END
    IF NOT EXISTS (SELECT 1 FROM dbo.aspnet_Membership WHERE UserId = @UserId)
        AND NOT EXISTS (SELECT 1 FROM dbo.aspnet_UsersInRoles WHERE UserId = @UserId)
    BEGIN
        DELETE FROM dbo.aspnet_Users WHERE UserId = @UserId;
        SET @NumTablesDeletedFrom = @NumTablesDeletedFrom + 1;
    END
    COMMIT TRANSACTION;
    RETURN 0;
END
GO

-- Roles.GetRolesForUser() and User.IsInRole(): the user's role names (none for a name not in the table,
-- such as the citizens' ticket name).
CREATE PROCEDURE dbo.aspnet_UsersInRoles_GetRolesForUser
    @ApplicationName nvarchar(256),
    @UserName nvarchar(256)
AS
BEGIN
    SET NOCOUNT ON;
    SELECT r.RoleName FROM dbo.aspnet_Roles r
        INNER JOIN dbo.aspnet_UsersInRoles ur ON ur.RoleId = r.RoleId
        INNER JOIN dbo.aspnet_Users u ON u.UserId = ur.UserId
        INNER JOIN dbo.aspnet_Applications a ON a.ApplicationId = u.ApplicationId
    WHERE a.LoweredApplicationName = LOWER(@ApplicationName) AND u.LoweredUserName = LOWER(@UserName)
    ORDER BY r.RoleName;
    RETURN 0;
END
GO
