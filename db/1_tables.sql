-- Tables of the visit booking site: the main visit, the museum and the garden each have their slots,
-- requests and payments; lookups, guides and pulled SMS are shared. Membership tables live elsewhere.

-- Half-hour visit slots. Ids start above 1500: pages count slots up to 1500 the old way.
-- ActiveIdle = 1 closes a slot to citizens, AdminActiveIdle = 1 to staff.
CREATE TABLE dbo.slot_info (
    slot_id int IDENTITY(1501, 1) NOT NULL PRIMARY KEY,
    slot_date_time datetime NOT NULL,
    capacity int NOT NULL DEFAULT 60,
    ActiveIdle bit NOT NULL DEFAULT 0,
    AdminActiveIdle bit NOT NULL DEFAULT 0
);
CREATE TABLE dbo.slot_info_museum (
    slot_id int IDENTITY(1501, 1) NOT NULL PRIMARY KEY,
    slot_date_time datetime NOT NULL,
    capacity int NOT NULL DEFAULT 60,
    ActiveIdle bit NOT NULL DEFAULT 0,
    AdminActiveIdle bit NOT NULL DEFAULT 0
);
CREATE TABLE dbo.slot_info_garden (
    slot_id int IDENTITY(1501, 1) NOT NULL PRIMARY KEY,
    slot_date_time datetime NOT NULL,
    capacity int NOT NULL DEFAULT 60,
    ActiveIdle bit NOT NULL DEFAULT 0,
    AdminActiveIdle bit NOT NULL DEFAULT 0
);

