/*
 * Binds a Mine entity to the scene: on load it sets the info UI's type name, subscribes to state,
 * level-up and invasion-win events, then applies the current level and state. An invasion win
 * reports the entity to the world as visited.
 */
using UnityEngine;
using UnityEngine.UI;

public class SceneEntityMine : TSceneEntity<Mine>
{
	public SceneEntityMine()
	{
	}

	public virtual MineType MineType
	{
		get
		{
			return entity.mineType;
		}
	}

	protected override void loadSceneView()
	{
		base.loadSceneView();
		m_infoUI.TypeName = entity.KeyWord;

		// Removing before adding keeps a repeated load from subscribing the handler twice.
		entity.OnState -= onConstructionState;
		entity.OnState += onConstructionState;
		
		entity.OnLevelUp -= onLevel;
		entity.OnLevelUp += onLevel;

        entity.OnInvasionWin -= on_OnInvasionWin;
        entity.OnInvasionWin += on_OnInvasionWin;

        onLevel();
		onConstructionState();
	}

    private void on_OnInvasionWin()
    {
        m_scene.World.OnVistitEntity(entity);
    }

	private void onLevel()
	{
		if (m_infoUI == null)
			return;
		
		m_infoUI.Level = Level;
	}
	
	private void onConstructionState()
	{
		if (m_infoUI == null)
			return;
		
		if (entity.State == ConstructionState.Destroy)
		{
			m_infoUI.SetState(SceneEntityInfoUI.ShowState.Destroy);
		}
		else if (entity.State == ConstructionState.Invasion)
		{
			m_infoUI.SetState(SceneEntityInfoUI.ShowState.Invasion);
            // During invasion the shown level is forced to 0, overriding what onLevel set.
            m_infoUI.Level = 0;
		}
		else
			m_infoUI.SetState(SceneEntityInfoUI.ShowState.Non);
	}
}
