-- Registration charges collected on each payment day between @pFrmDate and @pToDate (dd/mm/yyyy,
-- both days included; NULL = open): online (E) against every other mode (counter, card, cash
-- terminal ...), amounts as float and visitor counts as int.
CREATE PROCEDURE dbo.proc_mellelia_visit_pay_date_wise_collection_NEW_museum
    @pFrmDate varchar(10) = NULL,
    @pToDate varchar(10) = NULL
AS
BEGIN
    SET NOCOUNT ON;
    DECLARE @from datetime = convert(datetime, @pFrmDate, 103);
    DECLARE @to datetime = dateadd(day, 1, convert(datetime, @pToDate, 103));
    SELECT ROW_NUMBER() OVER (ORDER BY convert(date, pay_date)) AS srno,
           convert(varchar(10), convert(date, pay_date), 103) AS payment_date,
           sum(CASE WHEN pay_mode = 'E' THEN adult + children ELSE 0 END) AS VisitorElectronic,
           sum(CASE WHEN pay_mode = 'E' THEN isnull(amount_received, 0) ELSE 0 END) AS Electronic,
           sum(CASE WHEN pay_mode = 'E' THEN 0 ELSE adult + children END) AS VisitorManual,
           sum(CASE WHEN pay_mode = 'E' THEN 0 ELSE isnull(amount_received, 0) END) AS Manual,
           sum(adult + children) AS TotalVisitor,
           sum(isnull(amount_received, 0)) AS TotalAmt
    FROM dbo.payment_details_museum
    WHERE pay_status = 'S'
      AND (@from IS NULL OR pay_date >= @from)
      AND (@to IS NULL OR pay_date < @to)
    GROUP BY convert(date, pay_date)
    ORDER BY convert(date, pay_date);
END
