// Stand-in for the PlayFab SDK's PlayFabError and PlayFabErrorCode (game server client): the error a call
// of the PlayFabClientAPI stand-in answers with; only the codes the game or the stand-in uses.
namespace PlayFab
{
    public enum PlayFabErrorCode
    {
        InvalidParams = 1000,
        AccountNotFound = 1001,
        InvalidEmailAddress = 1005,
        EmailAddressNotAvailable = 1006,
        InvalidUsername = 1007,
        InvalidPassword = 1008,
        UsernameNotAvailable = 1009,
        InvalidReceipt = 1011,
        NameNotAvailable = 1058,
        NotAuthenticated = 1074,
        StatisticNotFound = 1094,
        InvalidEmailOrPassword = 1142,
        ProfaneDisplayName = 1226,
    }

    public class PlayFabError
    {
        public PlayFabErrorCode Error;
        public string ErrorMessage;

        public string GenerateErrorReport()
        {
            return "PlayFab error " + (int)Error + " (" + Error + "): " + ErrorMessage;
        }
    }
}
