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
        Object temp =  FrameworkManager<BundleManager>.Instance.LoadObject(path, typeof(T));  
        // A null load gives null; an object of another type throws InvalidCastException.
        return (T)temp;
    }

    public GameObject Instantiate(string path)
    {
        GameObject temp = LoadResource<GameObject>(path);
        GameObject obj = null;
        
        // A failed load returns null without instantiating or notifying CustomFramework.
        if(temp != null)
        {
            obj = Object.Instantiate(temp);
            Singleton<CustomFramework>.Instance.ResourceManagerInstantiate(obj);
        }
        
        return obj;
    }

    /// <summary>
    /// The result goes to the callback rather than a return value.
    /// </summary>
    public void LoadResource(string path, System.Type type, BundleManager.ResLoadDelegate callback)
    {
        FrameworkManager<BundleManager>.Instance.LoadObject(path, type , callback);  
    }
    
    public void LoadResource<T>(string path, BundleManager.ResLoadDelegate callback) where T : Object
    {
        FrameworkManager<BundleManager>.Instance.LoadObject(path,typeof(T), callback);  
    }
}
