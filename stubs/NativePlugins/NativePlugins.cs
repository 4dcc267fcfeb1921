// Stand-in for the native share plug-in: showing a sheet records it, and the next frame the user
// answers with the result a test may set (by default the user dismissed it).
using System;
using UnityEngine;
using VoxelBusters.NativePlugins;

namespace VoxelBusters.NativePlugins {
	public enum eShareResult { CLOSED, DONE }

	public class ShareSheet {
		public string Text;
		public Texture2D image;
		public void AttachImage(Texture2D image) { this.image = image; }
	}

	public class UI {
		// A popover only places the sheet on a tablet's screen.
		public void SetPopoverPointAtLastTouchPosition() { }
	}

	public class Sharing {
		public ShareSheet lastSheet;
		public eShareResult result;
		Action answer;

		public Sharing() {
			Engine.beforeUpdate += () => {
				Action a = answer;
				answer = null;
				a?.Invoke();
			};
			Engine.onReset += () => {
				lastSheet = null;
				result = eShareResult.CLOSED;
				answer = null;
			};
		}

		public void ShowView(ShareSheet sheet, Action<eShareResult> onCompletion) {
			lastSheet = sheet;
			answer = () => onCompletion(result);
		}
	}
}

public static class NPBinding {
	public static readonly UI UI = new UI();
	public static readonly Sharing Sharing = new Sharing();
}
