CREATE TABLE IF NOT EXISTS Account (Id INTEGER PRIMARY KEY AUTOINCREMENT, [User] TEXT UNIQUE, Pswd TEXT, Email TEXT, [Key] TEXT, Token TEXT, MapCode TEXT);
CREATE TABLE IF NOT EXISTS Asset (Id INTEGER PRIMARY KEY AUTOINCREMENT, AccountId INTEGER, DeptId TEXT, Unit TEXT, CellNo TEXT UNIQUE, Pin TEXT, Driver TEXT, Online INTEGER DEFAULT 0, Lat REAL, Lng REAL, Speed REAL, GpsTime TEXT, Version TEXT, Info TEXT);
CREATE TABLE IF NOT EXISTS Orders (Id INTEGER PRIMARY KEY AUTOINCREMENT, AccountId INTEGER, DeptId TEXT, OrderNo TEXT, Unit TEXT, Type INTEGER, Status TEXT, SubStatus TEXT, Address TEXT, Phone TEXT, Lat REAL, Lng REAL, Seq INTEGER, Created TEXT, Updated TEXT);
CREATE TABLE IF NOT EXISTS Message (Id INTEGER PRIMARY KEY AUTOINCREMENT, AccountId INTEGER, DeptId TEXT, Unit TEXT, FromUnit INTEGER, Text TEXT, Created TEXT, ReadTime TEXT);
CREATE TABLE IF NOT EXISTS Location (Id INTEGER PRIMARY KEY AUTOINCREMENT, AssetId INTEGER, Lat REAL, Lng REAL, Speed REAL, Time TEXT);
CREATE TABLE IF NOT EXISTS Image (Id INTEGER PRIMARY KEY AUTOINCREMENT, AccountId INTEGER, AssetId INTEGER, OrderNo TEXT, Unit TEXT, Type INTEGER, Note TEXT, Data TEXT, Created TEXT);
CREATE TABLE IF NOT EXISTS OrderData (Id INTEGER PRIMARY KEY AUTOINCREMENT, AccountId INTEGER, AssetId INTEGER, OrderNo TEXT, Kind TEXT, Name TEXT, Value TEXT, Created TEXT);
CREATE TABLE IF NOT EXISTS Item (Id INTEGER PRIMARY KEY AUTOINCREMENT, Kind TEXT, Name TEXT, Value TEXT);
CREATE TABLE IF NOT EXISTS Log (Id INTEGER PRIMARY KEY AUTOINCREMENT, AssetId INTEGER, Kind TEXT, Data TEXT, Created TEXT);
INSERT OR IGNORE INTO Item (Id, Kind, Name, Value) VALUES
 (1, 'version', 'Brims', '1.0.0'),
 (2, 'version', 'Frims', '1.0.0'),
 (3, 'submit', 'Pieces', ''),
 (4, 'submit', 'Received By', ''),
 (5, 'extrsvc', 'Liftgate', ''),
 (6, 'extrsvc', 'Wait Time', ''),
 (7, 'dailylog', 'Fuel', ''),
 (8, 'dailylog', 'Inspection', ''),
 (9, 'para', 'GpsInterval', '60'),
 (10, 'sms', 'Notice', 'Order {0} is on the way with unit {1}.');
