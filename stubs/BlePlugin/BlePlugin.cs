// Stands in for the native Bluetooth plugin: a device with two guns in range, answering the game through SendMessage.
using System.Globalization;
using System.Linq;
using UnityEngine;

namespace com.example.ble
{
    public static class BlePlugin
    {
        // The guns in range: name, address.
        static readonly string[][] s_Guns = { new[] { "talbelio", "00:1A:7D:DA:71:01" }, new[] { "zegan", "00:1A:7D:DA:71:02" } };
        static string s_Receiver;
        static string s_Connected;
        static BleScan s_Scan;

        // The game object that hears the answers.
        public static void Init(string receiver)
        {
            s_Receiver = receiver;
        }

        // Starts a scan, which reports the guns in range until StopLeScan.
        public static void BleList()
        {
            if (s_Scan == null)
            {
                GameObject go = new GameObject("BleScan");
                Object.DontDestroyOnLoad(go);
                s_Scan = go.AddComponent<BleScan>();
            }
        }

        public static void StopLeScan()
        {
            if (s_Scan != null)
            {
                Object.Destroy(s_Scan.gameObject);
                s_Scan = null;
            }
        }

        public static void BleSelect(string addr)
        {
            s_Connected = addr;
            Send("OnState", "true");
        }

        // Connects the gun of that name.
        public static void BleAutoSelect(string name)
        {
            string[] gun = s_Guns.FirstOrDefault(g => g[0] == name);
            if (gun != null)
            {
                BleSelect(gun[1]);
            }
        }

        // For the player: a key (1 to 10) of the connected gun.
        public static void PressKey(int key)
        {
            if (s_Connected != null)
            {
                Send("OnKey", key.ToString());
            }
        }

        // For the player: the connected gun's stick.
        public static void MoveStick(float x, float y)
        {
            if (s_Connected != null)
            {
                Send("OnRocker", x.ToString(CultureInfo.InvariantCulture) + "," + y.ToString(CultureInfo.InvariantCulture));
            }
        }

        // "name,addr,state,self;...": state 2 and self true for the gun linked to this phone, state 0 for a free one.
        internal static string List()
        {
            return string.Join(";", s_Guns.Select(g => g[0] + "," + g[1] + (g[1] == s_Connected ? ",2,true" : ",0,false")));
        }

        internal static void Send(string method, string arg)
        {
            GameObject go = GameObject.Find(s_Receiver);
            if (go != null)
            {
                go.SendMessage(method, arg);
            }
            else
            {
                Debug.Log("SendMessage: object " + s_Receiver + " not found!");
            }
        }
    }

    // The running scan: reports the guns once a second, from the next frame on.
    public class BleScan : MonoBehaviour
    {
        float m_Next;

        void Update()
        {
            if (Time.unscaledTime >= m_Next)
            {
                m_Next = Time.unscaledTime + 1;
                BlePlugin.Send("OnBleList", BlePlugin.List());
            }
        }
    }
}
