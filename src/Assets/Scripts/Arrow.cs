/*
 * Moves a single projectile from its shooter toward a jittered target point and applies its
 * damage. Awake caches the manager components and the child visual, so it must run before Init.
 * Init sets the type, owner and target and works out the per-step velocity. FixedUpdate then
 * advances the position, tracks which circle holds the arrow for visibility, and on arrival hits
 * the target or everything in a splash radius; line attacks also damage nearby things on every
 * step of the way. Lasers instead sit on the target, count down lazerDuration in Update and deal
 * their hit in Remove, which also drops any carried thing and destroys the object.
 */
using UnityEngine;
using System.Collections.Generic;

public class Arrow : MonoBehaviour {

	public Arrow arrow;
	public GameObject visual;
	public SpriteRenderer spriteRenderer;
	/// <summary>
	/// Kept in step with currentPos by SetCurrentPos, which keeps the transform's own z so that
	/// writing it back never changes depth.
	/// </summary>
	public Vector2 currentPos;
	public Vector3 currentPosV3;
	public float realSpeed;
	/// <summary>
	/// Normalized direction to targetPos, set in Init; it also places the knockback origin one step
	/// behind the arrow.
	/// </summary>
	private Vector2 unitVector;
	private Circle previousUpdateCircle;
	/// <summary>
	/// Seconds a laser lasts; Update counts it down only while the game is unpaused.
	/// </summary>
	public float lazerDuration;
	/// <summary>
	/// Set to 1 while the circle is visible and currentPos lies inside the camera's widened view
	/// rect; the transform is only written while it is 1.
	/// </summary>
	public int visibleToCamera;

	private GameObject manager;
	public ManageContent manageContent;
	public GenerateMap generateMap;
	public General general;
	public ManageUI manageUI;
	public ManageSound manageSound;

	private ParticleSystem particles;
	private AudioSource audioSource;

	private Vector3 visualRotation;

	public LineRenderer lineRenderer;
	
	public ThingType thingType;
	public float vspeed;
	public float hspeed;
	public Vector2 targetPos;
	public Thing targetThing;
	public Circle circle;
	public Circle previousCircle;
	public Player player;
	public Thing shootingThing;
	public Thing wasTransportingThing;
	public int damage;

	void Awake () {
		manager = GameObject.FindGameObjectWithTag("Manager");
		arrow = GetComponent<Arrow>();
		manageContent = manager.GetComponent<ManageContent>();
		generateMap = manager.GetComponent<GenerateMap>();
		general = manager.GetComponent<General>();
		manageUI = manager.GetComponent<ManageUI>();
		manageSound = general.manageSound;
		visual = transform.FindChild("Visual").gameObject;
		spriteRenderer = visual.GetComponent<SpriteRenderer>();
		particles = visual.GetComponent<ParticleSystem>();
		audioSource = GetComponent<AudioSource>();
		hspeed = 0;
		vspeed = 0;
		visualRotation = Vector3.forward;
		lazerDuration = 1.0f;
	}

	/// <summary>
	/// The target point leads the target by one step of its current speed, then each axis is
	/// jittered by up to accuracyLack times the distance: accuracyLack 0.1 at a distance of 20
	/// gives up to ±2.
	/// </summary>
	public void Init(ThingType tthingType, Circle tcircle, Player tplayer, Thing ttargetThing, Thing tshootingThing, Thing twasTransportingThing, int tdamage) {
		wasTransportingThing = twasTransportingThing;
		thingType = tthingType;
		circle = tcircle;
		player = tplayer;
		spriteRenderer.sprite = thingType.arrowSprite;
		targetThing = ttargetThing;
		shootingThing = tshootingThing;
		// currentPos must be set before the distance to the target is measured below.
		SetCurrentPos(new Vector2(this.transform.position.x, this.transform.position.y));

		float targetX = targetThing.currentPos.x + targetThing.hspeed;
		float targetY = targetThing.currentPos.y + targetThing.vspeed;
		damage = tdamage;
		float maxOffset = Mathf.Pow(thingType.accuracyLack * Vector2.Distance(currentPos, new Vector2(targetX, targetY)), 1);
		targetX += Random.Range(-maxOffset, maxOffset);
		targetY += Random.Range(-maxOffset, maxOffset);
		targetPos = new Vector2 (targetX, targetY);


		realSpeed = thingType.arrowSpeed;
		// A target (3,4) away with arrowSpeed 0.5 gives unitVector (0.6,0.8), so hspeed is 0.3 and
		// vspeed 0.4 per FixedUpdate; the zero check avoids dividing by a zero length.
		unitVector = targetPos - currentPos;
		if (unitVector.magnitude == 0) {
			hspeed = 0;
			vspeed = 0;
		} else {
			unitVector /= unitVector.magnitude;
			hspeed = realSpeed * unitVector.x;
			vspeed = realSpeed * unitVector.y;
		}
		
		//lazers:
		if (thingType.attackIsLazer == 1) {
			hspeed = 0;
			vspeed = 0;
			// Lasers do not travel: they start at a random point within ±1 of the target on each
			// axis and afterwards follow it exactly.
			float spread = 1.0f;
			SetCurrentPos(targetThing.currentPos + new Vector2(Random.Range(-spread, spread), Random.Range(-spread, spread))); 
		}
		// The sprite is turned to face the jittered target point from the current position, which
		// the laser branch may have just moved.
		Vector3 dir = new Vector3(targetX, targetY, currentPosV3.z) - currentPosV3;
		float angle = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg;
		visual.transform.rotation = Quaternion.AngleAxis(angle, visualRotation);
		if (thingType.arrowParticles == 0) {
			// Destroying the particle component leaves particles null, and Update checks for that.
			Object.Destroy(particles);
		}
		if (circle.isVisible == 0) {
			visual.SetActive(false);
		}
		// A carried thing rides along: it is hidden, and its sprite at half scale replaces the
		// arrow's until Remove puts the thing back.
		if (wasTransportingThing != null) {
			wasTransportingThing.HideVisual();
			spriteRenderer.sprite = wasTransportingThing.thingType.sprite;
			visual.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
		}
		// Lasers show only the line renderer, whose ends UpdateLazerEffect sets each frame.
		if (thingType.attackIsLazer > 0) {
			lineRenderer.enabled = true;
			spriteRenderer.enabled = false;
		}
	}

