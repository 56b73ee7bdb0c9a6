// Stand-in for PlayFab (sign-in, leaderboards, friends service): the error a failed call reports.
namespace PlayFab
{
    public enum PlayFabErrorCode
    {
        ConnectionError,
        InvalidParams,
        AccountNotFound,
        NameNotAvailable,
        NotAuthenticated,
        CloudScriptNotFound
    }

    public class PlayFabError
    {
        public string ApiEndpoint;
        public PlayFabErrorCode Error;
        public string ErrorMessage;

        public string GenerateErrorReport()
        {
            return ApiEndpoint + ": " + ErrorMessage;
        }
    }
}
