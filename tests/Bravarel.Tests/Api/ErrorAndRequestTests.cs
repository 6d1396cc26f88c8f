/*
 * Checks that the API's refusals and the sample failures of the error client surface as the
 * exception types SendRequest throws. It also checks that one shared controller sends whichever
 * token was set for each request.
 */
using Bravarel.Client.Exceptions;
using Bravarel.Data.Api;

namespace Bravarel.Tests.Api;

/// <summary>
/// The API's failures raise the client exceptions (and ErrorController's samples), and the Web
/// controllers send the current request's bearer token.
/// </summary>
[Collection(StandInCollection.Name)]
public class ErrorAndRequestTests(StandInFixture f)
{
    [Theory]
    [InlineData("no token", typeof(UnauthorizedUrlAccessException))]
    [InlineData("a profiler's token on a user's action", typeof(UnauthorizedUrlAccessException))]
    [InlineData("an unknown id", typeof(NotFoundException))]
    public async Task The_APIs_refusals_raise_the_client_exceptions(string refusal, Type exception)
    {
        // Every case starts from a valid login and then spoils either the token or the call.
        string token = await f.Login(StandInFixture.Uma, StandInFixture.UmaPassword);
        Func<Task> call = () => f.Api.User.GetMyUser();
        switch (refusal)
        {
            case "no token":
                // A null token means SendRequest sends no Authorization header.
                token = null;
                break;
            case "a profiler's token on a user's action":
                var key = (await f.NewProfiler(token)).ApiKey;
                // A token from an API key login belongs to a profiler, which the user action
                // refuses.
                token = (await f.Api.Login.Login(new ApiLoginRequest { KeyID = key.ID, Secret = key.Secret })).AccessToken;
                break;
            case "an unknown id":
                // A random Guid names no application, so the call ends in NotFoundException.
                call = () => f.Api.Application.Get(Guid.NewGuid().ToString());
                break;
        }
        f.Use(token);

        // Record.ExceptionAsync returns null when nothing is thrown, and Assert.IsType then fails.
        Assert.IsType(exception, await Record.ExceptionAsync(call));
    }

    [Theory]
    [InlineData(nameof(NoContentException), typeof(NoContentException))]
    [InlineData(nameof(NotFoundException), typeof(NotFoundException))]
    [InlineData(nameof(ApiMethodNotAllowedException), typeof(ApiMethodNotAllowedException))]
    [InlineData(nameof(UnauthorizedUrlAccessException), typeof(UnauthorizedUrlAccessException))]
    [InlineData(nameof(InvalidServerErrorException), typeof(InvalidServerErrorException))]
    public async Task ErrorControllers_samples_raise_their_exception(string sample, Type exception)
    {
        var errors = f.Api.Error;
        // Method groups convert directly to Func<Task>; the method-not-allowed sample needs a
        // lambda to pass its HttpMethod.
        Func<Task> call = sample switch
        {
            nameof(NoContentException) => errors.NoContentException,
            nameof(NotFoundException) => errors.NotFoundException,
            nameof(ApiMethodNotAllowedException) => () => errors.ApiMethodNotAllowedException(HttpMethod.Patch),
            nameof(UnauthorizedUrlAccessException) => errors.UnauthorizedUrlAccessException,
            _ => errors.InvalidServerErrorException,
        };

        Assert.IsType(exception, await Record.ExceptionAsync(call));
    }

    [Fact]
    public async Task The_shared_controllers_send_each_requests_own_bearer_token()
    {
        string uma = await f.Login(StandInFixture.Uma, StandInFixture.UmaPassword);
        string fred = await f.Login("fred@fabrikam.test", "Fred-Pass-1");
        var customers = f.Api.Customer;

        // Switching back to the first token after the second proves no token is kept from an
        // earlier call on the same controller.
        f.Use(uma);
        Assert.Equal("Contoso", (await customers.Get()).Entity.Name);
        f.Use(fred);
        Assert.Equal("Fabrikam", (await customers.Get()).Entity.Name);
        f.Use(uma);
        Assert.Equal("Contoso", (await customers.Get()).Entity.Name);
    }
}