	void Update() {
		if (particles != null) {
			// Keeps the trail particles paused in step with the game's pause flag.
			if (general.isPaused == 1 && ! particles.isPaused) {
				particles.Pause();
			}
			if (general.isPaused == 0 && particles.isPaused) {
				particles.Play();
			}
		}
		// A laser ends after lazerDuration or as soon as its shooter is gone; checking the shooter
		// first keeps UpdateLazerEffect from reading a null shootingThing.
		if (general.isPaused <= 0 && thingType.attackIsLazer > 0) {
			lazerDuration -= Time.deltaTime;
			if (lazerDuration <= 0) {
				Remove();
			} else if (shootingThing == null) {
				Remove();
			}else {
				UpdateLazerEffect();
			}
		}
	}
	void FixedUpdate() {
		if (general.isPaused == 0) {
			MoveAround ();	
		}
	}

	private void MoveAround() {
		this.previousUpdateCircle = this.circle;
		this.previousCircle = this.circle;

		// When the position lies in no circle, circle falls back to the one held before this step,
		// so an arrow crossing a gap keeps its last circle.
		this.circle = general.CircleWithPoint(this.currentPos.x, this.currentPos.y, 0);
		if (this.circle == null) {
			this.circle = general.CircleWithPoint(this.currentPos.x + 2 * this.hspeed, this.currentPos.y + 2 * this.vspeed, 0);
			if (this.circle == null) {
				this.circle = this.previousUpdateCircle;
			} else {
				this.circle = this.previousCircle;
			}
		}

		// Visibility is only re-evaluated when the arrow changes circle.
		if (this.circle != this.previousUpdateCircle) {
			if (this.circle.isVisible == 0 && visual.activeSelf) {
				this.visual.SetActive(false);
			}
			if (this.circle.isVisible == 1 && ! visual.activeSelf) {
				this.visual.SetActive(true);
			}
		}

		if (thingType.attackIsLazer == 0) {
			// Arrival is when the remaining distance is at most one step, so the next move would
			// reach or pass the point.
			if (Vector2.Distance(currentPos, targetPos) <= realSpeed) {
				HitTargetPoint(0, 1.0f);
				Remove();
			} else if (thingType.lineAttackRadius > 0) {
				// Line attacks deal damage per second: inside FixedUpdate, Time.deltaTime is the
				// fixed step, so damage 10 at a 0.02 step gives 0.2 per step to each hostile thing
				// within lineAttackRadius in this circle or a connected one.
				float aDamage = damage * Time.deltaTime;
				//Linear attack also hits something close to the point (line)
				//current circle:
				for (int i = 0; i < circle.things.Count; i++) {
					if (circle.things[i].thingType.effectOnFragger == -1 && circle.things[i].CanBeFoughtByPlayer(player) == 1 && Vector2.Distance(currentPos, circle.things[i].currentPos) <= thingType.lineAttackRadius) {
						ApplyPoisonsAndOthers(circle.things[i]);
						// The knockback source is the arrow's position one step back along its
						// path.
						circle.things[i].TakeDamage(aDamage, shootingThing, 0, 0, currentPos - (realSpeed * unitVector), thingType.knockBackDistance, 0, 1.0f);
					}
				}
				//connected circles:
				foreach(Circle c in circle.connectedCircles) {
					for (int i = 0; i < c.things.Count; i++) {
						if (c.things[i].thingType.effectOnFragger == -1 && c.things[i].CanBeFoughtByPlayer(player) == 1 && Vector2.Distance(currentPos, c.things[i].currentPos) <= thingType.lineAttackRadius) {
							ApplyPoisonsAndOthers(c.things[i]);
							c.things[i].TakeDamage(aDamage, shootingThing, 0, 0, currentPos - (realSpeed * unitVector), thingType.knockBackDistance, 0, 1.0f);
						}
					}
				}
			}
			// After moving, the transform is only updated while the arrow is visible to the
			// camera.
			if (hspeed != 0 || vspeed != 0) {
				Vector2 move = new Vector2(hspeed, vspeed);
				SetCurrentPos(currentPos + move);
				UpdateVisibilityToCamera();
				if (visibleToCamera > 0){
					this.UpdateTransformPosition();	
				}
			}
		} else if (targetThing != null) {
			// Each step a laser moves onto the target's position, whatever its first random offset
			// was.
			SetCurrentPos(targetThing.currentPos);
			UpdateVisibilityToCamera();
			if (visibleToCamera > 0){
				this.UpdateTransformPosition();	
			}
		}
	}

