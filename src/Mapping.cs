/*
 * Configures Entity Framework 6 to map each model class to its Northwind table: the table name,
 * the primary key, and which string columns must not be null. Keys that are not configured
 * otherwise follow the EF conventions. A single int key is therefore generated by the database and
 * read back after an insert, while string keys and RegionID must be supplied by the caller.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;

namespace NorthwindTest.Model.Mapping
{
    public class AdminMap : EntityTypeConfiguration<Admin>
    {
        public AdminMap()
        {
            ToTable("Admin");
            HasKey(t => t.ID);
            Property(t => t.UserName).IsRequired();
            Property(t => t.Password).IsRequired();
        }
    }

    public class CategoriesMap : EntityTypeConfiguration<Categories>
    {
        public CategoriesMap()
        {
            ToTable("Categories");
            HasKey(t => t.CategoryID);
            Property(t => t.CategoryName).IsRequired();
        }
    }

    public class CustomersMap : EntityTypeConfiguration<Customers>
    {
        public CustomersMap()
        {
            ToTable("Customers");
            HasKey(t => t.CustomerID);
            Property(t => t.CompanyName).IsRequired();
        }
    }

    public class EmployeesMap : EntityTypeConfiguration<Employees>
    {
        public EmployeesMap()
        {
            ToTable("Employees");
            HasKey(t => t.EmployeeID);
            Property(t => t.LastName).IsRequired();
            Property(t => t.FirstName).IsRequired();
        }
    }

    public class EmployeeTerritoriesMap : EntityTypeConfiguration<EmployeeTerritories>
    {
        public EmployeeTerritoriesMap()
        {
            ToTable("EmployeeTerritories");
            // The order of properties in the anonymous type sets the order of key values that
            // Find(params object[]) expects: EmployeeID first, then TerritoryID.
            HasKey(t => new { t.EmployeeID, t.TerritoryID });
        }
    }

    public class OrderDetailsMap : EntityTypeConfiguration<OrderDetails>
    {
        public OrderDetailsMap()
        {
            // The table name contains a space, which EF quotes in the SQL it generates.
            ToTable("Order Details");
            HasKey(t => new { t.OrderID, t.ProductID });
        }
    }

    public class OrdersMap : EntityTypeConfiguration<Orders>
    {
        public OrdersMap()
        {
            ToTable("Orders");
            HasKey(t => t.OrderID);
        }
    }

    public class ProductsMap : EntityTypeConfiguration<Products>
    {
        public ProductsMap()
        {
            ToTable("Products");
            HasKey(t => t.ProductID);
            // A null ProductName fails EF validation before any SQL is sent; the tests expect an
            // empty Products to be refused with a message that names ProductName.
            Property(t => t.ProductName).IsRequired();
        }
    }

    public class RegionMap : EntityTypeConfiguration<Region>
    {
        public RegionMap()
        {
            ToTable("Region");
            HasKey(t => t.RegionID);
            // Turns off the store-generated default for this int key, so inserts send the caller's
            // RegionID and a second row with the same ID is refused by the database.
            Property(t => t.RegionID).HasDatabaseGeneratedOption(DatabaseGeneratedOption.None);
            Property(t => t.RegionDescription).IsRequired();
        }
    }

    public class ShippersMap : EntityTypeConfiguration<Shippers>
    {
        public ShippersMap()
        {
            ToTable("Shippers");
            HasKey(t => t.ShipperID);
            Property(t => t.CompanyName).IsRequired();
        }
    }

    public class SuppliersMap : EntityTypeConfiguration<Suppliers>
    {
        public SuppliersMap()
        {
            ToTable("Suppliers");
            HasKey(t => t.SupplierID);
            Property(t => t.CompanyName).IsRequired();
        }
    }

    public class TerritoriesMap : EntityTypeConfiguration<Territories>
    {
        public TerritoriesMap()
        {
            ToTable("Territories");
            HasKey(t => t.TerritoryID);
            Property(t => t.TerritoryDescription).IsRequired();
        }
    }
}
