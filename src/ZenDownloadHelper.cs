/*
 * Downloads an image and shows it in a UI Image once it has arrived.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public static class ZenDownloadHelper
{
    public static void GetImageFromUrl(Image target, string url)
    {
        // Returns without starting anything when there is no target, no URL or no
        // TemplateWarpClient._wc to host the coroutine.
        if (target == null || string.IsNullOrEmpty(url) || TemplateWarpClient._wc == null)
        {
            return;
        }
        // The coroutine runs on TemplateWarpClient._wc, so Unity stops the download if that object
        // is destroyed or deactivated.
        TemplateWarpClient._wc.StartCoroutine(Download(target, url));
    }

    private static IEnumerator Download(Image target, string url)
    {
        using (WWW www = new WWW(url))
        {
            yield return www;
            if (!string.IsNullOrEmpty(www.error))
            {
                UIHelper.Log("GetImageFromUrl " + url + ": " + www.error, true);
            }
            else if (target != null)
            {
                // The Image is checked again because it may have been destroyed while the download
                // was pending.
                Texture2D texture = www.texture;
                // The sprite covers the whole texture with its pivot at the centre.
                target.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
            }
        }
    }
}