	/// <summary>
	/// Both positions must change together, so use this rather than assigning currentPos directly.
	/// </summary>
	private void SetCurrentPos(Vector2 pos) {
		currentPos = pos;
		currentPosV3 = new Vector3(currentPos.x, currentPos.y, transform.position.z);
	}

	public void UpdateTransformPosition() {
		if(transform.position != currentPosV3) {
			transform.position = currentPosV3;
		}
	}

	public void UpdateVisibilityToCamera() {
		// Becoming visible writes the transform at once, because it was not kept up to date while
		// hidden.
		if(circle.isVisible > 0 && manageUI.cameraMoves.visibleRectWorld.Contains(currentPos)) {
			if(visibleToCamera == 0) {
				visibleToCamera = 1;
				UpdateTransformPosition ();
			}
		} else if(visibleToCamera == 1) {
			visibleToCamera = 0;
		}
	}

	private void ApplyPoisonsAndOthers(Thing tthing) {
		if(thingType.poisonDuration > 0) {
			tthing.ApplyPoison (thingType.poisonDuration, thingType.poisonDps, shootingThing);
		}
		if(thingType.burnDuration > 0) {
			tthing.ApplyBurn (thingType.burnDuration, thingType.burnDps, shootingThing);
		}
		if(thingType.freezeDuration > 0) {
			tthing.ApplyFreeze (thingType.freezeDuration, thingType.freezeFactor, shootingThing);
		}
		if(thingType.targetSleepDuration > 0) {
			// A sleepingUntil earlier than the level time means the thing is awake, so it falls
			// asleep; otherwise it may get extra sleep time.
			if(tthing.sleepingUntil < general.levelDuration) {
				tthing.FallAsleep(thingType.targetSleepDuration);
			} else {
				tthing.PotentiallyGainSleepTime(thingType.targetSleepDuration);
			}
		}
	}

