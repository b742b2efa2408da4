/*
 * Keeps at most one of the light and dark gauge icons active and sets the alpha of whichever is
 * shown; Awake hides both until SetIsDark picks one.
 */
using UnityEngine;

public class GaugeIcon : MonoBehaviour
{
	public PackedSprite gaugeIconLight;
	public PackedSprite gaugeIconDark;
	
	///----------------------------------------------
	private void Awake()
	{
		gaugeIconDark.gameObject.SetActiveRecursively( false );
		gaugeIconLight.gameObject.SetActiveRecursively( false );
	}
	
	///----------------------------------------------
	public void SetIsDark( bool isDark )
	{
		if ( isDark )
		{
			// A repeat request for the side already shown returns without touching either object.
			if ( gaugeIconDark.gameObject.active )
			{
				return;
			}
			
			gaugeIconDark.gameObject.SetActiveRecursively( true );
			
			gaugeIconLight.gameObject.SetActiveRecursively( false );
		}
		else
		{
			if ( gaugeIconLight.gameObject.active )
			{
				return;
			}
			
			gaugeIconDark.gameObject.SetActiveRecursively( false );
			
			gaugeIconLight.gameObject.SetActiveRecursively( true );
		}
	}
	
	///----------------------------------------------
	public void SetAlpha( float alpha )
	{
		Color curColor;
		if ( gaugeIconDark.gameObject.active )
		{
			// Only alpha changes. renderer.material gives this renderer its own material instance,
			// so objects sharing the material are not affected.
			curColor = gaugeIconDark.renderer.material.GetColor( "_Color" );
			curColor.a = alpha;
			gaugeIconDark.renderer.material.SetColor( "_Color", curColor );
		}
		
		if ( gaugeIconLight.gameObject.active )
		{
			curColor = gaugeIconLight.renderer.material.GetColor( "_Color" );
			curColor.a = alpha;
			gaugeIconLight.renderer.material.SetColor( "_Color", curColor );
		}
	}
}
