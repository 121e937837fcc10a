/*
 * A town screen whose only control is a Leave button, which returns the player to the main game
 * screen. Awake fills the component fields by name and wires the button to close the screen and
 * switch to menu music. Init spawns a top info bar under the screen, and the closing transition
 * removes it again after choosing the player inner screen as the one to show next.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using PRIDALIN;
using UnityEngine;

namespace CALNEVEL
{
public class ScreenTownView : UIBase
//--------------------------------------
// INSTAFIND
//--------------------------------------
{
	[NonSerialized] public Transform ScreenTownView_T;
	[NonSerialized] public Transform Leave_T;
	[NonSerialized] public Transform Leave_LBL_T;

	[NonSerialized] public BoxCollider2D Leave_BoxCollider2D;
	
	[NonSerialized] public UILabel Leave_LBL_UILabel;
	[NonSerialized] public UIPanel ScreenTownView_UIPanel;
	[NonSerialized] public UISprite Leave_UISprite;

	[NonSerialized] public ScreenTownView ScreenTownView_ScreenTownView;
	
	[NonSerialized] public TinyButton Leave_TinyButton;
	[NonSerialized] public TinyLabel Leave_LBL_TinyLabel;
//-------------------------------------- END INSTAFIND

    public CmpTopInfo topInfoBar;
    public void Awake()
    {
		Dictionary<string, Component> dic; 
		InstaFinderUtils.DicAll( gameObject, out dic );

		Leave_BoxCollider2D     = InstaFinderUtils.SetField<BoxCollider2D>    ("ScreenTownView","Leave_BoxCollider2D"    , dic );

		ScreenTownView_ScreenTownView     = InstaFinderUtils.SetField<ScreenTownView>    ("ScreenTownView","ScreenTownView_ScreenTownView"    , dic );
		
		Leave_TinyButton     = InstaFinderUtils.SetField<TinyButton>    ("ScreenTownView","Leave_TinyButton"    , dic );
		Leave_LBL_TinyLabel     = InstaFinderUtils.SetField<TinyLabel>    ("ScreenTownView","Leave_LBL_TinyLabel"    , dic );

		ScreenTownView_T     = InstaFinderUtils.SetField<Transform>    ("ScreenTownView","ScreenTownView_T"    , dic );
		Leave_T     = InstaFinderUtils.SetField<Transform>    ("ScreenTownView","Leave_T"    , dic );
		Leave_LBL_T     = InstaFinderUtils.SetField<Transform>    ("ScreenTownView","Leave_LBL_T"    , dic );
		
		Leave_LBL_UILabel     = InstaFinderUtils.SetField<UILabel>    ("ScreenTownView","Leave_LBL_UILabel"    , dic );
		ScreenTownView_UIPanel     = InstaFinderUtils.SetField<UIPanel>    ("ScreenTownView","ScreenTownView_UIPanel"    , dic );
		Leave_UISprite     = InstaFinderUtils.SetField<UISprite>    ("ScreenTownView","Leave_UISprite"    , dic );

		// Leaving closes this screen and restarts the menu music; the screen switch itself is done
		// in TransOutCR.
		Leave_TinyButton.clickCallback = delegate()
		{	
			FancyClose();
			Audio.PlayMusic( MusicType.Menu, true );
		};
    }
	
  	public override void SetContent( UIRequest request )
    {

	}
	
	//-------------------------------------
	// Behavior
	//-------------------------------------
	public override void Init()
	{
        // The top bar is spawned under this screen's root before the base Init runs, and it is
        // kept in a field so TransOutCR can remove it.
        topInfoBar = CmpTopInfo.Spawn(ScreenTownView_T.gameObject);
        base.Init();
	}
    public override void Tick( float dt )
	{
		base.Tick( dt );
	}

	//------------------------------------------
	// Transition
	//------------------------------------------
	public override IEnumerator TransInCR()
	{
		// The screen has no entry animation and finishes its transition after one frame.
		yield return null;
	}

	public override IEnumerator TransOutCR()
	{
	    // Set before ShowScreen so that the game screen opens on the player inner screen.
	    ScreenGame.innerScreenToDefaultTo = InnerScreenType.InnerScreenPlayer;
        UI.ShowScreen(UISubType.ScreenGame);
        // Passed by ref so the call can clear the field along with removing the bar spawned in
        // Init.
        CmpTopInfo.Kill(ref topInfoBar);
		yield return null;
	}
    
}
}
