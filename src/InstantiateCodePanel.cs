/*
 * On Awake picks the code-entry panel to create and then destroys its own object. Codes count as
 * available only when the codes API is enabled and the platform is Android or IsUnlockIOS is
 * false. The alternate panel is used only when codes are available and the app has promotions;
 * otherwise the default panel is created.
 */
using UnityEngine;

public class InstantiateCodePanel : MonoBehaviour
{
	public GameObject EnterCodePanel = null;
	public GameObject EnterCodePanelAndroid = null;
	
	void Awake()
	{
		bool IsCodeAvailable = true;

        if (OnlineContentManager.Instance().EnableCodesAPI())
        {
            if (Application.platform == RuntimePlatform.Android || UIPreferences.IsUnlockIOS == false)
            {
                IsCodeAvailable = true;
            }
            else
            {
                IsCodeAvailable = false;
            }
        }
        else
        {
            IsCodeAvailable = false;
        }
		
	
		if (IsCodeAvailable == true && AppSettings.Instance().AppHasPromotions() == true)
		{
            // The prefab is renamed before instantiating so its clone gets the same
            // "EnterCodePanel(Clone)" name Unity would give the other choice.
            EnterCodePanelAndroid.name = "EnterCodePanel";
			Instantiate(EnterCodePanelAndroid);
		}
		else
		{
			Instantiate(this.EnterCodePanel);
		}
		
		Destroy(this.gameObject);
	}
}
