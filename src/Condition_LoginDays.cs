/// <summary>
/// Checks the player's login day count against a target read from the first parameter, which also
/// fills the description; a non-numeric value makes the target 0.
/// </summary>
public class Condition_LoginDays : ConditionBase
{
    public Condition_LoginDays()
    {
        ID = 5;
    }

    protected override void ParseParam(object[] param)
    {
        if (null == param)
        {
            return;
        }
        int loginDays = 0;
        string t1 = param[0].ToString();
        int.TryParse(t1, out loginDays);
        this.MaxProcess = loginDays;
        this.Desc = string.Format("登录{0}天", loginDays);
    }

    protected override bool OnVerify()
    {
        CurProcess = Player.Current.LoginDays;
        return CurProcess >= MaxProcess;
    }
}
