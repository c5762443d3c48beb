/*
 * Extends EntityConfig with construction fields: level, durability, visits, owner, state, power,
 * warehouse capacity, upgrade items and a translated key word.
 */
using System;
using SLua;
using UnityEngine;

public class ConstructionConfig : EntityConfig
{
    public ConstructionConfig()
    {
        // x and y are already defined by the EntityConfig constructor, which C# runs first, so
        // here only their flag is set.
        SetKeyFlag("x", ConfigValue.KeyFlag);
        SetKeyFlag("y", ConfigValue.KeyFlag);
        this.Define<int>("level",ConfigValue.KeyFlag);
        this.Define<int>("max_level");
        this.Define<int>("durable", ConfigValue.KeyFlag);
        this.Define<int>("max_durable");
        this.Define<int>("visit_count", ConfigValue.KeyFlag);
        this.Define<int>("owner", ConfigValue.KeyFlag);
        this.Define<int>("state", ConfigValue.KeyFlag);
        this.Define<int>("power");
        this.Define<int>("warehouse_capacity");
        this.Define<string>("upgrade_items");
        // Like name and desc, the key word is replaced by its LanguageConfigs text on load and has
        // no serializer.
        this.Define<string>("key_word", (v) => { return Configs<LanguageConfigs, LanguageConfig>.Instance.Text(v.ToString()); }, null);
        this.Define<Int64>("shelter_level");
    }
}
