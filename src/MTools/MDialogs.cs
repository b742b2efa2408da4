using UnityEngine;

namespace MTools
{
	/// <summary>
	/// Modal message with one button. It is shown through DialogManager and stays open until its
	/// button is pressed (an IMGUI button drawn by a small object) or CloseDialog is called.
	/// </summary>
	public static class MDialogs
	{
		static DialogView sView = null;

		public static void OpenDialog(string title, string message, string button)
		{
			DialogManager.MainInstance().BringUpDeviceDialog(title, message, button);
			if (sView == null)
			{
				GameObject go = new GameObject("MDialogs");
				GameObject.DontDestroyOnLoad(go);
				sView = go.AddComponent<DialogView>();
			}
			sView.title = title;
			sView.message = message;
			sView.button = button;
		}

		public static bool IsDialogClosed()
		{
			return sView == null;
		}

		public static void CloseDialog()
		{
			if (sView == null)
			{
				return;
			}
			DialogManager.MainInstance().CloseDeviceDialog();
			GameObject.Destroy(sView.gameObject);
			sView = null;
		}

		class DialogView : MonoBehaviour
		{
			public string title;
			public string message;
			public string button;

			void OnGUI()
			{
				float x = Screen.width * 0.2f;
				float w = Screen.width * 0.6f;
				float y = Screen.height * 0.3f;
				GUI.Label(new Rect(x, y, w, 30), title);
				GUI.Label(new Rect(x, y + 40, w, 80), message);
				if (GUI.Button(new Rect(x + w * 0.3f, y + 130, w * 0.4f, 40), button))
				{
					MDialogs.CloseDialog();
				}
			}
		}
	}
}
