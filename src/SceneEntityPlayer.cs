/*
 * Player role with no info UI and a lazily created mode view, whose collider stays disabled on
 * load and on every show or hide.
 */
using UnityEngine;

public class SceneEntityPlayer : TSceneRole<Role>
{
	private ScenePlayerModeView m_mode;
	
	public SceneEntityPlayer()
	{

    }

	protected override void showInfoUI()
	{
	}

    public RoleState State
    {
        get
        {
            return entity.RoleState;
        }
        set
        {
            entity.RoleState = value;
        }
    }

    public override SceneEntityModeView Mode
    {
        get
        {
            if (m_mode == null)
            {
                m_mode = new ScenePlayerModeView();
            }
            return m_mode;
        }
    }
    
	protected override void OnShow(bool bshow)
	{
		// The collider is disabled whether bshow is true or false.
		m_collider.enabled = false;
    }

	protected override void loadSceneView()
	{
		base.loadSceneView();
		m_collider.enabled = false;
	}
}
