/*
 * Tests the user controller in two parts. A theory signs in as one account of each kind and checks
 * that GetMyUser returns the profile class matching that identity. The long test first uses the
 * first user's token to create one user through each create endpoint, read them back, rename one
 * and delete another. It then switches to a fresh user's token to set contact details and verify
 * them with the codes its own profile exposes. After that it resets the password and impersonates
 * another customer and returns. Each step reuses state set by the ones before it.
 */
using Bravarel.Client.Model.User;
using Bravarel.Data.Web.User;
using CreateAnalystModel = Bravarel.Client.Model.User.CreateAnalystModel;
using CreateSalesModel = Bravarel.Client.Model.User.CreateSalesModel;
using UpdateContactSettingsRequestModel = Bravarel.Client.Model.User.UpdateContactSettingsRequestModel;

namespace Bravarel.Tests.Api;

/// <summary>
/// The user accounts, through the Web UserController of ApiClient.
/// </summary>
[Collection(StandInCollection.Name)]
public class UserTests(StandInFixture f)
{
    [Theory]
    [InlineData("uma@contoso.test", "Uma-Pass-1", typeof(UserIdentity))]
    [InlineData("dev@contoso.test", "Dev-Pass-1", typeof(DeveloperIdentity))]
    [InlineData("ana@bravarel.test", "Ana-Pass-1", typeof(AnalystIdentity))]
    [InlineData("sam@bravarel.test", "Sam-Pass-1", typeof(SalesIdentity))]
    public async Task GetMyUser_reads_the_profile_class_its_identity_type_names(string userName, string password, Type profile)
    {
        f.Use(await f.Login(userName, password));

        var me = await f.Api.User.GetMyUser();

        // IsType needs the exact runtime type, so a subclass returned for another kind of account
        // would fail.
        Assert.IsType(profile, me.Entity);
        // A non-null ServerTime shows the response's statistics were filled in on this call.
        Assert.NotNull(me.Statistics.ServerTime);
    }

