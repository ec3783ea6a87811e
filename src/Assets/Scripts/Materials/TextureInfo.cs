/*
 * Plain data holders that pair a named texture with alternative textures; CustomTexture also lists
 * disabled textures, and TextureSet adds a Texture2D pixel.
 */
using System;
using UnityEngine;

[Serializable]
public sealed class CustomTexture {
	public string name = null;
	public Texture texture = null;
	public Texture[] alternative = null;
	public Texture[] disable = null;
}

public sealed class TextureSet {
    public string name = null;
    public Texture original = null;
    public Texture[] alternative = null;
    public Texture2D pixel = null;
}
