/*
 * A command that moves the player to a XueYu world named by its first parameter. OnParam looks the
 * world up through XueYuCore and builds the description text. The action opens XueYuScene and
 * enters the world once the scene loads, or, if that scene is already current, enters directly and
 * shows a tip when EnterWorld returns false. Clone returns a new instance with no world set.
 */
using System;

public class GameCommand_GotoXueYuWorld : CommandCell
{
	public const string _Tag = "_GotoXueYuWorld";

	private XueYuWorld m_world;

	public GameCommand_GotoXueYuWorld()
		: base("_GotoXueYuWorld", null, null)
	{
		m_action = new Action<object[]>(action);
	}

	public XueYuWorld World
	{
		get { return m_world; }
	}

	private void action(object[] p)
	{
		if (m_world == null)
		{
			return;
		}

		var current = SceneMgr.Instance.Current as XueYuScene;
		// The ID is read into a local now, so the open-scene callback enters the world that was
		// chosen at this moment.
		var wid = m_world.ID;
		if (current == null)
		{
			SceneMgr.Instance.Open<XueYuScene>(xy =>
			{
				xy.EnterWorld(wid, null);
			});
		}
		else
		{
			if (!current.EnterWorld(wid, null))
			{
				UIFlyTips.ShowTips("金身等级不足，无法传送");
			}
		}
	}

	protected override void OnParam()
	{
		// Without a usable first parameter, m_world and m_desc keep whatever values they already
		// had.
		if (m_params == null || m_params[0] == null)
		{
			return;
		}
		var p = m_params[0].ToString();
		m_world = XueYuCore.Instance.GetWorld(p);
		if (m_world == null)
		{
			m_desc = string.Format("param error[{0}]", p);
		}
		else
		{
			m_desc = string.Format("前往 [{0}级]{1}", m_world.LevelLimit, m_world.Name);
		}
	}

	public override CommandCell Clone()
	{
		return new GameCommand_GotoXueYuWorld();
	}
}
