/// <summary>
/// Reads "workshop_formula" rows into WorkshopFormulaConfig entries.
/// </summary>
public class WorkshopFormulaConfigs : Configs<WorkshopFormulaConfigs, WorkshopFormulaConfig>
{
    public override string GetConfigName()
    {
        return "workshop_formula";
    }
}


public class WorkshopFormulaConfig: Config
{
    public WorkshopFormulaConfig()
    {
        // A target plus five numbered source and count pairs, all ints.
        this.Define<int>("target");
        this.Define<int>("source1");
        this.Define<int>("count1");
        this.Define<int>("source2");
        this.Define<int>("count2");
        this.Define<int>("source3");
        this.Define<int>("count3");
        this.Define<int>("source4");
        this.Define<int>("count4");
        this.Define<int>("source5");
        this.Define<int>("count5");
    }



}
