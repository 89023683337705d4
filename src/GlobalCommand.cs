/*
 * Static helpers shared across scenes. On Android they read the external storage path and show
 * toasts through Java interop, and on other platforms they fall back to a relative path and a log
 * line. They also create directories and compute a push direction between two points.
 */
using UnityEngine;
using System.IO;

public class GlobalCommand : MonoBehaviour {

    private static AndroidJavaObject currentActivity;
    private static string message_toast;
    public static string email;

    /// <summary>
    /// On Android the path comes from android.os.Environment.getExternalStorageDirectory, and on
    /// other platforms the relative "Assets/" is returned.
    /// </summary>
    public static string GetStorageDirectory()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            AndroidJavaClass jc = new AndroidJavaClass("android.os.Environment");
            using (AndroidJavaObject file = jc.CallStatic<AndroidJavaObject>("getExternalStorageDirectory"))
            {
                string path = file.Call<string>("getPath");
                return path;
            }         
        }
        return "Assets/";
    }

    /// <summary>
    /// A Toast must be built on the Android UI thread, so the message goes into a static field and
    /// ShowToast runs inside runOnUiThread. A second call before the runnable runs overwrites
    /// message_toast.
    /// </summary>
    public static void ShowMessageToast(string message)
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
            currentActivity.Call("runOnUiThread", new AndroidJavaRunnable(() => { message_toast = message; ShowToast(); }));
        }
        else
        {
            Debug.Log("ShowToastMessage: " + message);
        }
    }

    /// <summary>
    /// Calls Toast.makeText(context, text, LENGTH_SHORT).show() through JNI, using the
    /// currentActivity and message_toast set by ShowMessageToast.
    /// </summary>
    static void ShowToast()
    {
        AndroidJavaObject context = currentActivity.Call<AndroidJavaObject>("getApplicationContext");
        AndroidJavaClass toast = new AndroidJavaClass("android.widget.Toast");
        AndroidJavaObject javaString = new AndroidJavaObject("java.lang.String", message_toast);
        AndroidJavaObject toastobject = toast.CallStatic<AndroidJavaObject>("makeText", context, javaString, toast.GetStatic<int>("LENGTH_SHORT"));
        toastobject.Call("show");
    }

    /// <summary>
    /// Returns folder unchanged so that the call can be used inline.
    /// </summary>
    public static string CreateDirectoryIfNotExists(string folder)
    {
        if (!Directory.Exists(folder))
        {
            Directory.CreateDirectory(folder);
        }
        return folder;
    }

    /// <summary>
    /// Gives the unit direction from local_position toward player_position, which is zero when the
    /// points coincide.
    /// </summary>
    public static Vector3 PlayerRepulsion(Vector3 player_position, Vector3 local_position)
    {
        return (player_position - local_position).normalized;
    }

    /// <summary>
    /// additional_dir is added after normalizing, so the result is usually not of unit length.
    /// </summary>
    public static Vector3 PlayerRepulsion(Vector3 player_position, Vector3 local_position, Vector3 additional_dir)
    {
        return (player_position - local_position).normalized + additional_dir;
    }
}
