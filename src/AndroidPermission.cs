/// <summary>
/// Android permissions by the name of their constant: NativeActivity makes "android.permission." + name.
/// </summary>
public enum AndroidPermission {
    READ_EXTERNAL_STORAGE,
    WRITE_EXTERNAL_STORAGE,
    CAMERA,
    RECORD_AUDIO,
    ACCESS_FINE_LOCATION,
    ACCESS_COARSE_LOCATION,
    READ_CONTACTS,
    READ_PHONE_STATE
}
