-- Rows of the slot management grid: proc_slot_info_SlotMgmt(_museum) @typ_slotinfo.
CREATE TYPE dbo.typ_slotinfo AS TABLE (
    slot_id int NOT NULL,
    ActiveIdle bit NOT NULL,
    AdminActiveIdle bit NOT NULL
);
