// Stand-in for Unity's Android Java bridge: AndroidJavaClass/AndroidJavaObject dispatch to a plain stand-in device.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AndroidJavaObject
    {
        internal readonly string className;
        internal readonly object value;

        internal AndroidJavaObject(string className, object value)
        {
            this.className = className;
            this.value = value;
        }

        public T Call<T>(string methodName, params object[] args)
        {
            return (T)AndroidDevice.Invoke(this, methodName, args);
        }

        public T Get<T>(string fieldName)
        {
            return (T)AndroidDevice.Invoke(this, fieldName, null);
        }

        public void CallStatic(string methodName, params object[] args)
        {
            AndroidDevice.Invoke(this, methodName, args);
        }

        public T CallStatic<T>(string methodName, params object[] args)
        {
            return (T)AndroidDevice.Invoke(this, methodName, args);
        }

        public T GetStatic<T>(string fieldName)
        {
            return (T)AndroidDevice.Invoke(this, fieldName, null);
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className, null)
        {
        }
    }

    /// <summary>Host side: the stand-in device the Java bridge answers from.</summary>
    public static class AndroidDevice
    {
        public enum UserAnswer { Grant, Deny, DenyForever }

        public static readonly HashSet<string> Granted = new HashSet<string>();
        public static readonly HashSet<string> DeniedForever = new HashSet<string>();
        public static UserAnswer Answer = UserAnswer.Grant;
        public static readonly List<string> InstalledPackages = new List<string>();
        public static readonly List<string> Requests = new List<string>(); // permission dialogs shown to the user

        private static int generation;

        public static void Reset()
        {
            generation++;
            Granted.Clear();
            DeniedForever.Clear();
            Answer = UserAnswer.Grant;
            InstalledPackages.Clear();
            Requests.Clear();
        }

        internal static object Invoke(AndroidJavaObject target, string member, object[] args)
        {
            switch (target.className + "." + member)
            {
                case "com.ralvetro.unitynative.Permission.hasPermission":
                    return Granted.Contains((string)args[0]);
                case "com.ralvetro.unitynative.Permission.requestPermission":
                    RequestPermission((string)args[0]);
                    return null;
                case "com.unity3d.player.UnityPlayer.currentActivity":
                    return new AndroidJavaObject("android.app.Activity", null);
                case "android.app.Activity.getPackageManager":
                    return new AndroidJavaObject("android.content.pm.PackageManager", null);
                case "android.content.pm.PackageManager.getInstalledPackages":
                    return new AndroidJavaObject("java.util.List", InstalledPackages.ConvertAll(name => new AndroidJavaObject("android.content.pm.PackageInfo", name)));
                case "java.util.List.size":
                    return ((List<AndroidJavaObject>)target.value).Count;
                case "java.util.List.get":
                    return ((List<AndroidJavaObject>)target.value)[(int)args[0]];
                case "android.content.pm.PackageInfo.packageName":
                    return target.value;
                default:
                    throw new InvalidOperationException("No Java member " + member + " on " + target.className);
            }
        }

        private static void RequestPermission(string permission)
        {
            string reply;
            if (Granted.Contains(permission)) reply = "_OnPermissionGranted";
            else if (DeniedForever.Contains(permission)) reply = "_OnPermissionDeniedForever";
            else
            {
                Requests.Add(permission);
                reply = Answer == UserAnswer.Grant ? "_OnPermissionGranted" : Answer == UserAnswer.Deny ? "_OnPermissionDenied" : "_OnPermissionDeniedForever";
            }
            int scheduled = generation;
            EngineHost.Later(() =>
            {
                if (scheduled != generation) return;
                if (reply == "_OnPermissionGranted") Granted.Add(permission);
                if (reply == "_OnPermissionDeniedForever") DeniedForever.Add(permission);
                GameObject receiver = GameObject.Find("NativeActivity");
                if (receiver != null) receiver.SendMessage(reply, permission);
            });
        }
    }
}
