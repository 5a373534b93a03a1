// Stand-in for the game's server (PlayFab): it answers the time request with this machine's current UTC time.
using System;
using PlayFab.ClientModels;

namespace PlayFab
{
    public static class PlayFabSettings
    {
        public static string TitleId;
    }

    public class PlayFabError
    {
        public string GenerateErrorReport() => "The server stand-in gives no details.";
    }

    public static class PlayFabClientAPI
    {
        public static void GetTime(GetTimeRequest request, Action<GetTimeResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            resultCallback(new GetTimeResult { Time = DateTime.UtcNow });
        }
    }
}

namespace PlayFab.ClientModels
{
    public class LoginResult
    {
    }

    public class GetTimeRequest
    {
    }

    public class GetTimeResult
    {
        public DateTime Time;
    }
}