-- Visit requests, one per registration number (main: RB/nnnnnnn, museum: RB/MUS/nnnnnnnnnn,
-- garden: RB/GRD/nnnnnnnnnn). visitor_no counts the applicant, accompanying adults and children.
-- approval: NULL pending, 1 approved, 0 rejected or cancelled (reject_code says why).
-- iswaiting/waiting_no: on the day's waiting list; waiting_approved: paid, so clear_waiting may approve it.
-- nationality I = Indian, else foreigner; id_type is an id_info code or XX for none;
-- visting_option B = both, G = garden, else museum; name1..name10 name the accompanying persons.
CREATE TABLE dbo.visitor_request (
    registration_no varchar(20) NOT NULL PRIMARY KEY,
    slot_id int NOT NULL,
    name nvarchar(100) NOT NULL,
    dob datetime NULL,
    nationality char(1) NOT NULL DEFAULT 'I',
    passport_no varchar(30) NOT NULL DEFAULT '',
    id_type varchar(5) NOT NULL DEFAULT 'XX',
    id_no varchar(30) NOT NULL DEFAULT '',
    address1 nvarchar(200) NOT NULL DEFAULT '',
    address2 nvarchar(200) NOT NULL DEFAULT '',
    state varchar(2) NOT NULL,
    district varchar(3) NOT NULL,
    email varchar(100) NOT NULL DEFAULT '',
    mob_no varchar(15) NOT NULL DEFAULT '',
    tel_no varchar(15) NOT NULL DEFAULT '',
    veh_no varchar(20) NOT NULL DEFAULT '',
    visting_option char(1) NOT NULL DEFAULT 'B',
    name1 nvarchar(100) NOT NULL DEFAULT '', name2 nvarchar(100) NOT NULL DEFAULT '',
    name3 nvarchar(100) NOT NULL DEFAULT '', name4 nvarchar(100) NOT NULL DEFAULT '',
    name5 nvarchar(100) NOT NULL DEFAULT '', name6 nvarchar(100) NOT NULL DEFAULT '',
    name7 nvarchar(100) NOT NULL DEFAULT '', name8 nvarchar(100) NOT NULL DEFAULT '',
    name9 nvarchar(100) NOT NULL DEFAULT '', name10 nvarchar(100) NOT NULL DEFAULT '',
    visitor_no int NOT NULL,
    entry_date datetime NOT NULL DEFAULT getdate(),
    approval bit NULL,
    iswaiting bit NOT NULL DEFAULT 0,
    waiting_no int NULL,
    waiting_approved bit NOT NULL DEFAULT 0,
    verified_by varchar(50) NULL,
    reject_code varchar(5) NULL
);
CREATE TABLE dbo.visitor_request_museum (
    registration_no varchar(20) NOT NULL PRIMARY KEY,
    slot_id int NOT NULL,
    name nvarchar(100) NOT NULL,
    dob datetime NULL,
    nationality char(1) NOT NULL DEFAULT 'I',
    passport_no varchar(30) NOT NULL DEFAULT '',
    id_type varchar(5) NOT NULL DEFAULT 'XX',
    id_no varchar(30) NOT NULL DEFAULT '',
    address1 nvarchar(200) NOT NULL DEFAULT '',
    address2 nvarchar(200) NOT NULL DEFAULT '',
    state varchar(2) NOT NULL,
    district varchar(3) NOT NULL,
    email varchar(100) NOT NULL DEFAULT '',
    mob_no varchar(15) NOT NULL DEFAULT '',
    tel_no varchar(15) NOT NULL DEFAULT '',
    veh_no varchar(20) NOT NULL DEFAULT '',
    visting_option char(1) NOT NULL DEFAULT 'B',
    name1 nvarchar(100) NOT NULL DEFAULT '', name2 nvarchar(100) NOT NULL DEFAULT '',
    name3 nvarchar(100) NOT NULL DEFAULT '', name4 nvarchar(100) NOT NULL DEFAULT '',
    name5 nvarchar(100) NOT NULL DEFAULT '', name6 nvarchar(100) NOT NULL DEFAULT '',
    name7 nvarchar(100) NOT NULL DEFAULT '', name8 nvarchar(100) NOT NULL DEFAULT '',
    name9 nvarchar(100) NOT NULL DEFAULT '', name10 nvarchar(100) NOT NULL DEFAULT '',
    visitor_no int NOT NULL,
    entry_date datetime NOT NULL DEFAULT getdate(),
    approval bit NULL,
    iswaiting bit NOT NULL DEFAULT 0,
    waiting_no int NULL,
    waiting_approved bit NOT NULL DEFAULT 0,
    verified_by varchar(50) NULL,
    reject_code varchar(5) NULL
);
CREATE TABLE dbo.visitor_request_garden (
    registration_no varchar(20) NOT NULL PRIMARY KEY,
    slot_id int NOT NULL,
    name nvarchar(100) NOT NULL,
    dob datetime NULL,
    nationality char(1) NOT NULL DEFAULT 'I',
    passport_no varchar(30) NOT NULL DEFAULT '',
    id_type varchar(5) NOT NULL DEFAULT 'XX',
    id_no varchar(30) NOT NULL DEFAULT '',
    address1 nvarchar(200) NOT NULL DEFAULT '',
    address2 nvarchar(200) NOT NULL DEFAULT '',
    state varchar(2) NOT NULL,
    district varchar(3) NOT NULL,
    email varchar(100) NOT NULL DEFAULT '',
    mob_no varchar(15) NOT NULL DEFAULT '',
    tel_no varchar(15) NOT NULL DEFAULT '',
    veh_no varchar(20) NOT NULL DEFAULT '',
    visting_option char(1) NOT NULL DEFAULT 'B',
    name1 nvarchar(100) NOT NULL DEFAULT '', name2 nvarchar(100) NOT NULL DEFAULT '',
    name3 nvarchar(100) NOT NULL DEFAULT '', name4 nvarchar(100) NOT NULL DEFAULT '',
    name5 nvarchar(100) NOT NULL DEFAULT '', name6 nvarchar(100) NOT NULL DEFAULT '',
    name7 nvarchar(100) NOT NULL DEFAULT '', name8 nvarchar(100) NOT NULL DEFAULT '',
    name9 nvarchar(100) NOT NULL DEFAULT '', name10 nvarchar(100) NOT NULL DEFAULT '',
    visitor_no int NOT NULL,
    entry_date datetime NOT NULL DEFAULT getdate(),
    approval bit NULL,
    iswaiting bit NOT NULL DEFAULT 0,
    waiting_no int NULL,
    waiting_approved bit NOT NULL DEFAULT 0,
    verified_by varchar(50) NULL,
    reject_code varchar(5) NULL
);

