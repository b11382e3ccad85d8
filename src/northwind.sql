-- The Northwind tables that northwind.ssdl maps, for an empty SQLite file.
CREATE TABLE Categories (
    CategoryID INTEGER NOT NULL PRIMARY KEY,
    CategoryName TEXT NOT NULL,
    Description TEXT,
    Picture BLOB
);
CREATE TABLE CustomerDemographics (
    CustomerTypeID TEXT NOT NULL PRIMARY KEY,
    CustomerDesc TEXT
);
CREATE TABLE Customers (
    CustomerID TEXT NOT NULL PRIMARY KEY,
    CompanyName TEXT NOT NULL,
    ContactName TEXT,
    ContactTitle TEXT,
    Address TEXT,
    City TEXT,
    Region TEXT,
    PostalCode TEXT,
    Country TEXT,
    Phone TEXT,
    Fax TEXT
);
CREATE TABLE Employees (
    EmployeeID INTEGER NOT NULL PRIMARY KEY,
    LastName TEXT NOT NULL,
    FirstName TEXT NOT NULL,
    Title TEXT,
    TitleOfCourtesy TEXT,
    BirthDate DATETIME,
    HireDate DATETIME,
    Address TEXT,
    City TEXT,
    Region TEXT,
    PostalCode TEXT,
    Country TEXT,
    HomePhone TEXT,
    Extension TEXT,
    Photo BLOB,
    Notes TEXT,
    PhotoPath TEXT,
    ReportsTo INTEGER REFERENCES Employees (EmployeeID)
);
CREATE TABLE Order_Details (
    OrderID INTEGER NOT NULL,
    ProductID INTEGER NOT NULL,
    PRIMARY KEY (OrderID, ProductID)
);
CREATE TABLE Orders (
    OrderID INTEGER NOT NULL PRIMARY KEY,
    CustomerID TEXT REFERENCES Customers (CustomerID),
    EmployeeID INTEGER REFERENCES Employees (EmployeeID)
);
CREATE TABLE Products (
    ProductID INTEGER NOT NULL PRIMARY KEY,
    CategoryID INTEGER REFERENCES Categories (CategoryID)
);
CREATE TABLE Region (
    RegionID INTEGER NOT NULL PRIMARY KEY
);
CREATE TABLE Shippers (
    ShipperID INTEGER NOT NULL PRIMARY KEY
);
CREATE TABLE Suppliers (
    SupplierID INTEGER NOT NULL PRIMARY KEY
);
CREATE TABLE Territories (
    TerritoryID TEXT NOT NULL PRIMARY KEY
);
CREATE TABLE CustomerCustomerDemo (
    CustomerID TEXT NOT NULL REFERENCES Customers (CustomerID),
    CustomerTypeID TEXT NOT NULL REFERENCES CustomerDemographics (CustomerTypeID),
    PRIMARY KEY (CustomerID, CustomerTypeID)
);
CREATE TABLE EmployeeTerritories (
    EmployeeID INTEGER NOT NULL REFERENCES Employees (EmployeeID),
    TerritoryID TEXT NOT NULL REFERENCES Territories (TerritoryID),
    PRIMARY KEY (EmployeeID, TerritoryID)
);
