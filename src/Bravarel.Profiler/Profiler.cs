/*
 * Watches the current process through a performance event listener and, when a threshold fires,
 * captures a memory dump and/or a trace of that same process and uploads it. Start logs in to the
 * profiler API, loads the configuration that supplies the enabled flag and the wait times, and
 * starts a timer that reloads that configuration every ConfigurationRefreshMins. A threshold event
 * moves State from Waiting to Checking, merges the listener's evaluators and calls
 * collectCounterData. That method checks the time since the last dump and trace, registers each
 * file with StartUpload, runs the dump and trace side by side, writes each to blob storage with
 * tags, reports the outcome through EndUpload and deletes the local file. In this class State
 * changes only through StateChanger, and the last-dump time and the per-trigger-bit last-trace
 * times carry over from one event to the next.
 */
using Azure.Storage.Blobs;
using Azure.Storage.Blobs.Models;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Configuration.Json;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Bravarel.Client;
using Bravarel.Client.Model;
using Bravarel.Client.Model.Trace;
using Bravarel.Client.Profiler;
using Bravarel.Client.Profiler.Model.Profiler;
using Bravarel.Data.Api;
using Bravarel.Data.Configuration;
using Bravarel.Data.Profiler;
using Bravarel.Data.Trace;
using Bravarel.Data.Web.User;
using Bravarel.Profiler.Model;
using Bravarel.Profiler.Model.Configuration;
using Bravarel.Profiler.Service;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Metadata.Ecma335;
using System.Reflection.PortableExecutable;
using System.Security.Cryptography.X509Certificates;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Timers;
using TraceFile = Bravarel.Client.Model.Trace.TraceFile;

namespace Bravarel.Profiler
{
    /// <summary>
    /// Holds the login token, the current configuration and the collection timestamps for one
    /// profiled process; nothing runs until Start is called, and Dispose detaches the event and
    /// timer handlers wired in the constructor.
    /// </summary>
    public class Profiler : IDisposable
    {
        /// <summary>
        /// Begins as Waiting; StateChanger reads and writes this property through the getter and
        /// setter delegates handed to it in the constructor.
        /// </summary>
        public ProfilerState State { get; internal set; } = ProfilerState.Waiting;
        /// <summary>
        /// Raised on every configuration refresh tick, before the new configuration is requested.
        /// </summary>
        public event EventHandler<EventArgs> ResetEvent;
        /// <summary>
        /// Filled only by a successful login and passed to every API call; while it is null or
        /// blank, _loggedIn is false.
        /// </summary>
        private string _apiAccessToken = null;
        private string _customerName = null;
        private readonly ILogger<Profiler> _logger;
        /// <summary>
        /// Stays disabled until Start sets its interval from the configuration; AutoReset makes it
        /// fire repeatedly after that.
        /// </summary>
        private System.Timers.Timer _configurationRefreshTimer;
        /// <summary>
        /// Only decides whether the debug message in Start is written; the timer is started on
        /// every successful Start either way.
        /// </summary>
        private bool _timersInitialized = false;
        private readonly BootstrapConfiguration _bootstrapConfiguration;
        private readonly ApiLoginRequest _loginModel;
        private readonly ProfilerClient _apiClient;
        private readonly string[] _commonTraceProviders;
        private readonly EventActionMapping _eventSourceActions;
        private readonly DumpService _dumpService;
        private readonly TraceService _traceService;
        /// <summary>
        /// Defaults of 12 hours for dumps and 1 hour for traces, in milliseconds, used until
        /// getConfiguration replaces them with the configured minute values.
        /// </summary>
        private int _dumpWaitMs = 43200000;
        private int _traceDefaultWaitMs = 3600000;
        /// <summary>
        /// Null until the first dump finishes, which lets the first dump through the wait check in
        /// collectCounterData.
        /// </summary>
        private DateTime? _lastDumpCollectionTime = null;
        /// <summary>
        /// Guards _lastTraceCollectionTime, which maps a trigger bit value, or the Default trigger
        /// value, to the UTC time its last trace ended.
        /// </summary>
        private object _lastTraceCollectionTimeLock = new();
        private readonly int _processID;
        private readonly int _maxTraceTriggerType;
        private Dictionary<int, DateTime> _lastTraceCollectionTime = new();
        private readonly StateChanger _stateChanger;
        private Guid _lastStateID;
        /// <summary>
        /// Taken from the login response; StartUpload requests read its Value, so a null session
        /// makes the start step throw, and that exception is logged like any other start failure.
        /// </summary>
        private Guid? _sessionID;
        public readonly PerformanceEventListener EventListener;
        internal ProfilerConfiguration configuration { get; set; }
        /// <summary>
        /// False while no configuration is loaded, so threshold events are ignored until
        /// getConfiguration returns one with IsEnabled set.
        /// </summary>
        private bool TriggersEnabled => configuration?.IsEnabled == true;
        public static string MachineName => Environment.MachineName;
        /// <summary>
        /// The file name of the entry assembly, sent with the login and with every upload request.
        /// </summary>
        private static string ExecutableName => Path.GetFileName(Assembly.GetEntryAssembly().Location);
        /// <summary>
        /// Derived from the token alone, so a token kept from an earlier login counts as logged in.
        /// </summary>
        private bool _loggedIn => !string.IsNullOrWhiteSpace(_apiAccessToken);
        /// <summary>
        /// Static, so the counters are shared by every Profiler in the process.
        /// </summary>
        public static readonly ProfilerCounters Counters = new ProfilerCounters();
        private bool _authError = false;
        /// <summary>
        /// Makes a second Dispose call return without doing anything.
        /// </summary>
        private bool _disposed;
        /// <summary>
        /// The handlers subscribed in the constructor, kept so that Dispose can unsubscribe them.
        /// </summary>
        private readonly EventHandler<PerformanceCounterEvaluator> _onThresholdExceeded;
        private readonly ElapsedEventHandler _onRefreshElapsed;
        /// <summary>
        /// Removes every character other than ASCII letters, digits, spaces and hyphens from blob
        /// tag values; for example "Web.App_1" becomes "WebApp1".
        /// </summary>
        private Regex tagCleaner = new Regex("[^A-Za-z0-9 -]", RegexOptions.Compiled | RegexOptions.IgnoreCase);

