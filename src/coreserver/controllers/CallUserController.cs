/*
 * Wraps CallUpdateGems for callers that do not need the call object: on success they get no
 * arguments, and on failure they get only the error code.
 */
using System;
using zaltanix.coreserver.calls;
using Zenject;

namespace zaltanix.coreserver.controllers
{
    public interface ICallUserController
    {
        void UpdateGems(int gems, Action onSuccess, Action<int> onFailure);
    }

    public class CallUserController : ICallUserController
    {
        [Inject] private CallFactory _callFactory;

        public void UpdateGems(int gems, Action onSuccess, Action<int> onFailure)
        {
            // A fresh call is made for each update, because every call keeps its own parameter
            // set.
            CallUpdateGems call = _callFactory.Create<CallUpdateGems>();
            call.gems = gems;
            call.Call(a => onSuccess?.Invoke(), a => onFailure?.Invoke(a.errorCode));
        }
    }
}
