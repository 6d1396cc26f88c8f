using System;
using Bravarel.Data.Base.Attributes;

namespace Bravarel.Data.Analysis
{
    /// <summary>
    /// Anything that refers to one trace file by its Guid.
    /// </summary>
    public interface ITraceFile
    {
        [JsonEncrypt]
        Guid TraceFileID { get; set; }
    }
}
