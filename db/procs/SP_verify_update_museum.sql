-- Approves (@approval 'True') or rejects/cancels (any other value) a request, recording who did it
-- and why. Fails for an unknown registration number.
CREATE PROCEDURE dbo.SP_verify_update_museum
    @registration_no varchar(20),
    @approval varchar(5),
    @verified_by varchar(50),
    @reject_code varchar(5) = NULL
AS
BEGIN
    SET NOCOUNT ON;
    UPDATE dbo.visitor_request_museum
    SET approval = CASE WHEN @approval = 'True' THEN 1 ELSE 0 END,
        verified_by = @verified_by, reject_code = @reject_code
    WHERE registration_no = @registration_no;
    IF @@ROWCOUNT = 0 RAISERROR('Unknown registration number %s', 16, 1, @registration_no);
END
