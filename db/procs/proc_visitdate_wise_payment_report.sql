-- Visit date wise payment report: every paid request visiting between @p_from_date and @p_to_date
-- (mm/dd/yyyy, both days included; NULL = open), optionally of one payment mode, with the totals
-- repeated on every row.
CREATE PROCEDURE dbo.proc_visitdate_wise_payment_report
    @p_from_date datetime = NULL,
    @p_to_date datetime = NULL,
    @p_pay_mode char(1) = NULL
AS
BEGIN
    SET NOCOUNT ON;
    SELECT ROW_NUMBER() OVER (ORDER BY si.slot_date_time, pd.RegNo) AS srno,
           convert(varchar(10), si.slot_date_time, 103) AS visit_date, pd.RegNo, vr.name,
           pm.pay_mode_name, pd.adult, pd.children, pd.adult + pd.children AS total_person,
           isnull(pd.amount_received, 0) AS amount,
           sum(pd.adult) OVER () AS adult_sum, sum(pd.children) OVER () AS child_sum,
           sum(pd.adult + pd.children) OVER () AS total_person_sum,
           sum(isnull(pd.amount_received, 0)) OVER () AS amount_sum
    FROM dbo.payment_details pd
    JOIN dbo.visitor_request vr ON vr.registration_no = pd.RegNo
    JOIN dbo.slot_info si ON si.slot_id = vr.slot_id
    LEFT JOIN dbo.pay_mode_info pm ON pm.pay_mode_code = pd.pay_mode
    WHERE pd.pay_status = 'S' AND (@p_pay_mode IS NULL OR pd.pay_mode = @p_pay_mode)
      AND (@p_from_date IS NULL OR si.slot_date_time >= @p_from_date)
      AND (@p_to_date IS NULL OR si.slot_date_time < dateadd(day, 1, @p_to_date))
    ORDER BY si.slot_date_time, pd.RegNo;
END