-- The payment of each request. adult counts the applicant too. pay_mode: pay_mode_info (E online,
-- M counter ...); pay_status: payment_status (P pending, S paid ...). registered_by is the staff
-- member's UserId for staff bookings. bank_ref_no keeps the bank's or the card terminal's reference.
CREATE TABLE dbo.payment_details (
    RegNo varchar(20) NOT NULL PRIMARY KEY,
    adult int NOT NULL,
    children int NOT NULL DEFAULT 0,
    pay_mode char(1) NOT NULL,
    pay_status char(1) NOT NULL DEFAULT 'P',
    amount_received float NULL,
    pay_date datetime NULL,
    bank_ref_no varchar(200) NULL,
    registered_by uniqueidentifier NULL
);
CREATE TABLE dbo.payment_details_museum (
    RegNo varchar(20) NOT NULL PRIMARY KEY,
    adult int NOT NULL,
    children int NOT NULL DEFAULT 0,
    pay_mode char(1) NOT NULL,
    pay_status char(1) NOT NULL DEFAULT 'P',
    amount_received float NULL,
    pay_date datetime NULL,
    bank_ref_no varchar(200) NULL,
    registered_by uniqueidentifier NULL
);
CREATE TABLE dbo.payment_details_garden (
    RegNo varchar(20) NOT NULL PRIMARY KEY,
    adult int NOT NULL,
    children int NOT NULL DEFAULT 0,
    pay_mode char(1) NOT NULL,
    pay_status char(1) NOT NULL DEFAULT 'P',
    amount_received float NULL,
    pay_date datetime NULL,
    bank_ref_no varchar(200) NULL,
    registered_by uniqueidentifier NULL
);

-- Identity proofs kept for a request: status_code 1 = document, 2 = photo, 3 = both
-- (no row: the pages look for writereaddata/<reg no>.jpg themselves).
CREATE TABLE dbo.visitor_identity (
    reg_no varchar(20) NOT NULL PRIMARY KEY,
    status_code char(1) NOT NULL
);
CREATE TABLE dbo.visitor_identity_museum (
    reg_no varchar(20) NOT NULL PRIMARY KEY,
    status_code char(1) NOT NULL
);

-- Lookups. District codes are unique across states: pages look a district up by its code alone.
CREATE TABLE dbo.state_info (
    state_code varchar(2) NOT NULL PRIMARY KEY,
    state_name varchar(50) NOT NULL
);
CREATE TABLE dbo.district_info (
    district_code varchar(3) NOT NULL PRIMARY KEY,
    district_name varchar(50) NOT NULL,
    state_code varchar(2) NOT NULL
);
CREATE TABLE dbo.reject_info (
    reject_code varchar(5) NOT NULL PRIMARY KEY,
    reject_name varchar(100) NOT NULL
);
CREATE TABLE dbo.pay_mode_info (
    pay_mode_code char(1) NOT NULL PRIMARY KEY,
    pay_mode_name varchar(50) NOT NULL
);
CREATE TABLE dbo.payment_status (
    payment_status_code char(1) NOT NULL PRIMARY KEY,
    payment_status_name varchar(50) NOT NULL
);
CREATE TABLE dbo.id_info (
    id_code varchar(5) NOT NULL PRIMARY KEY,
    id_name varchar(50) NOT NULL
);

-- Guides (linked to their staff login by userid) and the dates each guide offers.
CREATE TABLE dbo.guide_info (
    reg_no varchar(20) NOT NULL PRIMARY KEY,
    userid uniqueidentifier NOT NULL,
    Name nvarchar(100) NOT NULL,
    address1 nvarchar(200) NOT NULL DEFAULT '',
    address2 nvarchar(200) NOT NULL DEFAULT '',
    District varchar(3) NOT NULL,
    State varchar(2) NOT NULL,
    mob_no varchar(15) NOT NULL DEFAULT '',
    tel_no varchar(15) NOT NULL DEFAULT '',
    email varchar(100) NOT NULL DEFAULT '',
    grade varchar(10) NULL
);
CREATE TABLE dbo.guide_availablity (
    guide_reg_no varchar(20) NOT NULL,
    visit_date datetime NOT NULL,
    PRIMARY KEY (guide_reg_no, visit_date)
);

-- SMS received from the gateway (smspull.aspx), read back by id through sms_pull.svc.
CREATE TABLE dbo.sms_info (
    id int IDENTITY(1, 1) NOT NULL PRIMARY KEY,
    mobno varchar(20) NOT NULL,
    message nvarchar(500) NOT NULL,
    Time datetime NOT NULL
);
