// The library's example: northwindEntities through its default constructor, which reads the
// "northwindEntities" connection string from App.config, on a SQLite file beside the program.
using System;
using System.Data.Common;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using testlinq;

// The EF6 SQLite provider is registered under this invariant name before any context is built,
// because the context's connection string names the provider by it.
DbProviderFactories.RegisterFactory("System.Data.SQLite.EF6", System.Data.SQLite.EF6.SQLiteProviderFactory.Instance);

// Keeping the file in the program's base directory lets a later run from the same folder find the
// data saved earlier.
var file = Path.Combine(AppContext.BaseDirectory, "northwind.db");
// A new database gets its tables and a few related entities; a later run reads them again.
if (!File.Exists(file))
{
    // A plain SQLite connection creates the file and its tables before the entity context opens
    // it.
    using (var connection = new SQLiteConnection("data source=" + file))
    {
        connection.Open();
        using var command = connection.CreateCommand();
        command.CommandText = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "northwind.sql"));
        // The whole script goes to SQLite as the text of one command.
        command.ExecuteNonQuery();
    }
    using var context = new northwindEntities();
    var category = Categories.CreateCategories(1, "Beverages");
    category.Products.Add(new Products { ProductID = 1 });
    var manager = Employees.CreateEmployees(2, "Fuller", "Andrew");
    var employee = Employees.CreateEmployees(5, "Buchanan", "Steven");
    // The manager is never added to the context itself; it is saved because the employee points at
    // it.
    employee.Employees2 = manager;
    employee.Territories.Add(new Territories { TerritoryID = "02116" });
    var customer = Customers.CreateCustomers("ALFKI", "Alfreds Futterkiste");
    customer.CustomerDemographics.Add(CustomerDemographics.CreateCustomerDemographics("VIP"));
    var order = new Orders { OrderID = 10248 };
    customer.Orders.Add(order);
    // The same order is added under both the customer and the employee, so its one row carries
    // both keys.
    employee.Orders.Add(order);
    // Adding each root also adds every object linked to it, such as the category's product and the
    // employee's territory.
    context.AddToCategories(category);
    context.AddToCustomers(customer);
    context.AddToEmployees(employee);
    // SaveChanges counts the links it writes as well as the entities.
    Console.WriteLine($"Saved {context.SaveChanges()} entities and links to {file}");
}

using (var context = new northwindEntities())
{
    // Include loads each category's products in the same query, so the Products collection is full
    // when it is printed.
    foreach (var category in context.Categories.Include("Products"))
        Console.WriteLine($"Category {category.CategoryID} {category.CategoryName}: products {string.Join(", ", category.Products.Select(p => p.ProductID))}");
    foreach (var customer in context.Customers.Include("Orders").Include("CustomerDemographics"))
        Console.WriteLine($"Customer {customer.CustomerID} {customer.CompanyName}: orders {string.Join(", ", customer.Orders.Select(o => o.OrderID))}; demographics {string.Join(", ", customer.CustomerDemographics.Select(d => d.CustomerTypeID))}");
    // Sorting by EmployeeID fixes the print order; the manager has no manager of its own, so
    // "none" is printed for him.
    foreach (var employee in context.Employees.Include("Employees2").Include("Orders").Include("Territories").OrderBy(e => e.EmployeeID))
        Console.WriteLine($"Employee {employee.EmployeeID} {employee.FirstName} {employee.LastName}: manager {employee.Employees2?.LastName ?? "none"}; orders {string.Join(", ", employee.Orders.Select(o => o.OrderID))}; territories {string.Join(", ", employee.Territories.Select(t => t.TerritoryID))}");
}
