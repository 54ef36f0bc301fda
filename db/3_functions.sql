-- Cost of a visit in rupees from its registration number: Rs 50 for each adult (the applicant
-- included); children visit free. 4 stands for "no such booking": no real cost can be 4, and
-- payment.aspx / payementepay.aspx refuse to pay it.
CREATE FUNCTION dbo.CalCost (@reg varchar(20)) RETURNS int
AS
BEGIN
    RETURN isnull((SELECT adult * 50 FROM dbo.payment_details WHERE RegNo = @reg), 4);
END
GO
CREATE FUNCTION dbo.CalCost_museum (@reg varchar(20)) RETURNS int
AS
BEGIN
    RETURN isnull((SELECT adult * 50 FROM dbo.payment_details_museum WHERE RegNo = @reg), 4);
END
GO
CREATE FUNCTION dbo.CalCost_garden (@reg varchar(20)) RETURNS int
AS
BEGIN
    RETURN isnull((SELECT adult * 50 FROM dbo.payment_details_garden WHERE RegNo = @reg), 4);
END
