/*
 * Checks how ApiRequest turns HTTP responses and connection failures into status responses, using
 * a fixed-answer handler or an unreachable port instead of a server. It also checks
 * LocalizationHelper's lookups when records are missing and TakeConverter's fallback for a
 * non-numeric parameter.
 */
using System.Net;
using elretec.API.Requests;
using elretec.Converters;
using elretec.Helpers;
using elretec.Models;
using Xunit;

namespace elretec.Tests;

public class RuleTests
{
    // A request of the tests' own, built like the app's, sent to a given address.
    class Probe(string address) : ApiRequest<Dictionary<string, string>>
    {
        protected override UriBuilder GetUriBuilder() => new(address);

        protected override HttpMethod GetHttpMethod() => HttpMethod.Get;
    }

    /// <summary>
    /// Answers every request with the given status and body, without any network.
    /// </summary>
    class Answer(HttpStatusCode status, string body) : HttpMessageHandler
    {
        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken token) =>
            Task.FromResult(new HttpResponseMessage(status) { Content = new StringContent(body) });
    }

    /// <summary>
    /// Rows: 401 and 500 get fixed messages whatever the body says, 400 and 404 take the body's
    /// message, an empty or blank body gives an empty message, and 204 is not an error.
    /// </summary>
    [Theory]
    [InlineData(HttpStatusCode.OK, """{"name": "value"}""", false, null, "value")]
    [InlineData(HttpStatusCode.Unauthorized, """{"message": "other"}""", true, "User login has expired or is invalid.", null)]
    [InlineData(HttpStatusCode.InternalServerError, """{"message": "other"}""", true, "An Internal error has occurred", null)]
    [InlineData(HttpStatusCode.BadRequest, """{"message": "Name is required"}""", true, "Name is required", null)]
    [InlineData(HttpStatusCode.BadRequest, "", true, "", null)]
    [InlineData(HttpStatusCode.NotFound, """{"message": "No such setting"}""", true, "No such setting", null)]
    [InlineData(HttpStatusCode.NotFound, " ", true, "", null)]
    [InlineData(HttpStatusCode.NoContent, "", false, "", null)]
    public async Task ApiRequestTurnsTheResponseIntoAStatusResponse(HttpStatusCode status, string body, bool isError, string message, string content)
    {
        // Dispatch is reached through IApiRequest, so the variable is typed as the interface.
        IApiRequest<Dictionary<string, string>> request = new Probe("https://api.example/");

        var response = await request.Dispatch(new HttpClient(new Answer(status, body)), CancellationToken.None);

        Assert.Equal((status, isError, message, content), (response.StatusCode, response.IsError, response.Message, response.Content?["name"]));
    }

    [Fact]
    public async Task ApiRequestGivesInternalServerErrorWithTheMessageWhenTheHostCantBeReached()
    {
        // Nothing listens on loopback port 1, so the connection is refused.
        IApiRequest<Dictionary<string, string>> request = new Probe("http://127.0.0.1:1/");

        var response = await request.Dispatch(new HttpClient(), CancellationToken.None);

        Assert.Equal((HttpStatusCode.InternalServerError, true), (response.StatusCode, response.IsError));
        Assert.StartsWith("Connection refused", response.Message);
    }

    [Fact]
    public void LocalizationTextIsEmptyForAKeyOrLanguageItLacksOrWithoutRecords()
    {
        var helper = new LocalizationHelper();
        App.LocalizationRecords = null;
        // Null records give an empty string instead of failing.
        Assert.Equal("", helper.LocalizationText("UpdatingLabel", "English"));

        App.LocalizationRecords = [new() { ControlKey = "UpdatingLabel", LanguagePreference = "English", LanguageText = "Updating" }];

        // A missing language or key also gives "", not the English text.
        Assert.Equal(("Updating", "", ""), (helper.LocalizationText("UpdatingLabel", "English"),
            helper.LocalizationText("UpdatingLabel", "Espanol"), helper.LocalizationText("Other", "English")));
    }

    [Fact]
    public void TakeConverterGivesTheValueBackForAParameterThatIsNotANumber()
    {
        var versions = new List<string> { "2.0", "1.0" };

        // Assert.Same requires the very same list instance back, not a copy.
        Assert.Same(versions, new TakeConverter().Convert(versions, typeof(object), "all", null));
    }
}
