// Stand-in for the Unity engine's WWW and AsyncOperation.
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction { }

    public class WWW : CustomYieldInstruction
    {
        /// <summary>
        /// Requests give up after ten seconds here; Unity's WWW has no timeout.
        /// </summary>
        static readonly HttpClient _client = new HttpClient { Timeout = TimeSpan.FromSeconds( 10 ) };
        readonly Task<string> _task;

        public WWW( string url ) { _task = _client.GetStringAsync( url ); }

        public bool isDone { get { return _task.IsCompleted; } }
        public override bool keepWaiting { get { return !isDone; } }
        public string error { get { return _task.IsFaulted || _task.IsCanceled ? (_task.Exception?.InnerException?.Message ?? "canceled") : null; } }
        public string text { get { return _task.IsCompletedSuccessfully ? _task.Result : ""; } }
    }
}
