/*
 * Shows the first webcam's live image on a mesh scaled to fill an orthographic camera, and can
 * also render that camera into a RenderTexture for capture. Start sets the static Instance, sizes
 * the mesh and camera from the screen, creates the capture textures when isRendeTexture is set,
 * and then starts the webcam once permission is granted. GetRTImage and GetRTBytes read the
 * RenderTexture back into a Texture2D, so they need isRendeTexture on. OnDestroy stops the webcam
 * and frees the RenderTexture.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 对象摄像头类
/// </summary>
public class LocalCamera : MonoBehaviour
{
    /// <summary>
    /// Set in Start, so Instance is null before Start runs.
    /// </summary>
    private static LocalCamera m_Instance;
    public bool isRendeTexture = false; //是否打开摄像头纹理
    public MeshRenderer meshRenderer;//对象摄像头的OpenGLController
    public string deviceName;
    private RenderTexture selfRT;
    private RenderTexture otherRT;
    private Texture2D sendTex;
    private WebCamTexture webTex;
    private Vector2 screenSize = Vector3.zero;
    public Camera camera;
    public Image selfImage;
    public int fps = 10;
    public float scale = 1;

    public static LocalCamera Instance
    {
        get { return m_Instance; }
    }
    void Start()
    {
        m_Instance = this;
        //获取屏幕高宽
        screenSize = new Vector2(Screen.width, Screen.height);
        // The quad is screen size divided by 100 in units, and orthographic size is half the view
        // height, so height/200 makes the view exactly as tall as the quad. Example: 1080 pixels
        // gives a 10.8 unit quad and size 5.4.
        meshRenderer.transform.localScale = new Vector3((screenSize.x / 100), screenSize.y / 100, 1);//根据屏幕的高宽，改变OpenGLController的尺寸
        camera.orthographicSize = screenSize.y / 200;
        if (isRendeTexture)
        {
            selfRT = new RenderTexture(Mathf.FloorToInt(screenSize.x * scale), Mathf.FloorToInt(screenSize.y * scale), 24, RenderTextureFormat.ARGB32);
            sendTex = new Texture2D(selfRT.width, selfRT.height);
            camera.targetTexture = selfRT;
            selfImage.material.mainTexture = selfRT;
        }
        StartCoroutine(CallCamera());
    }

    /// <summary>
    /// 初始化摄像头
    /// </summary>
    /// <returns></returns>
    private IEnumerator CallCamera()
    {
        // Waits for the permission prompt; if access is refused, or no device exists, no webcam
        // texture is made.
        yield return Application.RequestUserAuthorization(UserAuthorization.WebCam);
        if (Application.HasUserAuthorization(UserAuthorization.WebCam))
        {
            if (webTex != null)
            {
                webTex.Stop();
            }
            WebCamDevice[] devices = WebCamTexture.devices;
            if (devices.Length > 0)
            {
                deviceName = devices[0].name;
                webTex = new WebCamTexture(deviceName, (int)(Screen.width * scale), (int)(Screen.height * scale), fps);
                meshRenderer.material.mainTexture = webTex;
                webTex.Play();
            }
        }
    }
    /// <summary>
    /// 获取RT纹理
    /// </summary>
    /// <returns></returns>
    public Texture2D GetRTImage()
    {
        // ReadPixels copies from RenderTexture.active, so selfRT is made active for the read and
        // the previous target is restored afterwards.
        otherRT = RenderTexture.active;
        RenderTexture.active = selfRT;
        Camera.main.Render();
        sendTex.ReadPixels(new Rect(0, 0, selfRT.width, selfRT.height), 0, 0);
        sendTex.Apply();
        RenderTexture.active = otherRT;
        byte[] bytes = sendTex.EncodeToPNG();
        Debug.Log(bytes.Length);
        return sendTex;
    }
    /// <summary>
    /// 获取RT纹理字节
    /// </summary>
    /// <returns></returns>
    public byte[] GetRTBytes()
    {
        otherRT = RenderTexture.active;
        RenderTexture.active = selfRT;
        Camera.main.Render();
        sendTex.ReadPixels(new Rect(0, 0, selfRT.width, selfRT.height), 0, 0);
        sendTex.Apply();
        RenderTexture.active = otherRT;
        return sendTex.EncodeToPNG();
    }

    private void Update()
    {
    }

    private void OnDestroy()
    {
        if (webTex != null)
        {
            webTex.Stop();
        }
        if (selfRT != null)
        {
            Destroy(selfRT);
        }
    }
}
