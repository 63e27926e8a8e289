-- Stand-in for the store's order database: the tables that App.config's POSMainQuery and
-- POSSubQuery read, seeded with orders dated today for stores 100 and 200 (in StoreList) and 300
-- (not in it). Make the file with: sqlite3 run/orders.db < stubs/orders.sql
DROP TABLE IF EXISTS SO;
DROP TABLE IF EXISTS SO_LN;
CREATE TABLE SO (
  DEL_DOC_NUM TEXT PRIMARY KEY, SO_STORE_CD TEXT, SO_WR_DT TEXT,
  LAST_NAME TEXT, FIRST_NAME TEXT, EMPLOYEE_ID TEXT, HOME_PHONE TEXT, WORK_PHONE TEXT,
  EXTENSION TEXT, CELL_PHONE TEXT, ADDR1 TEXT, ADDR2 TEXT, CITY TEXT, STATE TEXT, ZIP TEXT,
  COUNTRY TEXT, EMAIL TEXT, BIRTHDATE TEXT, ADVER_CODE INTEGER, ACCESSORY_AMOUNT NUMERIC,
  WARRANTY_AMOUNT NUMERIC, CREDIT NUMERIC, SQUARE_FEET INTEGER);
CREATE TABLE SO_LN (DEL_DOC_NUM TEXT, QTY INTEGER, UNIT_PRC NUMERIC);
INSERT INTO SO VALUES
  ('INV1001', '100', date('now', 'localtime'), 'Smith', 'Anna', 'E17', '555-0101', '555-0102', '12', '555-0103',
   '1 Main St', 'Unit 4', 'Springfield', 'IL', '62701', 'US', 'anna@example.com', '1980-04-02', 7, 120, 80, 0, 1500),
  ('INV1002', '200', date('now', 'localtime'), 'Jones', 'Ben', 'E22', '555-0201', '', '', '',
   '9 Oak Ave', '', 'Shelbyville', 'IL', '62565', 'US', 'ben@example.com', '1975-11-30', 3, 0, 45, 200, 900),
  ('INV1003', '300', date('now', 'localtime'), 'Brown', 'Cara', 'E31', '555-0301', '', '', '',
   '5 Elm Rd', '', 'Capital City', 'IL', '62702', 'US', 'cara@example.com', '1990-07-15', 1, 0, 0, 0, 1100),
  ('INV0900', '100', date('now', 'localtime', '-1 day'), 'Green', 'Dan', 'E17', '555-0401', '', '', '',
   '3 Pine Ct', '', 'Springfield', 'IL', '62704', 'US', 'dan@example.com', '1968-01-20', 7, 0, 0, 0, 700);
INSERT INTO SO_LN VALUES ('INV1001', 2, 499.99), ('INV1002', 1, 1250.5), ('INV1003', 3, 89.95), ('INV0900', 1, 300);
