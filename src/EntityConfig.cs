/*
 * Base fields for entities. On load, name and desc are replaced by their LanguageConfigs text,
 * while icon, mode and the x, y position are stored as given.
 */
using SLua;
using UnityEngine;

public class EntityConfig : Config
{
    public EntityConfig()
    {
        this.Define<string>("name", (v) => { return Configs<LanguageConfigs, LanguageConfig>.Instance.Text(v.ToString()); }, null);
        this.Define<string>("icon");
        this.Define<string>("mode");
        this.Define<string>("desc", (v) => { return Configs<LanguageConfigs, LanguageConfig>.Instance.Text(v.ToString()); }, null);
        this.Define<int>("x");
        this.Define<int>("y");
    }
}
