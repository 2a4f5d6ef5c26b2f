/*
 * Gives SceneManager empty hooks to call before and after each scene load, and exposes a
 * parameterless callback field.
 */
using UnityEngine;

//世界管理器
public class WorldManager : FrameworkManager<WorldManager>
{
    public SceneLoadedCallback sceneLoadedCallback;

    public delegate void SceneLoadedCallback();

    public void Init()
    {
    }

    public void OnSceneLoadBefore()
    {
    }

    public void OnSceneLoadAfter()
    {
    }

    private void Start()
    {
    }

    private void Update()
    {
    }
}
