/*
 * Keeps one scene-wide MenuSystem reachable through Instance, gathers the tagged menu panels under
 * a UIPanelManager on Start, and switches between them by name. Start must fetch the manager
 * before SetupPanels, because AddPanelToManager silently skips registration while the manager is
 * null.
 */
using UnityEngine;

/// <summary>
/// handles swapping menu panels
/// </summary>
public class MenuSystem : MonoBehaviour
{
    private UIPanelManager menuSystemPanelManager;

    [HideInInspector]
    public MainPanel mainPanel;
    [HideInInspector]
    public GameModePanel gameModePanel;
    [HideInInspector]
    public AboutPanel aboutPanel;
    [HideInInspector]
    public SocialPanel socialPanel;
    [HideInInspector]
    public EnterCodePanel enterCodePanel;

    private static MenuSystem mInstance;
    /// <summary>
    /// The object tagged "MenuSystem" is looked up on first use and cached. If no such object
    /// exists, this returns null and the lookup is tried again on the next call.
    /// </summary>
    public static MenuSystem Instance
    {
        get
        {
            if (mInstance == null)
            {
                GameObject go = GameObject.FindWithTag("MenuSystem");
				if (go != null)
                {
                    mInstance = go.GetComponent<MenuSystem>();
                }
            }
            return mInstance;
        }
    }
    public void MenuSystemPanelManagerDismiss()
    {
        this.menuSystemPanelManager.DismissImmediate();
    }

    public void BringInPanel(string inPanelName)
    {
        if (inPanelName == "AboutPanel")
        {
            // The about panel is moved straight to AboutPanel.BringInPosition instead of going
            // through the panel manager.
            this.aboutPanel.gameObject.transform.position = AboutPanel.BringInPosition;
        }
        else
        {
            // The manager finds panels by their instantiated object names, which Unity suffixes
            // with "(Clone)".
            menuSystemPanelManager.BringIn(inPanelName + "(Clone)");
        }
    }

    // has to add all the panels.
    public void AddPanelToManager(GameObject inPanel)
    {
		if (menuSystemPanelManager == null || inPanel == null)
		{
			return;
		}
		// The panel is reparented under the manager before it is registered as one of the
		// manager's children.
		inPanel.transform.parent = this.menuSystemPanelManager.transform;
        menuSystemPanelManager.AddChild(inPanel);
    }

    // helper function to get all the panels gameObjects set 
    public void SetupPanels()
    {
        GameObject tempGO;
        // Each panel is looked up by its tag only when its field is still unset, so repeated calls
        // do not register a panel twice.
        if (this.mainPanel == null)
        {
            tempGO = GameObject.FindWithTag("MainPanel");
            this.mainPanel = tempGO.GetComponent<MainPanel>();
            this.AddPanelToManager(tempGO);
        }
        if (this.gameModePanel == null)
        {
            tempGO = GameObject.FindWithTag("GameModePanel");
            this.gameModePanel = tempGO.GetComponent<GameModePanel>();
            this.AddPanelToManager(tempGO);
        }
        if (this.aboutPanel == null)
        {
            tempGO = GameObject.FindWithTag("AboutPanel");
            this.aboutPanel = tempGO.GetComponent<AboutPanel>();
            this.AddPanelToManager(tempGO);
        }
        if (this.socialPanel == null)
        {
            tempGO = GameObject.FindWithTag("SocialPanel");
            this.socialPanel = tempGO.GetComponent<SocialPanel>();
            this.AddPanelToManager(tempGO);
        }
        if (this.enterCodePanel == null)
        {
            tempGO = GameObject.FindWithTag("EnterCodePanel");
            this.enterCodePanel = tempGO.GetComponent<EnterCodePanel>();
            this.AddPanelToManager(tempGO);
        }
    }

    private void Start()
    {
		if (menuSystemPanelManager == null)
        {
            this.menuSystemPanelManager = this.gameObject.GetComponent<UIPanelManager>();
        }
        this.SetupPanels();
        // This has to follow SetupPanels, which is what assigns enterCodePanel.
        this.enterCodePanel.LoadScrollListData();
    }
}
