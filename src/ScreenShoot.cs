/*
 * Saves a PNG of the main camera at resWidth by resHeight, whatever the screen size, by rendering
 * into an offscreen texture. Files go to Universal Sandbox/Screenshots under GlobalCommand's
 * storage directory. Each name carries the size and a timestamp to the second.
 */
using System;
using System.IO;
using UnityEngine;

public class ScreenShoot : MonoBehaviour
{
    private bool takeHiResShot;
    public int resWidth = 1920;
    public int resHeight = 1080;

    private void Awake ()
    {
       
    }


    public static string ScreenShotName(int width, int height) {
        // With the defaults this gives a name of the form screen_1920x1080_yyyy-MM-dd_HH-mm-ss.png
        // inside the created directory.
        return string.Format("{0}/screen_{1}x{2}_{3}.png", 
            GlobalCommand.CreateDirectoryIfNotExists(GlobalCommand.GetStorageDirectory()+"/Universal Sandbox/Screenshots/"), 
            width, height, 
            System.DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss"));
    }

    public void TakeScreenShot()
    {
        // The flag rejects a new shot while one is running. It is cleared on success and on any
        // exception.
        if (takeHiResShot) return;
        takeHiResShot = true;
        

        try
        {

            Camera camera = Camera.main;
            RenderTexture renderTexture = new RenderTexture(resWidth, resHeight, 24);
            camera.targetTexture = renderTexture;
            Texture2D screenShot = new Texture2D(resWidth, resHeight, TextureFormat.RGB24, false);
            camera.Render();
            // ReadPixels copies from the active render texture, so that texture must be set first
            // and then reset to null. Clearing targetTexture returns the camera to the screen.
            RenderTexture.active = renderTexture;
            screenShot.ReadPixels(new Rect(0, 0, resWidth, resHeight), 0, 0);
            camera.targetTexture = null;
            RenderTexture.active = null; 
            Destroy(renderTexture);
            byte[] bytes = screenShot.EncodeToPNG();
            Destroy(screenShot);
            string filename = ScreenShotName(resWidth, resHeight);
            File.WriteAllBytes(filename, bytes);
            takeHiResShot = false;
        }
        catch
        {
            takeHiResShot = false;
        }

    }
}
