using UnityEngine;

/// <summary>
/// A link line of the generic panel: a button showing the link's text that opens its address when
/// released.
/// </summary>
public class UncapTheAppLink : MonoBehaviour
{
	private string mLink;

	void Start()
	{
		UIButton button = GetComponent<UIButton>();
		button.scriptWithMethodToInvoke = this;
		button.methodToInvoke = "LinkPressed";
		button.whenToInvoke = POINTER_INFO.INPUT_EVENT.RELEASE;
	}

	public void SetText(string text)
	{
		GetComponent<UIButton>().Text = text;
	}

	public void SetLink(string url)
	{
		mLink = url;
	}

	private void LinkPressed()
	{
		Application.OpenURL(mLink);
	}
}
