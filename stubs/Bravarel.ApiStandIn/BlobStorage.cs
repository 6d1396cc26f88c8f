using Azure.Storage;
using Azure.Storage.Blobs;
using Azure.Storage.Sas;

namespace Bravarel.ApiStandIn;

/// <summary>
/// The blob storage that profilers upload to (Azurite in development): makes a container for a
/// trace and a SAS URI that lets the profiler write and tag blobs in it.
/// </summary>
public class BlobStorage
{
    private readonly Uri _endpoint;
    private readonly StorageSharedKeyCredential _credential;
    private readonly ILogger<BlobStorage> _logger;

    /// <summary>
    /// Reads the blob endpoint and the account's name and key from StandIn:BlobStorage.
    /// </summary>
    public BlobStorage(IConfiguration configuration, ILogger<BlobStorage> logger)
    {
        var section = configuration.GetSection("StandIn:BlobStorage");
        _endpoint = new Uri(section["Endpoint"].TrimEnd('/') + "/");
        _credential = new StorageSharedKeyCredential(section["AccountName"], section["AccountKey"]);
        _logger = logger;
    }

    /// <summary>
    /// Creates the container when it is missing and answers a SAS URI for it (read, write,
    /// create and tag, valid for a day). When the storage cannot be reached the URI is still
    /// answered, so callers that upload nothing carry on.
    /// </summary>
    public async Task<string> ContainerSasUri(string containerName)
    {
        var options = new BlobClientOptions();
        options.Retry.MaxRetries = 0;
        options.Retry.NetworkTimeout = TimeSpan.FromSeconds(10);
        var container = new BlobContainerClient(new Uri(_endpoint, containerName), _credential, options);
        try
        {
            await container.CreateIfNotExistsAsync();
        }
        catch (Exception e)
        {
            _logger.LogWarning("Blob container {Container} was not created: {Message}", containerName, e.Message);
        }
        var permissions = BlobContainerSasPermissions.Read | BlobContainerSasPermissions.Write | BlobContainerSasPermissions.Create | BlobContainerSasPermissions.Tag;
        return container.GenerateSasUri(permissions, DateTimeOffset.UtcNow.AddDays(1)).ToString();
    }
}
