-- Sample CalveRio database for the SQL Server stand-in (sqlserver.py), in SQLite's SQL:
-- only the tables and columns that BrabeRen's statements use. Database version 153.
CREATE TABLE TDepartment (id INTEGER PRIMARY KEY, name TEXT NOT NULL);
CREATE TABLE DatabaseVersion (BuildVersion INTEGER NOT NULL);
CREATE TABLE TDatabaseVersion (currentVersion TEXT NOT NULL, lastUpdateDate TEXT NOT NULL);
CREATE TABLE TVat (id INTEGER PRIMARY KEY, name TEXT NOT NULL, description TEXT, vatValue REAL NOT NULL,
    active INTEGER NOT NULL, orderFlag INTEGER);
CREATE TABLE TProduct (id INTEGER PRIMARY KEY, name TEXT NOT NULL, priceWithoutVat REAL NOT NULL,
    priceWithVat REAL NOT NULL, priceVat REAL NOT NULL, vat_id INTEGER NOT NULL REFERENCES TVat (id),
    department_id INTEGER NOT NULL REFERENCES TDepartment (id));
CREATE TABLE TPriceChangeDoc (id INTEGER PRIMARY KEY, number INTEGER, changeDate TEXT NOT NULL, description TEXT,
    receptionNote_id INTEGER, inputReport_id INTEGER, user_id INTEGER NOT NULL);
CREATE TABLE TPriceChange (id INTEGER PRIMARY KEY, changeDate TEXT NOT NULL, productName TEXT NOT NULL,
    description TEXT, oldPriceWithoutVat REAL, oldPriceWithVat REAL, oldPriceVat REAL, newPriceWithoutVat REAL,
    newPriceWithVat REAL, newPriceVat REAL, product_id INTEGER NOT NULL REFERENCES TProduct (id),
    user_id INTEGER NOT NULL, priceChangeDoc_id INTEGER NOT NULL REFERENCES TPriceChangeDoc (id));

INSERT INTO TDepartment VALUES (1, 'Panificatie'), (2, 'Lactate'), (3, 'Bauturi');
INSERT INTO DatabaseVersion VALUES (152), (153);
INSERT INTO TDatabaseVersion VALUES ('4.1.147', '2015-06-01 10:00:00'), ('4.1.148', '2016-02-15 09:30:00');
INSERT INTO TVat VALUES (1, 'TVA 24%', '', 24.00, 1, 1);
INSERT INTO TProduct VALUES
    (1, 'Paine alba', 2.00, 2.48, 0.48, 1, 1),
    (2, 'Covrigi', 0.50, 0.62, 0.12, 1, 1),
    (3, 'Lapte 1L', 4.00, 4.96, 0.96, 1, 2),
    (4, 'Apa minerala', 2.50, 3.10, 0.60, 1, 3);
INSERT INTO TPriceChangeDoc VALUES (1, 1, '2016-03-01 08:00:00', 'Modificare preturi', NULL, NULL, 1);
