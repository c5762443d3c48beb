/*
 * For the scene whose ID is "XueYuScene", creates a think agent keyed by that ID and gives it no
 * cells.
 */
using UnityEngine;

public class SceneThinkAgent : ThinkAgent<XueYuScene>
{
    public SceneThinkAgent( string id) : base( id)
    {
        
    }
    public static void Load( XueYuWorld scene)
    {
        if (scene.ID == "XueYuScene")
        {
            SceneThinkAgent thinkAgent = new SceneThinkAgent(scene.ID);
        }
    }
}
