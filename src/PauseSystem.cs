/*
 * Owns the panel manager that holds the pause menu and finds itself through a tag-based lazy
 * singleton. Panels are named as instantiated clones, and dismissing parks the whole object at y
 * 2000 until BringInPanel moves it back to the position recorded in Start.
 */
using UnityEngine;

public class PauseSystem : MonoBehaviour
{
    private UIPanelManager pauseSystemPanelManager = null;
    
    [HideInInspector]
    public PausePanel pausePanel = null;

    private static PauseSystem mInstance = null;
    /// <summary>
    /// Position recorded in Start; BringInPanel returns here after a dismiss moved the object away.
    /// </summary>
    private Vector3 defaultPos = new Vector3();
    
    public static PauseSystem Instance
    {
        get
        {
            if (mInstance == null)
            {
                // Looked up by tag only while no instance is cached; returns null if no tagged
                // object exists.
                GameObject go = GameObject.FindWithTag("PauseSystem");
                if (go != null)
                {
                    mInstance = go.GetComponent<PauseSystem>();
                }
            }
            return mInstance;
        }
    }

    private static string MakePanelName(string inPanelName)
    {
        // Instantiated panels carry Unity's "(Clone)" suffix, so "PausePanel" is matched as
        // "PausePanel(Clone)".
        return inPanelName + "(Clone)";
    }

    public bool IsPanelUp(string inPanelName)
    {
        return (pauseSystemPanelManager.CurrentPanel != null
            && pauseSystemPanelManager.CurrentPanel.name == MakePanelName(inPanelName));
    }
    
    public void PauseSystemPanelManagerDismiss()
    {
        this.pauseSystemPanelManager.DismissImmediate();
        // After the immediate dismiss the object is moved to y 2000, keeping z; BringInPanel
        // restores it.
        this.gameObject.transform.position = new Vector3(0, 2000, this.gameObject.transform.position.z);
    }

    public void BringInPanel(string inPanelName)
    {
        //out of bounds, move it back!
        if (this.gameObject.transform.position != defaultPos)
        {
            this.gameObject.transform.position = defaultPos;
        }

        // The restore above comes first so the panel is shown at the default position.
        this.pauseSystemPanelManager.BringIn(MakePanelName(inPanelName));
    }

    public void AddPanelToManager(GameObject inPanel)
    {
        if (this.pauseSystemPanelManager == null || inPanel == null)
        {
            return;
        }

        inPanel.transform.parent = this.pauseSystemPanelManager.transform;
        this.pauseSystemPanelManager.AddChild(inPanel);
    }

    public void SetupPanels()
    {
        // Only runs once; the tagged PausePanel is cached and parented under the panel manager.
        if (pausePanel == null)
        {
            GameObject pausePanelObj = GameObject.FindWithTag("PausePanel");
            pausePanel = pausePanelObj.GetComponent<PausePanel>();
            AddPanelToManager(pausePanelObj);
        }
    }

    void Start()
    {
        // The position must be recorded before anything calls PauseSystemPanelManagerDismiss, or
        // BringInPanel would return the object to the moved spot.
        defaultPos = this.gameObject.transform.position;

        if (this.pauseSystemPanelManager == null)
        {
            this.pauseSystemPanelManager = this.gameObject.GetComponent<UIPanelManager>();
        }

        SetupPanels();
    }
}
