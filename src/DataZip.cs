using System.IO;
using ICSharpCode.SharpZipLib.GZip;
using UnityEngine;

/// <summary>
/// 数据压缩
/// </summary>
public class DataZip {
    /// <summary>
    /// 压缩一个字符串并输出 byte 数据
    /// </summary>
    /// <param name="str">要压缩的字符串</param>
    /// <returns>压缩后的数据</returns>
    public static byte[] PressStr(string str) {
        //字符串转换成字节
        if (string.IsNullOrEmpty(str)) {
            // An empty string gives null, whereas Press still compresses an empty array into a
            // non-empty gzip stream.
            return null;
        }
        //转换为 byte 数组
        byte[] data = System.Text.Encoding.UTF8.GetBytes(str);
        return Press(data);
    }
    /// <summary>
    /// 压缩一段 byte 数据
    /// </summary>
    /// <param name="data">要压缩的数据</param>
    /// <returns>压缩后的数据</returns>
    public static byte[] Press(byte[] data) {
        if (data == null) {
            return null;
        }
        byte[] tR = null;
        try {
            //压缩
            MemoryStream mStream = new MemoryStream();
            GZipOutputStream gOutput = new GZipOutputStream(mStream);
            gOutput.Write(data, 0, data.Length);
            // Close must come before ToArray so the gzip trailer is written; ToArray still works
            // on a closed MemoryStream.
            gOutput.Close();
            tR = mStream.ToArray();
        } catch {
            // Failures are only logged and null is returned.
            Debug.Log("压缩失败");
        }
        return tR;
    }
    /// <summary>
    /// 解压一个返回一个解压后的字符串
    /// </summary>
    /// <param name="data">要解压缩的数据</param>
    /// <returns>解压后的字符串</returns>
    public static string DepressStr(byte[] data) {
        byte[] sdb = Depress(data);
        if (sdb == null) {
            return null;
        }
        string tR = System.Text.Encoding.UTF8.GetString(sdb);
        return tR;
    }
    /// <summary>
    /// 解压缩一个数据返回解压缩后的数据
    /// </summary>
    /// <param name="data">要解压缩的数据</param>
    /// <returns>解压缩后的数据</returns>
    public static byte[] Depress(byte[] data) {
        // Null or empty input returns null, so a failed decrypt upstream passes through as null.
        if (data == null || data.Length == 0) {
            return null;
        }
        byte[] tR = null;
        try {
            //解压缩
            GZipInputStream gZin = new GZipInputStream(new MemoryStream(data));
            MemoryStream temMS = new MemoryStream();
            int count = 0;
            byte[] buf = new byte[4096];
            // Reads at most 4096 bytes per pass until Read returns 0; 10000 bytes of output need
            // at least three passes.
            while ((count = gZin.Read(buf, 0, buf.Length)) != 0) {
                temMS.Write(buf, 0, count);
            }
            tR = temMS.ToArray();
        } catch {
            Debug.Log("解压失败");
        }
        return tR;
    }


    /// <summary>
    /// 压缩并加密字符串
    /// </summary>
    /// <param name="data">要压缩加密的数据</param>
    /// <returns>压缩后的数据</returns>
    public static byte[] PressAndCryptStr(string data) {
        // Compress first, then encrypt, because encrypted bytes no longer compress. A null from
        // PressStr reaches AESEncrypt, which logs and returns null.
        return DataCrypt.AESEncrypt(PressStr(data));
    }
    /// <summary>
    /// 压缩并加密字符串
    /// </summary>
    /// <param name="data">要压缩加密的数据</param>
    /// <param name="key">加密密钥</param>
    /// <returns>压缩后的数据</returns>
    public static byte[] PressAndCryptStr(string data, string key) {
        return DataCrypt.AESEncrypt(PressStr(data), key);
    }
    /// <summary>
    /// 压缩并加密数据
    /// </summary>
    /// <param name="data">要压缩加密的数据</param>
    /// <returns>压缩后的数据</returns>
    public static byte[] PressAndCrypt(byte[] data) {
        return DataCrypt.AESEncrypt(Press(data));
    }
    /// <summary>
    /// 压缩并加密数据
    /// </summary>
    /// <param name="data">要压缩加密的数据</param>
    /// <param name="key">加密密钥</param>
    /// <returns>压缩后的数据</returns>
    public static byte[] PressAndCrypt(byte[] data, string key) {
        return DataCrypt.AESEncrypt(Press(data), key);
    }
    /// <summary>
    /// 解密并解压字符串
    /// </summary>
    /// <param name="data">要解密解压的数据</param>
    /// <returns>解压后的数据</returns>
    public static string DepressAndDecryptStr(byte[] data) {
        // Reverses PressAndCrypt: decrypt first, then decompress. The key must match the one used
        // when pressing.
        return DepressStr(DataCrypt.AESDecrypt(data));
    }
    /// <summary>
    /// 解密并解压字符串
    /// </summary>
    /// <param name="data">要解密解压的数据</param>
    /// <param name="key">密钥</param>
    /// <returns>解压后的数据</returns>
    public static string DepressAndDecryptStr(byte[] data, string key) {
        return DepressStr(DataCrypt.AESDecrypt(data, key));
    }
    /// <summary>
    /// 解密并解压数据
    /// </summary>
    /// <param name="data">要解密解压的数据</param>
    /// <returns>解压后的数据</returns>
    public static byte[] DepressAndDecrypt(byte[] data) {
        return Depress(DataCrypt.AESDecrypt(data));
    }
    /// <summary>
    /// 解密并解压数据
    /// </summary>
    /// <param name="data">要解密解压的数据</param>
    /// <param name="key">密钥</param>
    /// <returns>解压后的数据</returns>
    public static byte[] DepressAndDecrypt(byte[] data, string key) {
        return Depress(DataCrypt.AESDecrypt(data, key));
    }
}
