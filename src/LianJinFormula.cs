/*
 炼金材料解析格式
 [id,count]
 */
public class LianJinFormula : ProductGoodsFormula
{
    /// <summary>
    /// 炼金配方物品ID
    /// </summary>
    public long GoodsID { get; private set; }
    /// <summary>
    /// 配方ID
    /// </summary>
    public long ID { get; private set; }
    /// <summary>
    /// 需要放入材料的格子数量
    /// </summary>
    public int PutCount { get; private set; }
    /// <summary>
    /// 成功概率(万分比)
    /// </summary>
    public int Rate { get; private set; }
    /// <summary>
    /// 附加几率(万分比)
    /// </summary>
    public int LevelRate { get; private set; }
    /// <summary>
    /// 成功获得经验
    /// </summary>
    public long Exp { get; private set; }
    /// <summary>
    /// 炼金精通等级
    /// </summary>
    public int Level { get; private set; }
    /// <summary>
    /// 炼制时长(毫秒)
    /// </summary>
    public int Time { get; private set; }
    /// <summary>
    /// Every recipe produces one unit of the configured target item; the materials come from the
    /// config's Resource list.
    /// </summary>
    public LianJinFormula(long goodsid, LianJinFormulaConfig cfg)
    {
        GoodsID = goodsid;
        ID = cfg.Get<long>("id");
        PutCount = cfg.Get<int>("put_count");
        // Rate and LevelRate are parts per ten thousand, so 2500 means a 25% chance.
        Rate = cfg.Get<int>("rate");
        LevelRate = cfg.Get<int>("lv_rate");
        Exp = cfg.Get<long>("exp");
        Level = cfg.Get<int>("level");
        Time = cfg.Get<int>("time");
        var tid = cfg.Get<long>("target");
        Target = new RewardConfigItem(tid, 1);
        Source = cfg.Resource;
    }
}
