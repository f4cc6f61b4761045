-- TechSite database (SQLite): registration tables, the registrations list view, the Identity
-- tables, and the seed: roles Admin and Tech, and one confirmed admin (password in README).
CREATE TABLE Brands (Id INTEGER PRIMARY KEY AUTOINCREMENT, BrandName TEXT NOT NULL, SortOrder INTEGER NOT NULL DEFAULT 0, Enabled INTEGER NOT NULL DEFAULT 1);
CREATE TABLE Products (Id INTEGER PRIMARY KEY AUTOINCREMENT, BrandId INTEGER NOT NULL REFERENCES Brands(Id), ProductName TEXT NOT NULL,
  SortOrder INTEGER NOT NULL DEFAULT 0, MaskRegEx TEXT, TrueRegEx TEXT, ExpirationDays INTEGER NOT NULL DEFAULT 0, Enabled INTEGER NOT NULL DEFAULT 1);
CREATE TABLE Registration (Id INTEGER PRIMARY KEY AUTOINCREMENT, ProductId INTEGER NOT NULL REFERENCES Products(Id), Name TEXT, EmailAddress TEXT,
  PhoneNo TEXT, Address TEXT, City TEXT, State TEXT, PostCode TEXT, Country TEXT, SerialNo TEXT, DatePurchased TEXT NOT NULL,
  DateSubmitted TEXT NOT NULL, ExpirationDate TEXT, CreatedBy TEXT);
CREATE TABLE RegistrationNotes (Id INTEGER PRIMARY KEY AUTOINCREMENT, RegistrationID INTEGER NOT NULL REFERENCES Registration(Id), UserId TEXT,
  Note TEXT, CreatedDateTime TEXT NOT NULL);
CREATE TABLE RegistrationFiles (Id INTEGER PRIMARY KEY AUTOINCREMENT, RegistrationID INTEGER NOT NULL REFERENCES Registration(Id), UserID TEXT,
  OriginalName TEXT, ContentType TEXT, Size INTEGER NOT NULL, FileData BLOB, DateCreated TEXT NOT NULL);
CREATE TABLE Logging (Id INTEGER PRIMARY KEY AUTOINCREMENT, Caller TEXT, Message TEXT, Date TEXT NOT NULL);

CREATE VIEW vw_RegistrationsList AS
SELECT r.Id, r.Name, r.EmailAddress, r.PhoneNo, r.Address, r.City, r.State, r.PostCode, r.Country, r.SerialNo,
  r.DatePurchased, r.DateSubmitted, r.ExpirationDate, r.ProductId, p.ProductName, p.BrandId, b.BrandName,
  CASE WHEN r.ExpirationDate IS NULL OR date(r.ExpirationDate) >= date('now') THEN 'Valid' ELSE 'Expired' END AS Status
FROM Registration r JOIN Products p ON p.Id = r.ProductId JOIN Brands b ON b.Id = p.BrandId;

CREATE TABLE AspNetUsers (Id TEXT PRIMARY KEY, UserName TEXT NOT NULL UNIQUE, Email TEXT, EmailConfirmed INTEGER NOT NULL DEFAULT 0,
  PasswordHash TEXT, SecurityStamp TEXT, LockoutEnabled INTEGER NOT NULL DEFAULT 1, LockoutEndDateUtc TEXT);
CREATE TABLE AspNetRoles (Id TEXT PRIMARY KEY, Name TEXT NOT NULL UNIQUE);
CREATE TABLE AspNetUserRoles (UserId TEXT NOT NULL REFERENCES AspNetUsers(Id), RoleId TEXT NOT NULL REFERENCES AspNetRoles(Id), PRIMARY KEY (UserId, RoleId));

INSERT INTO AspNetRoles (Id, Name) VALUES ('1', 'Admin'), ('2', 'Tech');
INSERT INTO AspNetUsers (Id, UserName, Email, EmailConfirmed, PasswordHash, SecurityStamp)
VALUES ('a0000000-0000-0000-0000-000000000001', 'admin@techsite.example', 'admin@techsite.example', 1,
  '2mhhpo2ipaZ+n67rAvt+YX6uGfKWAZVKaThJiBm3Zyp6AV2cYF3Eu3hLLC+tdhvg', 'seed');
INSERT INTO AspNetUserRoles (UserId, RoleId) VALUES ('a0000000-0000-0000-0000-000000000001', '1');
