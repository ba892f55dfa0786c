CREATE TABLE IF NOT EXISTS t_b_baseinfo (
    diakserial TEXT PRIMARY KEY,
    companyid INTEGER NOT NULL,
    currentloan NUMERIC NOT NULL DEFAULT 0,
    originalloanamount NUMERIC NOT NULL DEFAULT 0,
    loanperiod INTEGER NOT NULL DEFAULT 0
);
