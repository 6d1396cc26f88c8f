/*
 * Contract for an object that names a trace file by a string ID.
 */
namespace Bravarel.Client.Model.Analysis
{
    public interface IEncryptedTraceFile
    {
        public string TraceFileID { get; set; }
    }
}
