/*
 * Shows a picture on the Image of its object, from a sprite at hand or downloaded from an address.
 * A failed download leaves the image as it was.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace DG
{
    public enum ImageType
    {
        UIImage
    }

    public class DGPicture : MonoBehaviour
    {
        public void SetPictureWithSprite(ImageType type, Sprite sprite)
        {
            GetComponent<Image>().sprite = sprite;
        }

        public void SetPicture(ImageType type, string url)
        {
            StartCoroutine(_download(type, url));
        }

        private IEnumerator _download(ImageType type, string url)
        {
            WWW www = new WWW(url);
            yield return www;

            if (string.IsNullOrEmpty(www.error))
            {
                Texture2D texture = www.texture;
                SetPictureWithSprite(type, Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f)));
            }
        }
    }
}