        /// <summary>
        /// Only builds and wires objects: the login model, the state changer, the event listener
        /// and its threshold handler, and a stopped refresh timer. No network call is made here.
        /// </summary>
        public Profiler(
            ILogger<Profiler> logger,
            ILogger<StateChanger> stateChangerLogger,
            ILogger<PerformanceEventListener> performanceEventListenerLogger,
            BootstrapConfiguration bootstrapConfiguration,
            ProfilerClient apiClient,
            CommonTraceProviders commonTraceProviders,
            EventActionMapping eventSourceActions,
            DumpService dumpService,
            TraceService traceService)
        {
            this._logger = logger;
            this._bootstrapConfiguration = bootstrapConfiguration;
            // Built once from the bootstrap key, secret and environment plus the machine and
            // executable names; the event action mapping is sent as JSON so the server receives
            // the trigger setup at login.
            this._loginModel = new ApiLoginRequest
            {
                KeyID = bootstrapConfiguration.KeyID,
                Secret = bootstrapConfiguration.Secret,
                Environment = bootstrapConfiguration.Environment,
                Machine = MachineName,
                Executable = ExecutableName,
                TriggerConfiguration = JsonConvert.SerializeObject(eventSourceActions)
            };
            this._apiClient = apiClient;
            // A null provider list becomes an empty array, so collectCounterData appends nothing
            // extra.
            this._commonTraceProviders = commonTraceProviders.Providers ?? Array.Empty<string>();
            this._eventSourceActions = eventSourceActions;
            this._dumpService = dumpService;
            this._traceService = traceService;

            // The process that this profiler runs in is the target of both the dump and the trace.
            _processID = Process.GetCurrentProcess().Id;
            _maxTraceTriggerType = Enum.GetValues(typeof(TraceTriggerType)).Cast<int>().Max();

            // StateChanger receives the starting state plus a getter and setter, so its checks and
            // updates act on this object's State property.
            _stateChanger = new StateChanger(stateChangerLogger, State, () => State, (state) => { State = state; });
            EventListener = new PerformanceEventListener(performanceEventListenerLogger, eventSourceActions);
            // An event handler delegate returns void, so the listener that raises the event cannot
            // wait for the collection to finish; ThresholdExceededHandler catches its own errors.
            _onThresholdExceeded = async (object s, PerformanceCounterEvaluator e) => await ThresholdExceededHandler(s, e);
            EventListener.ThresholdExceeded += _onThresholdExceeded;

            _configurationRefreshTimer = new System.Timers.Timer()
            {
                AutoReset = true,
                Enabled = false,
            };

            // As with the threshold handler, the timer does not wait for the refresh;
            // refreshConfiguration catches failures so that they do not escape the timer callback.
            _onRefreshElapsed = async (object s, ElapsedEventArgs e) => { await refreshConfiguration(s, e); };
            _configurationRefreshTimer.Elapsed += _onRefreshElapsed;
        }

        /// <summary>
        /// Runs on each timer tick. It reuses the stored token without logging in again, and it
        /// leaves the timer interval as Start set it.
        /// </summary>
        private async Task refreshConfiguration(object sender, ElapsedEventArgs e)
        {
            // Subscribers are called synchronously, before the configuration request begins.
            if (ResetEvent != null)
                ResetEvent(this, EventArgs.Empty);

            // Get new configuration, and reset and change timer. A failure is logged and the
            // current configuration stays until the next tick.
            try
            {
                await getConfiguration();
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error refreshing configuration.");
            }
        }

