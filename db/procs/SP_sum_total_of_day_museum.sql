-- Visitors booked on the whole day of @slot_id: approved requests, plus the waiting list when
-- @chkwaiting = 'true' (the citizens' booking pages). One row, one int column; 0 for an unknown slot.
CREATE PROCEDURE dbo.SP_sum_total_of_day_museum
    @slot_id int,
    @chkwaiting varchar(5) = NULL
AS
BEGIN
    SET NOCOUNT ON;
    DECLARE @day datetime;
    SELECT @day = convert(date, slot_date_time) FROM dbo.slot_info_museum WHERE slot_id = @slot_id;
    SELECT isnull(sum(vr.visitor_no), 0) AS total
    FROM dbo.visitor_request_museum vr JOIN dbo.slot_info_museum si ON si.slot_id = vr.slot_id
    WHERE si.slot_date_time >= @day AND si.slot_date_time < dateadd(day, 1, @day)
      AND (vr.approval = 1 OR (@chkwaiting = 'true' AND vr.approval IS NULL AND vr.iswaiting = 1));
END
