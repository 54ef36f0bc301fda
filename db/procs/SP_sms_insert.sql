-- Stores an SMS received from the gateway (smspull.aspx).
CREATE PROCEDURE dbo.SP_sms_insert
    @mobno varchar(20),
    @Message nvarchar(500),
    @Time datetime
AS
BEGIN
    SET NOCOUNT ON;
    INSERT INTO dbo.sms_info (mobno, message, Time) VALUES (@mobno, @Message, @Time);
END
