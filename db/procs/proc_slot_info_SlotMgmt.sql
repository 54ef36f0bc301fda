-- Saves the slot management grid: each row sets whether its slot is closed to citizens
-- (ActiveIdle) and to staff (AdminActiveIdle).
CREATE PROCEDURE dbo.proc_slot_info_SlotMgmt
    @typ_slotinfo dbo.typ_slotinfo READONLY
AS
BEGIN
    SET NOCOUNT ON;
    UPDATE dbo.slot_info
    SET ActiveIdle = (SELECT t.ActiveIdle FROM @typ_slotinfo t WHERE t.slot_id = slot_info.slot_id),
        AdminActiveIdle = (SELECT t.AdminActiveIdle FROM @typ_slotinfo t WHERE t.slot_id = slot_info.slot_id)
    WHERE slot_id IN (SELECT slot_id FROM @typ_slotinfo);
END
