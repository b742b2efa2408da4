/*
 * Drives a reusable dialog panel. Start records where the designer placed the buttons, bottle
 * image and app link, and how big button0 is. SetDataForPanel then rebuilds captions, texts,
 * button layout and the optional image group from those saved values, so it depends on Start
 * having run first. It grows the scalable area by the measured height of each non-empty text block
 * and stacks the texts downward from the area's top. Update slides the image group in and can
 * refresh text2 every frame. Each button press plays two sounds and passes its numeric ID and the
 * stored data object to the caller's delegate.
 */
using UnityEngine;

public class GenericPanel : BaseLvlPanel
{
    /// <summary>
    /// The caller's callback receives the pressed button's ID (0 to 3, one per ButtonNPressed
    /// handler) and the object given to SetDataForPanel as inData.
    /// </summary>
    public delegate void PanelInputDelegate(int buttonID, object data);

    public ScalableArea theScalableArea;
    public UIButton button0;
    public UIButton button1;
    public UIButton button2;
    public UIButton button3;
    public GameObject imageGroup;
    public GameObject yodaImage;
    public GameObject maulImage;
    public UIStateToggleBtn bottleImage;
    public SpriteText panelTitle;
    public SpriteText text1;
    public SpriteText text2;
    public SpriteText text3;
    public SineWaveFloat briskBottleWave;
    public UncapTheAppLink appLinkPrefab;

    /// <summary>
    /// This is replaced on every SetDataForPanel call. While it is null, a press only plays sounds
    /// and resets the button state.
    /// </summary>
    private PanelInputDelegate panelInputDelegate;
    /// <summary>
    /// These are layout origins captured in Start. SetDataForPanel rebuilds button positions from
    /// them on every call, so repeated calls start from the same base instead of stacking offsets.
    /// </summary>
    private Vector3 button0Pos;
    private Vector3 button1Pos;
    /// <summary>
    /// This is button0's size from Start, used as the full size for both button0 and button1.
    /// </summary>
    private float buttonWidth;
    private float buttonHeight;
    private Vector3 bottlePos;
    public Vector3 appLinkPos;

    /// <summary>
    /// Button3 is parked at x = 100 whenever fewer than three captions are given. The app link is
    /// parked at (1000, 0, 0) when it has no name or URL.
    /// </summary>
    private float HACK_PUSH_BUTTON_OFF_SCREEN = 100.0f;
    private Vector3 HACK_PUSH_BUTTON_OFF_SCREEN_VEC = new Vector3(1000.0f, 0.0f, 0.0f);
    /// <summary>
    /// The image group starts at x = -60 and moves by 100 times BriskGame's deltaTime per frame. It
    /// reaches x = 0 once the deltaTime values add up to 0.6.
    /// </summary>
    private float xOffset = -60.0f;
    private float xAdj = 100.0f;
    private float textSpacing = 0.6f;
    /// <summary>
    /// A shown character image sits at z = -2. Hidden parts go to z = -40, except the bottle, which
    /// goes to z = +40.
    /// </summary>
    private float zDepthTweak = -2.0f;
    private float farDepthTweak = 40.0f;
    /// <summary>
    /// This y lift is added to button0 and button1 when the panel has no body text.
    /// </summary>
    private float buttonYTweak = 0.3638325f;
    private object data;
    private string text2ToChange;
    private bool updateText2;
    /// <summary>
    /// SetStateImages sets this when the images are shown, and Update clears it once the slide
    /// reaches x = 0.
    /// </summary>
    private bool updateImage;

    /// <summary>
    /// This setter is the only shown way to stop the text2 refresh, because SetDataForPanel can
    /// only turn it on.
    /// </summary>
    public bool UpdateText2 { get { return this.updateText2; } set { this.updateText2 = value; } }