    [Fact]
    public async Task Users_are_created_listed_updated_deleted_verified_reset_and_impersonated()
    {
        var users = f.Api.User;
        f.Use(await f.Login(StandInFixture.Uma, StandInFixture.UmaPassword));
        UserIdentity uma = (await users.GetMyUser()).Entity;
        Assert.Equal(uma.Id, (await users.GetUserID()).Entity);
        // Assert.Single requires exactly one sales manager in the seed, and that ID becomes the
        // new sales user's manager.
        string mona = Assert.Single((await users.ListSalesManager(0, 100)).Results).Id;

        // Fills the fields every create model shares, setting UserName and Email to the same
        // generated address so that each created account is distinct.
        T New<T>(T model) where T : CreateUserModel
        {
            model.UserName = model.Email = StandInFixture.Unique("made") + "@contoso.test";
            model.Name = "Made " + typeof(T).Name;
            model.Password = "Made-Pass-1";
            return model;
        }
        var user = (await users.CreateUser(New(new CreateUserAdminModel { CustomerID = uma.CustomerID }))).Entity;
        var member = (await users.CompanyCreateUser(New(new CreateUserModel()))).Entity;
        var developer = (await users.CreateDeveloper(New(new CreateDeveloperModel()))).Entity;
        // AnalystLevelID "2" is the seeded level read back as its Level below, the same entry
        // ReferenceAndOnboardingTests reads from ListAnalystLevel.
        var analyst = (await users.CreateAnalyst(New(new CreateAnalystModel { AnalystLevelID = "2" }))).Entity;
        var sales = (await users.CreateSales(New(new CreateSalesModel { ManagerID = mona }))).Entity;
        var anonymous = (await users.CreateAnonymous(new CreateAnonymousModel { Name = "Visitor", Email = StandInFixture.Unique("visitor") + "@contoso.test" })).Entity;

        Assert.Equal(("Contoso", "Contoso"), (user.Customer.Name, member.Customer.Name));
        Assert.Equal(("Senior", mona, "Visitor"), (analyst.AnalystLevel.Level, sales.ManagerID, anonymous.Name));
        Assert.Equal(developer.Email, Assert.IsType<DeveloperIdentity>((await users.Get(developer.Id)).Entity).Email);
        // List returns untyped rows, so the ID is read through the "id" key.
        Assert.Contains((await users.List(0, 1000)).Results, u => (string)u["id"] == member.Id);
        Assert.Contains((await users.ListAnalysts(0, 1000)).Results, a => a.Id == analyst.Id);
        Assert.Contains((await users.ListSales(0, 1000)).Results, s => s.Id == sales.Id);

        developer.Name = "Renamed Developer";
        await users.Update(developer);
        Assert.Equal("Renamed Developer", ((DeveloperIdentity)(await users.Get(developer.Id)).Entity).Name);
        // Delete's answer of 1 is checked, and then the account must be gone from List.
        Assert.Equal(1, (await users.Delete(member)).Entity);
        Assert.DoesNotContain((await users.List(0, 1000)).Results, u => (string)u["id"] == member.Id);

        // A new user's own account: contact details, subscription, password reset, impersonation.
        var (userName, token) = await f.NewUser();
        f.Use(token);
        string email = StandInFixture.Unique("mail") + "@contoso.test";
        // A user who has confirmed no payment reads "unpaid", unlike the "incomplete" status after
        // ConfirmPayment in the onboarding test.
        Assert.Equal("unpaid", (await users.GetMySubscriptionStatus()).Entity);
        Assert.True((await users.SetEmailValidationCode(email)).Entity.CodeSent);
        Assert.True((await users.SetTextValidationCode("+15550101")).Entity.CodeSent);
        // The text number here (ending 02) replaces the one sent a code above (ending 01), as the
        // final check shows, and a changed number reports that it needs verification.
        Assert.True((await users.UpdateContactSettings(new UpdateContactSettingsRequestModel { TextNumber = "+15550102", EmailAnalysisResults = true })).Entity.TextVerificationRequired);
        // Likewise, the phone set here (ending 03) is replaced by the next call's number (ending
        // 04), which is the one the profile ends with.
        Assert.True((await users.UpdateAccountDetails(new UpdateAccountDetailsRequestModel { Name = "Renamed", PhoneNumber = "+15550103" })).Entity.PhoneVerificationRequired);
        Assert.True((await users.SetPhoneValidationCode("+15550104")).Entity.CodeSent);
        // The profile is read only after every code has been sent, and its verification codes are
        // then passed back; a wrong phone code on its own makes verification return false.
        var me = (UserIdentity)(await users.GetMyUser()).Entity;
        Assert.False((await users.VerifyAccountDetails(new VerifyAccountDetailsModel { PhoneVerificationCode = "wrong" })).Entity);
        Assert.True((await users.VerifyAccountDetails(new VerifyAccountDetailsModel { EmailVerificationCode = me.EmailVerificationCode, PhoneVerificationCode = me.PhoneVerificationCode, TextVerificationCode = me.TextVerificationCode })).Entity);

        // The settings are read after the successful verify, so email, phone and text all read as
        // confirmed.
        var settings = (await users.GetContactSettings(new GetContactVerificationRequestModel())).Entity;
        me = (UserIdentity)(await users.GetMyUser()).Entity;
        Assert.Equal((true, true, true), (settings.EmailConfirmed, settings.PhoneNumberConfirmed, settings.TextConfirmed));
        Assert.Equal(("Renamed", email, "+15550104", "+15550102", true), (me.Name, me.Email, me.PhoneNumber, me.TextNumber, me.EmailAnalysisResults));

        // ForgotPassword returns the reset code itself, which the verify call needs together with
        // the same address.
        string code = (await users.ForgotPassword(email)).Entity;
        Assert.True((await users.VerifyForgotPassword(new VerifyForgotPasswordModel { EmailAddress = email, VerificationCode = code, NewPassword = "Newer-Pass-2" })).Entity);
        // The login still uses the original user name, not the email that was changed above.
        Assert.NotNull(await f.Login(userName, "Newer-Pass-2"));

        Assert.False(await users.IsImpersonating());
        // Impersonate and Unimpersonate each return a new access token, and f.Use installs it, so
        // IsImpersonating is checked only after each swap.
        f.Use((await users.Impersonate("Fabrikam")).Entity.AccessToken);
        Assert.True(await users.IsImpersonating());
        Assert.Equal("Fabrikam", ((UserIdentity)(await users.GetMyUser()).Entity).Customer.Name);
        f.Use((await users.Unimpersonate()).Entity.AccessToken);
        Assert.False(await users.IsImpersonating());
        // After unimpersonating, the profile is this user's own again, shown by the email set
        // earlier.
        Assert.Equal(email, ((UserIdentity)(await users.GetMyUser()).Entity).Email);
    }
}
