/*
 * Carries a named message with block and single flags, plus an ID, send time, sender and
 * parameters that can each be filled in only once after construction.
 */
using UnityEngine;


public class GameMessage
{
    private string m_name;//消息名称,用于区分消息具体用途
    private int m_id = -1;//标识消息唯一Id
    private long m_sendTime = -1;//发送的时间戳
    private object m_sender = null;//发送者
    private object[] m_param = null;//通知参数
    private bool m_bBlock;
    private bool m_bSingle;
    //message
    public GameMessage(string name,bool isBlock,bool isSingle)
    {
        m_name = name;
        m_bBlock = isBlock;
        m_bSingle = isSingle;
        m_id = -1;
        m_sendTime = -1;
        m_param = null;
    }

    public string Name
    {
        get { return m_name; }
    }

    //只能被外部赋值一次
    public int ID
    {
        // Accepted only while still unset and only for positive values, so 0 or a second
        // assignment is ignored silently.
        set
        {
            if (m_id < 0 & value > 0)
            {
                m_id = value;
            }
        }
        get { return m_id; }
    }

    public bool IsBlock
    {
        get
        {
            return m_bBlock;
        }
    }

    public bool IsSingle
    {
        get
        {
            return m_bSingle;
        }
    }

    public long SendTime
    {
        set
        {
            if (m_sendTime < 0 & value > 0)
            {
                m_sendTime = value;
            }
        }

        get { return m_sendTime; }
    }

    public object Sender
    {
        // Sender and Param keep the first non-null value; assigning null never clears them.
        set
        {
            if (m_sender == null & value != null)
            {
                m_sender = value;
            }
        }
        get { return m_sender; }
    }
    //限定只能被一次赋值(只允许赋值一次是因为 很多回调会连贯赋值，允许覆盖会导致前后数据混乱)
    public object[] Param
    {
        set
        {
            if (m_param == null & value!=null)
            {
                m_param = value;
            }
        }
        get{ return m_param;}
    }
}
