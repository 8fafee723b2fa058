/*
 * Entity Framework context for the Northwind entities plus Admin, connecting through the
 * connection string entry named ConnectionString. It disables database initialization and
 * registers an explicit mapping class for each entity set.
 */
using System.Data.Entity;
using NorthwindTest.Model;

namespace NorthwindTest.DAL
{
    public class NorthwindDbContext : DbContext
    {
        static NorthwindDbContext()
        {
            // A null initializer stops the context from creating, migrating or checking the
            // database on first use; the static constructor runs this once per application domain.
            Database.SetInitializer<NorthwindDbContext>(null);
        }

        public NorthwindDbContext()
            : base("Name=ConnectionString")
        {
            // Without proxies, queries return plain entity instances, and related data loads only
            // through Include or explicit loading, even with lazy loading switched on.
            Configuration.ProxyCreationEnabled = false;
            Configuration.LazyLoadingEnabled = true;
            Configuration.AutoDetectChangesEnabled = true;
        }

        public DbSet<Admin> Admins { get; set; }
        public DbSet<Categories> Categoriess { get; set; }
        public DbSet<Customers> Customerss { get; set; }
        public DbSet<Employees> Employeess { get; set; }
        public DbSet<EmployeeTerritories> EmployeeTerritoriess { get; set; }
        public DbSet<OrderDetails> OrderDetailss { get; set; }
        public DbSet<Orders> Orderss { get; set; }
        public DbSet<Products> Productss { get; set; }
        public DbSet<Region> Regions { get; set; }
        public DbSet<Shippers> Shipperss { get; set; }
        public DbSet<Suppliers> Supplierss { get; set; }
        public DbSet<Territories> Territoriess { get; set; }

        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            // Removing this convention stops Entity Framework from looking for or creating its
            // EdmMetadata table in the database.
            modelBuilder.Conventions.Remove<System.Data.Entity.Infrastructure.IncludeMetadataConvention>();

            // Explicit configurations override conventions for table names, keys, columns and
            // relationships.
            modelBuilder.Configurations.Add(new Model.Mapping.AdminMap());
            modelBuilder.Configurations.Add(new Model.Mapping.CategoriesMap());
            modelBuilder.Configurations.Add(new Model.Mapping.CustomersMap());
            modelBuilder.Configurations.Add(new Model.Mapping.EmployeesMap());
            modelBuilder.Configurations.Add(new Model.Mapping.EmployeeTerritoriesMap());
            modelBuilder.Configurations.Add(new Model.Mapping.OrderDetailsMap());
            modelBuilder.Configurations.Add(new Model.Mapping.OrdersMap());
            modelBuilder.Configurations.Add(new Model.Mapping.ProductsMap());
            modelBuilder.Configurations.Add(new Model.Mapping.RegionMap());
            modelBuilder.Configurations.Add(new Model.Mapping.ShippersMap());
            modelBuilder.Configurations.Add(new Model.Mapping.SuppliersMap());
            modelBuilder.Configurations.Add(new Model.Mapping.TerritoriesMap());
        }
    }
}
