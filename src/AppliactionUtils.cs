/*
 * Exposes device and app details to Unity code by forwarding each call to JavaUtils. It covers the
 * version code, a SHA-1 signature string, the device elapsed time and the clipboard text. Each
 * method returns the JavaUtils result as it is, with no caching or conversion.
 */
using UnityEngine;

/// <summary>
/// 设备信息方法工具
/// </summary>
public class AppliactionUtils {
    /// <summary>
    /// 获取版本码
    /// </summary>
    /// <returns></returns>
    public static int GetVersionCode() {
        int versionCode = 0;
        versionCode = JavaUtils.GetVersionCode();
        return versionCode;
    }


    /// <summary>
    /// 获取应用签名的 SHA-1 值
    /// </summary>
    /// <returns></returns>
    public static string getSHA1Signature() {
        string sha1 = null;
        sha1 = JavaUtils.SHA1Signature();
        return sha1;
    }


    /// <summary>
    /// 返回经过的时间
    /// </summary>
    /// <returns></returns>
    public static long DeviceElapsedTime() {
        long now_ms = System.DateTime.Now.ToUniversalTime().Ticks / 10000L;
        long elapsedRealtime = JavaUtils.DeviceElapsedTime();
        return elapsedRealtime;
    }

    public static string GetTextFromClipboard() {
        string mClipboard = null;
        //Java获取剪贴板文字
        mClipboard = JavaUtils.GetTextFromClipboard();
        // A null from JavaUtils is passed through unchanged; no empty-string default is
        // substituted.
        return mClipboard;
    }

}
