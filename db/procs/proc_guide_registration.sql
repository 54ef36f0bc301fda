-- Registers a guide (guide_registration.aspx) in one step: the staff account with the role guide (the
-- password as the browser's hash, stored as chgpwd stores it) and its guide_info row (grade stays empty).
-- Returns one row with the new number (reg_no: GD/ and 7 digits). A user name already taken is refused.
CREATE PROCEDURE dbo.proc_guide_registration
    @p_user_name nvarchar(256),
    @p_password nvarchar(128),
    @p_name nvarchar(100),
    @p_address1 nvarchar(200),
    @p_state varchar(2),
    @p_district varchar(3),
    @p_mob_no varchar(15),
    @p_email varchar(100),
    @p_address2 nvarchar(200) = '',
    @p_tel_no varchar(15) = ''
AS
BEGIN
    SET NOCOUNT ON;
    DECLARE @app uniqueidentifier, @user uniqueidentifier = NEWID(), @reg varchar(20);
    SELECT @app = ApplicationId FROM dbo.aspnet_Applications WHERE LoweredApplicationName = N'/';
    IF EXISTS (SELECT 1 FROM dbo.aspnet_Users WHERE ApplicationId = @app AND LoweredUserName = lower(@p_user_name))
    BEGIN
        RAISERROR('User name %s is already taken', 16, 1, @p_user_name);
        RETURN;
    END
    IF NOT EXISTS (SELECT 1 FROM dbo.district_info WHERE district_code = @p_district AND state_code = @p_state)
    BEGIN
        RAISERROR('District %s is not in state %s', 16, 1, @p_district, @p_state);
        RETURN;
    END
    BEGIN TRY
        BEGIN TRAN;
        INSERT INTO dbo.aspnet_Users (ApplicationId, UserId, UserName, LoweredUserName)
        VALUES (@app, @user, @p_user_name, lower(@p_user_name));
        INSERT INTO dbo.aspnet_Membership (ApplicationId, UserId, Password, PasswordFormat, Email)
        VALUES (@app, @user, upper(@p_password), 0, @p_email);
        INSERT INTO dbo.aspnet_UsersInRoles (UserId, RoleId)
        SELECT @user, RoleId FROM dbo.aspnet_Roles WHERE ApplicationId = @app AND LoweredRoleName = N'guide';
        SELECT @reg = 'GD/' + right('000000' + convert(varchar(7), isnull(max(convert(int, right(reg_no, 7))), 0) + 1), 7)
        FROM dbo.guide_info WHERE reg_no LIKE 'GD/%' AND len(reg_no) = 10;
        INSERT INTO dbo.guide_info (reg_no, userid, Name, address1, address2, District, State, mob_no, tel_no, email)
        VALUES (@reg, @user, @p_name, @p_address1, @p_address2, @p_district, @p_state, @p_mob_no, @p_tel_no, @p_email);
        COMMIT;
    END TRY
    BEGIN CATCH
        IF @@TRANCOUNT > 0 ROLLBACK;
        DECLARE @msg nvarchar(2048) = ERROR_MESSAGE();
        RAISERROR(@msg, 16, 1);
        RETURN;
    END CATCH
    SELECT @reg AS reg_no;
END
