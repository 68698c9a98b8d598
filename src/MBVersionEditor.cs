/*
 * Serializable containers pairing atlas textures with texture property names, and source materials
 * with one combined material.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class MB_AtlasesAndRects
{
	public Texture2D[] atlases;
	/// <summary>
	/// Not saved by Unity serialization, so it must be rebuilt after loading.
	/// </summary>
	[NonSerialized]
	public List<MB_MaterialAndUVRect> mat2rect_map;
	public string[] texPropertyNames;
}

[System.Serializable]
public class MB_MultiMaterial
{
	public List<Material> sourceMaterials = new List<Material>();
	public Material combinedMaterial;
}
