/*
 * The entity classes are used here without any context or database. The factory methods set the
 * values they take and throw ConstraintException when given null for a required field. The two
 * ends of a relationship stay in step on detached objects. An employee that is written and read
 * back through DataContractSerializer comes back with its manager and the manager's link back to
 * the copy.
 */
using System.Data;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using testlinq;
using Xunit;

// The entity classes on their own, with no context and no database.
public class EntityTests
{
    [Fact]
    public void FactoryMethodsFillWhatTheyTakeAndRejectNullInNonNullableFields()
    {
        var category = Categories.CreateCategories(1, "Beverages");
        Assert.Equal((1L, "Beverages"), (category.CategoryID, category.CategoryName));
        var customer = Customers.CreateCustomers("ALFKI", "Alfreds");
        Assert.Equal(("ALFKI", "Alfreds"), (customer.CustomerID, customer.CompanyName));
        Assert.Equal("VIP", CustomerDemographics.CreateCustomerDemographics("VIP").CustomerTypeID);
        var employee = Employees.CreateEmployees(5, "Buchanan", "Steven");
        Assert.Equal((5L, "Buchanan", "Steven"), (employee.EmployeeID, employee.LastName, employee.FirstName));

        // Each of these calls passes null for a field the model marks as required, and each throws
        // ConstraintException.
        Assert.Throws<ConstraintException>(() => Categories.CreateCategories(1, null));
        Assert.Throws<ConstraintException>(() => CustomerDemographics.CreateCustomerDemographics(null));
        Assert.Throws<ConstraintException>(() => Customers.CreateCustomers(null, "Alfreds"));
        Assert.Throws<ConstraintException>(() => Customers.CreateCustomers("ALFKI", null));
        Assert.Throws<ConstraintException>(() => Employees.CreateEmployees(5, null, "Steven"));
        Assert.Throws<ConstraintException>(() => Employees.CreateEmployees(5, "Buchanan", null));
        // A nullable column takes null.
        category.Description = null;
        Assert.Null(category.Description);
    }

    [Fact]
    public void RelationshipsKeepBothEndsInStepBeforeAnyContextTracksThem()
    {
        var manager = Employees.CreateEmployees(2, "Fuller", "Andrew");
        var employee = Employees.CreateEmployees(5, "Buchanan", "Steven");
        // Setting one end of the link also adds the employee to the manager's Employees1 without a
        // context.
        employee.Employees2 = manager;
        Assert.Same(manager, employee.Employees2Reference.Value);
        Assert.Same(employee, Assert.Single(manager.Employees1));
        // The employee's own Employees1 stays empty, which shows that Employees1 and Employees2
        // are separate ends.
        Assert.Empty(employee.Employees1);
        // Setting the reference to null also removes the employee from the manager's collection.
        employee.Employees2 = null;
        Assert.Empty(manager.Employees1);

        var demographic = CustomerDemographics.CreateCustomerDemographics("VIP");
        var customer = Customers.CreateCustomers("ALFKI", "Alfreds");
        // Adding from the demographic's side of this many-to-many link also updates the customer's
        // collection.
        demographic.Customers.Add(customer);
        Assert.Same(demographic, Assert.Single(customer.CustomerDemographics));
    }

    [Fact]
    public void EntityWithARelatedOneRoundTripsThroughDataContractSerializer()
    {
        var manager = Employees.CreateEmployees(2, "Fuller", "Andrew");
        var employee = Employees.CreateEmployees(5, "Buchanan", "Steven");
        employee.Photo = new byte[] { 1, 2, 3 };
        employee.Employees2 = manager;

        var serializer = new DataContractSerializer(typeof(Employees));
        var stream = new MemoryStream();
        serializer.WriteObject(stream, employee);
        // The stream is rewound so that reading starts at the first byte written.
        stream.Position = 0;
        var copy = (Employees)serializer.ReadObject(stream);

        Assert.Equal((5L, "Buchanan", "Steven"), (copy.EmployeeID, copy.LastName, copy.FirstName));
        Assert.Equal(new byte[] { 1, 2, 3 }, copy.Photo);
        Assert.Equal("Fuller", copy.Employees2.LastName);
        // The copy's manager holds the copy itself, not a second employee object, so the link back
        // is rebuilt on read.
        Assert.Same(copy, copy.Employees2.Employees1.Single());
    }
}
