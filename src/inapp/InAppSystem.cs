using System;
using Services;
using zaltanix.corebase;
using zaltanix.coreserver.calls;
using zaltanix.coreserver.calls.inapp;
using Zenject;

namespace zaltanix.inapp
{
    /// <summary>
    /// Buys an in-app in the store, then has the server validate it. The reported call's result
    /// is ERROR_IN_APP_PURCHASING when the store does not sell it, ERROR_VALIDATING when the
    /// server refuses it.
    /// </summary>
    public class InAppSystem
    {
        [Inject] private CallFactory _callFactory;

        public void Purchase(InAppStaticModel inApp, string origin, Action<CallInApp> onFinished)
        {
            CallInApp call = _callFactory.Create<CallInApp>();
            call.sku = inApp?.id;
            call.origin = origin;
            if (inApp == null || !StoreBilling.Purchase(inApp.id, out call.receipt))
            {
                Debug.LogWarning($"#InApp# The store did not sell {call.sku} ({origin})");
                call.result = (int)CallInApp.CallResults.ERROR_IN_APP_PURCHASING;
                onFinished?.Invoke(call);
                return;
            }
            call.Call(
                a => onFinished?.Invoke(call),
                a =>
                {
                    call.result = (int)CallInApp.CallResults.ERROR_VALIDATING;
                    onFinished?.Invoke(call);
                });
        }
    }
}
