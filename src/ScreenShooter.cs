/*
 * Renders a square snapshot through a dedicated camera into a RenderTexture and shares it through
 * a native share sheet. TakeScreenshoot starts a coroutine that can first wait shootPause seconds.
 * It then enables the camera and a screenshot-only GUI for one frame, renders, and switches both
 * off again. Share later copies that RenderTexture into a Texture2D, replacing the previous copy,
 * and attaches it to localized share text. Static helpers also read a RenderTexture back into a
 * Texture2D and save a texture as PNG on a background thread.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Threading;
using System.IO;
using VoxelBusters.NativePlugins;
using UnityEngine.SocialPlatforms;
using GooglePlayGames;
using Scripts.Utilities;

public class ScreenShooter : MonoBehaviour
{
    [SerializeField] RenderTexture m_texture;
    [SerializeField] GameObject m_screenshotGui;
    [SerializeField] Camera m_camera;
    [SerializeField] float shootPause;

    Texture2D screenTexture;
    string m_screenshotPath;
    NativeShare m_nativeShare;
    const string m_screenshotName = "Record.png";
    WaitForSeconds wait;
    // Use this for initialization
    void Awake()
    {
        m_nativeShare = GetComponent<NativeShare>();
        m_camera.enabled = false;
        m_screenshotGui.SetActive(false);
        // The wait is built once here, so later changes to shootPause have no effect on delayed
        // screenshots.
        wait = new WaitForSeconds(shootPause);
    }
    [ContextMenu("Take Screenshot")]
    public void TakeScreenshoot(bool pause = true)
    {
        StartCoroutine(Screenshoot(pause));
    }
    IEnumerator Screenshoot(bool pause)
    {
        if(pause)yield return wait;
        yield return CaptureScreenshot(m_camera, m_texture, m_screenshotGui);
    }
    public static IEnumerator CaptureScreenshot(Camera screenshotCamera, RenderTexture renderTexture, GameObject gui)
    {
        // An aspect of 1 makes the projection square, matching a square render texture.
        screenshotCamera.aspect = 1;

        screenshotCamera.targetTexture = renderTexture;
        screenshotCamera.enabled = true;
        gui.SetActive(true);
        // Yields one frame after activating the GUI, so it is present in the scene before the
        // manual Render call draws into the texture.
        yield return null;
        screenshotCamera.Render();

        screenshotCamera.enabled = false;
        screenshotCamera.targetTexture = null;

        gui.SetActive(false);
    }
    public void Share(string record, VoxelBusters.NativePlugins.Sharing.SharingCompletion action)
    {
        // The previous capture is destroyed before a new one is made, so repeated shares don't
        // pile up Texture2D objects.
        if (screenTexture != null) Destroy(screenTexture);
        screenTexture = ConvertRenderTextureToTexture2D(m_texture);
        string text = string.Format("{0} {1}! {2} http://onelink.example/app", Singleton<LocalizationManager>.Instance.GetTextByKey("sh_nrdescr"),
                                                                              record, Singleton<LocalizationManager>.Instance.GetTextByKey("sh_mdescr"));
        var shareSheet = new ShareSheet
        {
            Text = text,
        };
        shareSheet.AttachImage(screenTexture);
        NPBinding.UI.SetPopoverPointAtLastTouchPosition();
        NPBinding.Sharing.ShowView(shareSheet, action);

    }

    public static string SaveImageToFile(Texture2D texture, string screenshotName, System.Action<string> onComplete = null)
    {
        string screenshotPath = string.Format("{0}/{1}", Application.persistentDataPath, screenshotName);
        // PNG encoding stays on the calling thread because Unity texture calls need the main
        // thread. Only the file write moves to the worker, and onComplete runs on that worker
        // thread.
        byte[] pngBytes = texture.EncodeToPNG();
        if (File.Exists(screenshotPath))
        {
            File.Delete(screenshotPath);
        }

        new Thread(() =>
        {
            Thread.Sleep(100);

            File.WriteAllBytes(screenshotPath, pngBytes);
            if (onComplete != null)
                onComplete(screenshotPath);
        }).Start();

        return screenshotPath;
    }

    public static Texture2D ConvertRenderTextureToTexture2D(RenderTexture texture)
    {
        // RenderTexture.active is saved and restored because ReadPixels reads from whichever
        // render texture is active at the time.
        RenderTexture currentActiveRT = RenderTexture.active;

        RenderTexture.active = texture;

        Texture2D nTexture = new Texture2D(texture.width, texture.height, TextureFormat.RGB24, false);
        nTexture.ReadPixels(new Rect(0, 0, texture.width, texture.height), 0, 0, false);
        nTexture.Apply(false, false);

        RenderTexture.active = currentActiveRT;

        return nTexture;
    }
}
