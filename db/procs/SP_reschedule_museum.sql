-- Moves an approved visit to slot @slot_id.
CREATE PROCEDURE dbo.SP_reschedule_museum
    @registration_no varchar(20),
    @slot_id int
AS
BEGIN
    SET NOCOUNT ON;
    IF NOT EXISTS (SELECT 1 FROM dbo.slot_info_museum WHERE slot_id = @slot_id)
    BEGIN
        RAISERROR('Unknown slot %d', 16, 1, @slot_id);
        RETURN;
    END
    UPDATE dbo.visitor_request_museum SET slot_id = @slot_id
    WHERE registration_no = @registration_no AND approval = 1;
    IF @@ROWCOUNT = 0 RAISERROR('No approved visit with registration number %s', 16, 1, @registration_no);
END
