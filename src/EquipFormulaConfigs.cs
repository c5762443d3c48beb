/// <summary>
/// Equipment formulas reuse every forging formula key and add a text param and an int cexp.
/// </summary>
public class EquipFormulaConfigs : Configs<EquipFormulaConfigs, EquipFormulaConfig>
{
    public override string GetConfigName()
    {
        return "equip_formula";
    }
}

public class EquipFormulaConfig : DuanZaoFormulaConfig
{
    public EquipFormulaConfig()
    {
        this.Define<string>("param");
        this.Define<int>("cexp", 2);
    }
}