	/// <summary>
	/// dontGainXp is passed through to TakeDamage; lasers pass 1 and grant xp themselves in Remove.
	/// Without splash, only the target is hit, and only when it is close to the arrival point; a
	/// target of the arrow's own player still gets the sound and status effects but no damage.
	/// </summary>
	private void HitTargetPoint(int dontGainXp, float damageFactor) {
		float aDamage = damage * damageFactor;
		if(thingType.splashRadius <= 0) {
			if(targetThing != null && targetThing.thingType.canBeAttacked > 0 && Vector2.Distance(currentPos, targetThing.currentPos) < realSpeed * 1.7) { // 1.7, i dont know why I needed it (a problem with update and fixed update number), but this is a fix to at least work. The connected z-issue might be somewhere else!
				targetThing.PlaySound(targetThing.manageSound.arrowHitSounds[Mathf.RoundToInt(Random.Range(0, targetThing.manageSound.arrowHitSounds.Count))]);
				ApplyPoisonsAndOthers(targetThing);
				if(targetThing.player != player) {
					targetThing.TakeDamage(aDamage, shootingThing, 0, 0, currentPos - (realSpeed * unitVector), thingType.knockBackDistance, dontGainXp, 1.0f);
				}
			}
		}else {
			// Splash hits everything within splashRadius in this circle and its connected circles
			// that passes CanBeFoughtByPlayer, including the target even when ValidForSplashDamage
			// rejects it. The effect and sound play only for non-line attacks, and the effect only
			// in a visible circle.
			if (thingType.lineAttackRadius <= 0 && circle.isVisible == 1) {
				generateMap.CreateSplashEffect(currentPos.x, currentPos.y, thingType);
			}
			//I left the i attack if-clause, because you never know if you want to remove exceptions in splash damage and test how it plays then.
			if (thingType.lineAttackRadius <= 0) {
				manageSound.PlaySoundInWorld(manageSound.explosionSounds[Mathf.RoundToInt(Random.Range(0, manageSound.explosionSounds.Count))], currentPos);
			}
			//current circle:
			for (int i = 0; i < circle.things.Count; i++) {
				if (circle.things[i].ValidForSplashDamage() == 1 || circle.things[i] == targetThing) {
					if (circle.things[i].CanBeFoughtByPlayer(player) == 1 && Vector2.Distance(currentPos, circle.things[i].currentPos) <= thingType.splashRadius) {
						ApplyPoisonsAndOthers(circle.things[i]);
						circle.things[i].TakeDamage(aDamage, shootingThing, 0, 0, currentPos - (realSpeed * unitVector), thingType.knockBackDistance, dontGainXp, 1.0f);
					}
				}
			}
			//connected circles:
			foreach(Circle c in circle.connectedCircles) {
				for (int i = 0; i < c.things.Count; i++) {
					if (c.things[i].ValidForSplashDamage() == 1 || c.things[i] == targetThing) {
						if (c.things[i].CanBeFoughtByPlayer(player) == 1 && Vector2.Distance(currentPos, c.things[i].currentPos) <= thingType.splashRadius) {
							ApplyPoisonsAndOthers(c.things[i]);
							c.things[i].TakeDamage(aDamage, shootingThing, 0, 0, currentPos - (realSpeed * unitVector), thingType.knockBackDistance, dontGainXp, 1.0f);
						}
					}
				}
			} 
		}	
	}

	/// <summary>
	/// Every arrow ends here, after arrival, laser expiry or the loss of its shooter; the laser hit
	/// needs both shooter and target, so a laser whose shooter is gone deals nothing.
	/// </summary>
	public void Remove() {
		//Do damage to target (lasers hit when they end; other arrows have hit at their target point).
		if (thingType.attackIsLazer > 0 && shootingThing != null && targetThing != null) {
			HitTargetPoint(1, 1.0f);
			shootingThing.GainXp(targetThing.thingType.xpForFight);
		}
		//Let carried things jump to arrow position if existant and valid, else random free area nearby.
		if(wasTransportingThing != null) {
			Vector2 v2Pos = currentPos;
			Circle c = null;
			// Outside every circle, the carried thing moves a tenth of the remaining gap toward
			// the closest circle's centre per try. It stops on entering a circle, on getting
			// within 0.5 of the centre, or after 1000 tries; starting 10 units away, the gap
			// shrinks to 9, then 8.1, and so on.
			if(general.CircleWithPoint(v2Pos.x, v2Pos.y, 0) == null) {
				c = general.ClosestCircleToPoint(v2Pos.x, v2Pos.y);
				Vector2 dif = c.currentPos - v2Pos;
				int maxTries = 1000;
				Debug.Log("Arrow remove free place finding triggered");
				while(dif.magnitude > 0.5 && maxTries > 0) {
					maxTries--;
					v2Pos += (dif * 0.1f);
					if(general.CircleWithPoint(v2Pos.x, v2Pos.y, 0) != null) {
						break;
					}
					dif = c.currentPos - v2Pos;
				}
				if(maxTries <= 0) {
					Debug.LogError ("arrow remove jumptopos didnt find suitable pos. Offset: " + dif);
				}
			}
			wasTransportingThing.JumpToPoint(v2Pos);
			// The carried thing is shown again only for the active player or when its circle is
			// visible.
			if(wasTransportingThing.player == general.players[(int)General.PlayerType.Active] || wasTransportingThing.circle.isVisible == 1) {
				wasTransportingThing.ShowVisual();
			}
		}
		//Finally: remove
		general.arrows.Remove(this.arrow);
		Object.Destroy(this.gameObject);
	}

	public void PlaySound(AudioClip clip){
		// Plays nothing when soundSetting is 0.
		if (general.soundSetting == 0) {
			return;
		}
		audioSource.clip = clip;
		audioSource.Play ();
	}

	private void UpdateLazerEffect() {
		// Draws the beam from the shooter to the arrow, which sits on the target.
		lineRenderer.SetPosition(0, shootingThing.currentPos);
		lineRenderer.SetPosition(1, currentPos);
	}
}
