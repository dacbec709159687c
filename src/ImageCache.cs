using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Built-in pictures by name (e.g. "FacebookDefault", the avatar before a photo loads). The art is
/// not here, so each name gets a blank placeholder, made once and handed out again.
/// </summary>
public class ImageCache
{
	private Dictionary<string, Texture2D> images = new Dictionary<string, Texture2D>();

	public Texture2D get(string name)
	{
		Texture2D image;
		if (!images.TryGetValue(name, out image)) {
			image = Resources.Load<Texture2D>(name);
			if (image == null) {
				image = new Texture2D(2, 2);
			}
			images[name] = image;
		}
		return image;
	}
}
