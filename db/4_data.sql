-- Lookup rows. manage_visitor/modify_visitor_museum preselect state 01 and district 001.
INSERT INTO dbo.state_info (state_code, state_name) VALUES
    ('01', 'Delhi'), ('02', 'Uttar Pradesh'), ('03', 'Maharashtra'), ('04', 'Karnataka'),
    ('05', 'Tamil Nadu'), ('06', 'West Bengal'), ('99', 'Outside India');

INSERT INTO dbo.district_info (district_code, district_name, state_code) VALUES
    ('001', 'New Delhi', '01'), ('002', 'Central Delhi', '01'), ('003', 'South Delhi', '01'),
    ('004', 'Lucknow', '02'), ('005', 'Agra', '02'), ('006', 'Varanasi', '02'),
    ('007', 'Mumbai', '03'), ('008', 'Pune', '03'), ('009', 'Nagpur', '03'),
    ('010', 'Bengaluru Urban', '04'), ('011', 'Mysuru', '04'),
    ('012', 'Chennai', '05'), ('013', 'Madurai', '05'),
    ('014', 'Kolkata', '06'), ('015', 'Darjeeling', '06'),
    ('999', 'Outside India', '99');

-- RV and AD are set by the cancel buttons of the status pages (visitor, admin); the others are the
-- reasons staff pick in cancel_visit.aspx.
INSERT INTO dbo.reject_info (reject_code, reject_name) VALUES
    ('RV', 'Cancelled by visitor'), ('AD', 'Cancelled by administrator'),
    ('OF', 'Official function'), ('SR', 'Security reasons'),
    ('MW', 'Maintenance work'), ('BW', 'Bad weather');

-- E online (bank gateway), M at the counter by staff (cash), C card and H cash on the counter's
-- payment terminal, D demand draft, T treasury challan.
INSERT INTO dbo.pay_mode_info (pay_mode_code, pay_mode_name) VALUES
    ('E', 'Electronic'), ('M', 'Manual'), ('C', 'Card'), ('H', 'Cash'),
    ('D', 'Demand Draft'), ('T', 'Treasury Challan');

-- S, D and T count as paid; P is awaited; F and C end an online payment.
INSERT INTO dbo.payment_status (payment_status_code, payment_status_name) VALUES
    ('P', 'Pending'), ('S', 'Success'), ('F', 'Failed'), ('C', 'Cancelled'),
    ('D', 'Paid by Demand Draft'), ('T', 'Paid by Treasury Challan');

-- Identity documents; a request without one has id_type XX.
INSERT INTO dbo.id_info (id_code, id_name) VALUES
    ('AC', 'Aadhaar Card'), ('PC', 'PAN Card'), ('VC', 'Voter ID Card'),
    ('DL', 'Driving Licence'), ('PP', 'Passport');
