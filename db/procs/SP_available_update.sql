-- Records that guide @registration_no (guide_info.reg_no) is available on @date.
CREATE PROCEDURE dbo.SP_available_update
    @registration_no varchar(20),
    @date datetime
AS
BEGIN
    SET NOCOUNT ON;
    IF NOT EXISTS (SELECT 1 FROM dbo.guide_availablity WHERE guide_reg_no = @registration_no AND visit_date = @date)
        INSERT INTO dbo.guide_availablity (guide_reg_no, visit_date) VALUES (@registration_no, @date);
END
