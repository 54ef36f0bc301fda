-- Records a counter payment of a staff booking that is not yet paid. Either staff take cash
-- (@p_pay_status, S by default) or the counter's payment terminal answers (@responseCode, its
-- text, is kept; @payment_action 00 = approved, else failed). @p_pay_mode is the mode used
-- (M cash by staff, C card, H cash on the terminal). The time of recording is stored as the
-- payment date; @p_pay_date (the page's date) and @visit_type (1 = main visit) are not needed.
CREATE PROCEDURE dbo.proc_offline_payment
    @p_RegNo varchar(20),
    @p_amount_received float,
    @p_pay_mode char(1),
    @p_pay_status char(1) = NULL,
    @p_pay_date datetime = NULL,
    @responseCode varchar(200) = NULL,
    @payment_action varchar(2) = NULL,
    @visit_type int = 1
AS
BEGIN
    SET NOCOUNT ON;
    DECLARE @st char(1) = CASE WHEN @payment_action IS NULL THEN isnull(@p_pay_status, 'S')
                               WHEN @payment_action = '00' THEN 'S' ELSE 'F' END;
    UPDATE dbo.payment_details
    SET pay_mode = @p_pay_mode, pay_status = @st,
        amount_received = CASE WHEN @st = 'S' THEN @p_amount_received END,
        pay_date = getdate(), bank_ref_no = isnull(@responseCode, bank_ref_no)
    WHERE RegNo = @p_RegNo AND pay_status <> 'S';
    IF @@ROWCOUNT = 0 RAISERROR('No unpaid booking with registration number %s', 16, 1, @p_RegNo);
END
