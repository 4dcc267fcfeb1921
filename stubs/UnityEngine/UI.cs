// Stand-in for the Unity engine: the UI (canvas, texts, images, buttons, sliders), pointer events and UnityEvent, as data holders.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine {
	public class Canvas : Behaviour {
		public Camera worldCamera;
		public Rect pixelRect => new Rect(0f, 0f, Screen.width, Screen.height);
	}

	public class CanvasGroup : Behaviour {
		public float alpha = 1f;
	}
}

namespace UnityEngine.UI {
	public class Graphic : MonoBehaviour {
		internal static HashSet<Graphic> dirty = new HashSet<Graphic>();
		public Color color = Color.white;
		public Material material;

		protected virtual void OnEnable() { SetMaterialDirty(); }
		public virtual Material GetModifiedMaterial(Material baseMaterial) => baseMaterial;
		public virtual void SetMaterialDirty() { dirty.Add(this); }

		// End of frame: the materials of the graphics marked dirty are rebuilt.
		internal static void Rebuild() {
			Graphic[] due = dirty.ToArray();
			dirty.Clear();
			foreach (Graphic g in due) {
				if (g == null || !g.isActiveAndEnabled) continue;
				try { g.GetModifiedMaterial(g.material); } catch (Exception e) { Debug.LogException(e); }
			}
		}
	}

	public class Text : Graphic {
		public string text = "";
	}

	public class Image : Graphic {
		public float fillAmount = 1f;
	}

	public class Button : MonoBehaviour {
		public UnityEvent onClick = new UnityEvent();
	}

	public class Slider : MonoBehaviour {
		/// <summary>
		/// A plain field here, with no clamping to a range and no onValueChanged call, unlike
		/// Unity's Slider.
		/// </summary>
		public float value;
	}
}

namespace UnityEngine.Events {
	public delegate void UnityAction();

	[Serializable]
	public class UnityEvent {
		List<UnityAction> listeners = new List<UnityAction>();

		public void AddListener(UnityAction call) { listeners.Add(call); }
		public void Invoke() { foreach (UnityAction a in listeners.ToArray()) a(); }
	}
}

namespace UnityEngine.EventSystems {
	public class PointerEventData { }

	public interface IPointerDownHandler {
		void OnPointerDown(PointerEventData eventData);
	}

	public interface IPointerUpHandler {
		void OnPointerUp(PointerEventData eventData);
	}
}
