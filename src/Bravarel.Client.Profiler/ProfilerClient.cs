/*
 * Bundles the profiler and login controllers into one object, so a single injected instance
 * exposes both sets of API calls.
 */
using Bravarel.Client.Profiler.Controllers;

namespace Bravarel.Client.Profiler
{
    public class ProfilerClient
    {        
        public readonly ProfilerController Profiler;
        public readonly LoginController Login;

        public ProfilerClient(ProfilerController profiler, LoginController login)
        {            
            Profiler = profiler;
            Login = login;
        }
    }
}
