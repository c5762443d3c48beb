/*
 * Reads "world_level" into WorldConfig entries. Each entry has a translated name, a background,
 * level values, reward, count and rate fields, and flagged process, visit count and last visit
 * time.
 */
using System;

public class WorldConfigs : Configs<WorldConfigs, WorldConfig>
{
    public override string GetConfigName()
    {
        return "world_level";
    }

}



[Serializable]
public class WorldConfig : Config
{
    public WorldConfig()
    {
        // Only name is replaced by LanguageConfigs text on load; the other fields keep their table
        // values.
        this.Define<string>("name", (v) => { return Configs<LanguageConfigs, LanguageConfig>.Instance.Text(v.ToString()); }, null);
        this.Define<string>("bg");          //背景图
        this.Define<int>("level");          //修复进度
        this.Define<int>("level_step");     //前面每一级的修复进度累加值
        this.Define<int>("count");
        this.Define<int>("process", ConfigValue.KeyFlag);    //世界进度
        this.Define<float>("power_inc");    //兑换战斗力属性值
        this.Define<int>("reward");         //随机奖励1
        this.Define<int>("reward_count");
        this.Define<int>("rate1");          //概率1
        this.Define<int>("random_reward");  //随机奖励2
        this.Define<int>("random_count");
        this.Define<int>("rate2");          //概率2
        this.Define<int>("unlimited");      //不限制最大次数，单独产出一只怪物
        this.Define<int>("finish_reward");  //首次通关奖励
        this.Define<int>("finish_reward_count");
        this.Define<int>("visit_count", ConfigValue.KeyFlag);    //已探索次数
        this.Define<Int64>("last_visit_time", ConfigValue.KeyFlag);  //上次探索时间
    }
}
