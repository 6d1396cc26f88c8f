namespace Bravarel.Profiler
{
    /// <summary>
    /// Holds the profiler's own running totals and last measured values, which the
    /// <c>Bravarel.Profiler</c> event source publishes as counters. Every member may be called from
    /// any thread: totals are added with <see cref="Interlocked"/> and last values are swapped in
    /// atomically.
    /// </summary>
    public class ProfilerCounters
    {
        private const double BytesPerMegabyte = 1024d * 1024d;
        private long _collectionCount;
        private long _errorCount;
        private long _dumpCollectionCount;
        private long _dumpBytes;
        private long _traceCollectionCount;
        private long _traceBytes;
        private double _collectionTimeMs;
        private double _traceCollectionTimeMs;
        private double _traceWriteTimeMs;
        private double _dumpWriteTimeMs;

        /// <summary>
        /// Gets the duration, in ms, of the last collection recorded by <see cref="SetCollectionTimeMs"/>.
        /// </summary>
        public double CollectionTime => Volatile.Read(ref _collectionTimeMs);

        /// <summary>
        /// Gets the total number of collections started since the process began.
        /// </summary>
        public double CollectionCount => Interlocked.Read(ref _collectionCount);

        /// <summary>
        /// Gets the total number of errors counted since the process began.
        /// </summary>
        public double ErrorCount => Interlocked.Read(ref _errorCount);

        /// <summary>
        /// Gets the duration, in ms, of the last trace collection.
        /// </summary>
        public double TraceCollectionTimeMs => Volatile.Read(ref _traceCollectionTimeMs);

        /// <summary>
        /// Gets the duration, in ms, of the last dump collection: the collection time that the
        /// dump collection records through <see cref="SetCollectionTimeMs"/>.
        /// </summary>
        public double DumpCollectionTimeMs => CollectionTime;

        /// <summary>
        /// Gets the total number of traces collected since the process began.
        /// </summary>
        public double TraceCollectionCount => Interlocked.Read(ref _traceCollectionCount);

        /// <summary>
        /// Gets the total number of dumps collected since the process began.
        /// </summary>
        public double DumpCollectionCount => Interlocked.Read(ref _dumpCollectionCount);

        /// <summary>
        /// Gets the size, in MB, of the last trace recorded by <see cref="SetTraceBytes"/>.
        /// </summary>
        public double TraceSize => Interlocked.Read(ref _traceBytes) / BytesPerMegabyte;

        /// <summary>
        /// Gets the size, in MB, of the last dump recorded by <see cref="SetDumpBytes"/>.
        /// </summary>
        public double DumpSize => Interlocked.Read(ref _dumpBytes) / BytesPerMegabyte;

        /// <summary>
        /// Gets the duration, in ms, of the last trace upload.
        /// </summary>
        public double TraceWriteTimeMs => Volatile.Read(ref _traceWriteTimeMs);

        /// <summary>
        /// Gets the duration, in ms, of the last dump upload.
        /// </summary>
        public double DumpWriteTimeMs => Volatile.Read(ref _dumpWriteTimeMs);

        /// <summary>
        /// Adds to the number of collections started.
        /// </summary>
        /// <param name="count">The number of collections to add.</param>
        public void AddCollections(int count) => Interlocked.Add(ref _collectionCount, count);

        /// <summary>
        /// Adds to the number of errors.
        /// </summary>
        /// <param name="count">The number of errors to add.</param>
        public void AddErrors(int count) => Interlocked.Add(ref _errorCount, count);

        /// <summary>
        /// Adds to the number of dumps collected.
        /// </summary>
        /// <param name="count">The number of dumps to add.</param>
        public void AddDumpCollectionCount(int count) => Interlocked.Add(ref _dumpCollectionCount, count);

        /// <summary>
        /// Adds to the number of traces collected.
        /// </summary>
        /// <param name="count">The number of traces to add.</param>
        public void AddTraceCollectionCount(int count) => Interlocked.Add(ref _traceCollectionCount, count);

        /// <summary>
        /// Records the duration of the last collection.
        /// </summary>
        /// <param name="ms">The duration in milliseconds.</param>
        public void SetCollectionTimeMs(double ms) => Interlocked.Exchange(ref _collectionTimeMs, ms);

        /// <summary>
        /// Records the duration of the last trace collection.
        /// </summary>
        /// <param name="ms">The duration in milliseconds.</param>
        public void SetTraceCollectionTimeMs(double ms) => Interlocked.Exchange(ref _traceCollectionTimeMs, ms);

        /// <summary>
        /// Records the duration of the last dump upload.
        /// </summary>
        /// <param name="ms">The duration in milliseconds.</param>
        public void SetDumpWriteTimeMs(double ms) => Interlocked.Exchange(ref _dumpWriteTimeMs, ms);

        /// <summary>
        /// Records the duration of the last trace upload.
        /// </summary>
        /// <param name="ms">The duration in milliseconds.</param>
        public void SetTraceWriteTimeMs(double ms) => Interlocked.Exchange(ref _traceWriteTimeMs, ms);

        /// <summary>
        /// Records the size of the last dump; <see cref="DumpSize"/> reports it in MB.
        /// </summary>
        /// <param name="bytes">The dump size in bytes.</param>
        public void SetDumpBytes(long bytes) => Interlocked.Exchange(ref _dumpBytes, bytes);

        /// <summary>
        /// Records the size of the last trace; <see cref="TraceSize"/> reports it in MB.
        /// </summary>
        /// <param name="bytes">The trace archive size in bytes.</param>
        public void SetTraceBytes(long bytes) => Interlocked.Exchange(ref _traceBytes, bytes);
    }
}
