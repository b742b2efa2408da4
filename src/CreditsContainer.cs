/*
 * Fills a credits list item's SpriteText from an entry that may carry a '~' size marker.
 */
using UnityEngine;
using System;

public class CreditsContainer : UIListItemContainer
{	
	public SpriteText creditsText;
	
	protected override void Awake()
	{
		base.Awake();
	}
	
	public override void Start()
	{
		base.Start();
	}

	public void SetData( string inCreditsText )
	{
		if( creditsText )
		{
			string[] dataSplit = inCreditsText.Split('~');
			
			// "Name~T" gives size 12 and "Name~B" gives size 9. No '~', or more than one, gives
			// size 7. The text before the first '~' is always shown.
			if( dataSplit.Length == 2 )
			{
				if( dataSplit[1] == "T" )
				{
					creditsText.SetCharacterSize(12);
				}
				else 
				{
					creditsText.SetCharacterSize(9);
				}
			}
			else 
			{
				creditsText.SetCharacterSize(7);
			}
			
			creditsText.Text = dataSplit[0];
			creditsText.UpdateMesh();
		}
	}
}
