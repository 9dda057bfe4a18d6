/*
 * Wraps Android permission checks and requests as static calls on a Java Permission class. String
 * callbacks received by its private handler methods are relayed as three static events.
 */
using UnityEngine;


public class NativeActivity : MonoBehaviour {
	public static NativeActivity Instance;
	public delegate void Permission(string permission);
	public static event Permission OnPermissionGranted;
	public static event Permission OnPermissionDenied;
	public static event Permission OnPermissionDeniedForever;

	private const string UNITY_PACKAGE_NAME = "com.ralvetro.unitynative";

	void Awake () {
		if(Instance == null) {
			Instance = this;
			// The fixed object name lets messages sent by name to a GameObject called
			// NativeActivity reach these handlers.
			gameObject.name = "NativeActivity";
		}
	}

	public static bool IsPermitted (AndroidPermission permission) {
		AndroidJavaClass jo = new AndroidJavaClass (UNITY_PACKAGE_NAME + ".Permission");
		return jo.CallStatic<bool> ("hasPermission", GetPermissionString(permission));
	}

	public static void RequestPremission (AndroidPermission permission) {
		AndroidJavaClass jo = new AndroidJavaClass (UNITY_PACKAGE_NAME + ".Permission");
		jo.CallStatic("requestPermission", GetPermissionString(permission));
	}

	private static string GetPermissionString(AndroidPermission permittion) {
		// An enum member named CAMERA, for example, becomes "android.permission.CAMERA", so member
		// names must match Android's constant suffixes exactly.
		return "android.permission." + permittion.ToString ();
	}


	private void _OnPermissionGranted (string permission) {
		// With no subscribers the event is null and the callback is dropped.
		if(OnPermissionGranted != null) {
			OnPermissionGranted(permission);
		}
	}

	private void _OnPermissionDenied (string permission) {
		if(OnPermissionDenied != null) {
			OnPermissionDenied(permission);
		}
	}

	private void _OnPermissionDeniedForever (string permission) {
		if(OnPermissionDeniedForever != null) {
			OnPermissionDeniedForever(permission);
		}
	}
}
