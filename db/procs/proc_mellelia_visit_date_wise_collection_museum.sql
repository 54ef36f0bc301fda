-- Registration charges collected for the visits of each visit day between @pFrmDate and @pToDate
-- (dd/mm/yyyy, both days included; NULL = open): online (E) against every other mode, amounts as
-- float and visitor counts as int.
CREATE PROCEDURE dbo.proc_mellelia_visit_date_wise_collection_museum
    @pFrmDate varchar(10) = NULL,
    @pToDate varchar(10) = NULL
AS
BEGIN
    SET NOCOUNT ON;
    DECLARE @from datetime = convert(datetime, @pFrmDate, 103);
    DECLARE @to datetime = dateadd(day, 1, convert(datetime, @pToDate, 103));
    SELECT ROW_NUMBER() OVER (ORDER BY convert(date, si.slot_date_time)) AS srno,
           convert(varchar(10), convert(date, si.slot_date_time), 103) AS visit_date,
           sum(CASE WHEN pd.pay_mode = 'E' THEN pd.adult + pd.children ELSE 0 END) AS VisitorElectronic,
           sum(CASE WHEN pd.pay_mode = 'E' THEN isnull(pd.amount_received, 0) ELSE 0 END) AS Electronic,
           sum(CASE WHEN pd.pay_mode = 'E' THEN 0 ELSE pd.adult + pd.children END) AS VisitorManual,
           sum(CASE WHEN pd.pay_mode = 'E' THEN 0 ELSE isnull(pd.amount_received, 0) END) AS Manual,
           sum(pd.adult + pd.children) AS TotalVisitor,
           sum(isnull(pd.amount_received, 0)) AS TotalAmt
    FROM dbo.payment_details_museum pd
    JOIN dbo.visitor_request_museum vr ON vr.registration_no = pd.RegNo
    JOIN dbo.slot_info_museum si ON si.slot_id = vr.slot_id
    WHERE pd.pay_status = 'S'
      AND (@from IS NULL OR si.slot_date_time >= @from)
      AND (@to IS NULL OR si.slot_date_time < @to)
    GROUP BY convert(date, si.slot_date_time)
    ORDER BY convert(date, si.slot_date_time);
END
