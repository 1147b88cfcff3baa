/*
 * When the component starts, shows bg.png from StreamingAssets on the image as a centered sprite.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;

namespace MomottoCrash
{
	public class TestBackgroundChangeForStreamingAsset : MonoBehaviour
	{
		[SerializeField]
		private Image _image;

		private Texture2D _texture;

		private void Start()
		{
			var path = Path.Combine(Application.streamingAssetsPath, "bg.png");

			var fileData = File.ReadAllBytes(path);
			// LoadImage replaces the 2x2 size with the decoded image's dimensions.
			_texture = new Texture2D(2, 2, TextureFormat.RGB24, false);
			_texture.LoadImage(fileData);

			var sprite = Sprite.Create(_texture, new Rect(0, 0, _texture.width, _texture.height), new Vector2(0.5f, 0.5f));

			_image.sprite = sprite;
		}
	}
}
