/*
 * Sends /InApp/Validate with the session, SKU, receipt and origin.
 */
using Zenject;

namespace zaltanix.coreserver.calls.inapp
{
    /// <summary>
    /// Has the server validate a store purchase; <see cref="result"/> holds a
    /// <see cref="CallResults"/> value.
    /// </summary>
    public class CallInApp : CallBase
    {
        public enum CallResults
        {
            /// <summary>
            /// OK is 0, the default value of result, so result stays OK unless the reply or the
            /// caller sets it.
            /// </summary>
            OK,
            ERROR_IN_APP_PURCHASING,
            ERROR_VALIDATING,
        }

        [Inject] public CoreServerSettings serverSettings;

        public string sku;
        public string receipt;
        public string origin;
        public int result;

        [Inject]
        public void OnInject()
        {
            AddParameter("session", serverSettings.session);
            // The command and session are fixed when the call is injected.
            command = "/InApp/Validate";
        }

        protected override void BeforeSend()
        {
            // Read at send time, because InAppSystem sets these fields after creating the call.
            AddParameter("sku", sku);
            AddParameter("receipt", receipt);
            AddParameter("origin", origin);
        }
    }
}
