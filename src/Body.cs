using UnityEngine;

/// <summary>
/// A character's body (an Animator in its children): the head, clothing and gun are rigged
/// onto its bones.
/// </summary>
public class Body : MonoBehaviour
{
	// The bone the upper body turns about when aiming up, once rigged.
	public Transform aimUpPivot;

	public static Body Create(bool male)
	{
		return Instantiate(PrefabFactory.Instance().BodyPrefab(male));
	}

	// The head colours its skin and the body's skin shares that material.
	public void RigHead(Head head)
	{
		Material skin = head.GetComponentInChildren<SkinPart>().Colorize(head.skinColor);
		foreach (SkinPart part in GetComponentsInChildren<SkinPart>(true))
			part.ShareMaterial(skin);
		Rig(head.transform, "HeadBone");
	}

	public void RigAimUpPivot()
	{
		aimUpPivot = Util.FindChildRecursive(transform, "AimUpPivot");
	}

	// replace: takes off what this type held before; show: worn visibly or not.
	public void RigClothing(Clothing clothing, bool replace, bool show)
	{
		if (replace)
			foreach (Clothing worn in GetComponentsInChildren<Clothing>(true))
				if (worn.type == clothing.type && worn != clothing)
					worn.Recycle();
		clothing.transform.SetParent(transform, false);
		clothing.gameObject.SetActive(show);
	}

	public void RigGun(Gun gun)
	{
		Rig(gun.transform, "HandBone");
	}

	public void ShowShootingHead()
	{
		GetComponentInChildren<Head>().ShowShooting(true);
	}

	private void Rig(Transform part, string bone)
	{
		part.SetParent(Util.FindChildRecursive(transform, bone), false);
	}
}
