global using SceneBase = IScene;
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Loads each scene once from its view "Scene/&lt;TypeName&gt;" (the view's root carries the scene
/// component) and keeps one of them open as Current.
/// </summary>
public class SceneMgr : Singleton<SceneMgr>
{
    Dictionary<Type, IScene> m_scenes = new Dictionary<Type, IScene>();

    public IScene Current { get; private set; }

    /// <summary>
    /// The scene of type T, loaded and initialised but not opened; null when its view is missing.
    /// </summary>
    public T LoadScene<T>() where T : IScene
    {
        T scene = GetScene<T>();
        if (scene != null)
            return scene;
        GameObject res = ResourceMgr.Load<GameObject>("Scene/" + typeof(T).Name);
        if (res == null)
            return null;
        GameObject go = UnityEngine.Object.Instantiate<GameObject>(res);
        go.name = typeof(T).Name;
        scene = go.GetComponent<T>();
        scene.Init(); // while active, as Unity's prefab is: Init looks up active children (PracticeView's thunders)
        go.SetActive(false);
        m_scenes[typeof(T)] = scene;
        return scene;
    }

    public T GetScene<T>() where T : IScene
    {
        IScene scene;
        m_scenes.TryGetValue(typeof(T), out scene);
        return scene as T;
    }

    public void Open<T>(Action<T> cb = null) where T : IScene
    {
        CloseCurrent();
        T scene = LoadScene<T>();
        if (scene == null)
            return;
        Current = scene;
        scene.gameObject.SetActive(true);
        scene.Open();
        if (cb != null)
            cb(scene);
    }

    public void CloseCurrent()
    {
        if (Current == null)
            return;
        Current.Close();
        Current.gameObject.SetActive(false);
        Current = null;
    }

    public void CurrentEnableAudio(bool enable)
    {
        if (Current == null)
            return;
        foreach (AudioSource au in Current.GetComponentsInChildren<AudioSource>(true))
            au.enabled = enable;
    }
}
