/*
 * Holds the game-scene UI as a singleton that is found lazily by tag. On Start it takes the
 * UIPanelManager on its own object, finds the HUD and bonus board panels by tag, parents them
 * under that manager and keeps references to them for other code. Panels are then brought in by
 * name through the manager.
 */
using UnityEngine;

public class GameSystem : MonoBehaviour
{
	#region Private
	
	//-------------
	// Instances
	//-------------
	// Instance of the Game System
	private static GameSystem  mInstance=null;
	
	// UI PanelManagers
	private UIPanelManager gameSystemPanelManager = null;
	
	[HideInInspector]
	public HudPanel hudPanel = null;
	
	[HideInInspector]
	public BonusBoardPanel bonusBoardPanel = null;
	
	
	#endregion
	
	#region Functions (7)
	//-------------
	// Functions
	//-------------
	public void GameSystemPanelManagerDismiss()
	{
		gameSystemPanelManager.DismissImmediate();
	}
	
	public void BringInPanel(string inPanelName)
	{
		// The "(Clone)" suffix matches the names Unity gives instantiated objects, so callers pass
		// the plain panel name, such as "HudPanel".
		gameSystemPanelManager.BringIn(inPanelName + "(Clone)");
	}	
	
	/// <summary>
	/// Add a panel to the game system panel manager.
	/// </summary>
	public void AddPanelToManager(GameObject inPanel)
	{
		if(gameSystemPanelManager == null || inPanel == null )
		{
			return;
		}
		
		// The panel is reparented under the manager's transform before it is registered.
		inPanel.transform.parent = gameSystemPanelManager.transform;
		gameSystemPanelManager.AddChild(inPanel);
	}
	
	public void SetupPanels()
	{
		GameObject panelObj;
		
		// Setup Hud Panel 
		if(hudPanel == null)
		{
			// An object with this tag must exist when Start runs; if none does, panelObj is null
			// and the GetComponent call throws a NullReferenceException.
			panelObj = GameObject.FindWithTag("HudPanel");
			hudPanel = panelObj.GetComponent<HudPanel>();
			AddPanelToManager(panelObj);
		}
		
		// Setup Bonus Board Panel
		if(bonusBoardPanel == null)
		{
			panelObj = GameObject.FindWithTag("BonusBoardPanel");
			bonusBoardPanel = panelObj.GetComponent<BonusBoardPanel>();
			AddPanelToManager(panelObj);
		}
	}
	
	public void BringInBonusBoardPanel()
	{
		// Does nothing until SetupPanels has found the board.
		if(bonusBoardPanel != null)
		{
			BringInPanel("BonusBoardPanel");
			bonusBoardPanel.SetIsOpen(true);	
		}	
	}
	
	//-------------
	// Monobehavior
	//-------------
	void Start()
	{
		if(gameSystemPanelManager == null)
		{	
			gameSystemPanelManager = this.gameObject.GetComponent<UIPanelManager>();
		}
			
		// Setup each individual panel from the panel manager
		SetupPanels();
	}
	#endregion
	
	#region Public
	//-------------
	// Data Members
	//-------------
	public static GameSystem Instance
	{	
		get
		{
			// Searches by tag only until an instance is found; if no object has the tag, the
			// property returns null and searches again on the next call.
			if (mInstance==null)
			{
				GameObject go = GameObject.FindWithTag("GameSystem");
				
				if(go != null)
				{
					mInstance = go.GetComponent<GameSystem>();
				}
			}
			
			return mInstance;
		}
	}
	
	#endregion
}