    public void Start()
    {
        base.Start();

        if (button0 != null)
        {
            // Each button is registered with the base class under the names "Button0" to
            // "Button3". Missing buttons are skipped, but SetDataForPanel still uses button0,
            // button1 and button3 without null checks.
            this.SetupButtonPressed(this, this.button0, "Button0");
            this.button0Pos = this.button0.transform.localPosition;
            this.buttonWidth = this.button0.width;
            this.buttonHeight = this.button0.height;
        }
        if (button1 != null)
        {
            this.SetupButtonPressed(this, this.button1, "Button1");
            this.button1Pos = this.button1.transform.localPosition;
        }
        if (button3 != null)
        {
            this.SetupButtonPressed(this, this.button3, "Button3");
        }
        if (button2 != null)
        {
            this.SetupButtonPressed(this, this.button2, "Button2");
            // Button2 gets the "MenuPiece" tag and is otherwise never positioned or resized by
            // this panel.
            this.button2.tag = "MenuPiece";
        }
        if (yodaImage != null)
        {
            // The yoda and maul images are reparented under imageGroup so that moving the group in
            // SetStateImages and Update carries both.
            yodaImage.transform.parent = imageGroup.transform;
        }
        if (maulImage != null)
        {
            maulImage.transform.parent = imageGroup.transform;
        }
        if (bottleImage != null)
        {
            bottlePos = bottleImage.transform.localPosition;
        }

        if (appLinkPrefab != null)
        {
            appLinkPos = appLinkPrefab.transform.localPosition;
        }
    }

