/*
 * Registers the game's named commands at init. Each CommandCell pairs a key and a label with a
 * handler over an object array. Handlers cast their parameters and quietly do nothing on empty
 * input or the wrong types. Upgrade and repair open one window per construction in the array.
 * Workshop, talk and shop use only the first entry, and battle reads a callback followed by
 * battlers. The go-to-world command is its own class with its own tag constant.
 */
using System;

public class GameCommands : Singleton<GameCommands>
{
	public readonly string _PrepairConstruction = "_PrepairConstruction";
	public readonly string _UpgradeConstruction = "_UpgradeConstruction";
	public readonly string _WorkshopInfo = "_WorkshopInfo";
	
	public readonly string _TalkWithRole = "_TalkWithRole";

	public readonly string _GotoMainScene = "_GotoMainScene";
	public readonly string _GotoXueYuWorld = "_GotoXueYuWorld";

	public readonly string _BattleWith = "_BattleWith";

	public readonly string _BuyGoods = "_BuyGoods";

	protected override bool OnInit(object param)
	{
		Commands.Add(new CommandCell(_UpgradeConstruction, "升级", construction =>
		{
			if (construction == null || construction.Length == 0)
			{
				return;
			}
			// Each entry that is a ConstructionEntity opens its own window. Entries of other types
			// are skipped.
			for (var i = 0; i < construction.Length; i++)
			{
				var c = construction[i] as ConstructionEntity;
				if (c != null)
				{
					WindowsRoot.Open<UIUpgradeConstruction>(c);
				}
			}
		}));
		Commands.Add(new CommandCell(_PrepairConstruction, "维修", construction =>
		{
			if (construction == null || construction.Length == 0)
			{
				return;
			}
			for (var i = 0; i < construction.Length; i++)
			{
				var c = construction[i] as ConstructionEntity;
				if (c != null)
				{
					WindowsRoot.Open<UIPrepair>(c);
				}
			}
		}));
		Commands.Add(new CommandCell(_WorkshopInfo, "工坊", construction =>
		{
			if (construction == null || construction.Length == 0)
			{
				return;
			}
			var c = construction[0] as BuildingWorkshop;
			if (c != null)
			{
				WindowsRoot.Open<UIWorkshop>(c);
			}
		}));

		Commands.Add(new CommandCell(_TalkWithRole, "交谈", role =>
		{
			if (role == null || role.Length == 0)
			{
				return;
			}

			// A Role takes precedence. Otherwise a construction entity in the same slot talks with
			// its owner.
			var r = role[0] as Role;
			if (r != null)
			{
				r.Hello();
			}
			else
			{
				var c = role[0] as ConstructionEntity;
				if (c != null)
				{
					c.TalkWithOwner();
				}
			}
		}));

		Commands.Add(new CommandCell(_GotoMainScene, "返回洞府", role =>
		{
			// If the main scene is already current, nothing happens. Otherwise all windows close
			// and the current scene closes before the main scene opens.
			var sceneKey = SceneMgr.Instance.Current;
			if (sceneKey is MainScene)
			{
				return;
			}
			WindowsRoot.CloseAll();
			SceneMgr.Instance.CloseCurrent();
			SceneMgr.Instance.Open<MainScene>(null);
		}));
		Commands.Add(new GameCommand_GotoXueYuWorld());

		Commands.Add(new CommandCell(_BattleWith, "战斗", p =>
		{
			// The array needs the Action<int> result callback first and at least one battler after
			// it. For example, {callback, a, b} gives battlers [a, b]. An entry that is not an
			// IBattleRole leaves a null slot at its own position.
			if (p == null || p.Length < 2)
			{
				return;
			}
			var result = p[0] as Action<int>;
			if (result == null)
			{
				return;
			}
			var battlers = new IBattleRole[p.Length - 1];
			for (int i = 1; i < p.Length; i++)
			{
				var battler = p[i] as IBattleRole;
				if (battler != null)
				{
					battlers[i - 1] = battler;
				}
			}
			var battle = BattleCore.BattleWithPlayer(BattleCore.Type.Normal, battlers);
			// The callback is attached to the battle's OnFightEnd before the battle window opens.
			battle.OnFightEnd += result;
			WindowsRoot.Open<UIBattle>(battle);
		}));

		Commands.Add(new CommandCell(_BuyGoods, "买东西", p =>
		{
			if (p == null || p.Length < 1)
			{
				return;
			}
			var building = p[0] as Building;
			if (building == null)
			{
				return;
			}
			WindowsRoot.Open<UIBuildingShop>(building);
		}));

		return base.OnInit(param);
	}

}
