// Stand-in for the game's own server: no network; each command is answered at once, OK with the
// values the host set for it (Replies, else server.json in the data folder: command → values), or
// failed with the error code the host set (Failures).
// A login also answers the user's id (a new one for an empty id) and a new session. It records
// what it received, and its clock is the real UTC time plus a settable offset.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;

namespace Services
{
    public static class GameServer
    {
        private const string LoginCommand = "/User/Login";

        private static readonly List<GameServerRequest> _received = new List<GameServerRequest>();

        static GameServer()
        {
            Engine.Resetting += () =>
            {
                Replies.Clear();
                Failures.Clear();
                _received.Clear();
                ClockOffset = 0;
            };
        }

        /// <summary>The values each command's OK reply carries, by command (e.g. "/User/DroneKill").</summary>
        public static readonly Dictionary<string, Dictionary<string, object>> Replies = new Dictionary<string, Dictionary<string, object>>();

        /// <summary>Commands that fail, with the error code of their reply.</summary>
        public static readonly Dictionary<string, int> Failures = new Dictionary<string, int>();

        /// <summary>Every command received, in order.</summary>
        public static IReadOnlyList<GameServerRequest> Received => _received;

        /// <summary>Seconds added to the real time (tests move it forward to pass time offline).</summary>
        public static int ClockOffset { get; set; }

        /// <summary>The server's clock in unix seconds.</summary>
        public static int Now => (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds() + ClockOffset;

        public static GameServerReply Answer(string command, IDictionary<string, object> parameters)
        {
            _received.Add(new GameServerRequest(command, new Dictionary<string, object>(parameters)));
            if (Failures.TryGetValue(command, out int errorCode))
            {
                return new GameServerReply(false, errorCode, new Dictionary<string, object>());
            }
            if (!Replies.TryGetValue(command, out Dictionary<string, object> set))
            {
                FileReplies().TryGetValue(command, out set);
            }
            var values = new Dictionary<string, object>(set ?? new Dictionary<string, object>());
            if (command == LoginCommand)
            {
                parameters.TryGetValue("userId", out object userId);
                string id = string.IsNullOrEmpty(userId as string) ? Guid.NewGuid().ToString("N") : (string)userId;
                values.TryAdd("userId", id);
                values.TryAdd("session", Guid.NewGuid().ToString("N"));
            }
            return new GameServerReply(true, 0, values);
        }

        /// <summary>The replies of server.json in the data folder, when that file exists.</summary>
        private static Dictionary<string, Dictionary<string, object>> FileReplies()
        {
            string path = Path.Combine(Application.persistentDataPath, "server.json");
            return File.Exists(path)
                ? JsonConvert.DeserializeObject<Dictionary<string, Dictionary<string, object>>>(File.ReadAllText(path))
                : new Dictionary<string, Dictionary<string, object>>();
        }
    }

    public class GameServerRequest
    {
        public GameServerRequest(string command, IReadOnlyDictionary<string, object> parameters)
        {
            Command = command;
            Parameters = parameters;
        }

        public string Command { get; }

        public IReadOnlyDictionary<string, object> Parameters { get; }
    }

    public class GameServerReply
    {
        public GameServerReply(bool ok, int errorCode, Dictionary<string, object> values)
        {
            Ok = ok;
            ErrorCode = errorCode;
            Values = values;
        }

        public bool Ok { get; }

        public int ErrorCode { get; }

        public Dictionary<string, object> Values { get; }
    }
}