        private static DateTime RoundToNearestModMinute(DateTime dateTime, int modMinutes)
        {
            int minutesSinceStartOfDay = (dateTime.Hour * 60) + dateTime.Minute;
            int nextModMinute = (int)Math.Ceiling((double)minutesSinceStartOfDay / modMinutes) * modMinutes;

            int hour = nextModMinute / 60;
            int minute = nextModMinute % 60;

            int dayRemainder = 0;
            // A result of 24:00 is written as 00:00 with the day advanced by one, through AddDays
            // so that the month and year roll over too.
            if (hour == 24)
            {
                hour = 0;
                dayRemainder++;
            }

            DateTime res = new DateTime(dateTime.Year, dateTime.Month, dateTime.Day, hour, minute, 0).AddDays(dayRemainder);

            if (dateTime.Minute == res.Minute)
            {
                return res.AddMinutes(modMinutes);
            }

            return res;
        }

        private static int TicksToMs(long ticks)
        {
            return Convert.ToInt32(ticks / TimeSpan.TicksPerMillisecond);
        }

        private int getRandomIntervalTimeout(double remainingMilliseconds)
        {
            Random ran = new Random((int)System.DateTime.Now.Ticks % 10000);
            return ran.Next(0, (int)remainingMilliseconds);
        }

        /// <summary>
        /// Login and configuration must both succeed before the refresh timer starts. A false login
        /// or a missing configuration leaves the timer stopped, and an exception from either call
        /// propagates to the caller. A repeated Start skips the login when a token is held, but it
        /// reloads the configuration and restarts the timer.
        /// </summary>
        public async Task Start()
        {
            if (await login() == true)
            {
                if (await getConfiguration())
                {
                    if (!_timersInitialized)
                    {
                        _logger.LogDebug("Starting trigger, default sampling and reset timers.");

                        _timersInitialized = true;
                    }

                    _logger.LogWarning("Next reset interval at: " + configuration.ConfigurationRefreshMins);
                    // Minutes are converted to milliseconds, so 15 minutes gives 900000. A value
                    // of zero gives an interval of zero, which System.Timers.Timer rejects with an
                    // ArgumentException.
                    _configurationRefreshTimer.Interval = configuration.ConfigurationRefreshMins * 60 * 1000;
                    _configurationRefreshTimer.Start();
                }
            }
        }

        /// <summary>
        /// Stopping the timer prevents further refreshes. Once State is Stopped,
        /// ThresholdExceededHandler returns early because State is no longer Waiting.
        /// </summary>
        public void Stop()
        {
            _configurationRefreshTimer.Stop();
            _stateChanger.ChangeState(ProfilerState.Stopped);
        }

        /// <summary>
        /// Calls the API only when no token is held. Otherwise it returns _loggedIn without a
        /// request. A non-success status returns false and keeps the earlier token, customer and
        /// session. A success without a token, or any exception from the call, is logged and
        /// rethrown.
        /// </summary>
        internal async Task<bool> login()
        {
            if (_loggedIn == false || _authError == true)
            {
                // The anonymous object lists only machine, environment, executable and trigger
                // configuration, so the key and secret never reach the log.
                _logger.LogDebug("Logging in using model: {0}", JsonConvert.SerializeObject(new
                {
                    _loginModel.Machine,
                    _loginModel.Environment,
                    _loginModel.Executable,
                    _loginModel.TriggerConfiguration
                }));

                try
                {
                    LoginProfilerResponseModel loginResponse = await this._apiClient.Login.Login(_loginModel);
                    bool loginSuccess = loginResponse.Status == LoginStatus.Success;
                    if (loginSuccess == true)
                    {
                        if (loginResponse.AccessToken == null)
                            throw new ArgumentNullException("AccessToken", "loginResponse AccessToken is null despite success Status.");

                        this._apiAccessToken = loginResponse.AccessToken;
                        this._customerName = loginResponse.CustomerName;

                        this._sessionID = loginResponse.SessionID;
                    }

                    _logger.LogDebug($"Login success for customer {_customerName}.");
                    return loginSuccess;
                }
                catch (Exception exc)
                {
                    _logger.LogError(exc, "Error logging in.");
                    throw;
                }
            }

            return _loggedIn;
        }

        /// <summary>
        /// Uses the stored token together with the bootstrap key and secret. An exception from the
        /// request propagates: Start passes it on to its caller, and refreshConfiguration logs it.
        /// The answer replaces the current configuration even when it is null, and a null
        /// configuration turns triggers off.
        /// </summary>
        internal async Task<bool> getConfiguration()
        {

            _logger.LogInformation("Retrieving configuration.");
            var configurationStatistics = await this._apiClient.Profiler.GetProfilerConfiguration(this._apiAccessToken, this._bootstrapConfiguration.KeyID, this._bootstrapConfiguration.Secret);

            this.configuration = configurationStatistics.Entity;
            // An answer without a configuration leaves none, and the waits as they were.
            if (configuration == null)
                return false;
            // Minutes to milliseconds: a DumpWaitMins of 720 gives 43200000, and a TraceWaitMins
            // of 60 gives 3600000.
            this._dumpWaitMs = configuration.DumpWaitMins * 60 * 1000;

            this._traceDefaultWaitMs = configuration.TraceWaitMins * 60 * 1000;

            _logger.LogDebug("DumpWaiMs: {0}", _dumpWaitMs);
            _logger.LogDebug("TraceWaitMs: {0}", _traceDefaultWaitMs);
            return configuration != null;
        }

