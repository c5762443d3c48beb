/*
 * Model views loaded from a resource path; AddToScene wraps each instantiated copy in a new view,
 * and ScenePlayerModeView takes the current player's model prefab instead.
 */
using UnityEngine;

public class SceneEntityModeView : ModeViewBase<SceneEntityModeView>
{
    public SceneEntityModeView(string modestr)
    {
        mode = modestr;
    }

    protected SceneEntityModeView(GameObject go):base(go){}

    public override IModeView AddToScene(Transform parent)
    {
        GameObject go = InstantiatePrefab(parent);
        if(go != null)
        {
            return new SceneEntityModeView(go);
        }
        return null;
    }
}

class ScenePlayerModeView : SceneEntityModeView
{
    public ScenePlayerModeView():base(string.Empty)
    {
        // Replaces the prefab through the setter, which re-runs initialisation on the player's
        // model.
        ModePrefab = Player.Current.Mode.ModePrefab;
    }
}
