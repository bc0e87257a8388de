-- The framework's local store: the empty store embedded as PRIVOLIXFrameworkLocalStore is made from this file
-- (sqlite3 LocalStore.db < LocalStore.sql).
CREATE TABLE Users (UserGuid TEXT PRIMARY KEY, UserName TEXT NOT NULL, UserSettings TEXT);
CREATE TABLE Settings (SettingsString TEXT);
CREATE TABLE Products (ProductGuid TEXT PRIMARY KEY, ProductName TEXT, ProductDescription TEXT, FolderPath TEXT, Installed BOOLEAN NOT NULL, Version TEXT, MsiPath TEXT);
CREATE TABLE Downloads (DownloadGuid TEXT PRIMARY KEY, VersionNumber TEXT, ProductGuid TEXT, Complete BOOLEAN NOT NULL, UpdateObject TEXT, Installed BOOLEAN NOT NULL);
CREATE TABLE DownloadFiles (FileGuid TEXT PRIMARY KEY, Complete BOOLEAN NOT NULL, DownloadGuid TEXT, Instructions TEXT);
CREATE TABLE DownloadPackets (PacketGuid TEXT PRIMARY KEY, DownloadGuid TEXT, FileGuid TEXT, Complete BOOLEAN NOT NULL, StartedByProcess INT);
CREATE TABLE UserLicenses (LicenseId INTEGER PRIMARY KEY AUTOINCREMENT, UserGuid TEXT, ProductGuid TEXT, LicenseFile TEXT, Expires DATETIME);
CREATE TABLE Messages (MessageId TEXT PRIMARY KEY, MessageObject TEXT, FromUser TEXT, Direction BOOLEAN NOT NULL);
