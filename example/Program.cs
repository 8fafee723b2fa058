/*
 * Runs every IBaseDAL operation once against the Northwind database through BaseDAL and
 * NorthwindDbContext, and prints each result. It adds one category, then three products that carry
 * that category's new CategoryID. It queries the products in each supported way, updates and
 * deletes them, and then deletes the category. Later steps depend on earlier ones: the products
 * need the ID that Add writes back into the category, and the lookups, updates and deletes use the
 * ProductIDs that Add(list) writes back into the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NorthwindTest.DAL;
using NorthwindTest.IDAL;
using NorthwindTest.Model;

IBaseDAL<Categories> categories = new BaseDAL<Categories, NorthwindDbContext>();
IBaseDAL<Products> products = new BaseDAL<Products, NorthwindDbContext>();

var drinks = new Categories { CategoryName = "Beverages", Description = "Soft drinks" };
// The concatenation is evaluated left to right, so Add has already run and filled CategoryID by
// the time it is read.
Console.WriteLine("Add: " + categories.Add(drinks) + ", CategoryID " + drinks.CategoryID);
int id = drinks.CategoryID;
var added = new List<Products>
{
    new Products { ProductName = "Chai", CategoryID = id, UnitPrice = 18m, UnitsInStock = 39 },
    new Products { ProductName = "Chang", CategoryID = id, UnitPrice = 19m, UnitsInStock = 17 },
    new Products { ProductName = "Guarana", CategoryID = id, UnitPrice = 4.5m, UnitsInStock = 20 }
};
Console.WriteLine("Add many: " + products.Add(added));
Console.WriteLine("Exist: " + products.Exist(p => p.CategoryID == id && p.ProductName == "Chang"));
Console.WriteLine("Count: " + products.Count(p => p.CategoryID == id));
Console.WriteLine("Find by key: " + products.Find(added[0].ProductID).ProductName);
Console.WriteLine("Find by condition: " + products.Find(p => p.CategoryID == id && p.UnitPrice < 5).ProductName);
Console.WriteLine("Find, string selector: " + products.Find("ProductName, UnitPrice", p => p.ProductName == "Chang").UnitPrice);
Console.WriteLine("Find, expression selector: " + categories.Find(c => new { c.CategoryName }, c => c.CategoryID == id).CategoryName);
Console.WriteLine("List by condition: " + Names(products.FindList(p => p.CategoryID == id && p.UnitsInStock > 18)));
Console.WriteLine("List all: " + Names(products.FindAll()));
// Sorted by UnitPrice descending, page 1 of size 2 holds Chang (19) and Chai (18); total is the 3
// matching rows, not the length of the page.
Console.WriteLine("Page by LINQ: " + Names(products.GetPage(p => p.CategoryID == id, "UnitPrice desc", out int total, 1, 2)) + " of " + total);
// Runs over the whole Products table, not only this category, so page 2 ordered by ProductName
// depends on every stored row; each row comes back as a Hashtable keyed by column name.
var page = products.GetPage("SELECT ProductID, ProductName FROM Products", "SELECT COUNT(*) FROM Products", "ProductName", 2, 2, out total);
Console.WriteLine("Page by SQL: " + string.Join(", ", page.Select(row => row["ProductName"])) + " of " + total);
Console.WriteLine("Dynamic list: " + Names(products.GetList("CategoryID = " + id + " and UnitPrice > 10")));
// Orders by UnitPrice ascending and keeps 2 rows, giving Guarana (4.5) and then Chai (18).
Console.WriteLine("Dynamic list, top and selector: " + Names(products.GetList(2, "new(ProductName, UnitPrice)", "CategoryID = " + id, "UnitPrice")));
var chai = products.Find(added[0].ProductID);
chai.UnitPrice = 20m;
Console.WriteLine("Update: " + products.Update(chai) + ", UnitPrice " + products.Find(chai.ProductID).UnitPrice);
var chang = new Products { ProductID = added[1].ProductID, ProductName = "Chang", UnitsInStock = 0, UnitPrice = 99m };
// Only UnitsInStock is written, so the stored price stays 19 although chang carries 99.
Console.WriteLine("Update UnitsInStock: " + products.Update(chang, new[] { "UnitsInStock" }) + ", " + products.Find(chang.ProductID).UnitsInStock + " in stock at " + products.Find(chang.ProductID).UnitPrice);
Console.WriteLine("Update without properties: " + products.Update(chang, new string[0]) + ", " + products.GetLastError());
Console.WriteLine("Delete by key: " + products.Delete(added[2].ProductID));
Console.WriteLine("Delete by ids: " + products.Delete(added[0].ProductID + "," + added[1].ProductID) + " deleted, " + categories.Delete(id));

static string Names(IEnumerable<Products> list)
{
    return string.Join(", ", list.Select(p => p.ProductName));
}
