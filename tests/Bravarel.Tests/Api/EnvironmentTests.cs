/*
 * Exercises the application, environment and machine clients through create, update, read, list
 * and delete, and checks the role list. It also follows an API key and a profiler through their
 * whole lifecycle. Names come from the fixture's Unique helper so runs and other tests don't
 * collide, and lists use a page of 1000 so a record is on the first page.
 */
using Bravarel.Client.Model.Api;
using Bravarel.Client.Model.Environments;
using Bravarel.Data.Web.Profiler;
using Environment = Bravarel.Client.Model.Environments.Environment;

namespace Bravarel.Tests.Api;

/// <summary>
/// Applications, environments, machines and roles, API keys, and profiler management.
/// </summary>
[Collection(StandInCollection.Name)]
public class EnvironmentTests(StandInFixture f)
{
    [Fact]
    public async Task Applications_environments_and_machines_are_kept_and_roles_listed()
    {
        var api = f.Api;
        f.Use(await f.Login(StandInFixture.Uma, StandInFixture.UmaPassword));

        var application = (await api.Application.Create(new Application { Name = StandInFixture.Unique("shop") })).Entity;
        application.Name += "-v2";
        await api.Application.Update(application);
        Assert.Equal(application.Name, (await api.Application.Get(application.ID)).Entity.Name);
        Assert.Contains((await api.Application.List(0, 1000)).Results, a => a.ID == application.ID);
        // Applications and environments are deleted by name, while their absence is checked by ID.
        await api.Application.Delete(application.Name);
        Assert.DoesNotContain((await api.Application.List(0, 1000)).Results, a => a.ID == application.ID);

        var environment = (await api.Environment.Create(new Environment { Name = StandInFixture.Unique("staging") })).Entity;
        environment.Name += "-eu";
        await api.Environment.Update(environment);
        Assert.Equal(environment.Name, (await api.Environment.Get(environment.ID)).Entity.Name);
        Assert.Contains((await api.Environment.List(0, 1000)).Results, e => e.ID == environment.ID);
        await api.Environment.Delete(environment.Name);
        Assert.DoesNotContain((await api.Environment.List(0, 1000)).Results, e => e.ID == environment.ID);

        var machine = (await api.Machine.Create(new Machine { Name = StandInFixture.Unique("web") })).Entity;
        machine.Name += "-02";
        await api.Machine.Update(machine);
        Assert.Equal(machine.Name, (await api.Machine.Get(machine.ID)).Entity.Name);
        Assert.Contains((await api.Machine.List(0, 1000, false)).Results, m => m.ID == machine.ID);
        // Machines, unlike the two above, are deleted by ID.
        await api.Machine.Delete(machine.ID);
        Assert.DoesNotContain((await api.Machine.List(0, 1000, false)).Results, m => m.ID == machine.ID);

        Assert.Contains((await api.Role.GetAllRoles()).Results, r => r.Name == "Analyst");
    }

    [Fact]
    public async Task An_api_key_is_created_read_listed_as_names_and_secret_and_deleted()
    {
        var keys = f.Api.ApiKey;
        f.Use(await f.Login(StandInFixture.Uma, StandInFixture.UmaPassword));
        string application = StandInFixture.Unique("app"), environment = StandInFixture.Unique("env");
        // The key and profiler below refer to these by name, so both are created first.
        await f.Api.Application.Create(new Application { Name = application });
        await f.Api.Environment.Create(new Environment { Name = environment });

        var key = (await keys.Create(new CreateAPIKey { ApplicationName = application, EnvironmentName = environment })).Entity;
        var read = (await keys.Get(application, environment)).Entity;
        var listed = Assert.Single((await keys.List(0, 10, false, application, environment)).Results);
        // Deleting before the asserts lets the last two checks run on the deleted key.
        await keys.Delete(application, environment);

        Assert.Equal((key.ID, key.Secret, environment), (read.ID, read.Secret, read.Environment.Name));
        Assert.Equal((application, environment, key.Secret), (listed.ApplicationName, listed.EnvironmentName, listed.Secret));
        // With the third argument false the deleted key is gone from the list; with it true the
        // key is still listed.
        Assert.Empty((await keys.List(0, 10, false, application, environment)).Results);
        Assert.Single((await keys.List(0, 10, true, application, environment)).Results);
    }

    [Fact]
    public async Task A_profiler_is_created_read_configured_reset_listed_and_deleted()
    {
        var profilers = f.Api.Profiler;
        f.Use(await f.Login(StandInFixture.Uma, StandInFixture.UmaPassword));
        string application = StandInFixture.Unique("app"), environment = StandInFixture.Unique("env");
        await f.Api.Application.Create(new Application { Name = application });
        await f.Api.Environment.Create(new Environment { Name = environment });

        var profiler = (await profilers.Create(new CreateProfilerModel { ApplicationName = application, EnvironmentName = environment })).Entity;
        profiler.Configuration.TraceWaitMins = 5;
        await profilers.Update(profiler);
        // The profiler's ID is a string here but GetProfiler takes a Guid, so it is parsed first.
        var read = (await profilers.GetProfiler(Guid.Parse(profiler.ID))).Entity;
        var bootstrap = (await profilers.GetConfiguration(application, environment)).Entity;
        var reset = (await profilers.ResetApiKey(profiler.ID)).Entity;

        Assert.Equal((application, environment, 5), (read.Application.Name, read.Environment.Name, read.Configuration.TraceWaitMins));
        // ProfilerID is compared through ToString, so the string ID must be in a Guid's default
        // lowercase hyphenated form to be equal.
        Assert.Equal((profiler.ApiKey.ID, profiler.ApiKey.Secret, environment, profiler.ID), (bootstrap.KeyID, bootstrap.Secret, bootstrap.Environment, bootstrap.ProfilerID.ToString()));
        Assert.Equal(profiler.ApiKey.ID, reset.ApiKey.ID);
        // Resetting keeps the key's ID but issues a new secret.
        Assert.NotEqual(profiler.ApiKey.Secret, reset.ApiKey.Secret);
        Assert.Contains((await profilers.List(0, 1000, false)).Results, p => p.ID == profiler.ID);
        Assert.True((await profilers.Delete(application, environment)).Entity);
        Assert.DoesNotContain((await profilers.List(0, 1000, false)).Results, p => p.ID == profiler.ID);
    }
}
