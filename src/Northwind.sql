CREATE TABLE [dbo].[Admin] (
  [ID] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
  [UserName] nvarchar(50) NOT NULL,
  [Password] nvarchar(50) NOT NULL
);
CREATE TABLE [dbo].[Categories] (
  [CategoryID] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
  [CategoryName] nvarchar(15) NOT NULL,
  [Description] ntext,
  [Picture] image
);
CREATE TABLE [dbo].[Customers] (
  [CustomerID] nchar(5) NOT NULL PRIMARY KEY,
  [CompanyName] nvarchar(40) NOT NULL,
  [ContactName] nvarchar(30),
  [ContactTitle] nvarchar(30),
  [Address] nvarchar(60),
  [City] nvarchar(15),
  [Region] nvarchar(15),
  [PostalCode] nvarchar(10),
  [Country] nvarchar(15),
  [Phone] nvarchar(24),
  [Fax] nvarchar(24)
);
CREATE TABLE [dbo].[Employees] (
  [EmployeeID] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
  [LastName] nvarchar(20) NOT NULL,
  [FirstName] nvarchar(10) NOT NULL,
  [Title] nvarchar(30),
  [TitleOfCourtesy] nvarchar(25),
  [BirthDate] datetime,
  [HireDate] datetime,
  [Address] nvarchar(60),
  [City] nvarchar(15),
  [Region] nvarchar(15),
  [PostalCode] nvarchar(10),
  [Country] nvarchar(15),
  [HomePhone] nvarchar(24),
  [Extension] nvarchar(4),
  [Photo] image,
  [Notes] ntext,
  [ReportsTo] int,
  [PhotoPath] nvarchar(255)
);
CREATE TABLE [dbo].[EmployeeTerritories] (
  [EmployeeID] int NOT NULL,
  [TerritoryID] nvarchar(20) NOT NULL,
  CONSTRAINT [PK_EmployeeTerritories] PRIMARY KEY ([EmployeeID], [TerritoryID])
);
CREATE TABLE [dbo].[Order Details] (
  [OrderID] int NOT NULL,
  [ProductID] int NOT NULL,
  [UnitPrice] money NOT NULL,
  [Quantity] smallint NOT NULL,
  [Discount] real NOT NULL,
  CONSTRAINT [PK_Order_Details] PRIMARY KEY ([OrderID], [ProductID])
);
CREATE TABLE [dbo].[Orders] (
  [OrderID] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
  [CustomerID] nchar(5),
  [EmployeeID] int,
  [OrderDate] datetime,
  [RequiredDate] datetime,
  [ShippedDate] datetime,
  [ShipVia] int,
  [Freight] money,
  [ShipName] nvarchar(40),
  [ShipAddress] nvarchar(60),
  [ShipCity] nvarchar(15),
  [ShipRegion] nvarchar(15),
  [ShipPostalCode] nvarchar(10),
  [ShipCountry] nvarchar(15)
);
CREATE TABLE [dbo].[Products] (
  [ProductID] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
  [ProductName] nvarchar(40) NOT NULL,
  [SupplierID] int,
  [CategoryID] int,
  [QuantityPerUnit] nvarchar(20),
  [UnitPrice] money,
  [UnitsInStock] smallint,
  [UnitsOnOrder] smallint,
  [ReorderLevel] smallint,
  [Discontinued] bit NOT NULL
);
CREATE TABLE [dbo].[Region] (
  [RegionID] int NOT NULL PRIMARY KEY,
  [RegionDescription] nchar(50) NOT NULL
);
CREATE TABLE [dbo].[Shippers] (
  [ShipperID] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
  [CompanyName] nvarchar(40) NOT NULL,
  [Phone] nvarchar(24)
);
CREATE TABLE [dbo].[Suppliers] (
  [SupplierID] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
  [CompanyName] nvarchar(40) NOT NULL,
  [ContactName] nvarchar(30),
  [ContactTitle] nvarchar(30),
  [Address] nvarchar(60),
  [City] nvarchar(15),
  [Region] nvarchar(15),
  [PostalCode] nvarchar(10),
  [Country] nvarchar(15),
  [Phone] nvarchar(24),
  [Fax] nvarchar(24),
  [HomePage] ntext
);
CREATE TABLE [dbo].[Territories] (
  [TerritoryID] nvarchar(20) NOT NULL PRIMARY KEY,
  [TerritoryDescription] nchar(50) NOT NULL,
  [RegionID] int NOT NULL
);
