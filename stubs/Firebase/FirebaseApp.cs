// Stand-in for Firebase (Firebase.FirebaseApp, DependencyStatus, FCMBridge): the dependency check answers Available at once.
using System.Threading.Tasks;

namespace Firebase
{
    public enum DependencyStatus
    {
        Available
    }

    public sealed class FirebaseApp
    {
        public static Task<DependencyStatus> CheckAndFixDependenciesAsync()
        {
            return Task.FromResult(DependencyStatus.Available);
        }
    }
}

// Stand-in for the FCM bridge plugin: no device registration here, so the id is empty.
public static class FCMBridge
{
    public static string RegistrationId
    {
        get { return string.Empty; }
    }
}
