/*
 * Covers both sign-in paths of the login controller. User credentials go through Login and
 * LoginSync, and a wrong password comes back as a result with Failed status, in a type other than
 * the success model, rather than as an exception. The test then signs in as the first user and
 * creates an application, an environment and an API key for them. It uses that key's ID and secret
 * with the ApiLoginRequest overload of Login.
 */
using Bravarel.Client.Model.Api;
using Bravarel.Client.Model.Environments;
using Bravarel.Data.Api;
using Bravarel.Data.Web.User;
using Environment = Bravarel.Client.Model.Environments.Environment;

namespace Bravarel.Tests.Api;

/// <summary>
/// A user signs in with Login or LoginSync, a profiler with its API key (LoginProfiler).
/// </summary>
[Collection(StandInCollection.Name)]
public class SignInTests(StandInFixture f)
{
    [Fact]
    public async Task Login_LoginSync_and_LoginProfiler_issue_tokens_and_a_wrong_password_fails()
    {
        var login = f.Api.Login;

        // Assert.IsType both checks and casts the result, so the success fields are read from the
        // LoginResponseModel.
        var user = Assert.IsType<LoginResponseModel>(await login.Login(new LoginRequestModel { UserName = StandInFixture.Uma, Password = StandInFixture.UmaPassword }));
        var failed = await login.Login(new LoginRequestModel { UserName = StandInFixture.Uma, Password = "Wrong-Pass" });
        var sync = await login.LoginSync(new LoginRequestModel { UserName = "fred@fabrikam.test", Password = "Fred-Pass-1" });

        Assert.Equal((LoginStatus.Success, "Contoso"), (user.Status, user.CustomerName));
        Assert.NotEmpty(user.AccessToken);
        Assert.Equal(LoginStatus.Failed, failed.Status);
        Assert.IsNotType<LoginResponseModel>(failed);
        Assert.Equal((LoginStatus.Success, "Fabrikam"), (sync.Status, sync.CustomerName));

        f.Use(user.AccessToken);
        // Fresh names from Unique keep this key's application and environment apart from those
        // that other tests create on the shared fixture.
        string application = StandInFixture.Unique("app"), environment = StandInFixture.Unique("env");
        await f.Api.Application.Create(new Application { Name = application });
        await f.Api.Environment.Create(new Environment { Name = environment });
        var key = (await f.Api.ApiKey.Create(new CreateAPIKey { ApplicationName = application, EnvironmentName = environment })).Entity;

        var profiler = await login.Login(new ApiLoginRequest { KeyID = key.ID, Secret = key.Secret, Machine = "web-01" });
        var wrongSecret = await login.Login(new ApiLoginRequest { KeyID = key.ID, Secret = "not-the-secret" });

        Assert.Equal((LoginStatus.Success, "Contoso"), (profiler.Status, profiler.CustomerName));
        Assert.NotEmpty(profiler.AccessToken);
        // A profiler sign-in also carries a SessionID, which StartUpload needs in
        // ProfilerClientTests.
        Assert.NotNull(profiler.SessionID);
        Assert.Equal(LoginStatus.Failed, wrongSecret.Status);
    }
}
