-- Creates a visit request and its payment row; returns one row with the new registration number
-- (registration_no: RB/MUS/ and 10 digits, 17 characters).
-- Citizens (@p_registered_by NULL): the slot must be open to them and no earlier than tomorrow, or
-- the day after once it is 18:00; the payment waits for the bank (pay_mode E, status P) and the
-- request stays pending, going on the day's waiting list when the day's approved and waiting
-- visitors would pass 875 (SP_payement_update_museum approves it when paid).
-- Staff (@p_registered_by = the staff member's UserId): approved at once, paid at the counter later
-- (pay_mode M, status P).
-- @p_adult and @p_children are the accompanying adults and children (Session sn_adult, sn_children);
-- the applicant is added as an adult. A family group (@p_grp_type F) takes at most 10 of them.
-- @p_status_code, when given, records the identity proofs kept (visitor_identity_museum).
CREATE PROCEDURE dbo.proc_visitor_request_insert_museum
    @p_slot_id int,
    @p_adult int,
    @p_children int,
    @p_name nvarchar(100),
    @p_dob datetime,
    @p_nationality char(1),
    @p_address1 nvarchar(200),
    @p_state varchar(2),
    @p_district varchar(3),
    @p_mob_no varchar(15),
    @p_address2 nvarchar(200) = '',
    @p_email varchar(100) = '',
    @p_tel_no varchar(15) = '',
    @p_veh_no varchar(20) = '',
    @p_passport_no varchar(30) = '',
    @p_id_type varchar(5) = 'XX',
    @p_id_no varchar(30) = '',
    @p_visting_option char(1) = 'B',
    @p_name1 nvarchar(100) = '', @p_name2 nvarchar(100) = '', @p_name3 nvarchar(100) = '',
    @p_name4 nvarchar(100) = '', @p_name5 nvarchar(100) = '', @p_name6 nvarchar(100) = '',
    @p_name7 nvarchar(100) = '', @p_name8 nvarchar(100) = '', @p_name9 nvarchar(100) = '',
    @p_name10 nvarchar(100) = '',
    @p_grp_type char(1) = NULL,
    @p_status_code char(1) = NULL,
    @p_registered_by uniqueidentifier = NULL
AS
BEGIN
    SET NOCOUNT ON;
    DECLARE @reg varchar(20), @day datetime, @booked int, @waiting bit = 0, @waiting_no int;
    DECLARE @visitors int = @p_adult + @p_children + 1;
    IF @p_grp_type = 'F' AND @p_adult + @p_children > 10
    BEGIN
        RAISERROR('More than 10 persons are not allowed in family group', 16, 1);
        RETURN;
    END
    IF NOT EXISTS (SELECT 1 FROM dbo.district_info WHERE district_code = @p_district AND state_code = @p_state)
    BEGIN
        RAISERROR('District %s is not in state %s', 16, 1, @p_district, @p_state);
        RETURN;
    END
    SELECT @day = convert(date, slot_date_time) FROM dbo.slot_info_museum
    WHERE slot_id = @p_slot_id
      AND (@p_registered_by IS NOT NULL
           OR (ActiveIdle = 0
               AND slot_date_time >= dateadd(day, CASE WHEN datepart(hour, getdate()) >= 18 THEN 2 ELSE 1 END,
                                             convert(date, getdate()))));
    IF @day IS NULL
    BEGIN
        RAISERROR('Slot %d is not open for booking', 16, 1, @p_slot_id);
        RETURN;
    END
    IF @p_registered_by IS NULL
    BEGIN
        SELECT @booked = isnull(sum(vr.visitor_no), 0)
        FROM dbo.visitor_request_museum vr JOIN dbo.slot_info_museum si ON si.slot_id = vr.slot_id
        WHERE si.slot_date_time >= @day AND si.slot_date_time < dateadd(day, 1, @day)
          AND (vr.approval = 1 OR (vr.approval IS NULL AND vr.iswaiting = 1));
        IF @booked + @visitors > 875
            SELECT @waiting = 1, @waiting_no = isnull(max(vr.waiting_no), 0) + 1
            FROM dbo.visitor_request_museum vr JOIN dbo.slot_info_museum si ON si.slot_id = vr.slot_id
            WHERE si.slot_date_time >= @day AND si.slot_date_time < dateadd(day, 1, @day);
    END
    BEGIN TRY
        BEGIN TRAN;
        SELECT @reg = 'RB/MUS/' + right('000000000' + convert(varchar(10),
                      isnull(max(convert(bigint, right(registration_no, 10))), 0) + 1), 10)
        FROM dbo.visitor_request_museum;
        INSERT INTO dbo.visitor_request_museum (registration_no, slot_id, name, dob, nationality, passport_no,
            id_type, id_no, address1, address2, state, district, email, mob_no, tel_no, veh_no,
            visting_option, name1, name2, name3, name4, name5, name6, name7, name8, name9, name10,
            visitor_no, approval, iswaiting, waiting_no, verified_by)
        VALUES (@reg, @p_slot_id, @p_name, @p_dob, @p_nationality, @p_passport_no,
            @p_id_type, @p_id_no, @p_address1, @p_address2, @p_state, @p_district, @p_email, @p_mob_no, @p_tel_no, @p_veh_no,
            @p_visting_option, @p_name1, @p_name2, @p_name3, @p_name4, @p_name5, @p_name6, @p_name7, @p_name8, @p_name9, @p_name10,
            @visitors, CASE WHEN @p_registered_by IS NULL THEN NULL ELSE 1 END, @waiting, @waiting_no,
            convert(varchar(50), @p_registered_by));
        INSERT INTO dbo.payment_details_museum (RegNo, adult, children, pay_mode, pay_status, registered_by)
        VALUES (@reg, @p_adult + 1, @p_children, CASE WHEN @p_registered_by IS NULL THEN 'E' ELSE 'M' END, 'P',
            @p_registered_by);
        IF @p_status_code IS NOT NULL
            INSERT INTO dbo.visitor_identity_museum (reg_no, status_code) VALUES (@reg, @p_status_code);
        COMMIT;
    END TRY
    BEGIN CATCH
        IF @@TRANCOUNT > 0 ROLLBACK;
        DECLARE @msg nvarchar(2048) = ERROR_MESSAGE();
        RAISERROR(@msg, 16, 1);
        RETURN;
    END CATCH
    SELECT @reg AS registration_no;
END
