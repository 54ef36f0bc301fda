-- Whether a group of @expected visitors still fits in slot @slot_id: the slot must be open to
-- citizens and its pending and approved visitors plus the group must stay within its capacity.
-- A group of type S may also take a slot holding 10 visitors or fewer whatever its size.
-- One row, one bit column.
CREATE PROCEDURE dbo.SP_slot_availability_museum
    @slot_id int,
    @expected int,
    @grp_type char(1)
AS
BEGIN
    SET NOCOUNT ON;
    DECLARE @capacity int, @booked int;
    SELECT @capacity = capacity FROM dbo.slot_info_museum WHERE slot_id = @slot_id AND ActiveIdle = 0;
    SELECT @booked = isnull(sum(visitor_no), 0) FROM dbo.visitor_request_museum
    WHERE slot_id = @slot_id AND (approval IS NULL OR approval = 1);
    SELECT cast(CASE WHEN @capacity IS NOT NULL
                      AND (@booked + @expected <= @capacity OR (@grp_type = 'S' AND @booked <= 10))
                     THEN 1 ELSE 0 END AS bit) AS is_available;
END
