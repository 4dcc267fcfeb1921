using UnityEngine;

public class ShadowsOffForAmazon : MonoBehaviour
{
#if AMAZON
	void Awake()
	{
        Light light = this.GetComponent<Light>();
	    if (light != null)
	    {
	        light.shadows = LightShadows.None;
	    }
	}
#endif
}
