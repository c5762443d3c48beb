using System;
using System.Diagnostics;
using System.Reflection;
using System.Text;
using UnityEngine;

public class Debug1
{
    public enum LogType
    {
        Log,             //日志
        Warnning,        //警告
        Error,           //错误
        Exception,       //异常
        Assert,          //断言
        Todo,
    }

    public static LogType m_OutputLevel = LogType.Log;

    static MethodBase m_logErrorMethod = null;

    //构造函数  

    static Debug1()
    {

        m_logErrorMethod = typeof(UnityEngine.Debug).GetMethod("LogPlayerBuildError", BindingFlags.Static | BindingFlags.NonPublic);
    }
    public static int StackBack = 0;
    public static readonly int CacheSize = 1024;
    static StringBuilder message = new StringBuilder(CacheSize);

    public static bool OnlyTraceInProject = true;
    [Conditional("UNITY_ASSERTIONS")]
    public static void AssertFormat(bool condition, string msg, params object[] args)
    {
        if (condition == false)
        {
            log(LogType.Assert, msg, null, args);
        }
    }

    [Conditional("UNITY_ASSERTIONS")]
    public static void AssertFormat(bool condition, UnityEngine.Object context, string format, params object[] args)
    {
        if (condition == false)
        {
            log(LogType.Assert, format, context, args);
        }
    }

    public static void Log(string msg)
    {
        log(LogType.Log, msg, null, null);
    }

    public static void Log(string msg, UnityEngine.Object context)
    {
        log(LogType.Log, msg, context, null);
    }

    public static void LogFormat(string msg, params object[] args)
    {
        log(LogType.Log, msg, null, args);
    }

    public static void LogFormat(UnityEngine.Object context, string msg, params object[] args)
    {
        log(LogType.Log, msg, context, args);
    }

    [Conditional("UNITY_ASSERTIONS")]
    public static void LogAssertion(string msg)
    {
        log(LogType.Assert, msg, null, null);

        UnityEngine.Debug.DebugBreak();
    }

    [Conditional("UNITY_ASSERTIONS")]
    public static void LogAssertionFormat(string msg, params object[] args)
    {
        log(LogType.Assert, msg, null, args);

        UnityEngine.Debug.DebugBreak();
    }

    public static void LogWarning(string msg)
    {
        log(LogType.Warnning, msg, null, null);
    }

    public static void LogWarning(string msg, UnityEngine.Object context)
    {
        log(LogType.Warnning, msg, context, null);
    }

    public static void LogWarningFormat(string msg, params object[] args)
    {
        log(LogType.Warnning, msg, null, args);
    }

    public static void LogWarningFormat(UnityEngine.Object context, string msg, params object[] args)
    {
        log(LogType.Warnning, msg, context, args);
    }

    public static void LogError(string msg)
    {
        log(LogType.Error, msg, null, null);
    }

    public static void LogError(string msg, UnityEngine.Object context)
    {
        log(LogType.Error, msg, context, null);
    }

    public static void LogErrorFormat(string msg, params object[] args)
    {
        log(LogType.Error, msg, null, args);
    }

    public static void LogErrorFormat(UnityEngine.Object context, string msg, params object[] args)
    {
        log(LogType.Error, msg, context, args);
    }

    public static void LogTodo(string msg, params object[] args)
    {
        log(LogType.Todo, msg, null, args);
    }

    public static void LogException(Exception exception)
    {
        string msg = exception.ToString();

        log(LogType.Exception, msg, null);
    }

    public static void LogException(Exception exception, UnityEngine.Object context)
    {
        string msg = exception.ToString();

        log(LogType.Exception, msg, context);
    }

    static void log(LogType level, string msg, UnityEngine.Object context, params object[] args)
    {
        if (level < m_OutputLevel)
        {
            return;
        }

        try
        {

#if UNITY_EDITOR
            LogEditor(level, msg, args);
#else
            LogRuntime(level, msg, args);
#endif

        }
        catch (Exception e)
        {
            UnityEngine.Debug.LogException(e);
        }
    }