        /// <summary>
        /// Acts only when triggers are enabled and State is Waiting, and only when ChangeState to
        /// Checking returns true; a false result skips the collection. The finally block returns
        /// State to Waiting whether the collection succeeded, failed or was skipped at the wait
        /// check.
        /// </summary>
        private async Task ThresholdExceededHandler(object sender, PerformanceCounterEvaluator e)
        {
            if (!TriggersEnabled)
                return;

            if (State != ProfilerState.Waiting)
                return;

            if (_stateChanger.ChangeState(ProfilerState.Checking))
            {
                try
                {
                    // A sender that is not a PerformanceEventListener collects nothing, although
                    // the state still goes through Checking and back to Waiting.
                    if (sender is PerformanceEventListener listener)
                    {
                        // The aggregate built from the listener's evaluators decides whether a
                        // dump or trace is wanted and supplies the trigger type, the providers,
                        // the CLR events and the last trigger value.
                        CollectionAggregate collectionAggregate = listener.CounterEvaluators.Aggregate();
                        await collectCounterData(collectionAggregate, this._bootstrapConfiguration.ProfilerID, this._bootstrapConfiguration.Environment, this._commonTraceProviders);
                    }

                }
                catch (Exception ex)
                {
                    _logger.LogError("An error occurred collecting samples: {0}", ex);
                }
                finally
                {
                    _stateChanger.ChangeState(ProfilerState.Waiting);
                }
            }
        }

