namespace Bravarel.Client.Model.Trace
{
    /// <summary>
    /// The blob storage container a trace file is uploaded to.
    /// </summary>
    public class BlobContainer
    {
        public string BlobConnectionString { get; set; }

        public string ContainerName { get; set; }
    }
}
