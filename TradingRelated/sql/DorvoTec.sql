-- Schema of the DorvoTec database on PostgreSQL: the tables, columns and procedure the SQL in
-- TradingRelated names (csDatabaseRelated*.cs, csStatisticsMath.DatesAndSpreadPairs.cs and
-- .TimeSeriesLists.cs). That SQL was written for Microsoft SQL Server; the settings below make
-- it run here unchanged.
-- Load it as a superuser into the database named in DatabaseSettings.txt, e.g.
--   psql -v ON_ERROR_STOP=1 -d dorvotec -f DorvoTec.sql
-- It can be loaded again: nothing is dropped.

SET client_min_messages = warning;

-- SQL Server bit columns take 1 and 0. The code writes flags as 1/0 into boolean columns, so the
-- integer-to-boolean cast is made an assignment cast (pg_cast is per database; needs superuser).
UPDATE pg_cast SET castcontext = 'a'
 WHERE castsource = 'integer'::regtype AND casttarget = 'boolean'::regtype;

-- Dates are sent as en-US short date strings ('3/5/2011 9:5:3'), read month first.
DO $$
BEGIN
    EXECUTE format('ALTER DATABASE %I SET datestyle = %L', current_database(), 'ISO, MDY');
END
$$;

-- The objects below belong to the owner of the database, the role the program logs in as.
DO $$
BEGIN
    EXECUTE format('SET ROLE %I', (SELECT pg_get_userbyid(datdba) FROM pg_database WHERE datname = current_database()));
END
$$;

CREATE TABLE IF NOT EXISTS tblDummyTradeData
(
    ValueTime            timestamp(3),
    SpreadType           text,
    SpreadValue          double precision,
    Unwind               boolean,
    BuyWing1             boolean,
    TradeID              integer,
    InitialRisk          double precision,
    TickSize             double precision,
    WorstValueBeforeBest double precision,
    BestValue            double precision,
    WorstValue           double precision,
    Parameter1           double precision,
    Parameter2           double precision
);

CREATE TABLE IF NOT EXISTS tblVariousStats2
(
    RateDate         timestamp,
    Run_Code_Initial text,
    Volume           double precision,
    Range            double precision,
    Delta_Range      double precision
);

CREATE TABLE IF NOT EXISTS tblOpenHighLowClose
(
    RateDate   timestamp,
    Run_Code   text,
    HighValue  double precision,
    LowValue   double precision,
    OpenValue  double precision,
    CloseValue double precision
);

CREATE TABLE IF NOT EXISTS tblDailyData
(
    RateDate   timestamp,
    Run_Code   text,
    HighValue  double precision,
    LowValue   double precision,
    OpenValue  double precision,
    CloseValue double precision,
    Volume     double precision
);

CREATE TABLE IF NOT EXISTS tblHourlyData
(
    RateDate   timestamp,
    Run_Code   text,
    Hour       integer,
    HighValue  double precision,
    LowValue   double precision,
    OpenValue  double precision,
    CloseValue double precision,
    Volume     double precision
);

CREATE TABLE IF NOT EXISTS tblInitialToMostLiquidTicker
(
    RateDate            timestamp,
    Run_Code_Initial    text,
    Run_Code_MostLiquid text
);

CREATE TABLE IF NOT EXISTS tblDirectionalExtremes
(
    ValueTime            timestamp(3),
    RunCode              text,
    ExtremeValue         double precision,
    IsTop                boolean,
    IsTransition         boolean,
    DirectionalThreshold double precision
);

-- workday is compared with "= 1" (csStatisticsMath.DatesAndSpreadPairs.cs GetBusinessDays) and
-- never read back, so it is a number: PostgreSQL has no boolean = integer operator.
CREATE TABLE IF NOT EXISTS tblCalendarDays
(
    RateDate timestamp,
    workday  smallint
);

CREATE TABLE IF NOT EXISTS tblspreadextremevalues
(
    RateDate     timestamp,
    run_code1    text,
    run_code2    text,
    threshold    double precision,
    ExtremeValue double precision
);

-- Called as "exec InsSpreadExtremeValues '<date time>', 'run1', 'run2', threshold, value";
-- csQuery hands that on as CALL InsSpreadExtremeValues(...).
CREATE OR REPLACE PROCEDURE InsSpreadExtremeValues(rate_date timestamp, run_code1 text, run_code2 text,
                                                   threshold double precision, extreme_value double precision)
LANGUAGE sql
AS $$
    INSERT INTO tblspreadextremevalues (RateDate, run_code1, run_code2, threshold, ExtremeValue)
    VALUES (rate_date, run_code1, run_code2, threshold, extreme_value);
$$;

RESET ROLE;
