using System.Collections.Generic;

/// <summary>
/// Named messages sent at once to their listeners, in the order they were added. A listener added
/// or removed while a message is being delivered takes effect from the next send (a removed one is
/// not called again in the current delivery). IsSingle: the message takes one listener only.
/// IsBlock: a send of the message from inside its own delivery is dropped.
/// </summary>
public class MessageCenter
{
    public delegate void MessageHandle(GameMessage msg);

    private static MessageCenter s_instance = null;
    public static MessageCenter Instance
    {
        get
        {
            if (s_instance == null) s_instance = new MessageCenter();
            return s_instance;
        }
    }

    private class MessageInfo
    {
        public bool isBlock;
        public bool isSingle;
        public bool sending;
        public List<MessageHandle> handles = new List<MessageHandle>();
    }

    private readonly Dictionary<string, MessageInfo> m_messages = new Dictionary<string, MessageInfo>();
    private int m_lastID = 0;

    /// <summary>
    /// Registers a message; false when it is already registered (its flags and listeners stay).
    /// </summary>
    public bool RegisterMessage(string name, bool isBlock = false, bool isSingle = false)
    {
        if (string.IsNullOrEmpty(name) || m_messages.ContainsKey(name)) return false;
        m_messages[name] = new MessageInfo { isBlock = isBlock, isSingle = isSingle };
        return true;
    }

    MessageInfo m_get(string name)
    {
        MessageInfo info;
        if (!m_messages.TryGetValue(name, out info))
        {
            info = new MessageInfo();
            m_messages[name] = info;
        }
        return info;
    }

    /// <summary>
    /// A listener may come before the message is registered. False when the handle is already
    /// listening, or when a single message already has its listener.
    /// </summary>
    public bool AddListener(string name, MessageHandle handle)
    {
        if (string.IsNullOrEmpty(name) || handle == null) return false;
        var info = m_get(name);
        if (info.handles.Contains(handle)) return false;
        if (info.isSingle && info.handles.Count > 0) return false;
        info.handles.Add(handle);
        return true;
    }

    public bool RemoveListener(string name, MessageHandle handle)
    {
        MessageInfo info;
        if (string.IsNullOrEmpty(name) || handle == null || !m_messages.TryGetValue(name, out info)) return false;
        return info.handles.Remove(handle);
    }

    /// <summary>
    /// Sends to the listeners now. Returns false when nobody listens or the send is blocked.
    /// </summary>
    public bool SendMessage(object sender, string name, params object[] param)
    {
        MessageInfo info;
        if (string.IsNullOrEmpty(name) || !m_messages.TryGetValue(name, out info) || info.handles.Count == 0) return false;
        if (info.isBlock && info.sending) return false;

        var msg = new GameMessage(name, info.isBlock, info.isSingle);
        msg.ID = ++m_lastID;
        msg.SendTime = System.DateTime.Now.Ticks / System.TimeSpan.TicksPerMillisecond;
        msg.Sender = sender;
        msg.Param = param;

        var handles = info.handles.ToArray();
        bool wasSending = info.sending;
        info.sending = true;
        try
        {
            for (int i = 0; i < handles.Length; ++i)
            {
                if (!info.handles.Contains(handles[i])) continue;
                try
                {
                    handles[i](msg);
                }
                catch (System.Exception ex)
                {
                    UnityEngine.Debug.LogException(ex);
                }
            }
        }
        finally
        {
            info.sending = wasSending;
        }
        return true;
    }
}
