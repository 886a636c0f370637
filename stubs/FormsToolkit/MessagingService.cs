// Stand-in for the FormsToolkit package (not served here): a publish/subscribe bus keyed by
// message name and argument type. An untyped send reaches only untyped subscribers.
using System;
using System.Collections.Generic;
using System.Linq;

namespace FormsToolkit
{
    public class MessagingService
    {
        public static MessagingService Current { get; } = new MessagingService();

        readonly List<(string Name, Type ArgType, Delegate Callback)> subscriptions = new List<(string, Type, Delegate)>();

        public void Subscribe(string message, Action<MessagingService> callback) => Add(message, null, callback);

        public void Subscribe<T>(string message, Action<MessagingService, T> callback) => Add(message, typeof(T), callback);

        public void Unsubscribe(string message)
        {
            lock (subscriptions) subscriptions.RemoveAll(s => s.Name == message);
        }

        public void SendMessage(string message)
        {
            foreach (var s in Matching(message, null))
                ((Action<MessagingService>)s)(this);
        }

        public void SendMessage<T>(string message, T argument)
        {
            foreach (var s in Matching(message, typeof(T)))
                ((Action<MessagingService, T>)s)(this, argument);
        }

        void Add(string message, Type argType, Delegate callback)
        {
            lock (subscriptions) subscriptions.Add((message, argType, callback));
        }

        List<Delegate> Matching(string message, Type argType)
        {
            lock (subscriptions)
                return subscriptions.Where(s => s.Name == message && s.ArgType == argType).Select(s => s.Callback).ToList();
        }
    }
}
