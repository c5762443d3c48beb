/*
 * Gives C# access to static methods of an Android Java helper class through Unity's Java bridge,
 * and caches the helper class, the UnityPlayer class and its current activity in static fields on
 * first use. Each public method checks that the helper class is available, and all but
 * DeviceElapsedTime also check the activity context. It then calls a Java static method by name,
 * passing the activity as the context where one is needed. Any failure is logged and becomes a
 * fallback value: 0 for numbers, null for strings, and no action for StartActivity. Nothing must
 * be called first, because the properties fill themselves when they are read.
 */
using UnityEngine;
using System;

public class JavaUtils
{
    private static readonly string JAVA_UTILS_CLASS = "com.xyz.javautils.javaUtils";
    private static readonly string UNITY_ACTIVITY_CLASS = "com.unity3d.player.UnityPlayer";

    /// <summary>
    /// These caches are only assigned when a lookup succeeds, so a failed lookup leaves the field
    /// null and the next read tries again.
    /// </summary>
    private static AndroidJavaClass _javaUtilsClass;
    private static AndroidJavaClass _unityActivityClass;
    private static AndroidJavaObject _mainContext;

    public static AndroidJavaClass javaUtilsClass
    {
        get
        {
            try
            {
                if (_javaUtilsClass == null)
                {
                    _javaUtilsClass = new AndroidJavaClass(JAVA_UTILS_CLASS);
                }
                return _javaUtilsClass;
            }
            catch { }
            // Any exception while creating the class is swallowed, and null is returned, which
            // every caller treats as unavailable.
            return null;
        }
    }
    public static AndroidJavaClass unityActivityClass
    {
        get
        {
            try
            {
                if (_unityActivityClass == null)
                {
                    _unityActivityClass = new AndroidJavaClass(UNITY_ACTIVITY_CLASS);
                }
                return _unityActivityClass;
            }
            catch
            {
            }
            return null;
        }
    }

    public static AndroidJavaObject mainContext
    {
        get
        {
            try
            {
                // Reading unityActivityClass here may create that class first; if it stays null,
                // the context is not looked up and null is returned.
                if (_mainContext == null && unityActivityClass != null)
                {
                    // The activity comes from UnityPlayer's static currentActivity field and is
                    // cached, so later reads return the same object even if the current activity
                    // changes.
                    _mainContext = unityActivityClass.GetStatic<AndroidJavaObject>("currentActivity");
                }
                return _mainContext;
            }
            catch { }
            return null;
        }
    }

    public static void StartActivity(System.Object cls)
    {
        if (javaUtilsClass == null)
        {
            Debug.LogError("JavaUtils.StartActivity javaUtilesClass is null");
            return;
        }
        if (mainContext == null)
        {
            Debug.LogError("JavaUtils.StartActivity mainContext is null");
            return;
        }
        try
        {
            // An argument that is not an AndroidJavaClass becomes null through the as cast and is
            // still passed to Java as a null class.
            AndroidJavaClass jcls = cls as AndroidJavaClass;
            Debug.Log(string.Format("JavaUtils.StartActivity {0}", jcls == null ? "null" : jcls.ToString()));
            // The activity context goes first, then the class, matching the order the Java method
            // is called with.
            JavaUtils.javaUtilsClass.CallStatic("StartActivity", mainContext, jcls);
            Debug.Log("JavaUtils.StartActivity done!");
        }
        catch
        {
            Debug.LogError("JavaUtils.StartActivity err");
        }
    }

    public static int GetVersionCode()
    {
        if (javaUtilsClass == null)
        {
            Debug.LogError("JavaUtils.StartActivity javaUtilesClass is null");
            return 0;
        }
        if (mainContext == null)
        {
            Debug.LogError("JavaUtils.StartActivity mainContext is null");
            return 0;
        }
        try
        {
            // A Java exception from this call is caught below, and the method returns 0, the same
            // value as the early exits.
            int res = JavaUtils.javaUtilsClass.CallStatic<int>("getAppVersionCode", mainContext);
            return res;
        }
        catch { Debug.LogError("JavaUtils.GetVersionCode err"); }
        return 0;
    }

    public static string SHA1Signature()
    {
        if (javaUtilsClass == null)
        {
            Debug.LogError("JavaUtils.StartActivity javaUtilesClass is null");
            return null;
        }
        if (mainContext == null)
        {
            Debug.LogError("JavaUtils.StartActivity mainContext is null");
            return null;
        }
        try
        {
            string res = JavaUtils.javaUtilsClass.CallStatic<string>("getSHA1Signature", mainContext);
            return res;
        }
        catch { Debug.LogError("JavaUtils.SHA1Signature err"); }
        return null;
    }

    public static long DeviceElapsedTime()
    {
        if (javaUtilsClass == null)
        {
            Debug.LogError("JavaUtils.StartActivity javaUtilesClass is null");
            return 0;
        }
        try
        {
            // This Java method takes no context, so only the helper class is checked before the
            // call.
            long res = JavaUtils.javaUtilsClass.CallStatic<long>("DeviceElapsedRealtime");
            return res;
        }
        catch { Debug.LogError("JavaUtils.DeviceElapsedTime err"); }
        return 0;
    }

    public static string GetTextFromClipboard()
    {
        if (javaUtilsClass == null)
        {
            Debug.LogError("JavaUtils.StartActivity javaUtilesClass is null");
            return null;
        }
        if (mainContext == null)
        {
            Debug.LogError("JavaUtils.GetTextFromClipboard mainContext is null");
            return null;
        }
        try
        {
            string res = JavaUtils.javaUtilsClass.CallStatic<string>("getTextFromClipboard", mainContext);
            // The full clipboard text, or an empty value if Java returned null, is written to the
            // log before it is returned.
            Debug.Log(string.Format("================GetTextFromClipboard{0}", res));
            return res;
        }
        catch { Debug.LogError("JavaUtils.GetTextFromClipboard err"); }
        return null;
    }
}
