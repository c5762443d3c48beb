/*
 * Shows a clock-mismatch notice made of a localized description, the local time, the web time and
 * the difference between them. Each value is filled into its own localized format string. The
 * values are computed once per OnOpen and are not refreshed while the window stays up. The format
 * strings are localized in place once per process, behind a static flag.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIDateTimeError : Window
{
    private static bool s_initedWord;
    private static string sys_datetimeerror_desc = "sys_datetimeerror_desc";
    private static string sys_datetimeerror_local = "sys_datetimeerror_local";
    private static string sys_datetimeerror_web = "sys_datetimeerror_web";
    private static string sys_datetimeerror_diff = "sys_datetimeerror_diff";


    private Text m_desc = null;
    private Text m_local = null;
    private Text m_web = null;
    private Text m_diff = null;


    private void m_initWord()
    {
        // The fields hold keys until the first init and localized text after it, so translating
        // twice would look up the translated text as a key.
        if (s_initedWord) return;
        s_initedWord = true;
        sys_datetimeerror_desc = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(sys_datetimeerror_desc);
        sys_datetimeerror_local = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(sys_datetimeerror_local);
        sys_datetimeerror_web = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(sys_datetimeerror_web);
        sys_datetimeerror_diff = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(sys_datetimeerror_diff);
    }

    protected override bool OnInit()
    {
        m_initWord();
        base.OnInit();
        m_desc = transform.GetChild<Text>("Text");
        m_local = transform.GetChild<Text>("Local");
        m_web = transform.GetChild<Text>("Web");
        m_diff = transform.GetChild<Text>("Diff");
        return true;
    }


    protected override bool OnOpen(object[] param)
    {
        if (m_desc != null)
        {
            m_desc.text = sys_datetimeerror_desc;
        }
        if (m_diff != null)
        {
            // The difference is scaled by 0.001 before formatting, so a stored 2500 is shown as
            // 2.5.
            m_diff.text = string.Format(sys_datetimeerror_diff, DateTimeManager.WebDiffTS * 0.001f);
        }
        if (m_local != null)
        {
            
            var ts = DateTimeManager.Ts2DateTime(DateTimeManager.DatetimeNow).ToString("yyyy/MM/dd HH:mm:ss");
            m_local.text = string.Format(sys_datetimeerror_local, ts);
        }
        if (m_web != null)
        {
            var w = DateTimeManager.WebNow;
            // A web time of zero or below falls back to DateTimeManager.Now, so the Web line
            // always shows some time.
            if (w <= 0)
            {
                w = DateTimeManager.Now;
            }
            // Both time lines use the same fixed pattern, so local and web values line up for
            // comparison.
            var ts = DateTimeManager.Ts2DateTime(w).ToString("yyyy/MM/dd HH:mm:ss");
            m_web.text = string.Format(sys_datetimeerror_web, ts);
        }
        return true;
    }
}
