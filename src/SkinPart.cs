using UnityEngine;

public class SkinPart : MonoBehaviour
{
    public Material Colorize(Color color)
    {
        Material material = null;

		foreach (MeshRenderer mr in GetComponentsInChildren<MeshRenderer>(true))
        {
            if (material != null)
            {
				Destroy(mr.material);
                mr.sharedMaterial = material;
            }
            else
            {
				material = PrefabFactory.Instance().SkinMaterial(color, mr.material);
                Destroy(mr.material);
                mr.sharedMaterial = material;
            }
        }

        return material;
    }

    public void ShareMaterial(Material sharedMaterial)
    {
        foreach (MeshRenderer mr in GetComponentsInChildren<MeshRenderer>(true))
        {
            Destroy(mr.material);
            mr.sharedMaterial = sharedMaterial;
        }
    }

    void OnDestroy()
    {
#if UNITY_IOS
		foreach (MeshRenderer mr in GetComponentsInChildren<MeshRenderer>())
		{
			Destroy(mr.material);
		}
#endif
    }
}
