/*
 * Plain classes, one per Northwind table, whose properties map to columns through the
 * configurations in Mapping.cs. They hold no navigation properties: links between tables exist
 * only as key values such as Products.CategoryID or Orders.CustomerID. Nullable value types mark
 * columns that may hold NULL. A query that fills only chosen columns leaves the other properties
 * at null or at their default value.
 */
using System;

namespace NorthwindTest.Model
{
    public class Admin
    {
        public int ID { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
    }

    public class Categories
    {
        /// <summary>
        /// Generated by the database on insert; Add writes the new value back into this property.
        /// </summary>
        public int CategoryID { get; set; }
        public string CategoryName { get; set; }
        public string Description { get; set; }
        public byte[] Picture { get; set; }
    }

    public class Customers
    {
        /// <summary>
        /// A string key, so it is not generated and must be set before the row is added.
        /// </summary>
        public string CustomerID { get; set; }
        public string CompanyName { get; set; }
        public string ContactName { get; set; }
        public string ContactTitle { get; set; }
        public string Address { get; set; }
        public string City { get; set; }
        public string Region { get; set; }
        public string PostalCode { get; set; }
        public string Country { get; set; }
        public string Phone { get; set; }
        public string Fax { get; set; }
    }

    public class Employees
    {
        public int EmployeeID { get; set; }
        public string LastName { get; set; }
        public string FirstName { get; set; }
        public string Title { get; set; }
        public string TitleOfCourtesy { get; set; }
        public DateTime? BirthDate { get; set; }
        public DateTime? HireDate { get; set; }
        public string Address { get; set; }
        public string City { get; set; }
        public string Region { get; set; }
        public string PostalCode { get; set; }
        public string Country { get; set; }
        public string HomePhone { get; set; }
        public string Extension { get; set; }
        public byte[] Photo { get; set; }
        public string Notes { get; set; }
        public int? ReportsTo { get; set; }
        public string PhotoPath { get; set; }
    }

    public class EmployeeTerritories
    {
        public int EmployeeID { get; set; }
        public string TerritoryID { get; set; }
    }

    public class OrderDetails
    {
        public int OrderID { get; set; }
        public int ProductID { get; set; }
        /// <summary>
        /// Kept on each order line, separate from Products.UnitPrice, and not nullable, so an unset
        /// value is saved as 0.
        /// </summary>
        public decimal UnitPrice { get; set; }
        public short Quantity { get; set; }
        /// <summary>
        /// A float is a binary floating type, so fractional discounts such as 0.15 are not held
        /// exactly.
        /// </summary>
        public float Discount { get; set; }
    }

    public class Orders
    {
        public int OrderID { get; set; }
        public string CustomerID { get; set; }
        public int? EmployeeID { get; set; }
        public DateTime? OrderDate { get; set; }
        public DateTime? RequiredDate { get; set; }
        public DateTime? ShippedDate { get; set; }
        public int? ShipVia { get; set; }
        public decimal? Freight { get; set; }
        public string ShipName { get; set; }
        public string ShipAddress { get; set; }
        public string ShipCity { get; set; }
        public string ShipRegion { get; set; }
        public string ShipPostalCode { get; set; }
        public string ShipCountry { get; set; }
    }

    public class Products
    {
        public int ProductID { get; set; }
        public string ProductName { get; set; }
        public int? SupplierID { get; set; }
        /// <summary>
        /// Nullable, so a product may have no category; the tests keep the category ID in an int?
        /// to compare against this property.
        /// </summary>
        public int? CategoryID { get; set; }
        public string QuantityPerUnit { get; set; }
        /// <summary>
        /// Null when a selector leaves this column out, as the tests check for UnitPrice and
        /// UnitsInStock.
        /// </summary>
        public decimal? UnitPrice { get; set; }
        public short? UnitsInStock { get; set; }
        public short? UnitsOnOrder { get; set; }
        public short? ReorderLevel { get; set; }
        /// <summary>
        /// Not nullable, so a new product is saved as false unless this is set.
        /// </summary>
        public bool Discontinued { get; set; }
    }

    public class Region
    {
        /// <summary>
        /// Supplied by the caller, because RegionMap turns off database generation for this key.
        /// </summary>
        public int RegionID { get; set; }
        public string RegionDescription { get; set; }
    }

    public class Shippers
    {
        public int ShipperID { get; set; }
        public string CompanyName { get; set; }
        public string Phone { get; set; }
    }

    public class Suppliers
    {
        public int SupplierID { get; set; }
        public string CompanyName { get; set; }
        public string ContactName { get; set; }
        public string ContactTitle { get; set; }
        public string Address { get; set; }
        public string City { get; set; }
        public string Region { get; set; }
        public string PostalCode { get; set; }
        public string Country { get; set; }
        public string Phone { get; set; }
        public string Fax { get; set; }
        public string HomePage { get; set; }
    }

    public class Territories
    {
        public string TerritoryID { get; set; }
        public string TerritoryDescription { get; set; }
        /// <summary>
        /// A plain int, not nullable, so every territory carries a region ID, which is 0 if it is
        /// never set.
        /// </summary>
        public int RegionID { get; set; }
    }
}
