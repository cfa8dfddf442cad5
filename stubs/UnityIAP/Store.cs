// Stand-in for Unity Channel (UnityEngine.Store): the service starts, but there is no Xiaomi account here, so login fails.
namespace UnityEngine.Store
{
    public interface ILoginListener
    {
        void OnInitialized();
        void OnInitializeFailed(string message);
        void OnLogin(UserInfo userInfo);
        void OnLoginFailed(string message);
    }

    public class AppInfo
    {
        public string appId;
        public string appKey;
        public string clientId;
        public string clientKey;
        public bool debug;
    }

    public class UserInfo
    {
        UserInfo()
        {
        }

        public string userId { get; }
    }

    public static class StoreService
    {
        public static void Initialize(AppInfo appInfo, ILoginListener listener)
        {
            if (appInfo == null || string.IsNullOrEmpty(appInfo.appId))
            {
                listener.OnInitializeFailed("No app id");
                return;
            }
            listener.OnInitialized();
        }

        public static void Login(ILoginListener listener)
        {
            listener.OnLoginFailed("No Xiaomi account on this device");
        }
    }
}
