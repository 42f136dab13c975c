/*
 * Offers three ships for the player's current area. On each enable it builds the offer if needed,
 * then fills each visible slot's text fields and buy button. The manifests in m are kept while the
 * area stays the same, so reopening shows the same offer, and slots hidden after a purchase stay
 * hidden. Buying charges gold, adds reputation, creates the ship, hides its slot and closes the
 * window.
 */
using UnityEngine;
using System;

using Object = UnityEngine.Object;

using Boo.Lang.Runtime;

[System.Serializable]
public class Ship_UI_BuyShip : MonoBehaviour
{
	public 	GameObject[] 		shipSlot		;
	
	public 	TextMesh[]			textName		;
	public 	TextMesh[]			textType		;
	public 	TextMesh[]			textHull		;
	public 	TextMesh[]			textSails		;
	public 	TextMesh[]			textCrew		;
	public 	TextMesh[]			textCargo		;
	public	TextMesh[]			textSpeed		;
	public	TextMesh[]			textSpeed2		;
	public	TextMesh[]			textDeadAngle	;
	public	TextMesh[]			textCannons		;
	public	TextMesh[]			textBroadside	;
	public	TextMesh[]			textPrice		;
	
	public 	GameObject[] 		buttonBuy		;
	
	public	GameObject			buttonClose		;
	public	GameObject			buttonOpenWindow;
	
	/// <summary>
	/// One manifest per offered slot. Index i matches shipSlot[i] and every text array, so those
	/// arrays need at least three entries.
	/// </summary>
	private Manifest[]			m				;
	
	[NonSerialized]
	public static 	int 		lastArea		= -1	;
	
	public virtual void OnEnable()
	{
		GenerateShips();
		UpdateDescriptions();
	}
	
	public virtual void GenerateShips()
	{
		if( m != null && lastArea == Player.area )
			return;
			
		lastArea = Player.area;
		
		// Hides every slot first, so slots past the third stay hidden.
		foreach( GameObject go in shipSlot )
			go.SetActive( false );
			
		var num = 3;
		m = new Manifest[ num ];
		
		for( var i = 0; i < num; i++ )
		{
			shipSlot[ i ].SetActive( true );
			
			m[ i ] = new Manifest();
			
			// 0 and 1 - civil ships, 2 and up - military ships
			
			int ship_id;
			
			if( i < 2 )
				ship_id	= ShipData.GetCivilShipForShop( Player.maxMap, Player.area, i );
			else
				ship_id	= ShipData.GetMilitaryShipForShop( Player.maxMap, Player.area, i );
				
			// Only the slot just before is compared, so slots 0 and 2 may still match. Retries use
			// the non-shop generators, and after five tries the repeat is kept.
			if( i > 0 )
			{
				// Don't show same ship twice.
				// Try to get new ship for 5 times, then stop.
				
				var checks = 5;
				
				while( ship_id == m[ i - 1 ].typeID && checks > 0 )
				{
					if( i < 2 )
						ship_id	= ShipData.GetCivilShip( Player.maxMap );
					else
						ship_id	= ShipData.GetMilitaryShip( Player.maxMap );
					
					checks--;
				}
			}
				
			m[ i ].Init( eManifest.ship, ship_id );
			
			m[ i ].hold.Clear();
		}
	}
	
	public virtual void UpdateDescriptions()
	{
		var num = m.Length;
		
		for( var i = 0; i < num; i++ )
		{
			if( shipSlot[ i ].activeSelf )
			{
				var ship =	ShipData.Get( m[ i ].typeID );
				
				textName		[ i ].text	= m[ i ].myName;
				textType		[ i ].text	= ShipData.GetTypeName( m[ i ].typeID );
				textHull		[ i ].text	= Ship_Info.HullTextNum( m[ i ] );
				textSails		[ i ].text	= Ship_Info.SailTextNum( m[ i ] );
				textCrew		[ i ].text	= Ship_Info.CrewTextNum( m[ i ] );
				textCargo		[ i ].text	= Ship_Info.CargoTextNum( m[ i ], false );
				textSpeed		[ i ].text	= "" + ship.speed.x + " kn";
				textSpeed2		[ i ].text	= "" + ship.speed.y;
				
				// A steam ship shows its steam speed in this field. Otherwise the dead angle is
				// doubled, so 30 shows as 60°.
				if( ship.steamSpeed > 0 )
					textDeadAngle	[ i ].text	= "" + ship.steamSpeed + " kn";
				else
					textDeadAngle	[ i ].text	= "" + ( ship.deadAngle * 2 ) + "°";
					
				textCannons		[ i ].text	= Ship_Info.GunsTextNum( m[ i ] );
				textBroadside	[ i ].text	= Ship_Info.BroadsideRatioTextNum( m[ i ] );
				textPrice		[ i ].text	= "" + m[ i ].GetBuyPrice();
						
				buttonBuy[ i ].SendMessage( "SetEnabled", m[ i ].GetBuyPrice() <= Player.GetGold() );
			}
		}
	}
	
	public virtual void OnBuyShip( int idx ) 
	{
		// If this check fails, nothing is charged, but the slot is still hidden and the window
		// closed.
		if( m[ idx ] != null && Player.GetGold() >= m[ idx ].GetBuyPrice() )
		{
			// Reputation gains a third of the price.
			Player.AddReputationFromShopTransaction( m[ idx ].GetBuyPrice() / 3 ); 
			Player.AddGold( -m[ idx ].GetBuyPrice() );
			Player.CreateBoughtShip( m[ idx ] );
		}
		
		Player.RaiseChangesCounter();
		
		shipSlot[ idx ].SetActive( false );
		
		var counter = 0;
		
		foreach( var ui in shipSlot )
			if( ui.activeSelf )
				counter ++;
				
		// With no slot left visible, the button that opens this window is destroyed.
		if( counter < 1 )
		{
			Object.Destroy( buttonOpenWindow );
		}
		
		buttonClose.SendMessage( "Click" );
	}
}
