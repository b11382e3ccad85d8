/*
 * Each test gets a new SQLite file in the temp folder, built from northwind.sql in the
 * constructor, and an EF connection string that points at it; Dispose deletes the file afterwards,
 * and xUnit creates a new instance for every test, so no two tests share data. Tests write through
 * one northwindEntities and then read through a new one, so the values they check come back from
 * the database and not from objects the first context still tracks. DatabaseFact skips these tests
 * on any process that is not x64.
 */
using System;
using System.Data.Common;
using System.Data.Entity.Core.EntityClient;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using testlinq;
using Xunit;

// A test that opens a SQLite database. SQLite's native library is served for x64 only.
public sealed class DatabaseFactAttribute : FactAttribute
{
    public DatabaseFactAttribute()
    {
        // Skip is set only when the process is not x64; a non-null Skip makes xUnit report the
        // test as skipped instead of running it.
        if (RuntimeInformation.ProcessArchitecture != Architecture.X64)
            Skip = "SQLite's native library (SQLite.Interop.dll) is served for x64 only";
    }
}

// northwindEntities on a fresh SQLite file made from northwind.sql, as a caller uses it.
public class DatabaseTests : IDisposable
{
    /// <summary>
    /// The static constructor runs once, before the first instance, so the provider is registered
    /// before any test builds a context from the connection string below.
    /// </summary>
    static DatabaseTests()
    {
        DbProviderFactories.RegisterFactory("System.Data.SQLite.EF6", System.Data.SQLite.EF6.SQLiteProviderFactory.Instance);
    }

