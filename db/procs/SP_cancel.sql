-- Cancels an approved or pending visit for the reason @reject_code (cancel_visit.aspx, staff).
CREATE PROCEDURE dbo.SP_cancel
    @registration_no varchar(20),
    @reject_code varchar(5),
    @verified_by varchar(50)
AS
BEGIN
    SET NOCOUNT ON;
    UPDATE dbo.visitor_request
    SET approval = 0, reject_code = @reject_code, verified_by = @verified_by
    WHERE registration_no = @registration_no AND (approval IS NULL OR approval = 1);
    IF @@ROWCOUNT = 0 RAISERROR('No visit to cancel with registration number %s', 16, 1, @registration_no);
END
