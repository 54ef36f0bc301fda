-- Unlocks a staff login locked out after failed sign-ins (unlock_password.aspx).
CREATE PROCEDURE dbo.proc_unlock_user
    @p_user_name nvarchar(256)
AS
BEGIN
    SET NOCOUNT ON;
    UPDATE dbo.aspnet_Membership SET IsLockedOut = 0, FailedPasswordAttemptCount = 0
    WHERE UserId IN (SELECT UserId FROM dbo.aspnet_Users WHERE UserName = @p_user_name);
    IF @@ROWCOUNT = 0 RAISERROR('Unknown user %s', 16, 1, @p_user_name);
END