    /// <summary>
    /// A new Guid in the name gives each test instance its own file.
    /// </summary>
    readonly string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".db");
    readonly string connectionString;

    public DatabaseTests()
    {
        // The connection is disposed before any context opens the same file.
        using (var connection = new SQLiteConnection("data source=" + file))
        {
            connection.Open();
            using var command = connection.CreateCommand();
            command.CommandText = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "northwind.sql"));
            command.ExecuteNonQuery();
        }
        connectionString = "metadata=res://*/northwind.csdl|res://*/northwind.ssdl|res://*/northwind.msl;"
            + "provider=System.Data.SQLite.EF6;provider connection string=\"data source=" + file + "\"";
    }

    /// <summary>
    /// This runs after each test, once the test's contexts have been disposed.
    /// </summary>
    public void Dispose() => File.Delete(file);

    [DatabaseFact]
    public void OpensFromAConnectionStringAndFromAnEntityConnection()
    {
        using (var context = new northwindEntities(connectionString))
        {
            context.AddToRegion(new Region { RegionID = 1 });
            context.SaveChanges();
        }
        // Reading the row back through the EntityConnection constructor shows that both
        // constructors reach the same file.
        using (var context = new northwindEntities(new EntityConnection(connectionString)))
        {
            // The expected value is 1L because RegionID is a long.
            Assert.Equal(1L, context.Region.Single().RegionID);
        }
    }

    [DatabaseFact]
    public void EachSetTakesAnEntityAndReadsItBack()
    {
        // A nonzero time of day checks that the stored value keeps more than the date.
        var birthDate = new DateTime(1955, 3, 4, 10, 30, 0);
        using (var context = new northwindEntities(connectionString))
        {
            var category = Categories.CreateCategories(1, "Beverages");
            // The values 0 and 255 are the lowest and highest a byte can hold.
            category.Picture = new byte[] { 0, 1, 254, 255 };
            context.AddToCategories(category);
            context.AddToCustomerDemographics(CustomerDemographics.CreateCustomerDemographics("VIP"));
            context.AddToCustomers(Customers.CreateCustomers("ALFKI", "Alfreds"));
            var employee = Employees.CreateEmployees(5, "Buchanan", "Steven");
            employee.Photo = new byte[] { 7, 8, 9 };
            employee.BirthDate = birthDate;
            context.AddToEmployees(employee);
            // The detail row is added before its order and product; all of them go to one
            // SaveChanges, and the test expects that call to succeed.
            context.AddToOrder_Details(new Order_Details { OrderID = 10248, ProductID = 11 });
            context.AddToOrders(new Orders { OrderID = 10248 });
            context.AddToProducts(new Products { ProductID = 11 });
            context.AddToRegion(new Region { RegionID = 1 });
            context.AddToShippers(new Shippers { ShipperID = 3 });
            context.AddToSuppliers(new Suppliers { SupplierID = 4 });
            context.AddToTerritories(new Territories { TerritoryID = "01581" });
            // Eleven AddTo calls and no related objects, so SaveChanges reports eleven written
            // entries.
            Assert.Equal(11, context.SaveChanges());
        }
        // A new context has nothing tracked, so every value below is read from the file.
        using (var context = new northwindEntities(connectionString))
        {
            var category = context.Categories.Single();
            Assert.Equal("Beverages", category.CategoryName);
            Assert.Equal(new byte[] { 0, 1, 254, 255 }, category.Picture);
            Assert.Equal("VIP", context.CustomerDemographics.Single().CustomerTypeID);
            Assert.Equal("Alfreds", context.Customers.Single().CompanyName);
            var employee = context.Employees.Single();
            Assert.Equal(("Buchanan", "Steven"), (employee.LastName, employee.FirstName));
            Assert.Equal(new byte[] { 7, 8, 9 }, employee.Photo);
            Assert.Equal(birthDate, employee.BirthDate);
            // HireDate was never set, so it comes back null.
            Assert.Null(employee.HireDate);
            var detail = context.Order_Details.Single();
            Assert.Equal((10248L, 11L), (detail.OrderID, detail.ProductID));
            Assert.Equal(10248L, context.Orders.Single().OrderID);
            Assert.Equal(11L, context.Products.Single().ProductID);
            Assert.Equal(1L, context.Region.Single().RegionID);
            Assert.Equal(3L, context.Shippers.Single().ShipperID);
            Assert.Equal(4L, context.Suppliers.Single().SupplierID);
            Assert.Equal("01581", context.Territories.Single().TerritoryID);
        }
    }

    [DatabaseFact]
    public void ChangesToATrackedEntityAreSavedAndItsKeyCannotChange()
    {
        using (var context = new northwindEntities(connectionString))
        {
            var customer = Customers.CreateCustomers("ALFKI", "Alfreds");
            customer.City = "Berlin";
            context.AddToCustomers(customer);
            context.SaveChanges();
        }
        using (var context = new northwindEntities(connectionString))
        {
            var customer = context.Customers.Single();
            customer.CompanyName = "Alfreds Futterkiste";
            // Clearing City checks that a value already saved can be written back as null.
            customer.City = null;
            customer.Country = "Germany";
            // A tracked entity rejects a new key; the other three changes are still saved by the
            // next line.
            Assert.Throws<InvalidOperationException>(() => customer.CustomerID = "ANATR");
            context.SaveChanges();
        }
        using (var context = new northwindEntities(connectionString))
        {
            var customer = context.Customers.Single();
            Assert.Equal(("ALFKI", "Alfreds Futterkiste", null, "Germany"),
                (customer.CustomerID, customer.CompanyName, customer.City, customer.Country));
        }
    }

    [DatabaseFact]
    public void RelationshipsAreSavedAndLoadedAgain()
    {
        using (var context = new northwindEntities(connectionString))
        {
            var category = Categories.CreateCategories(1, "Beverages");
            category.Products.Add(new Products { ProductID = 11 });
            var customer = Customers.CreateCustomers("ALFKI", "Alfreds");
            var manager = Employees.CreateEmployees(2, "Fuller", "Andrew");
            var employee = Employees.CreateEmployees(5, "Buchanan", "Steven");
            // The employee points at another employee, its manager, through Employees2.
            employee.Employees2 = manager;
            var order = new Orders { OrderID = 10248 };
            customer.Orders.Add(order);
            // One order is added under both its customer and its employee, so the saved row holds
            // both keys.
            employee.Orders.Add(order);
            customer.CustomerDemographics.Add(CustomerDemographics.CreateCustomerDemographics("VIP"));
            employee.Territories.Add(new Territories { TerritoryID = "01581" });
            // Two territories for one employee fill the many side of that link.
            employee.Territories.Add(new Territories { TerritoryID = "02116" });
            context.AddToCategories(category);
            context.AddToCustomers(customer);
            context.AddToEmployees(employee);
            context.SaveChanges();
        }
        using (var context = new northwindEntities(connectionString))
        {
            Assert.Equal(11L, context.Categories.Include("Products").Single().Products.Single().ProductID);
            var customer = context.Customers.Include("Orders").Include("CustomerDemographics").Single();
            Assert.Equal(10248L, customer.Orders.Single().OrderID);
            Assert.Equal("VIP", customer.CustomerDemographics.Single().CustomerTypeID);
            // The context's identity map returns the customer object already loaded above, so
            // Assert.Same can compare the two.
            var demographic = context.CustomerDemographics.Single();
            // Load fills a collection that Include did not load.
            demographic.Customers.Load();
            Assert.Same(customer, demographic.Customers.Single());

            // A predicate is needed because both the employee and the manager are stored.
            var employee = context.Employees.Single(e => e.EmployeeID == 5);
            employee.Employees2Reference.Load();
            Assert.Equal("Fuller", employee.Employees2.LastName);
            // Employees1 is the manager's side of the Employees2 link and holds the employee
            // loaded above.
            employee.Employees2.Employees1.Load();
            Assert.Same(employee, employee.Employees2.Employees1.Single());
            employee.Orders.Load();
            Assert.Same(customer.Orders.Single(), employee.Orders.Single());
            employee.Territories.Load();
            // The territories are sorted before the comparison, because the order in which they
            // load is not fixed.
            Assert.Equal(new[] { "01581", "02116" }, employee.Territories.Select(t => t.TerritoryID).OrderBy(t => t));
        }
    }
}
