/// <summary>
/// Names the "duanzao_formula" table, whose rows give a level, count, exp and target plus up to
/// five source and count pairs, source1/count1 through source5/count5; EquipFormulaConfig extends
/// this row type, so changing these keys changes equipment formulas as well.
/// </summary>
public class DuanZaoFormulaConfigs : Configs<DuanZaoFormulaConfigs, DuanZaoFormulaConfig>
{
    public override string GetConfigName()
    {
        return "duanzao_formula";
    }
}

public class DuanZaoFormulaConfig : Config
{
    public DuanZaoFormulaConfig()
    {
        this.Define<int>("level");
        this.Define<int>("count");
        this.Define<long>("exp");
        this.Define<long>("target");
        this.Define<long>("source1");
        this.Define<long>("count1");
        this.Define<long>("source2");
        this.Define<long>("count2");
        this.Define<long>("source3");
        this.Define<long>("count3");
        this.Define<long>("source4");
        this.Define<long>("count4");
        this.Define<long>("source5");
        this.Define<long>("count5");
    }
}
