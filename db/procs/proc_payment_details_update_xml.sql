-- Applies a bank's payment file to online payments (main visit, garden or museum, by the number's form)
-- and lists what it held:
--   <payments><payment><RegNo>RB/0000001</RegNo><BankRefNo>..</BankRefNo><Amount>50</Amount>
--   <Status>S</Status></payment>...</payments>
-- Each row goes through SP_payement_update (so a paid request is approved or wait-listed); a row it
-- refuses (unknown number) is skipped. Result: RegNo, BankRefNo, Amount, Status from the file and
-- payment_status, the status now stored ('Not found' for an unknown number).
CREATE PROCEDURE dbo.proc_payment_details_update_xml
    @pXMLString nvarchar(max)
AS
BEGIN
    SET NOCOUNT ON;
    DECLARE @x xml = @pXMLString;
    DECLARE @rows TABLE (RegNo varchar(20), BankRefNo varchar(200), Amount float, Status varchar(10));
    DECLARE @reg varchar(20) = '', @next varchar(20), @ref varchar(200), @amount float, @status varchar(10);
    INSERT INTO @rows (RegNo, BankRefNo, Amount, Status)
    SELECT DISTINCT p.value('(RegNo)[1]', 'varchar(20)'), p.value('(BankRefNo)[1]', 'varchar(200)'),
           p.value('(Amount)[1]', 'float'), p.value('(Status)[1]', 'varchar(10)')
    FROM @x.nodes('/payments/payment') AS t(p);
    WHILE 1 = 1
    BEGIN
        SET @next = NULL;
        SELECT TOP 1 @next = RegNo, @ref = BankRefNo, @amount = Amount, @status = Status
        FROM @rows WHERE RegNo > @reg ORDER BY RegNo;
        IF @next IS NULL BREAK;
        SET @reg = @next;
        BEGIN TRY
            EXEC dbo.SP_payement_update @BankRefNo = @ref, @amount = @amount, @RB_REF_NO = @reg, @Status = @status;
        END TRY
        BEGIN CATCH
        END CATCH
    END
    SELECT r.RegNo, r.BankRefNo, r.Amount, r.Status, isnull(ps.payment_status_name, 'Not found') AS payment_status
    FROM @rows r
    LEFT JOIN (SELECT RegNo, pay_status FROM dbo.payment_details
               UNION ALL SELECT RegNo, pay_status FROM dbo.payment_details_garden
               UNION ALL SELECT RegNo, pay_status FROM dbo.payment_details_museum) pd ON pd.RegNo = r.RegNo
    LEFT JOIN dbo.payment_status ps ON ps.payment_status_code = pd.pay_status
    ORDER BY r.RegNo;
END
