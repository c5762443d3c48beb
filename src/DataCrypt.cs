/*
 * Encrypts and decrypts byte arrays and UTF-8 strings with Rijndael, deriving a 32-byte key from a
 * passphrase and the fixed salt through PasswordDeriveBytes, together with the fixed IV. The
 * string overloads convert to and from UTF-8 and delegate to the byte overloads, and the overloads
 * without a key supply the built-in passphrase. Both directions take the same path: a CryptoStream
 * in write mode over a MemoryStream, read back after FlushFinalBlock. Failures are logged and
 * returned as null rather than thrown, so callers such as DataZip must check for null.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

/// <summary>
/// 数据加密
/// </summary>
public class DataCrypt {
    /// <summary>
    /// 默认加密密钥字符串
    /// </summary>
    private static string _strKey = "CRYPT_KEY_PLACEHOLDER";
    /// <summary>
    /// 加密向量
    /// </summary>
    private static byte[] _IV = new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
    /// <summary>
    /// 密钥派生盐值
    /// </summary>
    private static byte[] _Slot = new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
    /// <summary>
    /// AES加密
    /// </summary>
    /// <param name="data">字符串文本</param>
    /// <returns>返回byte数组</returns>
    public static byte[] AESEncryptStr(string data) {
        // Data encrypted here can only be read back through the default-key AESDecryptStr or an
        // explicit key equal to the built-in passphrase.
        return AESEncryptStr(data, _strKey);
    }
    /// <summary>
    /// AES加密
    /// </summary>
    /// <param name="data">字符串文本</param>
    /// <param name="strKey">密钥</param>
    /// <returns>返回byte数组</returns>
    public static byte[] AESEncryptStr(string data, string strKey) {
        //把字符串放到byte数组中  
        if (string.IsNullOrEmpty(data)) {
            // Null and empty text both return null before any encryption happens, so an empty
            // string does not round-trip through this class.
            return null;
        }

        // UTF-8 here must match the UTF-8 decode in AESDecryptStr, or non-ASCII text will not
        // survive a round trip.
        byte[] inputByteArray = Encoding.UTF8.GetBytes(data);
        //建立加密对象的密钥和偏移量
        return AESEncrypt(inputByteArray, strKey);
    }
    /// <summary>
    /// AES加密
    /// </summary>
    /// <param name="inputByteArray">byte数组</param>
    /// <returns>返回byte数组</returns>
    public static byte[] AESEncrypt(byte[] inputByteArray) {
        return AESEncrypt(inputByteArray, _strKey);
    }
    /// <summary>
    /// AES加密
    /// </summary>
    /// <param name="EncryptByte">需要加密的数据</param>
    /// <param name="EncryptKey">密钥</param>
    /// <returns></returns>
    public static byte[] AESEncrypt(byte[] EncryptByte, string EncryptKey) {
        if (EncryptByte == null || EncryptByte.Length == 0) {
            Debug.Log("加密失败：明文不得为空");
            return null;
        }
        if (string.IsNullOrEmpty(EncryptKey)) {
            Debug.Log("加密失败：密钥不得为空");
            return null;
        }
        byte[] _Encrypt = null;
        // A new cipher is created for each call and cleared in finally, so calls share no cipher
        // state; its default mode and padding (CBC with PKCS7) are what AESDecrypt relies on.
        Rijndael aes = Rijndael.Create();
        try {
            //开辟一块内存流
            MemoryStream mStream = new MemoryStream();
            //把内存流对象包装成加密流对象 
            PasswordDeriveBytes key = new PasswordDeriveBytes(EncryptKey, _Slot);
            // GetBytes(32) yields a 256-bit key, and AESDecrypt derives the same 32 bytes from the
            // same passphrase and salt, which is what pairs the two methods. A fresh
            // PasswordDeriveBytes is needed per call because repeated GetBytes calls continue the
            // derived sequence.
            ICryptoTransform encrypt = aes.CreateEncryptor(key.GetBytes(32), _IV);
            CryptoStream cStream = new CryptoStream(mStream, encrypt, CryptoStreamMode.Write);
            //明文数据写入流
            cStream.Write(EncryptByte, 0, EncryptByte.Length);
            // FlushFinalBlock adds the padding and writes the last block, so reading mStream
            // before it would lose the tail. Output is the input rounded up to the next multiple
            // of 16: 20 bytes become 32, and 16 bytes also become 32.
            cStream.FlushFinalBlock();
            //释放
            _Encrypt = mStream.ToArray();
            mStream.Close();
            mStream.Dispose();

            cStream.Close();
            cStream.Dispose();
        } catch (Exception e) {
            // Any exception leaves _Encrypt null, which the caller sees the same way as rejected
            // input.
            Debug.Log("加密失败：" + e.ToString());
        } finally {
            aes.Clear();
        }

        return _Encrypt;
    }
    /// <summary>
    /// AES解密
    /// </summary>
    /// <param name="data">密文</param>
    /// <returns>明文</returns>
    public static string AESDecryptStr(byte[] data) {
        return AESDecryptStr(data, _strKey);
    }
    /// <summary>
    /// AES解密
    /// </summary>
    /// <param name="data">密文</param>
    /// <param name="strKey">密钥</param>
    /// <returns>明文</returns>
    public static string AESDecryptStr(byte[] data, string strKey) {
        // Null comes back for empty input, an empty key or a decryption error, and is passed on
        // instead of being decoded.
        byte[] inputBytes = AESDecrypt(data, strKey);
        if (null == inputBytes) {
            return null;
        }

        //转换为字符串，完成操作  
        string original = Encoding.UTF8.GetString(inputBytes);
        return original;
    }
    /// <summary>
    /// AES解密
    /// </summary>
    /// <param name="data">密文</param>
    /// <returns>明文</returns>
    public static byte[] AESDecrypt(byte[] data) {
        return AESDecrypt(data, _strKey);
    }
    /// <summary>
    /// AES解密
    /// </summary>
    /// <param name="DecryptByte">将被解密的密文</param>
    /// <param name="DecryptKey">密钥</param>
    /// <returns>解密得到的明文</returns>
    public static byte[] AESDecrypt(byte[] DecryptByte, string DecryptKey) {
        if (DecryptByte == null || DecryptByte.Length == 0) {
            Debug.Log("解密失败：密文不得为空");
            return null;
        }
        if (string.IsNullOrEmpty(DecryptKey)) {
            Debug.Log("解密失败：密钥不得为空");
            return null;
        }
        byte[] _Decrypt = null;
        Rijndael aes = Rijndael.Create();
        try {
            //开辟一块内存流
            MemoryStream mStream = new MemoryStream();
            //把内存流对象包装成解密流对象
            PasswordDeriveBytes key = new PasswordDeriveBytes(DecryptKey, _Slot);
            // The key must be derived exactly as AESEncrypt derives it; a different passphrase
            // usually fails the padding check in FlushFinalBlock and ends in the catch with a null
            // result.
            ICryptoTransform decrypt = aes.CreateDecryptor(key.GetBytes(32), _IV);
            CryptoStream cStream = new CryptoStream(mStream, decrypt, CryptoStreamMode.Write);
            //密文数据写入流
            cStream.Write(DecryptByte, 0, DecryptByte.Length);
            // Here FlushFinalBlock checks and strips the padding, so a 32-byte ciphertext of a
            // 20-byte plaintext comes back as 20 bytes.
            cStream.FlushFinalBlock();
            //释放
            _Decrypt = mStream.ToArray();
            mStream.Close();
            mStream.Dispose();

            cStream.Close();
            cStream.Dispose();

        } catch (Exception e) {
            Debug.Log("解密失败：" + e.ToString());
        } finally {
            aes.Clear();
        }

        return _Decrypt;
    }
}