    public void SetDataForPanel(bool showImages, string inPanelTitle, string inButtonText0, string inButtonText1, string inButtonText2, string inText1, string inText2, string inText3, PanelInputDelegate inputDelegate, object inData, bool inUpdateText2, string appLinkName, string linkURL, Vector3 linkPos)
    {
        float buttonHeightDiff = 0f;

        // The test compares with string.Empty, so a null text does not count as empty here. For
        // example, with all three texts "", button0 and button1 rise by 0.3638325.
        if(inText1 == string.Empty && inText2 == string.Empty && inText3 == string.Empty)
        {
            buttonHeightDiff = buttonYTweak;
        }

        SetStateImages(showImages);

		panelTitle.Text = inPanelTitle.ToUpper();

        button0.transform.localPosition = new Vector3(button0Pos.x, button0Pos.y + buttonHeightDiff, button0Pos.z);
        button1.transform.localPosition = new Vector3(button1Pos.x, button1Pos.y + buttonHeightDiff, button1Pos.z);
        // Button3 is parked at x = 100 on button0's original y and z. Only the three-button branch
        // below brings it back.
        button3.transform.localPosition = new Vector3(HACK_PUSH_BUTTON_OFF_SCREEN, button0Pos.y, button0Pos.z);

		// Sizes are reset on every call because the three-button branch shrinks them to 75%, and a
		// later two-button call would otherwise keep the smaller width.
		button0.width = buttonWidth;
		button0.height = buttonHeight;
		button1.width = buttonWidth;
		button1.height = buttonHeight;
        text1.Text = string.Empty;
        text2.Text = string.Empty;
        text3.Text = string.Empty;

        if (string.IsNullOrEmpty(inButtonText0))
        { // Button is not valid, so move the other button into its position
            button0.transform.localPosition = new Vector3(button0Pos.x, button0Pos.y, -farDepthTweak);
            // Button1 moves to x = 0 but keeps its own y and z, so it takes the centre of the row.
            button1.transform.localPosition = new Vector3(0.0f, button1Pos.y, button1Pos.z);
            button0.Text = string.Empty;
        }
        else
        {
            button0.Text = inButtonText0;
        }

        // An empty second caption pushes button1 back to z = -40 and centres button0 at x = 0.
        if (string.IsNullOrEmpty(inButtonText1))
        {
            button1.transform.localPosition = new Vector3(button1Pos.x, button1Pos.y, -farDepthTweak);
            button0.transform.localPosition = new Vector3(0.0f, button0.transform.localPosition.y, button0.transform.localPosition.z);
            button1.Text = string.Empty;
        }
        else
        {
            button1.Text = inButtonText1;
        }

        // three buttons: shrink them and lay them out side by side
        if(!string.IsNullOrEmpty(inButtonText0) && !string.IsNullOrEmpty(inButtonText1) && !string.IsNullOrEmpty(inButtonText2))
        {
            button3.Text = inButtonText2;
            // Button3 comes to x = 0, keeping the y from its parking step (button0Pos.y, without
            // the height lift) and button0's current z.
            button3.transform.localPosition = new Vector3(0,button3.transform.localPosition.y, button0.transform.localPosition.z);
            button0.width = buttonWidth * 0.75f;
            button1.width = buttonWidth * 0.75f;
            button3.width = buttonWidth * 0.75f;
            // This local value shadows the xOffset field. For example, with buttonWidth 4 each
            // width becomes 3 and the offset 3.25, giving button0 at x = -3.25, button1 at 0 and
            // button3 at 3.25.
            float xOffset = button3.width + 0.25f;
            button0.transform.localPosition = new Vector3(button3.transform.localPosition.x - xOffset, button0.transform.localPosition.y, button0.transform.localPosition.z);
            button1.transform.localPosition = new Vector3(button3.transform.localPosition.x, button1.transform.localPosition.y, button1.transform.localPosition.z);
            button3.transform.localPosition = new Vector3(button3.transform.localPosition.x + xOffset, button0.transform.localPosition.y, button0.transform.localPosition.z);
        }

        // The width and height fields are only pushed into the rendered button through SetSize.
        this.button0.SetSize(this.button0.width, this.button0.height);
        this.button1.SetSize(this.button1.width, this.button1.height);
        this.button3.SetSize(this.button3.width, this.button3.height);

        // The link is shown only when both its name and its URL are non-null. It is then placed at
        // the caller's linkPos rather than its Start position.
        if (appLinkName != null && linkURL != null)
        {
            appLinkPrefab.SetText(appLinkName);
            appLinkPrefab.SetLink(linkURL);
            appLinkPrefab.transform.localPosition = linkPos;
        }
        else
        {
            appLinkPrefab.transform.localPosition = HACK_PUSH_BUTTON_OFF_SCREEN_VEC;
        }

        text1.Text = inText1;
        text2.Text = inText2;
        text3.Text = inText3;

        this.panelInputDelegate = inputDelegate;

        this.data = inData;

        // This only ever turns the refresh on, so a panel reused without inUpdateText2 keeps the
        // previous setting.
        if (inUpdateText2)
        {
            updateText2 = true;
        }

        float scalableBlockHeight = 0.0f;
        float panelTitleHeight = 0.0f;
        float text1Height = 0.0f;
        float text2Height = 0.0f;
        float text3Height = 0.0f;

        if (this.panelTitle.Text != string.Empty)
        {
            panelTitleHeight = this.GetBlockHeight(this.panelTitle);
        }
        if (this.text1.Text != string.Empty)
        {
			text1Height = this.GetBlockHeight(this.text1);
        }
        if (this.text2.Text != string.Empty)
        {
			text2Height = this.GetBlockHeight(this.text2);
        }
        if (this.text3.Text != string.Empty)
        {
			text3Height = this.GetBlockHeight(this.text3);
        }

		// Each present block adds its height plus 0.6. For example, a title of height 1.0 and a
		// text1 of height 2.0 add 1.6 + 2.6 = 4.2 to the area's minimum size.
		if (panelTitleHeight > 0)
		{
			scalableBlockHeight += panelTitleHeight + this.textSpacing;
		}
		if (text1Height > 0)
		{
			scalableBlockHeight += text1Height + this.textSpacing;
		}
		if (text2Height > 0)
		{
			scalableBlockHeight += text2Height + this.textSpacing;
		}
		if (text3Height > 0)
		{
			scalableBlockHeight += text3Height + this.textSpacing;
		}

		this.theScalableArea.SetDesiredSize(this.theScalableArea.GetMinSize + scalableBlockHeight);

		// do text positioning
		this.panelTitle.transform.position = new Vector3(this.panelTitle.transform.position.x, this.theScalableArea.begin.transform.position.y, this.panelTitle.transform.position.z);
		// Each text sits below the previous one by that one's height plus 0.6. An empty block has
		// height 0 but still adds the 0.6 gap. For example, with a title of height 1.0 at local y
		// = 5, text1 goes to y = 3.4.
		this.text1.transform.localPosition = new Vector3(this.text1.transform.localPosition.x, this.panelTitle.transform.localPosition.y - panelTitleHeight - this.textSpacing, this.text1.transform.localPosition.z);
		this.text2.transform.localPosition = new Vector3(this.text2.transform.localPosition.x, this.text1.transform.localPosition.y - text1Height - this.textSpacing, this.text2.transform.localPosition.z);
		this.text3.transform.localPosition = new Vector3(this.text3.transform.localPosition.x, this.text2.transform.localPosition.y - text2Height - this.textSpacing, this.text3.transform.localPosition.z);

        // The meshes are rebuilt after the moves so the new text and positions are what gets
        // drawn.
        this.text1.UpdateMesh();
        this.text2.UpdateMesh();
        this.text3.UpdateMesh();
    }

