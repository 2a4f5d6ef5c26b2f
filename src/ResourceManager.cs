/*
 * Passes resource loads on to BundleManager.LoadObject, either returning the object or handing
 * over a ResLoadDelegate callback. Instantiate loads a GameObject prefab, clones it and reports
 * the clone to CustomFramework.
 */
using UnityEngine;

public class ResourceManager : FrameworkManager<ResourceManager>
{
    public ResourceManager() {
    }

	public Object LoadResource(string path,System.Type type)
    {
        return FrameworkManager<BundleManager>.Instance.LoadObject(path, type);  
    }

    public T LoadResource<T>(string path) where T : Object
    {
        // This is a hard cast, so a loaded object of another type throws InvalidCastException,
        // while a null result stays null.
        return (T)FrameworkManager<BundleManager>.Instance.LoadObject(path, typeof(T));
    }

    public GameObject Instantiate(string path)
    {
        GameObject prefab = LoadResource<GameObject>(path);
        GameObject obj = null;
        
        // A prefab that fails to load yields null, and CustomFramework is not told.
        if(prefab != null)
        {
            obj = Object.Instantiate(prefab);
            Singleton<CustomFramework>.Instance.ResourceManagerInstantiate(obj);
        }
        
        return obj;
    }

    public void LoadResource(string path, System.Type type, BundleManager.ResLoadDelegate callback)
    {
        FrameworkManager<BundleManager>.Instance.LoadObject(path, type , callback);  
    }
    
    public void LoadResource<T>(string path, BundleManager.ResLoadDelegate callback) where T : Object
    {
        FrameworkManager<BundleManager>.Instance.LoadObject(path,typeof(T), callback);  
    }
}
