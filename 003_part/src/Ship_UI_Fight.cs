/*
 * Runs single-player boarding combat between the player's ship and one target ship. Outside a
 * fight, Update enables the fight button when the hooks skill finds a target, and CheckAIFight
 * lets a much larger enemy crew start the boarding itself. StartFightMode then either settles a
 * ghost ship or sets up the fight screen and raises the static fight flag. While that flag is set,
 * Fight coroutines from the fire buttons and a timer in Update trade crew hits, and LateUpdate
 * swings the hulls parallel and pulls them together. EndFightNow or CloseWindow restore the normal
 * screen, and aShip holds whichever target the last search returned.
 */
using System.Collections;
using UnityEngine;


[System.Serializable]
public class Ship_UI_Fight : MonoBehaviour {
public TextMesh name1;
public TextMesh name2;
public TextMesh crew1;
public TextMesh crew2;
public TextMesh state;
public TextMesh broadSideRatio;


public GameObject fightButton;
public GameObject mainScreen;
public GameObject fightScreen;
/// <summary>
/// Public and static; LateUpdate, RandomFightSounds and the exchange of fire in Update all run only
/// while it is true.
/// </summary>
static public bool fight=false;
/// <summary>
/// Number of faster falconet volleys the enemy fires before its normal shots, set to 0, 1 or 2 from
/// its upgrades in StartFightMode.
/// </summary>
int falconetEnemy=0;
Ship aShip;
Ship myShip;

/// <summary>
/// During a fight this is the time of the next enemy shot; outside a fight it is the time of the
/// next target search.
/// </summary>
float time=0;

//ShipFight
Vector3 pos;
Manifest from;
Manifest to;

/// <summary>
/// Earliest time CheckAIFight may search again; CloseWindow pushes it 15 seconds ahead.
/// </summary>
float AIFightTime;
public GameObject[] fireButton;
/// <summary>
/// Cooldowns in seconds per fire button, counted down in Update; a button shows only at zero or
/// below and when showButton allows it.
/// </summary>
float[] delay=new float[5];
bool[] showButton={true,true,true,true,true};
static public GameObject fireOnWater;

void              Awake(){
  fightButton.SetActive(false);
  fightScreen.SetActive(false);
  time=Time.time+5;
  AIFightTime=Time.time+5;
  
  // In a multiplayer game this component removes itself, so none of the single-player boarding
  // logic runs.
  if(MultiplayerGame.instance)Destroy(this);
}

void LateUpdate(){
 if(fight && myShip && aShip){
  // f is zero when the enemy's heading is parallel to ours, and the two opposite rotations drive
  // it toward zero; dir flips the turn sign depending on whether the ships face the same way.
  float f=Vector3.Dot(aShip.transform.forward, myShip.transform.right);
  
  int dir = (Vector3.Dot(aShip.transform.forward, myShip.transform.forward) > 0) ? -1 : 1;
  
  
  float speed=Time.deltaTime*10*dir;
  myShip.transform.Rotate(0,-f*speed,0);
  aShip.transform.Rotate(0,f*speed,0);
  
  Vector3 v3=((aShip.transform.position)-(myShip.transform.position));  
  float d=v3.sqrMagnitude;
  // Only when farther apart than fightDist are the ships pushed toward each other, each by a
  // fourteenth of the gap vector; squared lengths are compared.
  if(d>fightDist*fightDist){
  myShip.PushTo(v3/14);
  aShip.PushTo(-v3/14);
  }
  }
  
}

//
// 0 - No broadside
// 1 - Good broadside
//-1 - Bad broadside
//
public     float GetBroadsideRatio(Ship attacking, Ship defending)
{
	// A missing ship counts as an even broadside.
	if(!attacking || !defending) return 0;
	// Example: broadside values 8 and 2 give (8-2)/6 = 1, the maximum, while 4 and 5 give about
	// -0.17.
	float ratio = ShipData.Get(attacking.manifest.typeID).GetBroadsideRatioFloat() - ShipData.Get(defending.manifest.typeID).GetBroadsideRatioFloat();

	// Make sure it doesn't go below the boundary of [-1, 1]
	ratio = Mathf.Clamp(ratio / 6f, -1f, 1f);

	return ratio;
}

/// <summary>
/// Player attack for button i (0 boarding, 1-2 weapons, 3-4 falconets). It exits while the button
/// cools down or is hidden; otherwise it restarts the cooldown, so at ratio 0 button 2 waits 1.5 +
/// 2*1.37 = 4.24 s.
/// </summary>
public IEnumerator Fight(int i){
  if(delay[i]>0)yield break;
  if(!showButton[i])yield break;
  delay[i]=1.5f+i*(1.37f-GetBroadsideRatio(myShip, aShip)*0.3f);
  // Base hit is 1 plus the smaller crew over 15, plus a bonus when we outnumber; a better
  // broadside shrinks both divisors. Example at ratio 0: crews 60 and 30 give 1 + 2 + 1 = 4.
  int hit=(int)(1 + Mathf.Min(myShip.manifest.GetCrew(), aShip.manifest.GetCrew())
  /(15-GetBroadsideRatio(myShip, aShip)*3));
  if(myShip.manifest.GetCrew() > aShip.manifest.GetCrew())
  hit+=(int)((myShip.manifest.GetCrew()-aShip.manifest.GetCrew())
  /(30-GetBroadsideRatio(myShip, aShip)*3));
  // The result is randomised between a floor of max(1, hit/5) and hit+1 and then truncated, so the
  // 4 above becomes mostly 1 to 4.
  hit=(int)Random.Range(
  Mathf.Max(1,hit/(5-GetBroadsideRatio(myShip, aShip)*2))
  ,hit+1);
  // The leader skills apply only to button 0 and always add at least 1.
  if(i==0 &&   Player.upgrade.Has((int)eSkill.leader2))hit+=Mathf.Max(1,hit/20);
  if(i==0 &&   Player.upgrade.Has((int)eSkill.leader1))hit+=Mathf.Max(1,hit/10);
  aShip.HitCrew(hit,false,myShip.party);
  if(i==0)state.text=Trl.Get("tWeFight")+" "+hit;
  else if(i>2)state.text=Trl.Get("tFireFalconet")+" "+hit;
  else state.text=Trl.Get("tWeFire")+" "+hit;
  UpdateText();
  // Buttons 3 and 4 share the falconet sound; the generic attack sound follows after a random
  // pause of 1 to 1.5 s.
  eSoundFX soundFX=default(eSoundFX);
  switch(i){
    case 0:soundFX=eSoundFX.boarding_saber;break;
    case 1:soundFX=eSoundFX.boarding_pistols;break;
    case 2:soundFX=eSoundFX.boarding_muskets;break;
    case 3:
    case 4:soundFX=eSoundFX.boarding_falconets;break;
  }
  	SoundManager.Play (soundFX);
	yield return new WaitForSeconds (Random.Range (1f, 1.5f));
  	SoundManager.Play(eSoundFX.boarding_player_attack);
}

/// <summary>
/// Plays an attack sound every 1.5 to 3 s and stops once fight is false.
/// </summary>
IEnumerator RandomFightSounds(){
	while (fight) {
  		yield return new WaitForSeconds(Random.Range(1.5f, 3f));
  		SoundManager.Play (eSoundFX.boarding_player_attack);
	}
yield break;
}

void Update(){
	// Checked first so that a dead or missing ship ends the fight before the enemy attack code
	// below reads its manifest.
	if (fight) 
	if (myShip == null || !myShip.IsAlive() || aShip == null || !aShip.IsAlive()) {
		EndFightNow();
	}

    if(fight){
    for(int i = 0; i<delay.Length; i++){
    if(delay[i]>0){
    delay[i]-=Time.deltaTime;
    }
    }
   for(int i = 0; i<5; i++){
     fireButton[i].SetActive(delay[i]<=0 && showButton[i]);
    }
    
    
    // Enemy attack, mirroring Fight with the enemy's broadside ratio but smaller divisors (20 and
    // 4), so its crew advantage and its minimum roll count for more.
    if(time<Time.time){
     
    int hit=(int)(1 + Mathf.Min(myShip.manifest.GetCrew(), aShip.manifest.GetCrew())
  /(15-GetBroadsideRatio(aShip, myShip)*3));
    if(aShip.manifest.GetCrew() > myShip.manifest.GetCrew())
    hit+=(int)((aShip.manifest.GetCrew()-myShip.manifest.GetCrew())
    /(20-GetBroadsideRatio(aShip, myShip)*3));
    hit=(int)Random.Range(
    Mathf.Max(1,hit/(4-GetBroadsideRatio(aShip, myShip)*1))
    ,hit+1);
    // Falconet volleys come first and repeat about every 0.8 s; after that, shots come every 0.7 s
    // plus a random extra, and each enemy weapon upgrade adds one to the hit.
    if(falconetEnemy>0){
     time=Time.time+0.8f-GetBroadsideRatio(aShip, myShip)*0.2f;
     falconetEnemy--;
     myShip.HitCrew(hit,false,aShip.party);
     state.text=Trl.Get("tEnemyFireFalconet")+" "+hit;
     }
    else{
     time=Time.time+0.7f+Random.Range(0, (0.9f-GetBroadsideRatio(aShip, myShip)*0.3f));
    if(aShip.manifest.upgrade.Has((int)eUpgrade.weapon1))hit++;
    if(aShip.manifest.upgrade.Has((int)eUpgrade.weapon2))hit++;
    state.text=Trl.Get("tEnemyFire")+" "+hit;
    myShip.HitCrew(hit,false,aShip.party);
     }
     

	SoundManager.Play (eSoundFX.boarding_enemy_attack);
      
      UpdateText();
      
      // A white flag on either side ends the fight; returning skips the rest of Update for this
      // frame.
      if(aShip.party==eParty.whiteFlag || myShip.party==eParty.whiteFlag){
      EndFightNow();
      return;}
    }
  }
 

   // Outside a fight, twice per second in open water with the hooks skill, the fight button
   // appears only when FindShipToFight returns a target.
   if(!fight && time<Time.time){
   time=Time.time+0.5f;
   
   
   if(Player.IsInBaseOrTown())return;
   Ship me=ShipControl.GetShip();
   
   
   if(!Player.upgrade.Has((int)eSkill.hooks))return;
   fightButton.SetActive(false);
   
   if(me && me.IsAlive()){
    aShip=ShipsManager.FindShipToFight(me);
    
    if(aShip)fightButton.SetActive(true);
   }
   }
   
   CheckAIFight();
   
   // While the fight screen is open, a dead ship closes it.
   if(!fightScreen.activeSelf)return;
   
   
   if(!aShip.IsAlive() || !myShip.IsAlive()){
     EndFightNow();
   }
   

}

/// <summary>
/// Every 1.3 s outside fights and towns, lets a nearby ship board the player if its crew exceeds
/// 1.9 times ours; with our 20, a crew of 39 triggers it (limit 38) and 38 does not.
/// </summary>
public   void  CheckAIFight(){
  if(Player.IsInBaseOrTown())return;
  if(AIFightTime>Time.time || fight)return;
  AIFightTime=Time.time+1.3f;
   Ship me=ShipControl.GetShip();
   if(me && me.IsAlive()){
    aShip=ShipsManager.FindShipToAIFight(me);
    if(!aShip)return;
    int my=me.GetCrewCount();
    int ship=aShip.GetCrewCount();
    if(ship>my*1.9f) StartFightMode(true);
    
   }
}

/// <summary>
/// Entry point for the fight button; StartFightMode(true) is the enemy-started path and differs
/// only in its opening sound.
/// </summary>
public  void StartFight(){StartFightMode(false);}
private  float fightDist=10;
public   void StartFightMode(bool fromAI){
 Time.timeScale=1;
  // Both ships must exist and be alive, otherwise the window closes and nothing starts.
  if(ShipControl.GetShip()==null || !ShipControl.GetShip().IsAlive() || aShip==null || !aShip.IsAlive()){CloseWindow();return;};
  myShip=ShipControl.GetShip();
  
  
  //Ghost Ship
  if(aShip.manifest.crew==0){
   int f= (int) aShip.transform.position.x; if(f<0){f=-f;}f%=
   Player.HaveTreasureMap()?4:5;
   if(f==0){aShip.party=eParty.whiteFlag;aShip.dontCreateCargo=true;
    aShip.manifest.hold.Clear();
    CloseWindow();Mission_UI.MessageBox("tGhostShipEmpty");
    SoundManager.Play(eSoundFX.boarding_win);
    return;}
   
   if(f==1){aShip.party=eParty.whiteFlag;
    CloseWindow();Mission_UI.MessageBox("tGhostShipGold");Player.AddGold(200);
    SoundManager.Play(eSoundFX.boarding_win);
    return;}
    
    // Outcome 2 spawns fire on the water for 300 s, wrecks the ghost hull and takes 5 crew from
    // the player.
    if(f==2){
    aShip.dontCreateCargo=true;
    CloseWindow();
 	if(!(fireOnWater))fireOnWater=(GameObject)Resources.Load("FireOnWater");
	if(fireOnWater){
		GameObject bang = Instantiate(fireOnWater, aShip.transform.position, Quaternion.identity) as GameObject;
		bang.SetActive(true);
		Destroy(bang, 300);
	}
    aShip.HitHull(5000,eParty.player);
    Mission_UI.MessageBox("tGhostShipDisease");
    myShip.HitCrew(5,false,myShip.party);
    SoundManager.Play(eSoundFX.boarding_fail);
    return;}
    
    
    // Outcome 4 can occur only without a map, since the modulus is then 5; any other value falls
    // through, crews the ship and fights it normally.
    if(f==4 && !Player.HaveTreasureMap()){aShip.party=eParty.whiteFlag;
    CloseWindow();Mission_UI.MessageBox("tGhostShipTreasure");Player.FoundNextTreasureMap();
    SoundManager.Play(eSoundFX.boarding_win);
    return;}
   
   aShip.manifest.crew=ShipData.GetCrew(aShip.manifest);
   Mission_UI.MessageBox("tGhostShipPirates");
   
  }

  
  Time.timeScale=1;
  fightButton.SetActive(false);
  fightScreen.SetActive(true);
  mainScreen.SetActive(false);

  // Stops AI gunfire and halts both ships so the boarding plays out only through the buttons and
  // the enemy timer.
  ShipAI.holdFire=true;
  myShip.Stop();
  aShip.Stop();
  
  // Opening cooldowns, so the sabre button is the first one available.
  delay[0]=0.8f;
  delay[1]=1.5f;
  delay[2]=3;
  delay[3]=2;
  delay[4]=2;
  // Target distance for LateUpdate, 70% of the two hulls' summed sizeV.x.
  fightDist=(aShip.sizeV.x+myShip.sizeV.x)*0.7f;
  
  // Button 0 is always offered; the others need the matching weapon or falconet upgrade.
  showButton[0]=true;
  showButton[1]=myShip.manifest.upgrade.Has((int)eUpgrade.weapon1);
  showButton[2]=myShip.manifest.upgrade.Has((int)eUpgrade.weapon2);
  showButton[3]=myShip.manifest.upgrade.Has((int)eUpgrade.falconet1);
  showButton[4]=myShip.manifest.upgrade.Has((int)eUpgrade.falconet2);

  aShip.gameObject.SendMessage("StartFight");

  pos=aShip.transform.position-myShip.transform.position;

  
  state.text=Trl.Get("tAbordage");

  fight=true;
  falconetEnemy=0;
  
  if(aShip.manifest.upgrade.Has((int)eUpgrade.falconet1))falconetEnemy++;
  if(aShip.manifest.upgrade.Has((int)eUpgrade.falconet2))falconetEnemy++;
  UpdateText();
  SoundManager.Play (fromAI ? eSoundFX.hooks_incoming : eSoundFX.throw_hooks);
  StartCoroutine (RandomFightSounds ());
}

/// <summary>
/// Needs both myShip and aShip set. The label shows the rounded raw broadside difference, not the
/// clamped ratio, so 2.6 shows as +3 and -2.6 as -3.
/// </summary>
public   void  UpdateText(){
 Manifest m=myShip.manifest;
 name1.text=Trl.Get("tYourShip");
 crew1.gameObject.SetActive(true);
 crew1.text=CrewText(m);
 m=aShip.manifest;
 crew2.gameObject.SetActive(true);
 crew2.text=CrewText(m);
 name2.text=Trl.Get("tEnemyShip");
 int crewRatio = (int)(Mathf.Round(ShipData.Get(myShip.manifest.typeID).GetBroadsideRatioFloat() - ShipData.Get(aShip.manifest.typeID).GetBroadsideRatioFloat()));
 broadSideRatio.text = (crewRatio > 0 ? "+" : ((crewRatio < 0) ? "-" : "")) + Mathf.Abs(crewRatio);
}

/// <summary>
/// Counts only the crew above the ship type's minimum, never below 0.
/// </summary>
public   string  CrewText(Manifest m){
 int min=ShipData.GetMinCrew(m.typeID);
 return Trl.Get("tCrew")+" "+Mathf.Max(0,m.GetCrew()-min);
}

public   string  CrewTextEnemy(Manifest m){
 int min=ShipData.GetMinCrew(m.typeID);
 return ""+Mathf.Max(0,m.GetCrew()-min);
}

public   string  StatusText(Manifest m){
return

ShipData.GetTypeName(m.typeID);

}

/// <summary>
/// Plays a win sound and solves the boarding task if the enemy struck its flag, and a fail sound if
/// we did or both ships still live; a dead ship gets no sound here.
/// </summary>
public   void  EndFightNow(){
   if (aShip && aShip.party == eParty.whiteFlag)
     { SoundManager.Play (eSoundFX.boarding_win, false); TaskManager.SolveAbordage(); }
   else if (myShip && myShip.party == eParty.whiteFlag)
     SoundManager.Play (eSoundFX.boarding_fail);
   else if (aShip && aShip.IsAlive() && myShip  && myShip.IsAlive())
     SoundManager.Play (eSoundFX.boarding_fail);
	CloseWindow();
}

/// <summary>
/// Resets the fight state and screens and delays the next AI boarding check by 15 s; ghost-ship
/// outcomes also end here.
/// </summary>
public  void  CloseWindow(){
  AIFightTime=Time.time+15;
  ShipAI.holdFire=false;
  if(aShip)aShip.gameObject.SendMessage("EndFight");
   fightButton.SetActive(false);
  fightScreen.SetActive(false);
  mainScreen.SetActive(true);
  fight=false;
}
}
