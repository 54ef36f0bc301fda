-- Date wise payment report: the successful online (E) and counter (M) payments of each payment
-- day between @p_from_date and @p_to_date (mm/dd/yyyy, both days included; NULL = open), one row a
-- day with the range totals repeated on every row.
CREATE PROCEDURE dbo.proc_daily_payment_report
    @p_from_date datetime = NULL,
    @p_to_date datetime = NULL
AS
BEGIN
    SET NOCOUNT ON;
    SELECT ROW_NUMBER() OVER (ORDER BY convert(date, pay_date)) AS srno,
           convert(varchar(10), convert(date, pay_date), 103) AS payment_date,
           sum(adult) AS adult, sum(children) AS children, sum(adult + children) AS total_person,
           sum(isnull(amount_received, 0)) AS amount,
           sum(sum(adult)) OVER () AS adult_sum, sum(sum(children)) OVER () AS child_sum,
           sum(sum(adult + children)) OVER () AS total_person_sum,
           sum(sum(isnull(amount_received, 0))) OVER () AS amount_sum
    FROM dbo.payment_details
    WHERE pay_status = 'S' AND pay_mode IN ('E', 'M')
      AND (@p_from_date IS NULL OR pay_date >= @p_from_date)
      AND (@p_to_date IS NULL OR pay_date < dateadd(day, 1, @p_to_date))
    GROUP BY convert(date, pay_date)
    ORDER BY convert(date, pay_date);
END
