/*
 * Builds interface test doubles on a remoting RealProxy. Every call on the transparent proxy
 * reaches Invoke, which records the method name and asks the answer delegate for the result. Tests
 * read Calls afterwards to see which members ran and in what order.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;

namespace Zenrilio.Tests.Part002
{
    /// <summary>Test double for an interface: answers each call by method name, records the calls.</summary>
    public class Fake<T> : RealProxy
    {
        private readonly Func<string, object[], object> _answer;
        public readonly List<string> Calls = new List<string>();

        public Fake(Func<string, object[], object> answer = null) : base(typeof(T))
        {
            // With no delegate, every call answers null.
            _answer = answer ?? ((n, a) => null);
        }

        public T Object => (T)GetTransparentProxy();

        public override IMessage Invoke(IMessage msg)
        {
            var call = (IMethodCallMessage)msg;
            var method = (MethodInfo)call.MethodBase;
            // The lock lets a proxy be called from several threads without corrupting the list.
            lock (Calls) Calls.Add(method.Name);
            object result;
            // An exception from the delegate becomes the call's outcome, so the caller sees it
            // thrown from the interface method.
            try { result = _answer(method.Name, call.Args); }
            catch (Exception ex) { return new ReturnMessage(ex, call); }
            // A null result for a value-type return becomes that type's default, for example false
            // for bool, because null cannot be returned as a value type.
            if (result == null && method.ReturnType.IsValueType && method.ReturnType != typeof(void))
                result = Activator.CreateInstance(method.ReturnType);
            return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
        }
    }
}
