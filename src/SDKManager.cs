using System;
using System.Globalization;
using UnityEngine;

/// <summary>
/// 蓝牙枪的原生插件桥。调用经 Java 桥进入插件，插件的回复以 SendMessage 发到本对象（按名字查找），
/// 所以对象不随场景销毁。
/// </summary>
public class SDKManager : SingletonMonoBehaviour<SDKManager>
{
    private const string PLUGIN_CLASS = "com.example.ble.BlePlugin";

    public static bool isConnected;
    // Set with the connection state: the gun that answers is the one the game drives.
    public static bool isRight;
    // Guns used when a map lists none (DBGun ids).
    public static int[] defaultGuns = { 1, 2 };

    public static bool isAutoConnect
    {
        get { return CommonData.IsAutoConnectBle; }
        set { CommonData.IsAutoConnectBle = value; }
    }

    public Action<string> onBleList;
    public Action<bool> onState;
    public Action onKey1;
    public Action onKey2;
    public Action onKey3;
    public Action onKey4;
    public Action onKey5;
    public Action onKey6;
    public Action onKey7;
    public Action onKey8;
    public Action onKey9;
    public Action onKey10;
    public Action<float, float> onRocker;

    private AndroidJavaClass m_Plugin;

    private void Awake()
    {
        gameObject.AddComponent<DontDestroy>();
    }

    public override void Init()
    {
        base.Init();
        m_Plugin = new AndroidJavaClass(PLUGIN_CLASS);
        // The plugin answers to this object by name.
        m_Plugin.CallStatic("Init", gameObject.name);
    }

    public void SendNativeMessage(string method, string param = "")
    {
        if (string.IsNullOrEmpty(param))
        {
            m_Plugin.CallStatic(method);
        }
        else
        {
            m_Plugin.CallStatic(method, param);
        }
    }

    /// <summary>
    /// 退出关卡时清空按键和摇杆回调
    /// </summary>
    public void Clear()
    {
        onKey1 = onKey2 = onKey3 = onKey4 = onKey5 = null;
        onKey6 = onKey7 = onKey8 = onKey9 = onKey10 = null;
        onRocker = null;
    }

    #region 插件回复
    // "name,addr,state,self;..."
    private void OnBleList(string list)
    {
        if (onBleList != null)
        {
            onBleList(list);
        }
    }

    // "true" when the gun is connected, "false" when it is lost.
    private void OnState(string state)
    {
        isConnected = isRight = state == "true";
        if (onState != null)
        {
            onState(isConnected);
        }
    }

    // The key number, 1 to 10.
    private void OnKey(string key)
    {
        Action[] keys = { onKey1, onKey2, onKey3, onKey4, onKey5, onKey6, onKey7, onKey8, onKey9, onKey10 };
        Action cb = keys[int.Parse(key) - 1];
        if (cb != null)
        {
            cb();
        }
    }

    // "x,y" of the stick.
    private void OnRocker(string value)
    {
        string[] xy = value.Split(',');
        if (onRocker != null)
        {
            onRocker(float.Parse(xy[0], CultureInfo.InvariantCulture), float.Parse(xy[1], CultureInfo.InvariantCulture));
        }
    }
    #endregion
}
