// Stand-in for the game's Android permission plugin (com.dalderio.androidpermissions.PermissionManager): a device on which
// every permission is granted; replies go back as UnitySendMessage does, to the "PermissionManager" object, on the next frame.
using System.Runtime.CompilerServices;
using UnityEngine;

namespace AndroidPermissions
{
    internal static class PermissionPlugin
    {
        const string ClassName = "com.dalderio.androidpermissions.PermissionManager";
        const string Granted = "PERMISSION_GRANTED";

        [ModuleInitializer]
        internal static void Register()
        {
            AndroidJavaClass.RegisterAndroidPlugin(ClassName, Call);
        }

        static object Call(string method, object[] args)
        {
            switch (method)
            {
                case "checkPermissions":
                    return true;
                case "checkPermissionAsync":
                    Reply("permissionCheckCallbackInternal");
                    break;
                case "requestPermission":
                    Reply("permissionRequestCallbackInternal");
                    break;
            }
            return null;
        }

        // UnitySendMessage("PermissionManager", callback, "PERMISSION_GRANTED") from the plugin's thread: delivered on the next frame.
        static void Reply(string callback)
        {
            StandIns.ServiceQueue.Post(() =>
            {
                GameObject go = GameObject.Find("PermissionManager");
                if (go != null)
                {
                    go.SendMessage(callback, Granted, SendMessageOptions.DontRequireReceiver);
                }
            });
        }
    }
}
