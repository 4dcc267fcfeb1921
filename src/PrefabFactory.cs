/*
 * Keeps one factory alive across scene loads; id lookups take the first match in the serialized
 * lists. CreateClothingPrefab and CreateGunPrefab return new instances, while HeadPrefab and
 * BodyPrefab return the prefabs themselves. An unknown clothing id leaves Find with null, so
 * CreateClothingPrefab throws.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds the character and gun art: clothing and heads by id, the two bodies, guns by type.
/// </summary>
public class PrefabFactory : MonoBehaviour
{
	private static PrefabFactory instance;

	[SerializeField] private List<Clothing> clothingPrefabs;
	[SerializeField] private List<Head> headPrefabs;
	[SerializeField] private Body maleBody;
	[SerializeField] private Body femaleBody;
	// By Gun.Type.
	[SerializeField] private GameObject[] gunPrefabs;

	private Dictionary<Color, Material> skinMaterials = new Dictionary<Color, Material>();

	public static PrefabFactory Instance()
	{
		return instance;
	}

	void Awake()
	{
		instance = this;
		DontDestroyOnLoad(gameObject);
	}

	public List<string> ClothingIds()
	{
		// Both overloads build a new list on each call, so callers may change it freely.
		return clothingPrefabs.ConvertAll(c => c.id);
	}

	public List<string> ClothingIds(Clothing.Type type)
	{
		return clothingPrefabs.FindAll(c => c.type == type).ConvertAll(c => c.id);
	}

	public GameObject CreateClothingPrefab(string id)
	{
		return Instantiate(clothingPrefabs.Find(c => c.id == id).gameObject);
	}

	public Head HeadPrefab(string id)
	{
		return headPrefabs.Find(h => h.id == id);
	}

	public Body BodyPrefab(bool male)
	{
		return male ? maleBody : femaleBody;
	}

	public GameObject CreateGunPrefab(Gun.Type type)
	{
		// gunPrefabs needs an entry at every Gun.Type index asked for.
		return Instantiate(gunPrefabs[(int)type]);
	}

	// One shared material per skin colour.
	public Material SkinMaterial(Color color, Material baseMaterial)
	{
		Material material;
		// Cached by colour only: a later call with the same colour but another base material gets
		// the first material, and no material is ever freed.
		if (!skinMaterials.TryGetValue(color, out material))
		{
			material = new Material(baseMaterial);
			material.color = color;
			skinMaterials[color] = material;
		}
		return material;
	}
}
