/*
 * Reads, writes, checks and deletes files whose paths are relative to one platform-chosen root
 * directory. Every public method turns its relative path into an absolute one through FilePath,
 * which joins it onto the root, and the root is computed once on first use and then cached. Writes
 * create any missing parent directories and report failure as false with the exception logged.
 * Reads return null for a missing file and let other I/O exceptions propagate.
 */
using System;
using System.IO;
using UnityEngine;

/// <summary>
/// 文件操作类
/// </summary>
public class FileUtils {
    /// <summary>
    /// 资源路径
    /// </summary>
    private static string _path;
    /// <summary>
    /// 根目录
    /// </summary>
    private static string RootPaht {
        get {
            // The first access fixes the root for the rest of the run, so all later paths resolve
            // against the same directory.
            if (_path == null) {
                if (Application.platform == RuntimePlatform.Android) {
                    _path = Application.persistentDataPath;
                } else if (Application.platform == RuntimePlatform.IPhonePlayer) {
                    _path = Application.dataPath;
                } else if (Application.isEditor) {
                    _path = Application.dataPath;
                } else {
                    _path = Application.persistentDataPath;
                }
            }
            return _path;
        }
    }

    /// <summary>
    /// 获取文件真正绝对路径
    /// </summary>
    /// <param name="p">相对路径</param>
    /// <returns></returns>
    public static string FilePath(string p) {
        // No separator handling is done: a root R and p "save/a.dat" give "R/save/a.dat", and a p
        // with a leading '/' gives a double slash.
        return string.Format("{0}/{1}", RootPaht, p);
    }



    /// <summary>
    /// 判断文件是否存在
    /// </summary>
    /// <param name="fullpath">文件绝对路径</param>
    /// <returns>文件是否存在</returns>
    private static bool m_exists(string fullpath) {
        FileInfo _file = new FileInfo(fullpath);
        // FileInfo.Exists is false for directories as well as for missing files, so only regular
        // files count as existing.
        return _file != null && _file.Exists;
    }

    /// <summary>
    /// 判断文件是否存在
    /// </summary>
    /// <param name="path">文件相对路径</param>
    /// <returns>文件是否存在</returns>
    public static bool Exists(string path) {
        string fullpath = FilePath(path);
        return m_exists(fullpath);
    }
    /// <summary>
    /// 删除文件
    /// </summary>
    /// <param name="path">文件相对路径</param>
    /// <returns>是否操作成功</returns>
    public static bool Delete(string path) {
        string fullpath = FilePath(path);
        try {
            // A missing file counts as success; false comes only from an exception in the check or
            // in the delete.
            if (m_exists(fullpath))
                File.Delete(fullpath);
            return true;
        } catch {
            return false;
        }
    }
    /// <summary>
    /// 将文字信息写到指定路径
    /// </summary>
    /// <param name="path">文件相对路径</param>
    /// <param name="data">要写入的文本</param>
    /// <returns></returns>
    public static bool Write(string path, string data) {
        string fullpath = FilePath(path);
        FileInfo file = new FileInfo(fullpath);
        DirectoryInfo dir = file.Directory;
        // CreateDirectory builds the whole missing chain, so a path such as "a/b/c.txt" can be
        // written in one call.
        if (!dir.Exists) {
            dir = Directory.CreateDirectory(dir.ToString());
            if (!dir.Exists) {
                return false;
            }
        }
        try {
            // Passing false truncates any existing file instead of appending to it.
            StreamWriter writer = new StreamWriter(fullpath, false);
            // WriteLine adds a line terminator, so Read returns the written text followed by a
            // newline.
            writer.WriteLine(data);
            writer.Close();
            writer.Dispose();
            return true;
        } catch (Exception e) {
            Debug.LogException(e);
            return false;
        }
    }

    /// <summary>
    /// 将 byte[] 信息写到指定路径
    /// </summary>
    /// <param name="path">文件相对路径</param>
    /// <param name="data">要写入的数据</param>
    /// <param name="hiden">是否隐藏文件</param>
    /// <returns></returns>
    public static bool Write(string path, byte[] data, bool hiden = false) {
        string fullpath = FilePath(path);
        FileInfo file = new FileInfo(fullpath);
        DirectoryInfo dir = file.Directory;
        if (!dir.Exists) {
            dir = Directory.CreateDirectory(dir.ToString());
            if (!dir.Exists) {
                return false;
            }
        }
        try {
            // FileMode.Create overwrites an existing file, and Write(byte[]) emits the raw bytes
            // with no length prefix, so ReadByte returns them unchanged.
            BinaryWriter writer = new BinaryWriter(new FileStream(fullpath, FileMode.Create));
            writer.Write(data);
            writer.Close();
            if (hiden) {
                // SetAttributes replaces every attribute with Hidden alone, and it runs only after
                // the writer has closed the file.
                File.SetAttributes(fullpath, FileAttributes.Hidden);
            }
            return true;
        } catch (Exception e) {
            Debug.LogException(e);
            return false;
        }
    }
    /// <summary>
    /// 从指定路径读取文本信息
    /// </summary>
    /// <param name="path">文件相对路径</param>
    /// <returns>文本信息</returns>
    public static string Read(string path) {
        string fullpath = FilePath(path);
        FileInfo file = new FileInfo(fullpath);
        // A missing file returns null; errors while opening or reading are not caught and reach
        // the caller.
        if (!file.Exists) {
            return null;
        }

        // OpenText decodes the file as UTF-8.
        StreamReader reader = file.OpenText();
        string data = reader.ReadToEnd();
        reader.Close();
        reader.Dispose();
        return data;

    }



    /// <summary>
    /// 从指定路径读取二进制
    /// </summary>
    /// <param name="path">文件相对路径</param>
    /// <returns></returns>
    public static byte[] ReadByte(string path) {
        string fullpath = FilePath(path);

        FileInfo file = new FileInfo(fullpath);
        if (!file.Exists) {
            return null;
        }

        BinaryReader reader = new BinaryReader(new FileStream(fullpath, FileMode.Open, FileAccess.Read));
        // The buffer is sized to the file length so that one Read call covers the whole file.
        byte[] _data = new byte[reader.BaseStream.Length];
        reader.Read(_data, 0, _data.Length);
        reader.Close();
        return _data;
    }

}
