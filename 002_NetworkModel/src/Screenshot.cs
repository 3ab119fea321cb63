/*
 * Captures a screen rectangle into a JPEG file, gating the write on a permission check. SaveOnDisk
 * stores a single static callback and starts CheckPermissionAndSave, which either reuses a cached
 * grant or spawns a temporary WriteFilePermission object and polls it once per frame. Capture
 * waits for the end of the frame before ReadPixels. The callback fires once with the outcome and
 * is then cleared, so a second SaveOnDisk before the first finishes replaces the first callback.
 */
using System.IO;
using UnityEngine;

public static class Screenshot
{
    private static bool hasAccess;
    private static System.Action<bool> callback;

    public static Texture2D GetScreenshot(Rect screenRect)
    {
        // Fractional sizes round up, so a 100.5-wide rect gives a 101-pixel-wide texture.
        int widthScaled = Mathf.CeilToInt(screenRect.width);
        int heightScaled = Mathf.CeilToInt(screenRect.height);

        Texture2D texScreenshot = new Texture2D(widthScaled, heightScaled, TextureFormat.ARGB32, false);

        texScreenshot.ReadPixels(screenRect, 0, 0);
        texScreenshot.Apply();

        return texScreenshot;
    }

    public static void SaveOnDisk(string filePath, Rect screenRect, System.Action<bool> callback = null)
    {
        Screenshot.callback = callback;
        CoroutineStarter.StartCoroutine(CheckPermissionAndSave(filePath, screenRect));
    }

    private static System.Collections.IEnumerator takeScreenshotAndSave(string filePath, Rect screenshotRect)
    {
        Debug.Log("screenshot takeScreenshotAndSave ! " + filePath);

        yield return new WaitForEndOfFrame();
        var texture = GetScreenshot(screenshotRect);

        string galleryData = filePath;
        File.WriteAllBytes(galleryData, texture.EncodeToJPG());

        NotifyResultAndClearCallback(true);
    }

    private static System.Collections.IEnumerator CheckPermissionAndSave(string filePath, Rect rect)
    {
        Debug.Log("Screenshot StartCheckPermission for Android");

        if (hasAccess)
        {
            yield return takeScreenshotAndSave(filePath, rect);
            yield break;
        }

        var gameObject = new GameObject("permission");
        var permission = gameObject.AddComponent<WriteFilePermission>();

        permission.Check();

        while (!permission.isDone)
        {
            yield return new WaitForEndOfFrame();
        }

        // Only a grant sticks across calls: a denial leaves hasAccess false, so the next save
        // checks again.
        hasAccess = permission.hasAccess;

        Object.Destroy(permission.gameObject);

        if (hasAccess)
        {
            yield return takeScreenshotAndSave(filePath, rect);
        }
        else
        {
            NotifyResultAndClearCallback(false);
        }
    }

    private static void NotifyResultAndClearCallback(bool success)
    {
        if (callback != null)
        {
            callback(success);
            callback = null;
        }
    }
}
