/*
 * Lets Unity code check and request Android permissions through a static Java class. A lazily
 * created singleton GameObject, kept across scene loads, holds the Java class handle. The async
 * check and request each store one callback, and the matching private string-taking method turns
 * the reply into a bool, calls that callback once and clears it.
 */
using System;
using UnityEngine;

namespace WelbeVel.Common.Utility
{
    public class PermissionManager : MonoBehaviour
    {
        public const string WriteExternalStorage = "android.permission.WRITE_EXTERNAL_STORAGE";
        private const string PermissionGranted = "PERMISSION_GRANTED";

        private static PermissionManager instance = null;
        public Action<bool> PermissionCheckCallback = null;
        public Action<bool> PermissionRequestCallback = null;

        private AndroidJavaClass permissionManagerClass;

        public static PermissionManager Instance
        {
            get
            {
                // On first access the object is created and Initialize runs, so the Java class
                // handle is set before any call goes through Instance.
                if (instance != null)
                    return instance;

                var obj = new GameObject("PermissionManager");
                DontDestroyOnLoad(obj);

                instance = obj.AddComponent<PermissionManager>();
                instance.Initialize();

                return instance;
            }
        }

        public bool CheckPermission(string permission)
        {
            return permissionManagerClass.CallStatic<bool>("checkPermissions", permission);
        }

        public void CheckPermissionAsync(string permission, Action<bool> permissionCallback)
        {
            // Only one pending check callback is kept, so a second call before the reply replaces
            // the first.
            PermissionCheckCallback = permissionCallback;
            permissionManagerClass.CallStatic("checkPermissionAsync", permission);
        }

        public void RequestPermission(string permission, Action<bool> permissionRequestCallback)
        {
            PermissionRequestCallback = permissionRequestCallback;
            permissionManagerClass.CallStatic("requestPermission", permission);
        }

        private void Initialize()
        {
            permissionManagerClass = new AndroidJavaClass("com.dalderio.androidpermissions.PermissionManager");
        }

        private void permissionCheckCallbackInternal(string message)
        {
            // Any reply other than the granted string counts as denied.
            bool permissionGranted = (message == PermissionGranted);
            if (PermissionCheckCallback != null)
                PermissionCheckCallback(permissionGranted);

            // Clearing after the call makes a repeated reply do nothing.
            PermissionCheckCallback = null;
        }

        private void permissionRequestCallbackInternal(string message)
        {
            bool permissionGranted = (message == PermissionGranted);
            if (PermissionRequestCallback != null)
                PermissionRequestCallback(permissionGranted);

            PermissionRequestCallback = null;
        }
    }
}
