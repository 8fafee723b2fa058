using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using NorthwindTest.DAL;
using NorthwindTest.Model;
using Xunit;

namespace NorthwindTest.Tests
{
    public class StandIn : IDisposable
    {
        readonly TcpListener listener;

        public StandIn()
        {
            // Deleting the file first makes Start build the schema from Northwind.sql; File.Delete
            // does nothing when the file does not exist.
            string file = Path.Combine(Path.GetTempPath(), "northwind-tests.db");
            File.Delete(file);
            listener = TdsServer.Start(14331, file);
        }

        public void Dispose()
        {
            listener.Stop();
        }
    }

    public class BaseDALTests : IClassFixture<StandIn>
    {
        readonly BaseDAL<Categories, NorthwindDbContext> categories = new();
        readonly BaseDAL<Products, NorthwindDbContext> products = new();

        /// <summary>
        /// Adds a new category with three products in it (prices 18, 19 and 4.5; stock 39, 17 and
        /// 20) and returns the list with the ProductIDs that Add filled in.
        /// </summary>
        List<Products> AddProducts(string prefix = "")
        {
            var category = new Categories { CategoryName = "Beverages" };
            Assert.True(categories.Add(category));
            var list = new List<Products>
            {
                new Products { ProductName = prefix + "Chai", CategoryID = category.CategoryID, UnitPrice = 18m, UnitsInStock = 39 },
                new Products { ProductName = prefix + "Chang", CategoryID = category.CategoryID, UnitPrice = 19m, UnitsInStock = 17 },
                new Products { ProductName = prefix + "Guarana", CategoryID = category.CategoryID, UnitPrice = 4.5m, UnitsInStock = 20 }
            };
            Assert.True(products.Add(list));
            return list;
        }

        static string[] Names(IEnumerable<Products> list)
        {
            return list.Select(p => p.ProductName).ToArray();
        }

        [Fact]
        public void AddOneAndManyStoresTheRows()
        {
            var list = AddProducts();
            // Reading each row back by the ProductID that Add wrote into the list checks both that
            // the rows were stored and that their keys came back.
            Assert.Equal(Names(list), Names(list.Select(p => products.Find(p.ProductID))));
        }

        [Fact]
        public void ExistAndCount()
        {
            int? c = AddProducts()[0].CategoryID;
            Assert.True(products.Exist(p => p.CategoryID == c && p.ProductName == "Chang"));
            Assert.False(products.Exist(p => p.CategoryID == c && p.ProductName == "Ikura"));
            // Prices above 10 match Chai (18) and Chang (19) but not Guarana (4.5), which gives 2.
            Assert.Equal(2, products.Count(p => p.CategoryID == c && p.UnitPrice > 10));
        }

        [Fact]
        public void FindByKeyAndByCondition()
        {
            var list = AddProducts();
            int? c = list[0].CategoryID;
            Assert.Equal("Chang", products.Find(list[1].ProductID).ProductName);
            Assert.Equal("Guarana", products.Find(p => p.CategoryID == c && p.UnitPrice < 5).ProductName);
        }

        [Fact]
        public void FindWithChosenColumnsFillsOnlyThose()
        {
            int id = AddProducts()[0].ProductID;
            var p = products.Find("ProductName, UnitPrice", x => x.ProductID == id);
            // Only the listed columns are filled: UnitsInStock stays null although 39 was stored.
            Assert.Equal(("Chai", 18m, (short?)null), (p.ProductName, p.UnitPrice, p.UnitsInStock));
            p = products.Find(x => new { x.ProductName }, x => x.ProductID == id);
            Assert.Equal(("Chai", (decimal?)null), (p.ProductName, p.UnitPrice));
            Assert.Equal("Chai", products.Find(x => x.ProductName, x => x.ProductID == id).ProductName);
        }

        [Fact]
        public void FindListAndFindAll()
        {
            var list = AddProducts();
            int? c = list[0].CategoryID;
            // Stock above 18 matches Chai (39) and Guarana (20) but not Chang (17); the names are
            // sorted before comparing so that row order does not matter.
            Assert.Equal(new[] { "Chai", "Guarana" }, Names(products.FindList(p => p.CategoryID == c && p.UnitsInStock > 18)).OrderBy(n => n));
            var all = products.FindAll();
            Assert.Equal(products.Count(p => true), all.Count);
            Assert.All(list, p => Assert.Contains(all, a => a.ProductID == p.ProductID));
        }

        [Fact]
        public void GetPageByLinqSortsAndCounts()
        {
            int? c = AddProducts()[0].CategoryID;
            // In descending price order, page 1 holds Chang and Chai and page 2 holds Guarana,
            // while total stays 3, the count of all matches.
            Assert.Equal(new[] { "Chang", "Chai" }, Names(products.GetPage(p => p.CategoryID == c, "UnitPrice desc", out int total, 1, 2)));
            Assert.Equal(new[] { "Guarana" }, Names(products.GetPage(p => p.CategoryID == c, "UnitPrice desc", out total, 2, 2)));
            Assert.Equal(3, total);
        }

