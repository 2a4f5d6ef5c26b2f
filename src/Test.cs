/*
 * Debug MonoBehaviour that draws IMGUI buttons to start and stop a server and client through
 * NetManager and to send a sample ChatRequest in several ways. Start registers ReceivedHandler for
 * chat responses, and it logs each payload.
 */
using static NetMessage.Chat.Types;
using UnityEngine;

public class Test : MonoBehaviour
{
    /// <summary>
    /// Address typed into the text field. Only the Client button uses it.
    /// </summary>
    public string ip = "1";

    // Start is called before the first frame update
    void Start()
    {
        // The returned address is discarded here.
        NetManager.Instance.GetIPAdress();
        EventManager.AddEventListener<ChatResponse>(NetEvents.Client.PlayerEvent.Chat,ReceivedHandler);
    }

    private void ReceivedHandler(ChatResponse response)
    {
        Debug.Log(response.ChatData);
    }

    private ChatRequest GetData()
    {
        // Builds a new request with the same fixed text on every call.
        return new ChatRequest() { ChatData = "(111)自行车 v 巴拿马[aaaaaaaa]" };
    }

    private void OnGUI()
    {
        // Makes every control one tenth of the screen height.
        GUILayoutOption options = GUILayout.Height(Screen.height / 10);
        ip = GUILayout.TextField(ip, options);
        if (GUILayout.Button("Start Server&Client", options))
        {
            NetManager.Instance.OpenNet(NetManager.NetType.Server);
            // The local client connects to this device's own address, as returned by GetIPAdress.
            NetManager.Instance.OpenNet(NetManager.NetType.Client, NetManager.Instance.GetIPAdress());
        }
        if (GUILayout.Button("Client", options))
        {
            NetManager.Instance.OpenNet(NetManager.NetType.Client, ip);
        }
        // Each send button below uses the same sample request, either once or twice back to back,
        // with the mode numbers passed as written. Its label names the packet shape it is meant to
        // produce.
        if (GUILayout.Button("1.0完整", options))
        {
            NetManager.Instance.SendOnceToServerTest(GetData()); 
        }
        if (GUILayout.Button("0.5+0.5段包", options))
        {
            NetManager.Instance.SendOnceToServerTest(GetData(),1);
            NetManager.Instance.SendOnceToServerTest(GetData(),2);
        }
        if (GUILayout.Button("2.0粘包", options))
        {
            NetManager.Instance.SendOnceToServerTest(GetData(),3);
        }
        if (GUILayout.Button("0.1+0.9段包", options))
        {
            NetManager.Instance.SendOnceToServerTest(GetData(),4);
            NetManager.Instance.SendOnceToServerTest(GetData(),5);
        }
        if (GUILayout.Button("1.5+0.5段包", options))
        {
            NetManager.Instance.SendOnceToServerTest(GetData(),6);
            NetManager.Instance.SendOnceToServerTest(GetData(),2);
        }
        if (GUILayout.Button("0.5+1.5段包", options))
        {
            NetManager.Instance.SendOnceToServerTest(GetData(),1);
            NetManager.Instance.SendOnceToServerTest(GetData(),7);
        }
        if (GUILayout.Button("Stop Server&Client", options))
        {
            // Closes the server and the client together.
            NetManager.Instance.CloseNet(NetManager.NetType.Server);
            NetManager.Instance.CloseNet(NetManager.NetType.Client);
        }
    }
}