    static void PrintStack(LogType level, StringBuilder message, string color, bool runtime = false)
    {

        System.Diagnostics.StackTrace stackTrace = new System.Diagnostics.StackTrace(true);
        System.Diagnostics.StackFrame[] stackFrames = stackTrace.GetFrames();
        bool first = false;
        int lastLine = 0;
        string lastFileName = string.Empty;
        int lastColumn = 0;
        for (int i = 0; i < stackFrames.Length; i++)
        {
            StackFrame frame = stackFrames[i];

            string filename = FormatFileName(frame.GetFileName());
            if (filename == null)
            {
                break;
            }
            var method = frame.GetMethod();
            if (!first && method.DeclaringType != typeof(Debug1))
            {
                if ((StackBack = StackBack - 1) < 0)
                {
                    lastFileName = filename;
                    lastLine = frame.GetFileLineNumber();
                    lastColumn = frame.GetFileColumnNumber();
                    StackBack = 0;
                    first = true;
                }
            }
            if (first)
            {
                if (color != null)
                {
                    message.Append("<color=").Append(color).Append(">");
                }
                message
                .Append(method.DeclaringType.FullName)
                .Append(":")
                .Append(method.Name)
                .Append("(");
                ParameterInfo[] param = method.GetParameters();
                for (int j = 0; j < param.Length; j++)
                {
                    message.Append(param[j].ParameterType.Name);
                    if (j + 1 < param.Length)
                    {
                        message.Append(", ");
                    }
                }
                message.Append(")");
                if (color != null)
                {
                    message.Append("</color>");
                }
                message
                    .Append(" (at ").Append(lastFileName).Append(":").Append(frame.GetFileLineNumber()).Append(")")
                    .Append("\n");
            }
        }

        if (runtime == false)
        {
            m_logErrorMethod.Invoke(null, new object[] { message.ToString(), lastFileName, lastLine, lastColumn });
        }
    }

    static void PrintMessage(LogType level, string msg, string color, params object[] args)
    {

        message.Append("<color=").Append(color).Append("><size=14><b>")
            .Append(level).Append(": ")
            .Append("</b></size></color>")
        ;
        if (color == null)
        {
            if (args == null)
            {
                message.Append(msg);
            }
            else
            {
                message.AppendFormat(msg, args);
            }
        }
        else
        {
            message.Append("<color=").Append(color).Append(">");
            if (args == null)
            {
                message.Append(msg);
            }
            else
            {
                message.AppendFormat(msg, args);
            }
            message.Append("</color>");
        }
        message.Append("\n");
    }

    static void LogRuntime(LogType level, string msg, params object[] args)
    {
        PrintMessage(level, msg, null, args);
        if (UnityEngine.Debug.isDebugBuild)
        {
            PrintStack(level, message, null, true);
        }
        if (message.Length > CacheSize)
        {
            UnityEngine.Debug.Log(message.ToString());
            message.Remove(0, message.Length);
        }
    }

    static void LogEditor(LogType level, string msg, params object[] args)
    {
        message.Remove(0, message.Length);

        var color = "white";
        switch (level)
        {
            case LogType.Exception:
                color = "#FF6060ff";
                break;
            case LogType.Error:
                color = "#FFA0A0ff";
                break;
            case LogType.Assert:
                color = "#A0A0FFff";
                break;
            case LogType.Warnning:
                color = "yellow";
                break;
            case LogType.Log:
                color = "white";
                break;
            case LogType.Todo:
                color = "green";
                break;
        }
        PrintMessage(level, msg, color, args);
        PrintStack(level, message, color);
    }

    static string FormatFileName(string file)
    {
        if (file == null)
        {
            return OnlyTraceInProject ? null : string.Empty;
        }

        if (file.Contains("Assets"))
        {
            return file.Remove(0, Application.dataPath.Length - "Assets".Length);
        }
        else
        {
            return OnlyTraceInProject ? null : file;
        }
    }
}
