/*
 * Adds an open Func<> binding to Ninject so any Func<T> can be injected; the returned delegate
 * asks the kernel for T on every call, so each call follows T's own binding scope.
 */
using System;
using Ninject;
using Ninject.Modules;

namespace Zenrilio.Core.Infrastructure.Dependency
{
    /// <summary>
    /// Pozwala wstrzykiwać Func&lt;T&gt;: każde wywołanie funkcji pobiera T z jądra.
    /// </summary>
    public class NinjectFuncModule : NinjectModule
    {
        public override void Load()
        {
            Bind(typeof(Func<>)).ToMethod(context =>
            {
                var serviceType = context.Request.Service.GetGenericArguments()[0];
                // GetMethod with only a name finds public members, so CreateFunc must stay public
                // and keep this name for the lookup to succeed.
                return typeof(NinjectFuncModule).GetMethod("CreateFunc")
                    .MakeGenericMethod(serviceType)
                    .Invoke(null, new object[] { context.Kernel });
            });
        }

        public static Func<T> CreateFunc<T>(IKernel kernel)
        {
            return () => kernel.Get<T>();
        }
    }
}
