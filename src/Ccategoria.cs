/*
 * Describes one question category: its literal is a locale key resolved into nombre, and its
 * texture is loaded from Resources when a path is given.
 */
using UnityEngine;

public class Ccategoria
{
	public int id;
	public string literal;
	public string nombre;
	public string imageRes;
	public Texture2D image;
	
	public Ccategoria(int i, string lit, string imR)
	{
		id = i;
		
		literal = lit;
		nombre = LocaleManager.getLiteral(literal);
		
		imageRes = imR;
		if (!string.IsNullOrEmpty(imageRes))
		{
			image = (Texture2D)Resources.Load(imageRes);
		}
	}
}
