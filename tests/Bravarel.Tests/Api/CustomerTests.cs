/*
 * Covers the customer client and the contact, help, problem description and knowledge milestone
 * clients, each logged in through f.Use before the calls. Created records are updated and then
 * read back separately, so the assertions check stored values rather than the Update answer.
 */
using Bravarel.Client.Model.Customers;
using Bravarel.Client.Model.Incidents;
using Bravarel.Client.Web.Controllers;
using Bravarel.Data.Web.Customers;
using Bravarel.Client.Exceptions;

namespace Bravarel.Tests.Api;

/// <summary>
/// Customers, and their contacts, help, problem descriptions and knowledge milestones.
/// </summary>
[Collection(StandInCollection.Name)]
public class CustomerTests(StandInFixture f)
{
    [Fact]
    public async Task Customers_are_created_read_updated_searched_listed_and_have_a_balance()
    {
        var customers = f.Api.Customer;
        f.Use(await f.Login(StandInFixture.Uma, StandInFixture.UmaPassword));

        // A unique name lets the search below find exactly this customer.
        var created = (await customers.Create(new Customer { Name = StandInFixture.Unique("Northwind") })).Entity;
        created.Name = StandInFixture.Unique("Northwind Traders");
        await customers.Update(created);

        Assert.Equal(created.Name, (await customers.GetByID(created.ID)).Entity.Name);
        Assert.Equal(created.ID, Assert.Single((await customers.Search(created.Name, 0, 10)).Results).ID);
        // Get and List return the login's own customer, not the one just created, while Search and
        // GetByID reach the new record.
        Assert.Equal("Contoso", (await customers.Get()).Entity.Name);
        Assert.Equal("Contoso", Assert.Single((await customers.List(0, 10)).Results).Name);
        Assert.Equal(0m, (await customers.Balance()).Entity);
    }

    [Fact]
    public async Task Contacts_help_problem_descriptions_and_milestones_are_kept()
    {
        var api = f.Api;
        f.Use(await f.Login(StandInFixture.Uma, StandInFixture.UmaPassword));

        var contact = (await api.CustomerContact.Create(new CustomerContact { HelpID = "2", Summary = "Slow checkout" })).Entity;
        contact.Summary = "Slow checkout page";
        await api.CustomerContact.Update(contact);
        Assert.Equal("Slow checkout page", (await api.CustomerContact.Get(contact.ID)).Entity.Summary);
        // A page of 1000 is large enough that records from other tests don't push this one off the
        // page.
        Assert.Contains((await api.CustomerContact.List(0, 1000)).Results, c => c.ID == contact.ID);
        // This Web controller is resolved from the fixture, not taken from f.Api.
        Assert.Equal("Reading an analysis", (await f.Get<HelpController>().GetAllHelp()).Entity.Name);

        var publicContact = (await api.PublicCustomerContact.Create(new PublicCustomerContact { HelpID = "1", Summary = "Pricing" })).Entity;
        publicContact.Summary = "Pricing for teams";
        await api.PublicCustomerContact.Update(publicContact);
        Assert.Equal("Pricing for teams", (await api.PublicCustomerContact.Get(publicContact.ID)).Entity.Summary);
        Assert.Contains((await api.PublicCustomerContact.List(0, 1000)).Results, c => c.ID == publicContact.ID);

        var enterprise = (await api.PublicEnterpriseContact.Create(new EnterpriseContact { HelpID = "1", DeveloperCountID = "3", Summary = "Enterprise plan" })).Entity;
        enterprise.Summary = "Enterprise plan for 50";
        await api.PublicEnterpriseContact.Update(enterprise);
        var gotEnterprise = (await api.PublicEnterpriseContact.Get(enterprise.ID)).Entity;
        Assert.Equal(("Enterprise plan for 50", "3"), (gotEnterprise.Summary, gotEnterprise.DeveloperCountID));

        var problem = (await api.ProblemDescription.Create(new ProblemDescription { Summary = "Timeouts at noon", ReproducibilityID = "2" })).Entity;
        Assert.Equal("Timeouts at noon", (await api.ProblemDescription.Get(problem.ID)).Entity.Summary);
        await api.ProblemDescription.Delete(problem.ID);
        // After deletion the Get call raises NotFoundException, the exception SendRequest throws
        // for a 404 answer.
        await Assert.ThrowsAsync<NotFoundException>(() => api.ProblemDescription.Get(problem.ID));

        var milestones = f.Get<UserKnowledgeMilestoneController>();
        var milestone = (await milestones.Create(new UserKnowledgeMilestone { KnowledgeMilestoneID = 1 })).Entity;
        var completed = (await milestones.Update(new UserKnowledgeMilestoneUpdate { ID = milestone.ID, Completed = 1 })).Entity;
        // The cast gives the expected tuple the same element types as the actual one, which
        // Assert.Equal compares.
        Assert.Equal((milestone.ID, (short?)1, 1), (completed.ID, completed.KnowledgeMilestoneID, completed.Completed));
    }
}
