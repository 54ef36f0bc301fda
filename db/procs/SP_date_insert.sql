-- Adds one slot (WebForm1.aspx adds the 15 half-hour slots of a day one by one).
CREATE PROCEDURE dbo.SP_date_insert
    @date datetime
AS
BEGIN
    SET NOCOUNT ON;
    INSERT INTO dbo.slot_info (slot_date_time) VALUES (@date);
END
