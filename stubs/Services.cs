// A plain stand-in for Unity Gaming Services (Unity.Services.Core and Unity.Services.Analytics), a remote
// service that is not rebuilt: nothing is sent anywhere. Once data collection has started, each recorded
// event is printed as one line and kept in RecordedEvents for a test to read.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Unity.Services.Core
{
    public enum ServicesInitializationState { Uninitialized, Initialized }

    public static class UnityServices
    {
        public static ServicesInitializationState State { get; private set; }

        public static Task InitializeAsync()
        {
            State = ServicesInitializationState.Initialized;
            return Task.CompletedTask;
        }
    }
}

namespace Unity.Services.Analytics
{
    public class CustomEvent
    {
        public CustomEvent(string name)
        {
            Name = name;
        }

        public string Name { get; }
        public Dictionary<string, object> Parameters { get; } = new Dictionary<string, object>();

        public void Add(string key, object value) => Parameters[key] = value;

        public override string ToString() =>
            string.Join(" ", Parameters.Select(p => $"{p.Key}={p.Value}").Prepend(Name));
    }

    public class AnalyticsService
    {
        private bool collecting;

        public static AnalyticsService Instance { get; } = new AnalyticsService();

        public List<CustomEvent> RecordedEvents { get; } = new List<CustomEvent>();

        public void StartDataCollection() => collecting = true;

        /// <summary>Events recorded before StartDataCollection are dropped.</summary>
        public void RecordEvent(CustomEvent customEvent)
        {
            if (!collecting) return;
            RecordedEvents.Add(customEvent);
            Console.WriteLine($"[Analytics] {customEvent}");
        }
    }
}
