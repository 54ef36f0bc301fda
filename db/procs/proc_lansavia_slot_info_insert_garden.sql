-- Creates the slot at @p_slot_date_time for a staff booking unless it exists, closed to citizens
-- until slot management opens it, and returns its slot_id (one row).
CREATE PROCEDURE dbo.proc_lansavia_slot_info_insert_garden
    @p_slot_date_time datetime
AS
BEGIN
    SET NOCOUNT ON;
    IF NOT EXISTS (SELECT 1 FROM dbo.slot_info_garden WHERE slot_date_time = @p_slot_date_time)
        INSERT INTO dbo.slot_info_garden (slot_date_time, ActiveIdle) VALUES (@p_slot_date_time, 1);
    SELECT slot_id FROM dbo.slot_info_garden WHERE slot_date_time = @p_slot_date_time;
END
