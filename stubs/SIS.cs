// Stand-in for the sign-in service (PlayfabManager) and a small working replacement of the player-data store
// (DBManager, kept in memory) of the outside store asset.
using System;
using System.Collections.Generic;

namespace SIS
{
    public class PlayfabManager
    {
        private static readonly PlayfabManager _instance = new PlayfabManager();

        public static string userId;

        public static PlayfabManager GetInstance() => _instance;

        /// <summary>
        /// Signs in with an id of this device and calls back with true.
        /// </summary>
        public void LoginWithDevice(Action<bool> resultCallback)
        {
            userId = Environment.MachineName;
            resultCallback(true);
        }
    }

    public struct PlayerDataValue
    {
        private readonly double _value;

        public PlayerDataValue(double value) => _value = value;

        public int AsInt => (int)_value;
        public double AsDouble => _value;
    }

    public static class DBManager
    {
        internal static readonly Dictionary<string, double> data = new Dictionary<string, double>();

        /// <summary>
        /// A key never set reads 0.
        /// </summary>
        public static PlayerDataValue GetPlayerData(string key)
        {
            data.TryGetValue(key, out double value);
            return new PlayerDataValue(value);
        }

        public static void SetPlayerDataValue(string key, double value) => data[key] = value;

        public static void IncreasePlayerData(string key, double amount) => SetPlayerDataValue(key, GetPlayerData(key).AsDouble + amount);
    }
}
