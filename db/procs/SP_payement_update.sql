-- Records the bank's answer for a payment: @Status S success, F failure, C cancelled, anything else
-- pending. A payment already successful is left as it is. A successful payment approves its request,
-- or puts it on the day's waiting list when the day's approved visitors would pass 875 (or it was
-- already waiting), for the clear-waiting page to approve later. Fails for an unknown number.
-- A garden number (17 characters with GRD) or a museum number (17 characters) is recorded in its own
-- table, through SP_payement_update_garden or SP_payement_update_museum.
-- Row counts stay on: older callers take ExecuteNonQuery() = 0 as failure.
-- @Currency, @Paymode, @Other_Details and @bank_remark come from the ePay return page; not stored.
CREATE PROCEDURE dbo.SP_payement_update
    @BankRefNo varchar(200),
    @amount float,
    @RB_REF_NO varchar(20),
    @Status varchar(10),
    @Currency varchar(10) = NULL,
    @Paymode varchar(50) = NULL,
    @Other_Details varchar(500) = NULL,
    @bank_remark varchar(500) = NULL
AS
BEGIN
    DECLARE @st char(1) = CASE WHEN @Status IN ('S', 'F', 'C') THEN @Status ELSE 'P' END;
    DECLARE @day datetime, @visitors int, @waiting bit, @booked int;
    IF len(@RB_REF_NO) = 17
    BEGIN
        IF charindex('GRD', @RB_REF_NO) > 0
            EXEC dbo.SP_payement_update_garden @BankRefNo = @BankRefNo, @amount = @amount, @RB_REF_NO = @RB_REF_NO, @Status = @Status;
        ELSE
            EXEC dbo.SP_payement_update_museum @BankRefNo = @BankRefNo, @amount = @amount, @RB_REF_NO = @RB_REF_NO, @Status = @Status;
        RETURN;
    END
    IF NOT EXISTS (SELECT 1 FROM dbo.payment_details WHERE RegNo = @RB_REF_NO)
    BEGIN
        RAISERROR('Unknown registration number %s', 16, 1, @RB_REF_NO);
        RETURN;
    END
    UPDATE dbo.payment_details
    SET pay_status = @st, bank_ref_no = @BankRefNo,
        amount_received = CASE WHEN @st = 'S' THEN @amount END,
        pay_date = CASE WHEN @st = 'S' THEN getdate() END
    WHERE RegNo = @RB_REF_NO AND pay_status <> 'S';
    IF @@ROWCOUNT = 0 OR @st <> 'S' RETURN;

    SELECT @day = convert(date, si.slot_date_time), @visitors = vr.visitor_no, @waiting = vr.iswaiting
    FROM dbo.visitor_request vr JOIN dbo.slot_info si ON si.slot_id = vr.slot_id
    WHERE vr.registration_no = @RB_REF_NO AND vr.approval IS NULL;
    IF @day IS NULL RETURN;
    SELECT @booked = isnull(sum(vr.visitor_no), 0)
    FROM dbo.visitor_request vr JOIN dbo.slot_info si ON si.slot_id = vr.slot_id
    WHERE si.slot_date_time >= @day AND si.slot_date_time < dateadd(day, 1, @day) AND vr.approval = 1;
    IF @waiting = 0 AND @booked + @visitors <= 875
        UPDATE dbo.visitor_request SET approval = 1 WHERE registration_no = @RB_REF_NO;
    ELSE
        UPDATE dbo.visitor_request
        SET iswaiting = 1, waiting_approved = 1,
            waiting_no = isnull(waiting_no, (SELECT isnull(max(w.waiting_no), 0) + 1
                                             FROM dbo.visitor_request w JOIN dbo.slot_info s ON s.slot_id = w.slot_id
                                             WHERE s.slot_date_time >= @day AND s.slot_date_time < dateadd(day, 1, @day)))
        WHERE registration_no = @RB_REF_NO;
END