        [Fact]
        public void GetPageBySqlReturnsRowsAndTotal()
        {
            AddProducts("Paged ");
            // The prefix keeps other tests' rows out; sorted by name descending, the rows are
            // Guarana, Chang and Chai, so page 2 of size 2 holds only Paged Chai.
            var page = products.GetPage("SELECT ProductName FROM Products WHERE ProductName LIKE 'Paged %'",
                "SELECT COUNT(*) FROM Products WHERE ProductName LIKE 'Paged %'", "ProductName desc", 2, 2, out int total);
            Assert.Equal(new object[] { "Paged Chai" }, page.Select(row => row["ProductName"]));
            Assert.Equal(3, total);
        }

        [Fact]
        public void UpdateWholeAndChosenProperties()
        {
            var list = AddProducts();
            var chai = products.Find(list[0].ProductID);
            chai.UnitPrice = 20m;
            Assert.True(products.Update(chai));
            Assert.Equal(20m, products.Find(chai.ProductID).UnitPrice);
            var chang = new Products { ProductID = list[1].ProductID, ProductName = "Other", UnitsInStock = 0, UnitPrice = 99m };
            // Only UnitsInStock is written, so the stored name Chang and price 19 survive although
            // chang carries Other and 99.
            Assert.True(products.Update(chang, new[] { "UnitsInStock" }));
            var p = products.Find(chang.ProductID);
            Assert.Equal(("Chang", (short?)0, (decimal?)19m), (p.ProductName, p.UnitsInStock, p.UnitPrice));
        }

        [Fact]
        public void DeleteByKeyAndByIdList()
        {
            var list = AddProducts();
            int? c = list[0].CategoryID;
            Assert.True(products.Delete(list[0].ProductID));
            Assert.False(products.Delete(list[0].ProductID));
            Assert.Equal(1, products.Delete(list[1].ProductID.ToString()));
            // An ID list with one missing key still deletes the row that exists and counts it as
            // 1.
            Assert.Equal(1, products.Delete(list[2].ProductID + ",999999"));
            Assert.Equal(0, products.Count(p => p.CategoryID == c));
        }

        [Fact]
        public void DynamicLinqLists()
        {
            int? c = AddProducts()[0].CategoryID;
            Assert.Equal(new[] { "Chai", "Chang" }, Names(products.GetList("CategoryID = " + c + " and UnitPrice > 10")).OrderBy(n => n));
            var top = products.GetList(2, "new(ProductName, UnitPrice)", "CategoryID = " + c, "UnitPrice");
            // Ascending price with a top of 2 gives Guarana (4.5) and then Chai (18); columns
            // outside the selector, such as UnitsInStock, come back null.
            Assert.Equal(new[] { "Guarana", "Chai" }, Names(top));
            Assert.Equal((decimal?)18m, top[1].UnitPrice);
            Assert.Null(top[1].UnitsInStock);
        }

        [Fact]
        public void ErrorPathsReturnFalseWithTheirMessage()
        {
            // Assert.Throws needs the exact type, so a blank sort string must raise a plain
            // Exception, not a subclass.
            Assert.Throws<Exception>(() => products.GetPage(p => true, " ", out int total));
            // The cast selects Add(T); a bare null would be ambiguous between Add(T) and
            // Add(IList<T>).
            Assert.False(products.Add((Products)null));
            Assert.Equal("要新增的对象为null", products.GetLastError());
            Assert.False(products.Update(null));
            Assert.Equal("要修改的对象为null", products.GetLastError());
            Assert.False(products.Update(new Products(), new string[0]));
            Assert.Equal("必须指定要修改的属性集合", products.GetLastError());
            // ProductName is required in ProductsMap, so an empty product is refused and the
            // message names that column.
            Assert.False(products.Add(new Products()));
            Assert.Contains("ProductName", products.GetLastError());
            // Neither key exists, and the expected message names 999999, the last ID in the list.
            Assert.Equal(0, products.Delete("999998,999999"));
            Assert.Equal("主键值参数=999999错误", products.GetLastError());
        }

        [Fact]
        public void AddThatTheDatabaseRefusesReturnsFalseWithItsMessage()
        {
            var regions = new BaseDAL<Region, NorthwindDbContext>();
            // RegionMap stops the database from generating RegionID, so the second insert with ID
            // 1 repeats the first key and must fail with a message that names RegionID.
            Assert.True(regions.Add(new Region { RegionID = 1, RegionDescription = "Eastern" }));
            Assert.False(regions.Add(new Region { RegionID = 1, RegionDescription = "Western" }));
            Assert.Contains("RegionID", regions.GetLastError());
        }
    }
}
