-- Saves the visitor details edited by staff (modify_visitor_museum.aspx); a NULL @p_dob (empty box) clears the date
-- of birth. Fails when the district is not one of the state's or the number is unknown.
CREATE PROCEDURE dbo.proc_visitor_request_update_museum
    @p_registration_no varchar(20),
    @p_name nvarchar(100),
    @p_dob datetime,
    @p_address1 nvarchar(200),
    @p_address2 nvarchar(200),
    @p_state varchar(2),
    @p_district varchar(3),
    @p_email varchar(100),
    @p_mob_no varchar(15),
    @p_tel_no varchar(15),
    @p_veh_no varchar(20)
AS
BEGIN
    SET NOCOUNT ON;
    IF NOT EXISTS (SELECT 1 FROM dbo.district_info WHERE district_code = @p_district AND state_code = @p_state)
    BEGIN
        RAISERROR('District %s is not in state %s', 16, 1, @p_district, @p_state);
        RETURN;
    END
    UPDATE dbo.visitor_request_museum
    SET name = @p_name, dob = @p_dob, address1 = @p_address1, address2 = @p_address2,
        state = @p_state, district = @p_district, email = @p_email, mob_no = @p_mob_no,
        tel_no = @p_tel_no, veh_no = @p_veh_no
    WHERE registration_no = @p_registration_no;
    IF @@ROWCOUNT = 0 RAISERROR('Unknown registration number %s', 16, 1, @p_registration_no);
END