        /// <summary>
        /// First checks the wait gates, then registers and starts the dump and the trace before
        /// awaiting either one, so both run at the same time. After that it finishes the dump
        /// (upload, report, delete) and then the trace in the same way. Each file that StartUpload
        /// registered and that the service started is reported through EndUpload exactly once,
        /// whether it succeeded or failed.
        /// </summary>
        private async Task collectCounterData(CollectionAggregate collectionAggregate, Guid profilerID, string environment, string[] commonProviders)
        {
            // This is the time in milliseconds since the last dump. With no dump time recorded,
            // the full wait is assumed, so the dump gate below passes.
            double dumpWait = this._lastDumpCollectionTime == null ? this._dumpWaitMs : DateTime.UtcNow.Subtract(this._lastDumpCollectionTime.Value).TotalMilliseconds;
            double traceWait = 0;

            // The trigger bits are found from powers of two starting at 2, with exponents 1
            // through triggerInt / 2. For example, 6 checks 2, 4 and 8 and keeps 2 and 4. A value
            // of 1 gives an empty range, so the Default key is used. The query is deferred, so it
            // is evaluated again each time it is used here and at the end.
            int triggerInt = (int)collectionAggregate.TriggerType;
            var exponents = Enumerable.Range(1, triggerInt / 2);
            var bitValues = exponents.Select((tr) => { return Convert.ToInt32(Math.Pow(2, tr)); });
            var setTriggerBits = bitValues.Where((tr) => { return ((triggerInt & tr) != 0); });

            // For each set bit that has a recorded time, traceWait is overwritten, so the highest
            // such bit decides. Example: bit 2 traced 10 minutes ago and bit 4 traced 90 minutes
            // ago give a traceWait of 90 minutes. When no bit has a record, traceWait stays 0 and
            // becomes the full default, so the gate passes.
            if (collectionAggregate.CollectTrace)
            {
                lock (this._lastTraceCollectionTimeLock)
                {
                    if (setTriggerBits.Any())
                    {
                        foreach (var triggerBit in setTriggerBits)
                        {
                            if (this._lastTraceCollectionTime.TryGetValue(triggerBit, out DateTime lastTrace))
                            {
                                traceWait = DateTime.UtcNow.Subtract(lastTrace).TotalMilliseconds;
                            }
                        }
                        if (traceWait == 0)
                        {
                            traceWait = this._traceDefaultWaitMs;
                        }
                    }
                    else
                    {
                        if (this._lastTraceCollectionTime.TryGetValue((int)TraceTriggerType.Default, out DateTime lastTrace))
                        {
                            traceWait = DateTime.UtcNow.Subtract(lastTrace).TotalMilliseconds;
                        }
                        else
                        {
                            traceWait = this._traceDefaultWaitMs;
                        }
                    }
                }
            }

            // The dump gate is checked first. When a dump is wanted but too soon, the method
            // returns and skips the trace too, even if the trace's own wait has passed. Example:
            // with a 12-hour wait and the last dump 11 hours ago, 39600000 is less than 43200000,
            // so the log says 01:00:00 more.
            if (collectionAggregate.CollectDump && dumpWait < this._dumpWaitMs)
            {
                this._logger.LogDebug("Dump collection wait time not met. Waiting " + TimeSpan.FromMilliseconds(this._dumpWaitMs).Subtract(TimeSpan.FromMilliseconds(dumpWait)).ToString() + " more.");
                return;
            }
            else if (collectionAggregate.CollectTrace && traceWait < this._traceDefaultWaitMs)
            {
                this._logger.LogDebug("Trace collection wait time not met. Waiting " + TimeSpan.FromMilliseconds(this._traceDefaultWaitMs).Subtract(TimeSpan.FromMilliseconds(traceWait)).ToString() + " more.");
                return;
            }
            else if (collectionAggregate.CollectDump || collectionAggregate.CollectTrace)
            {
                this._logger.LogInformation("Collecting counter data.");
                // One collection is counted per pass that gets past the gates, whether it produces
                // one file or two.
                Counters.AddCollections(1);

                Task dumpTask = null;
                StatisticsContainer<TraceFile> dumpTraceFile = null;
                DateTime? startDumpCollection = null;
                Exception? dumpException = null;
                Exception? blobException = null;
                string dumpFileName = null;

                if (collectionAggregate.CollectDump)
                {
                    // The dump starts only when the move to Collecting succeeds. The trace asks
                    // for Collecting again, and it starts only if ChangeState returns true at that
                    // point.
                    if (_stateChanger.ChangeState(ProfilerState.Collecting))
                    {

                        // Taken before StartUpload, so the recorded dump time includes the API
                        // call.
                        startDumpCollection = DateTime.UtcNow;

                        try
                        {
                            // A relative name, so the file is read, uploaded and deleted in the
                            // current working directory; the name joins machine, environment,
                            // profiler ID and the UTC time to the second.
                            dumpFileName = $"{MachineName}-{environment}-{profilerID}-{DateTime.UtcNow.ToString("yyyyMMddTHHmmss")}.dmp";

                            this._logger.LogInformation("Starting dump upload " + dumpFileName);

                            // The returned entity supplies the ID for EndUpload and the blob
                            // container and tag names. If this call fails, dumpTask stays null, so
                            // the dump gets no upload, no EndUpload and no delete.
                            dumpTraceFile = await this._apiClient.Profiler.StartUpload(new StartTraceRequest
                            {
                                ProfilerID = profilerID,
                                SessionID = this._sessionID.Value,
                                Environment = environment,
                                TriggerType = collectionAggregate.TriggerType,
                                Machine = MachineName,
                                Executable = ExecutableName,
                                TriggerAverageValue = collectionAggregate.LastTriggerValue,
                                TraceFileType = TraceFileType.Dump,
                                FileName = dumpFileName,
                            }, this._apiAccessToken);

                            if (String.IsNullOrEmpty(dumpTraceFile.Entity.ID)) throw new ArgumentNullException("ID");


                            this._logger.LogInformation("Starting dump " + dumpFileName);
                            // Not awaited here, so the trace below can start while the dump is
                            // still being written.
                            dumpTask = this._dumpService.CreateDump(dumpFileName, this._processID);
                        }
                        catch (Exception startUploadException)
                        {
                            this._logger.LogError(startUploadException, "Error starting dump.");
                            Counters.AddErrors(1);
                        }
                    }
                }

                Task<(bool success, int exitCode, string errorMessage)> traceTask = null;
                StatisticsContainer<TraceFile> traceFile = null;
                DateTime? startTraceCollection = null;
                Exception? traceException = null;
                string traceFileName = null;

                if (collectionAggregate.CollectTrace)
                {
                    if (_stateChanger.ChangeState(ProfilerState.Collecting))
                    {
                        // Uses the same pattern as the dump name; the .netperf.zip ending is added
                        // whichever TraceFileType is chosen.
                        traceFileName = $"{MachineName}-{environment}-{profilerID}-{DateTime.UtcNow.ToString("yyyyMMddTHHmmss")}";

                        traceFileName += ".netperf.zip";

                        try
                        {
                            // As with the dump, this time is taken before StartUpload, so the
                            // trace collection time includes the registration request.
                            startTraceCollection = DateTime.UtcNow;

                            // A trigger that does not specify a file type is traced as netperf.
                            TraceFileType traceFileType = collectionAggregate.TraceFileType ?? TraceFileType.netperf;
                            this._logger.LogInformation($"Starting trace upload {traceFileName} file type '{traceFileType}'");
                            traceFile = await this._apiClient.Profiler.StartUpload(new StartTraceRequest
                            {
                                ProfilerID = profilerID,
                                SessionID = this._sessionID.Value,
                                Environment = environment,
                                TriggerType = collectionAggregate.TriggerType,
                                Machine = MachineName,
                                Executable = ExecutableName,
                                TriggerAverageValue = collectionAggregate.LastTriggerValue,
                                TraceFileType = traceFileType,
                                FileName = traceFileName,
                            }, this._apiAccessToken);

                            if (String.IsNullOrEmpty(traceFile.Entity.ID)) throw new ArgumentNullException("ID");

                            // The trigger's providers come first and the common providers follow
                            // them; duplicates are not removed.
                            string[] fullProviderList = commonProviders != null && commonProviders.Length > 0
                                ? collectionAggregate.Providers.Concat(commonProviders).ToArray()
                                : collectionAggregate.Providers.ToArray();

                            this._logger.LogInformation("Starting trace " + traceFileName);
                            // Returns a task that yields a success flag, an exit code and an error
                            // message. It is not awaited until the dump has been handled.
                            traceTask = this._traceService.Trace(traceFileName, this._processID, traceFileType, fullProviderList, collectionAggregate.ClrEvents.ToArray(), 120, false);
                        }
                        catch (Exception ex)
                        {
                            this._logger.LogError(ex, "Error starting trace.");
                            Counters.AddErrors(1);
                        }
                    }
                }

                // These four strings carry exception type names and JSON to EndUpload; they stay
                // null on success, so a null value means no error.
                string traceExceptionType = null;
                string traceExceptionJson = null;
                string blobExceptionType = null;
                string blobExceptionJson = null;

                if (dumpTask != null)
                {
                    try
                    {
                        // A failed dump lands in the outer catch and is reported as a trace
                        // exception, because EndTraceRequest has only trace and blob error fields.
                        await dumpTask;
                        DateTime endDumpCollection = DateTime.UtcNow;
                        // Recorded as soon as the dump finishes, before the blob write, so a
                        // failed upload still starts the dump wait again.
                        this._lastDumpCollectionTime = endDumpCollection;
                        double collectionTimeMs = endDumpCollection.Subtract(startDumpCollection.Value).TotalMilliseconds;

                        Counters.SetCollectionTimeMs(collectionTimeMs);
                        // Reads the size of the local file; if the file is missing, this throws
                        // and the dump is reported as failed.
                        Counters.SetDumpBytes(new FileInfo(dumpFileName).Length);
                        Counters.AddDumpCollectionCount(1);

                        try
                        {
                            // Waits up to 60 tries of 1000 ms for the file to open exclusively
                            // with a non-zero length; a TimeoutException here is reported as a
                            // blob error.
                            await WaitForWriteAsync(dumpFileName, 60, 1000);

                            if (_stateChanger.ChangeState(ProfilerState.Writing))
                            {
                                this._logger.LogInformation("Starting dump blob upload " + dumpFileName);

                                BlobContainer blobContainer = dumpTraceFile.Entity.BlobContainer;
                                // The container URI comes from the upload entity, and the blob
                                // takes the same name as the local file.
                                BlobContainerClient containerClient = new BlobContainerClient(new Uri(blobContainer.BlobConnectionString));
                                BlobClient blobClient = containerClient.GetBlobClient(dumpFileName);

                                DateTime startWrite = DateTime.Now;
                                using (FileStream readFileStream = new FileStream(dumpFileName, FileMode.Open))
                                {
                                    // The true argument overwrites an existing blob with the same
                                    // name.
                                    await blobClient.UploadAsync(readFileStream, true);
                                    readFileStream.Flush();
                                    readFileStream.Close();
                                }
                                // The access tier is set once the upload has created the blob.
                                await blobClient.SetAccessTierAsync(AccessTier.Cold);

                                // The tag values come from the names on the upload entity, with
                                // tagCleaner stripping characters outside its allowed set.
                                await blobClient.SetTagsAsync(new Dictionary<string, string>
                                    {
                                        { "Application", tagCleaner.Replace(dumpTraceFile.Entity.ApiKey.Application.Name, string.Empty) },
                                        { "Environment", tagCleaner.Replace(dumpTraceFile.Entity.ApiKey.Environment.Name, string.Empty) },
                                        { "MachineName", tagCleaner.Replace(dumpTraceFile.Entity.Machine.Name, string.Empty) },
                                        { "Customer", tagCleaner.Replace(dumpTraceFile.Entity.Customer.Name, string.Empty) }
                                    });

                                DateTime endWrite = DateTime.Now;

                                // Write time covers the upload, the access tier call and the tags.
                                double writeTime = endWrite.Subtract(startWrite).TotalMilliseconds;
                                Counters.SetDumpWriteTimeMs(writeTime);

                                this._logger.LogInformation("Blob write duration of " + writeTime);
                            }
                            else
                            {
                                // Stopped before writing: the dump is reported as not uploaded.
                                throw new InvalidOperationException("The profiler stopped before the dump was written.");
                            }
                        }
                        catch (Exception e)
                        {
                            this._logger.LogError(e, "Error writing dump blob.");
                            blobException = e;
                            Counters.AddErrors(1);
                        }
                    }
                    catch (Exception ex)
                    {
                        this._logger.LogError(ex, "Error writing dump.");
                        dumpException = ex;
                        Counters.AddErrors(1);
                    }
                    finally
                    {
                        // Runs whether the dump succeeded or not, so EndUpload always follows a
                        // started dump; on success it sends only nulls besides the ID.
                        if (blobException != null)
                        {
                            blobExceptionType = blobException.GetType().FullName;
                            blobExceptionJson = JsonConvert.SerializeObject(blobException);
                        }

                        if (dumpException != null)
                        {
                            traceExceptionType = dumpException.GetType().FullName;
                            traceExceptionJson = JsonConvert.SerializeObject(dumpException);
                        }

                        try
                        {
                            this._logger.LogInformation("End upload dump " + dumpFileName);

                            // Closes the record opened by StartUpload, matched by its ID; a
                            // failure here is logged and counted, and the file is still deleted
                            // afterwards.
                            await this._apiClient.Profiler.EndUpload(new Client.Profiler.Model.Profiler.EndTraceRequest { TraceID = dumpTraceFile.Entity.ID, TraceExceptionType = traceExceptionType, TraceException = traceExceptionJson, BlobExceptionType = blobExceptionType, BlobException = blobExceptionJson }, _apiAccessToken);
                        }
                        catch (Exception endUploadException)
                        {
                            this._logger.LogError(endUploadException, "Error ending dump.");
                            Counters.AddErrors(1);
                        }

                        // The local dump file is removed once its outcome has been reported. A
                        // failed delete is logged and does not stop the rest.
                        if (File.Exists(dumpFileName))
                        {
                            try
                            {
                                File.Delete(dumpFileName);
                            }
                            catch (Exception e)
                            {
                                this._logger.LogError(e, "Error deleting dump file.");
                            }
                        }
                    }
                }

                if (traceTask != null)
                {
                    // The dump's errors were reported with the dump; the trace reports its own.
                    blobException = null;
                    traceExceptionType = traceExceptionJson = blobExceptionType = blobExceptionJson = null;
                    try
                    {
                        (bool success, int exitCode, string errorMessage) = await traceTask;
                        DateTime endCollection = DateTime.UtcNow;
                        double collectionTimeMs = endCollection.Subtract(startTraceCollection.Value).TotalMilliseconds;
                        Counters.SetTraceCollectionTimeMs(collectionTimeMs);

                        if (success)
                        {
                            // The size and the trace count are updated only for a successful
                            // trace.
                            Counters.SetTraceBytes(new FileInfo(traceFileName).Length);
                            Counters.AddTraceCollectionCount(1);

                            try
                            {
                                // Traces get 30 tries of 1000 ms, half the allowance given to
                                // dumps.
                                await WaitForWriteAsync(traceFileName, 30, 1000);

                                if (_stateChanger.ChangeState(ProfilerState.Writing))
                                {
                                    this._logger.LogInformation("Starting trace blob upload " + traceFileName);
                                    BlobContainer blobContainer = traceFile.Entity.BlobContainer;
                                    BlobContainerClient containerClient = new BlobContainerClient(new Uri(blobContainer.BlobConnectionString));
                                    BlobClient blobClient = containerClient.GetBlobClient(traceFileName);

                                    DateTime startWrite = DateTime.Now;
                                    // Opened read-only with FileShare.Read; no access tier is set
                                    // for trace blobs, unlike dumps.
                                    using (FileStream readFileStream = new FileStream(traceFileName, FileMode.Open, FileAccess.Read, FileShare.Read))
                                    {
                                        await blobClient.UploadAsync(readFileStream, true);
                                        readFileStream.Flush();
                                        readFileStream.Close();
                                    }

                                    await blobClient.SetTagsAsync(new Dictionary<string, string>
                                    {
                                        { "Application", tagCleaner.Replace(traceFile.Entity.ApiKey.Application.Name, string.Empty) },
                                        { "Environment", tagCleaner.Replace(traceFile.Entity.ApiKey.Environment.Name, string.Empty) },
                                        { "MachineName", tagCleaner.Replace(traceFile.Entity.Machine.Name, string.Empty) },
                                        { "Customer", tagCleaner.Replace(traceFile.Entity.Customer.Name, string.Empty) }
                                    });

                                    DateTime endWrite = DateTime.Now;

                                    var writeTime = endWrite.Subtract(startWrite);

                                    Counters.SetTraceWriteTimeMs(writeTime.TotalMilliseconds);

                                    this._logger.LogWarning("Blob write duration of " + writeTime);
                                }
                                else
                                {
                                    // Stopped before writing: the trace is reported as not uploaded.
                                    throw new InvalidOperationException("The profiler stopped before the trace was written.");
                                }
                            }
                            catch (Exception e)
                            {
                                this._logger.LogError(e, "Error writing trace blob.");
                                blobException = e;
                                Counters.AddErrors(1);
                            }
                        }
                        else
                        {
                            // A trace that finishes with success false is logged with its exit
                            // code and reported as a trace exception.
                            this._logger.LogError($"Unable to collect trace with exit code {exitCode}: {errorMessage}");
                            traceException = new InvalidOperationException($"Unable to collect trace with exit code {exitCode}: {errorMessage}");
                            Counters.AddErrors(1);
                        }
                    }
                    catch (Exception ex)
                    {
                        this._logger.LogError(ex, "Error collecting trace.");
                        traceException = ex;
                        Counters.AddErrors(1);
                    }
                    finally
                    {
                        // As with the dump, the error strings are filled only for exceptions that
                        // actually occurred, and the report is sent either way.
                        if (blobException != null)
                        {
                            blobExceptionType = blobException.GetType().FullName;
                            blobExceptionJson = JsonConvert.SerializeObject(blobException);
                        }

                        if (traceException != null)
                        {
                            traceExceptionType = traceException.GetType().FullName;
                            traceExceptionJson = JsonConvert.SerializeObject(traceException);
                        }

                        try
                        {
                            this._logger.LogInformation("Ending trace upload " + traceFileName);

                            await this._apiClient.Profiler.EndUpload(new Client.Profiler.Model.Profiler.EndTraceRequest { TraceID = traceFile.Entity.ID, BlobExceptionType = blobExceptionType, BlobException = blobExceptionJson, TraceExceptionType = traceExceptionType, TraceException = traceExceptionJson }, _apiAccessToken);
                        }
                        catch (Exception ex)
                        {
                            this._logger.LogError(ex, "Error ending upload.");
                            Counters.AddErrors(1);
                        }

                        // The local trace file is removed once its outcome has been reported. A
                        // failed delete is logged and does not stop the rest.
                        if (File.Exists(traceFileName))
                        {
                            try
                            {
                                File.Delete(traceFileName);
                            }
                            catch (Exception e)
                            {
                                this._logger.LogError(e, "Error deleting trace file.");
                            }
                        }

                        // Runs in finally, so the trace time is recorded even when the trace or
                        // its upload failed, and the next trace for these bits waits the full
                        // default. Each set bit gets the current UTC time, or the Default key does
                        // when no bit is set.
                        lock (this._lastTraceCollectionTimeLock)
                        {
                            if (setTriggerBits.Any())
                            {
                                foreach (var triggerBit in setTriggerBits)
                                {
                                    // When TryAdd fails, the existing entry is overwritten, so the
                                    // net effect for each key is the same as a plain assignment.
                                    if (!this._lastTraceCollectionTime.TryAdd(triggerBit, DateTime.UtcNow))
                                    {
                                        this._lastTraceCollectionTime[triggerBit] = DateTime.UtcNow;
                                    }
                                }
                            }
                            else
                            {
                                this._lastTraceCollectionTime[(int)TraceTriggerType.Default] = DateTime.UtcNow;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Succeeds only when the file opens with FileShare.None, so no other handle may hold it,
        /// and its length is greater than zero. IOException, including a missing file, is swallowed
        /// and the attempt is retried, while other exceptions propagate. After the last try it
        /// still waits once more, then throws; with the defaults that is 10 tries, reported as 5000
        /// ms.
        /// </summary>
        public static async Task WaitForWriteAsync(string path, int maxRetries = 10, int delayMilliseconds = 500)
        {
            for (int i = 0; i < maxRetries; i++)
            {
                try
                {
                    using (var stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.None))
                    {
                        if (stream.Length > 0)
                            return;
                    }
                }
                catch (IOException)
                {
                }

                await Task.Delay(delayMilliseconds);
            }

            throw new TimeoutException($"File '{path}' was not released after {maxRetries * delayMilliseconds} ms.");
        }

        #region IDisposable

        /// <summary>
        /// Follows the standard dispose pattern; the finalizer is suppressed because the managed
        /// cleanup has already run.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// With disposing true, it detaches the exact handler delegates stored in the constructor
        /// and disposes the timer and the listener. It does not call Stop or change State. Through
        /// the finalizer only the flag is set.
        /// </summary>
        public void Dispose(bool disposing)
        {
            if (this._disposed)
                return;

            if (disposing)
            {
                EventListener.ThresholdExceeded -= _onThresholdExceeded;
                _configurationRefreshTimer.Elapsed -= _onRefreshElapsed;
                _configurationRefreshTimer.Dispose();

                EventListener.Dispose();
            }

            this._disposed = true;
        }

        /// <summary>
        /// Passes false so that no managed objects are touched during finalization.
        /// </summary>
        ~Profiler()
        {
            Dispose(false);
        }

        #endregion

    }
}
