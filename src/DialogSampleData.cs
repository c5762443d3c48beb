/// <summary>
/// One line of a dialog sample: its text, tips, speaking role and side.
/// </summary>
public class DialogSampleData
{
    public string text;
    public string tips;
    public string roleID;
    public UIDialog.RoleSide side;
}
