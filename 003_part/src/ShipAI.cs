/*
 * Steers a ship that no player is helming. Coroutines started one second after spawn pick a
 * target, watch for obstacles ahead and track distance from a recorded start point, and the fields
 * they set are read by Update each frame. Update handles cases in a fixed priority: an emergency
 * turn, then a return to the start point or the allowed multiplayer area, then behaviour by type
 * (follow, attack, escape or sail away), with sails set by the wind. A broadside or bow/stern shot
 * fires only after a sphere cast confirms the target is in line. IsOnDuty stays false until Start
 * sets ready, so the coroutines and most of Update wait for it.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class ShipAI : MonoBehaviour {
	public Ship target = null;
	public Ship ship;
	public eAI type = eAI.attack;
	/// <summary>
	/// Default until CheckTarget finds a target and sets it to 10 + 0.7 × both ship lengths; for
	/// lengths 30 and 40 that gives 10 + 49 = 59.
	/// </summary>
	private float attackDistance = 50.0f;
	/// <summary>
	/// Static, so it is shared by every ShipAI, and any instance's Awake clears it for all of them.
	/// </summary>
	public static bool holdFire;
	private static int layerMaskShip = 1 << 14;
	private static int layerMaskShipAndFire = 1 << 14 | 1 << 16;
	private static int layerMaskShipAndFireAndTrap = 1 << 14 | 1 << 16 | 1 << 17;
	private bool ready;
	/// <summary>
	/// Signed seconds of forced turning: the sign picks the direction, and Update moves it toward
	/// zero by deltaTime.
	/// </summary>
	private float emergencyTurn;
	/// <summary>
	/// Earliest Time.time at which an escaping ship may try another barrel or oil drop.
	/// </summary>
	private float barrelTime;
	public Transform startPoint;
	public bool backToStartPoint;
	private bool abordageFight;
	/// <summary>
	/// Once the ship is inside attack range, 40 is added to that range so the ship does not flip
	/// between closing and circling at the boundary.
	/// </summary>
	private float attackDistBias;
	private bool multiBackToAllowedArea;
	
	public void Awake() {
		ship = GetComponent<Ship>();
		holdFire = false;
	}
	
	public IEnumerator Start() {
		yield return new WaitForSeconds(1);
		// Returning here leaves ready false, so this AI never goes on duty and none of its
		// coroutines start.
		if (Player.IsInBaseOrTown()) yield break;
		// The start point is a separate object so it stays fixed in the world while the ship
		// moves; OnDisable destroys it.
		GameObject go = new GameObject();
		startPoint = go.transform;
		startPoint.position = transform.position;
		go.name = "Start Point for " + gameObject.name;
		StartCoroutine(CheckCollision());
		StartCoroutine(CheckTarget());
		StartCoroutine(CheckDistanceFromStartPoint());
		if (type == eAI.escape && ship.manifest.GetCrew() > 0 && ship.party != eParty.player) {
			// Integer Random.Range excludes its upper bound, so this adds 0–6 barrels here and 0–2
			// oil on the next line, and only for upgrades the player owns.
			if (Player.upgrade.Has((int)eSkill.barrel1)) ship.manifest.hold.Add(eCargo.barrelTrap, Random.Range(0, 7));
			if (Player.upgrade.Has((int)eSkill.burningOil)) ship.manifest.hold.Add(eCargo.oil, Random.Range(0, 3));
		}
		// Set last, so the coroutines above stay idle until the setup is finished.
		ready = true;
		PlayerAIChooseAmmo();
	}
	
	public void OnDisable() {
		if (startPoint) Destroy(startPoint.gameObject);
	}
	
	/// <summary>
	/// Maps composite types onto basic ones: attackWeaker becomes attack and also starts
	/// CheckEscape, and cargo becomes escape in cargo mode. Any other type takes a cargo-mode ship
	/// back to sail.
	/// </summary>
	public void SetBehaviour(eAI t) {
		if (t == eAI.attackWeaker) {
			StartCoroutine(CheckEscape());
			t = eAI.attack;
		}
		if (t == eAI.cargo) {
			if (ship.mode != eShipMode.cargo) ship.mode = eShipMode.cargo;
			t = eAI.escape;
		} else if (ship.mode == eShipMode.cargo) ship.mode = eShipMode.sail;
		type = t;
		// Re-anchors the start point so that backToStartPoint measures from where the flight
		// began.
		if (type == eAI.escape && startPoint) startPoint.position = transform.position;
		if (type == eAI.stay) ship.Stop();
	}
	
	public IEnumerator CheckCollision() {
		// A random first delay staggers these checks across ships.
		yield return new WaitForSeconds(Random.Range(1f, 3f));
		while (true) {
			yield return new WaitForSeconds(1);
			if(IsOnDuty() && ship.GetSailArea() > 0) {
				int layerMask;
				// Player ships and all multiplayer ships also detect layer 17.
				if (ship.party == eParty.player || MultiplayerGame.instance)
					layerMask = layerMaskShipAndFireAndTrap;
				else
					layerMask = layerMaskShipAndFire;
				int r = 2;
				Vector3 pos = transform.position;
				// Offsets each cast to just past the hull side (0.6 × width plus the radius), so
				// two parallel casts sweep ahead along both flanks.
				Vector3 dx = transform.right * (ship.sizeV.x * 0.6f + r);
				RaycastHit hit = new RaycastHit();
				float distR = Mathf.Infinity;
				float distL = Mathf.Infinity;
				// The probe grows with speed: for length 40 and speed 6 it reaches 60 + 30 = 90.
				float length = ship.sizeV.z * 1.5f + ship.GetSpeed() * 5;
				if (Physics.SphereCast(pos + dx, r, transform.forward, out hit, length, layerMask))
					distR = hit.distance;
				if (Physics.SphereCast(pos - dx, r, transform.forward, out hit, length, layerMask))
					distL = hit.distance;
				// Both distances start at infinity, so a finite one means that sphere cast hit
				// something. The ship then turns away from the side whose hit is nearer.
				if (Mathf.Min(distR, distL) < Mathf.Infinity)
				{
					// A nearer right hit gives −1, and Update then calls SternLeft for about 0.9 s
					// until the value decays to 0.1; a tie gives +1.
					if (distR < distL)
						emergencyTurn = -1;
					else
						emergencyTurn = 1;
					ship.FullSail();
				}
			}
		}
	}
	
	/// <summary>
	/// Returns true only when the first ship-layer collider hit along the battery's direction sits
	/// two levels below the target's GameObject, so another ship in the line blocks the shot.
	/// Update calls it only while target is set.
	/// </summary>
	public bool CastFire(batteryDirection d) {
		Vector3 pos = transform.position;
		int r = 2;
		Vector3 dir = Vector3.zero;
		Vector3 dx = Vector3.zero;
		if (d == batteryDirection.right) {
			dir = transform.right;
			dx = transform.right * (ship.sizeV.x * 0.6f + r);
		} else if (d == batteryDirection.left) {
			dir = -transform.right;
			dx = transform.right * (ship.sizeV.x * -0.6f - r);
		} else if (d == batteryDirection.front) {
			// Bow and stern casts use a smaller radius of 1 and offset along the ship's length
			// instead of its width.
			r = 1;
			dir = transform.forward;
			dx = transform.forward * (ship.sizeV.z * 0.6f + r);
		} else if (d == batteryDirection.back) {
			r = 1;
			dir = -transform.forward;
			dx = transform.forward * (ship.sizeV.z * -0.6f - r);
		}
		RaycastHit hit = new RaycastHit();
		CannonBattery cb = ship.GetBattery(d);
		float dist;
		// Falls back to a range of 130 when the ship has no battery on that side.
		if (cb) dist = cb.GetRange(); else dist = 130;
		return Physics.SphereCast(pos + dx, r, dir, out hit, dist, layerMaskShip) && hit.collider.transform.parent && hit.collider.transform.parent.parent && hit.collider.transform.parent.parent.gameObject == target.gameObject;
	}
	
	public IEnumerator CheckDistanceFromStartPoint() {
		yield return new WaitForSeconds(Random.Range(30f, 45f));
		while (true) {
			if(IsOnDuty()) {
				// Compares squared distances with squared thresholds, so no square root is needed.
				float dist = (transform.position - startPoint.position).sqrMagnitude;
				if (ship.party == eParty.player) {
					// Hysteresis: the flag is set beyond 3000 for player ships (700 for others)
					// and cleared only within 550; between those distances it keeps its previous
					// value.
					if (dist < 550 * 550) backToStartPoint = false;
					else if (dist > 3000 * 3000) backToStartPoint = true;
				}
				else {
					if (dist < 550 * 550) backToStartPoint = false;
					else if (dist > 700 * 700) backToStartPoint = true;
				}
			}
			yield return new WaitForSeconds(10);
		}
	}
	
	public IEnumerator CheckTarget() {
		yield return new WaitForSeconds(Random.Range(2f, 5f));
		while(true) {
			if(IsOnDuty()) {
				// Follow targets the ship the player controls; every other type targets the
				// nearest ship of an enemy party.
				if (type == eAI.follow) target = ShipControl.GetShip();
				else target = ShipsManager.FindNearestShipEnemyParty(ship);
				if (!target) ship.Stop();
				else {
					ship.FullSail();
					attackDistance = 10 + (ship.sizeV.z + target.sizeV.z) * 0.7f;
				}
			}
			yield return new WaitForSeconds(10);
		}
	}
	
	public IEnumerator CheckEscape() {
		yield return new WaitForSeconds(Random.Range(2f, 5f));
		// Own tier is read once, before the loop.
		int myTier = ShipData.GetTierFromTypeID(ship.manifest.typeID);
		while (true) {
			if (ship.party == eParty.player) yield break;
			if (IsOnDuty() && type == eAI.attack && target && target.party == eParty.player) {
				float dist = Vector3.SqrMagnitude(ship.transform.position - target.transform.position);
				if (dist < 200 * 200) { //target near
					int theirTier = ShipData.GetTierFromTypeID(target.manifest.typeID);
					if (theirTier > myTier) { //target is stronger
						// Switching to escape ends this coroutine, so the ship flees at most once
						// per SetBehaviour(attackWeaker).
						SetBehaviour(eAI.escape);
						yield break;
					}
				}
			}
			yield return new WaitForSeconds(10);
		}
	}
	
	public void StartFight() {abordageFight = true;}
	public void EndFight() {abordageFight = false;}
	
	public bool IsOnDuty() {
		// Off duty for multiplayer clients, during a boarding fight, before a multiplayer match
		// allows sailing, before ready, in stay mode, under a white flag, or while the player
		// controls this ship.
		if (ship.IsMultiplayerClient() || abordageFight) return false;
		if (MultiplayerGame.instance && !MultiplayerGame.instance.IsGameStartedCanSail()) return false;
		bool result = ready;
		if (result) result = type != eAI.stay;
		if (result) result = ship.party != eParty.whiteFlag;
		if (result) result = ship != ShipControl.GetShip();
		
		return result;
	}
	
	public void Update() {
		if (ship.IsMultiplayerClient()) return;
		
		// A stay ship is braked every frame while faster than 1, unless the player is steering it.
		if (type == eAI.stay && ship.GetSpeed() > 1 && ship != ShipControl.GetShip())
			ship.Stop();
		else if (IsOnDuty()) {
			// An emergency turn overrides all other steering until its magnitude drops to 0.1;
			// then sails go full again.
			if (Mathf.Abs(emergencyTurn) > 0.1f) {
				if (emergencyTurn > 0) {
					ship.SternRight();
					emergencyTurn -= Time.deltaTime;
				}
				else {
					ship.SternLeft();
					emergencyTurn += Time.deltaTime;
				}
				if (Mathf.Abs(emergencyTurn) <= 0.1f)
				{
					emergencyTurn = 0;
					ship.FullSail();
				}
				return;
			}
			if ((type == eAI.escape || type == eAI.sailAway)  &&  backToStartPoint) {
				SailBackToStartPoint();
				return;
			}
			
			if (MultiplayerGame.instance) {
				// Once the ship is outside the area, it keeps sailing toward the start point until
				// it is inside with the larger extents passed here, or within 3 ship lengths of
				// that point.
				if (multiBackToAllowedArea) {
					if (!MultiplayerGame.instance.IsPointOutsideAllowedArea(transform.position, new Vector3(ship.sizeV.z * 10, 0, ship.sizeV.z * 10))) multiBackToAllowedArea = false;
					else {
						float d1 = SailBackToStartPoint();
						if (d1 < ship.sizeV.z * 3) multiBackToAllowedArea = false;
					}
					return;
				}
				else if (MultiplayerGame.instance.IsPointOutsideAllowedArea(transform.position)) {
					multiBackToAllowedArea = true;
					return;
				}
			}
			
			if (!target) return;
			if (type != eAI.follow) {
				// A non-follow target that became friendly or raised a white flag is dropped;
				// CheckTarget picks a new one within 10 s.
				if (target.party == ship.party || target.party == eParty.whiteFlag) {
					target = null;
					return;
				}
			}
			Vector3 dir = target.transform.position - transform.position;
			float dist = dir.magnitude;
			// dirRight and dirForward are the cosines between the target direction and the ship's
			// right and forward axes.
			float dirRight = Vector3.Dot(dir / dist, transform.right);
			float dirForward = Vector3.Dot(dir / dist, transform.forward);
			float windAngle = Vector3.Dot(Weather.windDir, transform.forward);
			
			if(ship.mode != eShipMode.cargo) {
				// Switches to guns inside 290 and back to sail beyond 320; the gap stops the mode
				// from flickering.
				if (dist < 290 && ship.mode != eShipMode.guns && target.party != ship.party) ship.mode = eShipMode.guns;
				else if (dist > 320 && ship.mode != eShipMode.sail) ship.mode = eShipMode.sail;
			}
			
			float s;
			// Heading inside the dead angle into the wind: ship.stern picks front or back sail and
			// the rudder side, so the ship turns out of the wind.
			if (windAngle < -ship.deadAngleCos) { //Wind is from the Front
				s = Vector3.Dot(Weather.windDir, transform.right);
				if (s * ship.stern >= 0) ship.FrontSail();
				else ship.BackSail();
				if (ship.stern > 0) ship.SternRight();
				else ship.SternLeft();
			}
			else { //Wind is not front
				ship.FullSail();
				if (type == eAI.follow) {
					if (dist > 250) { //chase
						s = Vector3.Dot(Weather.windDir, dir / dist);
						// When both the target and the heading lie near the wind's dead zone, the
						// ship steers by the wind's side instead of straight at the target. Above
						// 0.2 it turns right, below −0.2 left, and a target behind breaks the tie
						// to the right.
						if (s < -ship.deadAngleCos * 0.9f && windAngle < -ship.deadAngleCos * 0.9f) s = Mathf.Sign(Vector3.Dot(Weather.windDir, transform.right));
						else s = dirRight;
						if (s > 0.2f) ship.SternRight();
						else if (s < -0.2f) ship.SternLeft();
						else if (dirForward < 0) ship.SternRight();
					}
					else if (dist < 150) //close
						ship.Stop();
				}
				else {
					if (type == eAI.attack) {
						if (dist < (attackDistance + attackDistBias)) { //close
							attackDistBias = 40;
							// A positive product means the target is front-right or back-left,
							// which turns left; the other two quadrants turn right.
							if (dirRight * dirForward > 0)
								ship.SternLeft(); //attack
							else
								ship.SternRight();
						}
						else {
							attackDistBias = 0;
							s = Vector3.Dot(Weather.windDir, dir / dist);
							if (s < -ship.deadAngleCos * 0.9f && windAngle < -ship.deadAngleCos * 0.9f) s = Mathf.Sign(Vector3.Dot(Weather.windDir, transform.right));
							else s = dirRight;
							if (s > 0.2f) ship.SternRight();
							else if (s < -0.2f) ship.SternLeft();
							else if (dirForward < 0) ship.SternRight();
						}
					}
					else if (type == eAI.escape) {
						float dot = Vector3.Dot(Weather.windDir, transform.forward);
						// Stands and turns when close, when the wind is not mostly ahead (dot >
						// −0.7), and when the right battery can fire.
						if (dist < attackDistance + 20 && dot > -0.7f && ship.CanFire(batteryDirection.right)) {
							if (dirRight * dirForward > 0)
								ship.SternLeft();
							else
								ship.SternRight();
						}
						else {
							if (Player.GetLevel() > 3 && dist < 70 && ship.mode == eShipMode.cargo) ship.mode = eShipMode.guns;
							// Signs are flipped against the chase logic, so the ship turns away
							// from the target, or by the wind's side when heading near into it.
							if (dot > -ship.deadAngleCos * 0.7f) s = dirRight;
							else s = Vector3.Dot(-Weather.windDir, transform.right);
							if (s < -0.2f) ship.SternRight();
							else if (s > 0.2f) ship.SternLeft();
							else if (dirForward > 0) ship.SternRight();
							// Fires only when the target is almost dead astern (dirForward <
							// −0.98) within 70. Each try waits 2 s even if nothing is thrown, and
							// a successful drop waits 7–15 s; integer Random.Range(0, 2) picks
							// barrel or oil with equal odds.
							if (barrelTime < Time.time && dirForward < -0.98f && dist < 70) { //confuse the target AI with a barrel
								barrelTime = Time.time + 2;
								if (Random.Range(0, 2) < 1) {
									if (Player.upgrade.Has((int)eSkill.barrel1) && ship.manifest.hold.GetCount(eCargo.barrelTrap) > 0) {
										ship.ThrowBarrel();
										barrelTime = Time.time + Random.Range(7f, 15f);
									}
								}
								else {
									if (Player.upgrade.Has((int)eSkill.burningOil) && ship.manifest.hold.GetCount(eCargo.oil) > 0) {
										ship.ThrowOil();
										barrelTime = Time.time + Random.Range(7f, 15f);
									}
								}
							}
						}
					}
					else if (type == eAI.sailAway) {
						float dot = Vector3.Dot(Weather.windDir, transform.forward);
						if (dot > -ship.deadAngleCos * 0.7f) s = dirRight;
						else s = Vector3.Dot(-Weather.windDir, transform.right);
						if (s < -0.2f) ship.SternRight();
						else if (s > 0.2f) ship.SternLeft();
						else if (dirForward > 0) ship.SternRight();
						// Sail-away ships never fire.
						return;
					}
					// At most one broadside and one bow/stern shot per frame; a 0.7 threshold
					// means the target is within about 45° of that axis.
					if (dist < 100  && !holdFire) { //shooting if near
						if (dirRight > 0.7f && ship.CanFire(batteryDirection.right) && CastFire(batteryDirection.right))
							Fire(batteryDirection.right);
						else if (dirRight < -0.7f && ship.CanFire(batteryDirection.left) && CastFire(batteryDirection.left))
							Fire(batteryDirection.left);
						if (dirForward > 0.7f && ship.CanFire(batteryDirection.front) && CastFire(batteryDirection.front))
							Fire(batteryDirection.front);
						else if (dirForward < -0.7f && ship.CanFire(batteryDirection.back) && CastFire(batteryDirection.back))
							Fire(batteryDirection.back);
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Returns the distance to the start point, which the multiplayer return uses to decide when to
	/// stop.
	/// </summary>
	public float SailBackToStartPoint() {
		Vector3 dir = startPoint.position - transform.position;
		float dist = dir.magnitude;
		float dirRight = Vector3.Dot(dir / dist, transform.right);
		float dirForward = Vector3.Dot(dir / dist, transform.forward);
		float windAngle = Vector3.Dot(Weather.windDir, transform.forward);
		float s = Vector3.Dot(Weather.windDir, dir / dist);
		if (s < -ship.deadAngleCos * 0.9f && windAngle < -ship.deadAngleCos * 0.9f) s = Mathf.Sign(Vector3.Dot(Weather.windDir, transform.right));
		else s = dirRight;
		if (s > 0.2f) ship.SternRight();
		else if (s < -0.2f) ship.SternLeft();
		else if (dirForward < 0) ship.SternRight();
		return dist;
	}
	
	public void Fire(batteryDirection dir) {
		if (Party.IsPlayer(ship.party)) {
			ship.Fire(dir);
		}
		else {
			ship.Fire(dir);
			if (target) {
				// After each shot by a non-player ship: an escaping ship holding more than 10 of
				// type 1 switches to it half the time while the target's sails are above 0.5.
				// Otherwise it switches to type 3 if it holds more than 10, else type 0.
				if (type == eAI.escape && ship.GetAmmo(1) > 10 && target.SailCondition() > 0.5f && Random.Range(0, 2) > 0)
					ship.SetAmmoAll(1);
				else if (ship.GetAmmo(3) > 10) ship.SetAmmoAll(3);
				else ship.SetAmmoAll(0);
			}
		}
	}
	
	public void PlayerAIChooseAmmo() {
	}

}