    private void SetStateImages(bool inShow)
    {
        // If any of the four objects is missing, the images are left as they are and no slide
        // starts.
        if (yodaImage == null || maulImage == null || bottleImage == null || imageGroup == null)
        {
            return;
        }
        if (inShow)
        {
            // Allegiance picks which character stays at the near depth. The other character is
            // sent to z = -40.
            if (BriskGame.Instance.Allegiance)
            { // yoda wins
                yodaImage.transform.localPosition = new Vector3(yodaImage.transform.localPosition.x, yodaImage.transform.localPosition.y, this.zDepthTweak);
                maulImage.transform.localPosition = new Vector3(maulImage.transform.localPosition.x, maulImage.transform.localPosition.y, -farDepthTweak);
            }
            else
            { // maul wins
                yodaImage.transform.localPosition = new Vector3(yodaImage.transform.localPosition.x, yodaImage.transform.localPosition.y, -farDepthTweak);
                maulImage.transform.localPosition = new Vector3(maulImage.transform.localPosition.x, maulImage.transform.localPosition.y, this.zDepthTweak);
            }

            bottleImage.transform.localPosition = this.bottlePos;
			// The group starts at x = -60 and updateImage lets Update slide it back to 0.
			imageGroup.transform.localPosition = new Vector3(xOffset, 0.0f, 0.0f);
            updateImage = true;
        }
        else
        { // push off
            // Hiding sends the bottle to z = +40 and the whole group to z = -40 without starting a
            // slide.
            bottleImage.transform.localPosition = new Vector3(bottleImage.transform.localPosition.x, bottleImage.transform.localPosition.y, farDepthTweak);
            imageGroup.transform.localPosition = new Vector3(0.0f, 0, -farDepthTweak);
        }
    }

    private float GetBlockHeight(SpriteText inSpriteText)
    {
		// The height is the vertical span between the text's top-left and bottom-right corners.
		return inSpriteText.TopLeft.y - inSpriteText.BottomRight.y;
    }

    private void Update()
    {
        if (updateText2)
        {
            // This overwrites whatever text2 was given, every frame. The panel height was measured
            // from the original inText2 and is not recomputed.
            text2.Text = MenuSystem.Instance.enterCodePanel.GetCurrentItemTime();
        }
        if (updateImage)
        {
            // Translate moves the group in its local axes. The overshoot past x = 0 is then
            // snapped back to exactly zero, which also ends the animation.
            imageGroup.transform.Translate(xAdj * BriskGame.Instance.deltaTime, 0, 0);
            if (imageGroup.transform.localPosition.x >= 0)
            {
                imageGroup.transform.localPosition = Vector3.zero;
                updateImage = false;
            }
        }
    }

    private void Button0Pressed()
    {
        // will always close
        AudioManager.Play("Button_tap");
        AudioManager.Play("dialog_close");
        // The button is put back to NORMAL so it does not stay drawn as pressed.
        button0.SetControlState(UIButton.CONTROL_STATE.NORMAL);
        if (this.panelInputDelegate != null)
        {
            // The caller's delegate gets ID 0 and the data stored by the last SetDataForPanel
            // call.
            this.panelInputDelegate(0, this.data);
        }
    }

    private void Button1Pressed()
    {
        AudioManager.Play("Button_tap");
        AudioManager.Play("dialog_close");
        button1.SetControlState(UIButton.CONTROL_STATE.NORMAL);
        // will always close
        if (this.panelInputDelegate != null)
        {
            this.panelInputDelegate(1, this.data);
        }
    }

    private void Button2Pressed()
    {
        AudioManager.Play("Button_tap");
        AudioManager.Play("dialog_close");
        button2.SetControlState(UIButton.CONTROL_STATE.NORMAL);
        // will always close
        if (this.panelInputDelegate != null)
        {
            this.panelInputDelegate(2, this.data);
        }
    }

    private void Button3Pressed()
    {
        AudioManager.Play("Button_tap");
        AudioManager.Play("dialog_close");
        // Button3 reports ID 3 even though it shows the third caption, inButtonText2.
        button3.SetControlState(UIButton.CONTROL_STATE.NORMAL);
        // will always close
        if (this.panelInputDelegate != null)
        {
            this.panelInputDelegate(3, this.data);
        }
    }
}
