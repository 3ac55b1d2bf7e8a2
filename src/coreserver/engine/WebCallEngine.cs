using System.Collections.Generic;
using Services;

namespace zaltanix.coreserver.engine
{
    public interface IWebCallEngine
    {
        WebCallReply Send(string command, Dictionary<string, object> parameters);

        /// <summary>The server's clock in unix seconds.</summary>
        int GetServerTime();
    }

    public class WebCallReply
    {
        public bool ok;
        public int errorCode;
        public Dictionary<string, object> values = new Dictionary<string, object>();
    }

    /// <summary>
    /// Sends each command to the game server. The server here is an in-process stand-in, so a
    /// command is answered at once instead of over HTTP.
    /// </summary>
    public class WebCallEngine : IWebCallEngine
    {
        public WebCallReply Send(string command, Dictionary<string, object> parameters)
        {
            GameServerReply reply = GameServer.Answer(command, parameters);
            if (!reply.Ok)
            {
                Debug.LogWarning($"#Server# {command} failed with error {reply.ErrorCode}");
            }
            return new WebCallReply { ok = reply.Ok, errorCode = reply.ErrorCode, values = reply.Values };
        }

        public int GetServerTime()
        {
            return GameServer.Now;
        }
    }
}
