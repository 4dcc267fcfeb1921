/*
 * Replaces the sibling Text with the localized string for its id on Start, and keeps the existing
 * text when the lookup comes back empty.
 */
using UnityEngine;
using UnityEngine.UI;

public class LocalizedString : MonoBehaviour 
{
	[SerializeField]
	string id;
	[SerializeField]
	bool allCaps = true;

	// Use this for initialization
	void Start () 
	{
		Text t = GetComponent<Text>();
		if(t != null) 
		{
			string s = Localizer.String(id, allCaps);
			if(!string.IsNullOrEmpty(s)) 
			{
				t.text = s;
			}
		}
	}
}
