/*
 * Serves tests as a fake transport: each request is stored with its body text, and each reply is
 * built from the status, body and headers set at send time.
 */
using System.Net;

namespace Bravarel.Tests;

/// <summary>
/// HttpMessageHandler that records each request it is sent and answers with a set status, body
/// and headers.
/// </summary>
public class RecordingHandler : HttpMessageHandler
{
    public readonly List<(HttpRequestMessage Request, string Body)> Requests = new();
    public HttpStatusCode Status { get; set; } = HttpStatusCode.OK;
    public string ResponseBody { get; set; } = "";
    public Dictionary<string, string> ResponseHeaders { get; } = new();

    protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
    {
        // Body text is captured before recording, and is null when the request has no content.
        var body = request.Content == null ? null : await request.Content.ReadAsStringAsync(cancellationToken);
        Requests.Add((request, body));
        var response = new HttpResponseMessage(Status) { Content = new StringContent(ResponseBody) };
        foreach (var header in ResponseHeaders)
        {
            // These go into response headers, so content headers such as Content-Type are rejected
            // here.
            response.Headers.Add(header.Key, header.Value);
        }
        return response;
    }
}
