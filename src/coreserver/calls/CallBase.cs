using System;
using System.Collections.Generic;
using System.Reflection;
using Newtonsoft.Json.Linq;
using zaltanix.coreserver.engine;
using Zenject;

namespace zaltanix.coreserver.calls
{
    /// <summary>
    /// One command to the game server. Subclasses set <see cref="command"/> and add their
    /// parameters; on an OK reply the reply's values fill the public fields of the same name.
    /// </summary>
    public class CallBase
    {
        [Inject] private IWebCallEngine _webCallEngine;

        private readonly Dictionary<string, object> _parameters = new Dictionary<string, object>();

        protected string command;

        public int errorCode;

        protected void AddParameter(string key, object value)
        {
            _parameters[key] = value;
        }

        /// <summary>
        /// Runs just before the command is sent: calls whose fields are set after creation add
        /// them as parameters here.
        /// </summary>
        protected virtual void BeforeSend()
        {
        }

        /// <summary>Runs on an OK reply, once its values are read and before the caller's callback.</summary>
        protected virtual void OnSuccess()
        {
        }

        public void Call(Action<CallBase> onSuccess, Action<CallBase> onFailure)
        {
            BeforeSend();
            WebCallReply reply = _webCallEngine.Send(command, _parameters);
            if (!reply.ok)
            {
                errorCode = reply.errorCode;
                onFailure?.Invoke(this);
                return;
            }
            errorCode = 0;
            ReadReply(reply.values);
            OnSuccess();
            onSuccess?.Invoke(this);
        }

        private void ReadReply(Dictionary<string, object> values)
        {
            foreach (KeyValuePair<string, object> entry in values)
            {
                FieldInfo field = GetType().GetField(entry.Key, BindingFlags.Instance | BindingFlags.Public);
                if (field == null)
                {
                    continue;
                }
                object value = entry.Value == null || field.FieldType.IsInstanceOfType(entry.Value)
                    ? entry.Value
                    : JToken.FromObject(entry.Value).ToObject(field.FieldType);
                field.SetValue(this, value);
            }
        }
    }
}
