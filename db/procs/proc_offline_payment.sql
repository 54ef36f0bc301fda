-- Records a counter payment of a staff booking that is not yet paid. Either staff take cash
-- (@p_pay_status, S by default) or the counter's payment terminal answers (@responseCode, its
-- text with the RRN, is kept; @payment_action 00 = approved: paid, else the booking stays unpaid so
-- the cashier can try again). pay_mode stays M (counter), which the counter, failed-transaction
-- and reprint pages look for; @p_pay_mode (C card, H cash on the terminal), @p_pay_date (the
-- page's date; the time of recording is stored) and @visit_type (1 = main visit) are not stored.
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
    DECLARE @st char(1) = CASE WHEN isnull(@payment_action, '00') = '00' THEN isnull(@p_pay_status, 'S') END;
    UPDATE dbo.payment_details
    SET pay_status = isnull(@st, pay_status),
        amount_received = CASE WHEN @st IS NULL THEN amount_received ELSE @p_amount_received END,
        pay_date = CASE WHEN @st IS NULL THEN pay_date ELSE getdate() END, bank_ref_no = isnull(@responseCode, bank_ref_no)
    WHERE RegNo = @p_RegNo AND pay_status <> 'S';
    IF @@ROWCOUNT = 0 RAISERROR('No unpaid booking with registration number %s', 16, 1, @p_RegNo);
END
