/*
 * Runs one in-world entity on a map made of connected circles. Awake caches child visuals and the
 * Manager object's components, and Init configures the entity from a ThingType, circle, owner and
 * wall point. After that, FixedUpdate steps it along an A* waypoint list, and Update runs timers,
 * regeneration, status effects, target seeking and per-target actions. The logical position lives
 * in currentPos, and while moving it is copied to the transform only when the entity lies inside
 * the camera's visible rectangle. Harvesting, healing, stealing, launching, necromancy and
 * fighting each pair a Seek method that picks targetThing with an AtTarget method that acts once
 * in range and off cooldown. Damage, level-ups, extra lives, loot and removal all pass through
 * TakeDamage, GainXp and DestroyDetailed, and a random trait rescales stats through
 * ApplyTraitEffects.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System;

public class Thing : MonoBehaviour {

    /// <summary>
    /// visualGroup is the child that holds every sprite, bar and effect, so HideVisual and
    /// ShowVisual can toggle the whole look in one SetActive call when the entity leaves or enters
    /// camera view or a discovered circle.
    /// </summary>
    [SerializeField]

    public GameObject visualGroup;
    public GameObject visual;
    public GameObject shadow;
    public GameObject ownerSprite;
    public GameObject bossFakeTextObject;
    public GameObject visualBurn;
    public GameObject visualFreeze;
    public GameObject selectionCircle;
    public GameObject healthBarGroup;
    public GameObject healthBarFront;
    public GameObject xpBarGroup;
    public GameObject xpBarFront;
    public GameObject xpBarBack;

    /// <summary>
    /// The circle collider is the normal hit shape. Walls switch it off and enable one polygon
    /// collider instead, chosen by their wall point's side.
    /// </summary>
    public CircleCollider2D colliderCircle;
    /// <summary>
    /// Holds every PolygonCollider2D on the root in component order; UpdateWallSpritesAndColliders
    /// indexes it by circleAreaToSplit, so the prefab's collider order has to match the wall sides.
    /// </summary>
    public List<PolygonCollider2D> collidersPolygon;

    public SpriteRenderer spriteRenderer;
    public SpriteRenderer shadowRenderer;
    public SpriteRenderer ownerSpriteRenderer;
    public SpriteRenderer bossAuraSpriteRenderer;
    public SpriteRenderer burningRenderer;
    public SpriteRenderer freezeRenderer;

    /// <summary>
    /// Distance moved per physics step, recomputed every Update as thingType.speed times
    /// speedMultiplier and capped at general.speedMax. It is 0 for non-mobile types. FixedUpdate
    /// uses it both as step length and, times 1.5, as the arrival tolerance for a waypoint.
    /// </summary>
    public float realSpeed;
    /// <summary>
    /// Health change per one-second regen tick, recomputed each Update while damaged or draining; a
    /// positive value heals through GainHealth and a negative one hurts through TakeDamage.
    /// </summary>
    public float realRegen;
    /// <summary>
    /// Rounded sum of the type's armor and the armor bonuses of researched applicable techs;
    /// damageTakeFactor is derived from it by general.CalcDamageTakeFactor and scales incoming
    /// damage in TakeDamage.
    /// </summary>
    public float armor;
    public float damageTakeFactor;
    
    /// <summary>
    /// Authoritative logical position. It is assigned only through SetCurrentPos, which also
    /// rebuilds currentPosV3, so the two stay consistent.
    /// </summary>
    public Vector2 currentPos;
    public Vector3 currentPosV3;
    /// <summary>
    /// Index of the sub-area of the current circle that holds currentPos, from
    /// circle.AreaWithPoint. Area 4 gets special handling: crossing into or out of it triggers wall
    /// handling in FixedUpdate, and idle things outside it drift back into the circle.
    /// </summary>
    public int currentCircleArea;

    /// <summary>
    /// Largest random jitter per axis that JumpToFreeLocation applies on each attempt to move a
    /// static thing off an occupied spot.
    /// </summary>
    public float locationFixingSpeed;

    /// <summary>
    /// Self reference from GetComponent, passed wherever another object needs this Thing.
    /// </summary>
    public Thing thing;
    public GameObject prefArrow;

    public Material defaultMaterial;
    public Material flashMaterial;
    public Material flashHealMaterial;
    /// <summary>
    /// Counts down the hit or heal flash; the value -999 means no flash is pending, and
    /// DoubleClicksOnThis restores defaultMaterial once the timer drops below zero.
    /// </summary>
    public float removeFlashTimer;
    /// <summary>
    /// Started at manageUI.doubleClickDuration by a plain click. A second click on an already
    /// selected thing while it is still positive selects related things in the circle.
    /// </summary>
    public float doubleClickTimer;

    /// <summary>
    /// Mirrors manageUI.IsSelected every Update; 1 means selected, and MouseMovement only obeys
    /// right-clicks when it is 1.
    /// </summary>
    public int selectedStatus;
    /// <summary>
    /// Uses the same -999 "idle" value as removeFlashTimer, so the flash is hidden once, right
    /// after the timer first goes negative.
    /// </summary>
    public float selectionCircleFlashTimer;
    public Color defaultSpriteColor;

    /// <summary>
    /// Knockback motion waits until this reaches zero. Update lowers it only while the thing is
    /// still acting, and GetKnockedBack resets it to 0.05 unless it is at or below -0.5.
    /// </summary>
    public float delayBeforeKnockback;
    /// <summary>
    /// Seconds left before the entity removes itself. It counts down only when the type's
    /// unSpawnDelay is non-negative, and for non-active owners Init scales it by
    /// aiUnspawnDelayFactor.
    /// </summary>
    public float unSpawnDelay;

    /// <summary>
    /// Seconds until the next rally call. RallyThingsToMeFromCircle runs only for types whose
    /// rallyToMeCoolDown is above -1.
    /// </summary>
    public float rallyToMeCoolDown;

    public Animator animator;
    public AudioSource audioSource;

    /// <summary>
    /// While positive, greeting and scream bubbles are suppressed. It starts at -1, falls every
    /// frame, and SilenceAlliesTextsInCircle sets it for allies after one of them speaks.
    /// </summary>
    public float noTextBubblesDelay;

    /// <summary>
    /// The carrier, if any. While set, MoveThePositions pins currentPos to the carrier and ignores
    /// this thing's own speeds and knockback.
    /// </summary>
    public Thing transportedBy;

    public Vector2 aimMapPos;

    public GameObject prefSleepingZ;

    /// <summary>
    /// Guard counter that makes DestroyDetailed take effect at most once, even when several hits
    /// land in the same frame before the deferred Destroy runs.
    /// </summary>
    public int hasBeenDestroyed;

    public GameObject carringResourceObject;
    public SpriteRenderer carringResourceRenderer;

    GameObject manager;
    public ManageContent manageContent;
    public GenerateMap generateMap;
    public General general;
    public ManageUI manageUI;
    public ManageSound manageSound;
	
    public ThingType thingType;

    /// <summary>
    /// Combined terrain, freeze, water or ground factor applied to thingType.speed, kept between
    /// 0.005 and 100 so movement never stops completely.
    /// </summary>
    public float speedMultiplier;
    /// <summary>
    /// Divisor for every cooldown countdown. Values above 1 make cooldowns last longer, and a
    /// freeze raises it because freezeFactor is in the denominator.
    /// </summary>
    public float coolDownMultiplier;
    public float regenMultiplier;

    /// <summary>
    /// Per-step displacement on each axis. Any non-zero value counts as moving in IsMoving, and
    /// hspeed's sign decides whether the sprite is flipped.
    /// </summary>
    public float vspeed;
    public float hspeed;

    /// <summary>
    /// Current object of whatever action this thing's type supports. Each Seek method leaves it
    /// alone once set, and each AtTarget method clears it through ResetTargetThing when its job is
    /// done.
    /// </summary>
    public Thing targetThing;
    /// <summary>
    /// Set to 1 for ordered moves such as player clicks, rallies and wandering, so the seek methods
    /// leave the thing alone. StopThisMovement clears it once the last waypoint is reached, and
    /// StopAllMovements clears it at once.
    /// </summary>
    public int ignoreTargetSeekingUntilStop;

    public int facingDirection;

    /// <summary>
    /// Shake angle in degrees applied to the visual; StartShake sets ±15 and TweenVisuals lets it
    /// decay toward zero.
    /// </summary>
    public float visualRotation;

    public float visualScale;
    public float targetVisualScale;

    public float hp;

    public Circle circle;

    public ResourceType carringResourceType;
    public int carringResourceAmount;
    /// <summary>
    /// Amount of resource still harvestable from this thing; WorkAtTarget subtracts each load and
    /// destroys the thing when it reaches zero.
    /// </summary>
    public int resourceAmountTotal;

    public Player player;
    /// <summary>
    /// The wall slot this thing occupies when its type is a wall. DestroyDetailed clears the slot's
    /// back reference when the thing goes away.
    /// </summary>
    public WallPoint wallPoint;

    /// <summary>
    /// Attack cooldown shared by FightAtTarget, SplashMeleeIfPossible and LaunchAtTarget. It counts
    /// down at Time.deltaTime / coolDownMultiplier, and an action fires when it is at or below
    /// zero.
    /// </summary>
    public float coolDown;
    /// <summary>
    /// Shared cooldown for working, healing, stealing, picking up and necromancy, so only one of
    /// these non-fight actions can fire per cooldown period.
    /// </summary>
    public float nonFightActivityCoolDown;
    public float noTargetWorkTimer;
    /// <summary>
    /// Counts the one-second spacing between regen ticks.
    /// </summary>
    public float regenCoolDown;

    /// <summary>
    /// Resource type a worker looks for first. A right-click on a resource changes it.
    /// </summary>
    public ResourceType  preferredResource;
    public Thing preferredTargetThing;

    /// <summary>
    /// Throttles re-pathing toward a target. While positive, a thing in range is not stopped and
    /// one out of range does not request a new path.
    /// </summary>
    public float moveAgainToTargetTimer;

    public float  xp;

    /// <summary>
    /// Poison duration and damage per second are merged independently by maximum in ApplyPoison.
    /// </summary>
    public float poisonDuration;
    public float poisonDps;
    public Thing lastThingThatAppliedPoison;

    public float burnDuration;
    public float burnDps;
    public Thing lastThingThatAppliedBurn;

    public float freezeDuration;
    /// <summary>
    /// Speed multiplier from freezing, where 1 means not frozen and smaller values are slower. It
    /// also divides into coolDownMultiplier, so a freeze slows cooldowns as well.
    /// </summary>
    public float freezeFactor;

    /// <summary>
    /// Starts at a random value in Awake so that things created together do not all seek targets in
    /// the same frame.
    /// </summary>
    public float seekTargetTimer;

    public int isBoss;
    /// <summary>
    /// Each extra life is paired with one orb of type 0 in orbs; GetExtraLife adds both and
    /// LoseExtraLife removes one of each.
    /// </summary>
    public int extraLives;
    List<Orb> orbs = new List<Orb>();

    /// <summary>
    /// 1 while a knockback is active. MoveThePositions eases currentPos toward knockBackTargetPos
    /// and ends the knockback once it is within 0.05.
    /// </summary>
    public int beingKnockedBack;

    public Vector2 knockBackTargetPos;

    /// <summary>
    /// The thing this one carries, linked both ways with that thing's transportedBy by
    /// SetTransportingThing.
    /// </summary>
    public Thing transportingThing;
  
    /// <summary>
    /// Seconds this mobile thing has stood still. Update nudges overlapping things aside only
    /// during their first two seconds of standing.
    /// </summary>
    public float haveBeenStandingTime;

    /// <summary>
    /// slowTimer drives the sleeping "Z" effect every 2.5 seconds. oneSecTimer drives periodic XP
    /// and wandering once per second. Both start at random phases.
    /// </summary>
    public float slowTimer;
    public float oneSecTimer;

    /// <summary>
    /// Values derived from the type, traits and techs: hpMax and xpMax by ApplyTraitEffects, damage
    /// by CalcDamage, and the remaining factors copied from the trait factors.
    /// </summary>
    public float  hpMax;
    public float  xpMax;
    public int damage;
    public float regenFactor;
    public float profitFactor;
    public float fireDamageFactor;
    public float freezeFactorFactor;
    public float poisonDamageFactor;
    public float terrainPenaltyFactor;
    
    /// <summary>
    /// 1 while the thing is drawn because its circle is visible and its position is inside the
    /// camera rectangle; UpdateVisibilityToCamera changes it only on transitions.
    /// </summary>
    public int visibleToCamera;

    /// <summary>
    /// Circle of the last fought target for ranged non-transporters. AI-owned ones search there in
    /// SeekFightTarget when their own circle has no target.
    /// </summary>
    public Circle seekTargetsInConnectedCircle;

    /// <summary>
    /// Waypoints to follow. Entry 0 is the current goal, and MoveToPoint fills the list with the A*
    /// path followed by the exact target point.
    /// </summary>
    public List<Vector2> movementList = new List<Vector2>(); 
    public  GameObject burningParticles;
    
    /// <summary>
    /// Absolute level time until which the thing sleeps. It counts as asleep whenever sleepingUntil
    /// is at least general.levelDuration, and WakeUp sets it to 0.
    /// </summary>
    public float sleepingUntil;
    /// <summary>
    /// Seconds until the next passive income payout; -1 disables passive income entirely.
    /// </summary>
    public float passiveIncomeCoolDown;


    /// <summary>
    /// Trait multipliers at 1 mean no trait. SetTraitsToRandom changes one of them, and
    /// ApplyTraitEffects copies them into the live stats.
    /// </summary>
    public float traitHpMaxFactor;
    public float traitXpMaxFactor;
    public float traitDamageFactor;
    public float traitRegenFactor;
    public float traitProfitFactor;
    public float traitFireDamageFactor;
    public float traitFreezeFactorFactor;
    public float traitPoisonDamageFactor;
    public float traitTerrainPenaltyFactor;

    /// <summary>
    /// Exact spot a player move order aims at. While certainPosIsSet is positive, the active
    /// player's unit is not nudged away from overlaps and does not drift within its circle.
    /// </summary>
    public Vector2 certainPos;
    public int certainPosIsSet;

    /// <summary>
    /// Things spawned by WorkWithoutTarget that are still alive and in the same circle; its size is
    /// checked against noTargetSpawnCountMaxPerCircle.
    /// </summary>
    public List<Thing> noTargetSpawnedThings = new List<Thing>(); 


    // Use this for initialization
    void Awake () {

        // Each Thing reads shared managers from the object tagged Manager, so one such object has
        // to exist before any Thing wakes up.
        manager = GameObject.FindGameObjectWithTag("Manager");

        thing = GetComponent<Thing>();
        audioSource = GetComponent<AudioSource>();

        manageContent = manager.GetComponent<ManageContent>();
        generateMap = manager.GetComponent<GenerateMap>();
        general = manager.GetComponent<General>();
        manageUI = manager.GetComponent<ManageUI>();
        manageSound = manager.GetComponent<ManageSound>();

        // Children are looked up by exact name. A prefab missing any of them makes the .gameObject
        // access on the missing child fail here.
        visualGroup = transform.FindChild("VisualGroup").gameObject;
        visual = visualGroup.transform.FindChild("Visual").gameObject;
        shadow = visualGroup.transform.FindChild("Shadow").gameObject;
        ownerSprite = visualGroup.transform.FindChild("OwnerSprite").gameObject;
        bossFakeTextObject = visualGroup.transform.FindChild("BossFakeText").gameObject;
        visualBurn = visualGroup.transform.FindChild("VisualBurn").gameObject;
        visualFreeze = visualGroup.transform.FindChild("VisualFreeze").gameObject;
        selectionCircle = visualGroup.transform.FindChild("Selection").gameObject;
        healthBarGroup = visualGroup.transform.FindChild("HealthBarGroup").gameObject;
        healthBarFront = healthBarGroup.transform.FindChild("HealthBarFront").gameObject;
        xpBarGroup = visualGroup.transform.FindChild("XpBarGroup").gameObject;
        xpBarFront = xpBarGroup.transform.FindChild("XpBarFront").gameObject;
        xpBarBack = xpBarGroup.transform.FindChild("XpBarBack").gameObject;

        spriteRenderer = visual.GetComponent<SpriteRenderer>();
        shadowRenderer = shadow.GetComponent<SpriteRenderer>();
        ownerSpriteRenderer = ownerSprite.GetComponent<SpriteRenderer>();
        burningRenderer = visualBurn.GetComponent<SpriteRenderer>();
        freezeRenderer = visualFreeze.GetComponent<SpriteRenderer>();

        animator = visual.GetComponent<Animator>();

        colliderCircle  = GetComponent<CircleCollider2D>();
        // Copies the polygon colliders so walls can enable one by index later.
        collidersPolygon = new List<PolygonCollider2D>(GetComponents<PolygonCollider2D>());

        burningParticles = visualGroup.transform.FindChild("BurningParticles").gameObject;

        carringResourceObject = visualGroup.transform.FindChild("CarringResource").gameObject;
        carringResourceRenderer = carringResourceObject.GetComponent<SpriteRenderer>();

        hspeed = 0;
        vspeed = 0;

        visualScale = 1;
        targetVisualScale = visualScale;
        locationFixingSpeed = 0.5f;

        carringResourceType = null;
        carringResourceAmount = 0;

        wallPoint = null;

        coolDown = 1;
        nonFightActivityCoolDown = 1f;
        noTargetWorkTimer = 1f;
        regenCoolDown = 1;
        rallyToMeCoolDown = 1f;
		// Captures the starting material before any flash swaps it, so DoubleClicksOnThis can
		// restore it.
		defaultMaterial = spriteRenderer.material;
        // -999 marks that no flash is pending.
        removeFlashTimer = -999;
        doubleClickTimer = 0;
        visualRotation = 0;
        selectedStatus = 0;
        selectionCircleFlashTimer = 0;
        moveAgainToTargetTimer = 0;

        poisonDps = 0;
        poisonDuration = 0;

        burnDps = 0;
        burnDuration = 0;

        freezeFactor = 1;
        freezeDuration = 0;

        defaultSpriteColor = Color.white;

        // A random start in [0, 1) seconds staggers target seeking across things.
        seekTargetTimer = UnityEngine.Random.value;

        beingKnockedBack = 0;
        delayBeforeKnockback = 0;
        isBoss = 0;

        noTextBubblesDelay = -1;
        transportingThing = null;
        transportedBy = null;
        haveBeenStandingTime = 0;

        certainPosIsSet = 0;
        sleepingUntil = 0;

        // The first sleep-effect check comes after a random 1 to 5 seconds; after that it repeats
        // every 2.5 seconds.
        slowTimer = UnityEngine.Random.Range(1f, 5f);
        oneSecTimer = UnityEngine.Random.value;

        hasBeenDestroyed = 0;
        // -1 keeps passive income off until Init copies the type's cooldown.
        passiveIncomeCoolDown = -1;

        traitHpMaxFactor = 1;
        traitXpMaxFactor = 1;
        traitDamageFactor = 1;
        regenFactor = 1;
        profitFactor = 1;
        fireDamageFactor = 1;
        freezeFactorFactor = 1;
        poisonDamageFactor = 1;
        terrainPenaltyFactor = 1;

        // Seeds currentPos from the spawn transform so that code running before Init already has a
        // position.
        SetCurrentPos(new Vector2(transform.position.x, transform.position.y));
     }

    /// <summary>
    /// Configures a freshly instantiated Thing and relies on everything Awake cached.
    /// ignoreFreePlaceFinding 1 keeps the spawn point as given; otherwise non-wall things are
    /// pushed clear of neighbours, and wasBought 1 uses a tighter starting distance that shrinks on
    /// each attempt.
    /// </summary>
    public void Init(ThingType tthingType, Circle tcircle, Player tplayer, WallPoint twallPoint, int ignoreFreePlaceFinding, int wasBought)
    {
        thingType = tthingType;
        circle = tcircle;
        player = tplayer;

        // A non-negative alwaysForOwner overrides the requested owner with that fixed player
        // index.
        if (thingType.alwaysForOwner >= 0)
        {
            player = general.players[thingType.alwaysForOwner];
        }

        // The collider radius comes from the type, so the shape matches the sprite set here.
        spriteRenderer.sprite = thingType.sprite;
        shadowRenderer.sprite = thingType.shadowSprite;

        colliderCircle.radius = thingType.colliderRadius;

        SetCurrentPos(new Vector2(transform.position.x, transform.position.y));

        RefreshOwnerSprite();

        // Starts at full type health; ResetTraits and SetTraitsToRandom later rescale hpMax and
        // keep the ratio.
        hpMax = thingType.hp;
        hp = hpMax;

        // Armor and damage are computed before traits exist. CalcDamage runs again in
        // ApplyTraitEffects once the trait factors are set.
        CalcArmorAndDamageReduction();
        CalcDamage();

        // One orb per initial extra life is created at the spawn position.
        GetExtraLives(thingType.extraLives, currentPosV3);
        resourceAmountTotal = thingType.resourceAmountTotal;
        xpMax = thingType.xpToNextLevel;

        xp = 0;

        passiveIncomeCoolDown = thingType.passiveIncomeCoolDown;

        unSpawnDelay = thingType.unSpawnDelay;
        // Owners other than the active player scale the despawn delay by aiUnspawnDelayFactor.
        if (player != general.players[(int)General.PlayerType.Active])
        {
            unSpawnDelay *= thingType.aiUnspawnDelayFactor;	
        }

        // While the owner has three or fewer of this type counted, the preferred resource is index
        // 1. After that, general.UnEvenlySplitZeroOrOne picks index 0 or 1.
        if (player.thingsOfType[thingType.id] <= 3)
        {
          preferredResource = manageContent.resourceTypes[1];
        }
        else
        {
          preferredResource = manageContent.resourceTypes[general.UnEvenlySplitZeroOrOne()];
        }

        facingDirection = 1;

        // Bought things start at separation 0.7, which drops by 0.02 per attempt (0.5 after ten
        // attempts). Other spawns keep a fixed separation of 1. Walls and callers passing
        // ignoreFreePlaceFinding skip this step.
        if (ignoreFreePlaceFinding == 0 && thingType.isWall == 0)
        {
            if (wasBought == 1)
            {
                JumpToFreeLocation(0.7f, 0.02f);
            }
            else
            {
                JumpToFreeLocation(1f, 0);
            }
        }

        // The sorting order depends on y, so it is set after the final position is known.
        RefreshSortingOrder();

        if (circle == null)
        {
            Debug.LogError("Thing init circle null");
        }

        // Records which sub-area of the circle the spawn point is in, so FixedUpdate can detect
        // later crossings.
        currentCircleArea = circle.AreaWithPoint(currentPos.x, currentPos.y, 1);

        // Both bars stay hidden until damage or enough XP calls UpdateHealthBar or UpdateXpBar.
        healthBarGroup.SetActive(false);
        xpBarGroup.SetActive(false);

        // The sprite is hidden when neither the owner's things nor the circle are visible, which
        // covers enemy units in undiscovered circles.
        if (player.isVisible == 0 && circle != null && circle.isVisible == 0)
        {
            HideVisual();
        }

        DiscoverMyCircle();

        RefreshShadowAndSpriteFromTerrainType();

        // Mobile things and buildings go on the mobiles layer. Other things that allow flipping
        // are mirrored with 50% chance for visual variety.
        if (thingType.isMobile == 1 || thingType.isBuilding == 1)
        {
            SetLayer(general.layerNrMobiles);
        }
        else  if (thingType.noSpriteHorisontalFlip == 0 && UnityEngine.Random.value < 0.5)
        {
            spriteRenderer.flipX = true;
        }

        UpdateAnimationWithSpeeds();

        // Only walls are affected; everything else returns at once.
        UpdateWallSpritesAndColliders(twallPoint);

        // The first time the active player builds a type on this map,
        // general.UnLockThingsFromNewThing unlocks follow-up things, and the flag keeps that from
        // repeating.
        if (player == general.players[(int)General.PlayerType.Active])
        {
            if (thingType.hasBeenBuiltInThisMap == 0)
            {
                thingType.hasBeenBuiltInThisMap = 1;
                general.UnLockThingsFromNewThing(thingType);
            }
            thingType.hasBeenBuiltInThisMap = 1;
        }

        // 9999999 seconds keeps the thing asleep for the rest of any level until something calls
        // WakeUp.
        if (thingType.isSleepingUntilAwaken == 1)
        {
            FallAsleep(9999999);
        }

        // Awake things may greet; sleeping spawns stay silent.
        if (sleepingUntil < general.levelDuration)
        {
            GreetWithTextBubble();
        }
        
        // Traits are reset first, and random traits are rolled only when no save is being loaded.
        ResetTraits();

        if (general.saving.loadingIsInProgress <= 0)
        {
            SetTraitsToRandom();
        }

        // Applies the damage and armor of techs the owner has already researched.
        GainAllValidTechs();

        // One-time tutorial bubble for the active player's type with id 2, shown while fewer than
        // two of it have ever been created.
        if (general.saving.loadingIsInProgress <= 0 && player == general.players[(int)General.PlayerType.Active] && thingType.id == 2 && player.thingsOfTypeCreatedEver[2] < 2)
        {
            manageUI.CreateTextBubble("Click me for more build options!", this.gameObject, 3);
        }   
        
        // Correction for possible Vector2 roundings
        Invoke("LateInit", 0.1f);
    }
		

    /// <summary>
    /// Runs 0.1 s after Init and calls SetCurrentPos again so currentPosV3 picks up the transform's
    /// current z.
    /// </summary>
    void LateInit()
    {
       SetCurrentPos(currentPos);
    }

    /// <summary>
    /// Moves the thing one step per physics tick. It steers toward movementList[0] at realSpeed and
    /// pops that waypoint once within 1.5 × realSpeed of it. For example, with realSpeed 0.05 a
    /// waypoint 0.06 away is within 0.075 and counts as reached. The last part checks for a wall
    /// crossing and then applies the step.
    /// </summary>
    void FixedUpdate()
    {

        if (general.isPaused != 0)
        {
            return;
        }

        // Non-mobile things move only while carried, when MoveThePositions copies the carrier's
        // position.
        if (thingType.isMobile == 0 && transportedBy == null)
        {
            return;
        }

        Vector2 dir;

        if (movementList.Count > 0)
        {
            if (Vector2.Distance(currentPos, movementList[0]) > realSpeed * 1.5f)
            {
                // Normalises the direction so the step length equals realSpeed, whatever the
                // distance.
                dir = movementList[0] - currentPos;
                dir /= dir.magnitude;
                hspeed = realSpeed * dir.x;
                vspeed = realSpeed * dir.y;

                if (general.CircleWithPoint(movementList[0].x, movementList[0].y, 0) == null)
                {
                    Debug.LogError("movementlist[0] is outside of any circle!");
                }

                UpdateVisualWithNewSpeeds();
            }
            else
            {
                StopThisMovement();
            }
        }

        // A path step whose next waypoint lies in a different sub-area of the same circle, when
        // one of the two areas is 4, crosses a wall point. An attacker then targets a hostile wall
        // there and walks to the attack point on its own side of it.
        if (movementList.Count > 0)
        {
            Circle nextCircle = general.CircleWithPoint(movementList[0].x, movementList[0].y, 0);
            int newCircleArea = nextCircle.AreaWithPoint(movementList[0].x, movementList[0].y, 1);
            if (currentCircleArea != newCircleArea)
            {
                if (currentCircleArea == 4 || newCircleArea == 4)
                {
                    if (circle == nextCircle)
                    {
                        if (thingType.canAttack > 0)
                        {
                            WallPoint wp = circle.WallPointClosestToPoint(movementList[0].x, movementList[0].y);                            
                            if (wp.thing != null && wp.thing.player != player)
                            {
                                ResetTargetThing();
                                targetThing = wp.thing;
                                // The wall's circleAreaToSplit tells which side counts as outside;
                                // the attacker picks the attack point that matches the area it
                                // stands in.
                                if (currentCircleArea == wp.circleAreaToSplit)
                                {
                                    MoveToPoint(wp.attackPointOutside.x, wp.attackPointOutside.y);
                                }
                                else
                                {
                                    MoveToPoint(wp.attackPointInside.x, wp.attackPointInside.y);
                                }
                            }                             
                        }
                        else if (thingType.isWandering < 0)
                        {
                            // A non-attacking type with negative isWandering gives up the whole
                            // path instead of crossing the wall.
                            StopAllMovements();
                            Debug.Log("Nonattacking unit stopped trying to break a wall");         
                        }
                    }

                }
            }
        }
    
        // Runs every tick, even without a path, so knockback, carrying and circle changes are
        // applied.
        MoveThePositions();
    }

    /// <summary>
    /// Per-frame logic. It updates visibility, timers and derived speed and cooldown multipliers,
    /// then regeneration, splash, target work, rallying, overlap nudging and target seeking, and
    /// finally passive income, slow timers and animation. Visibility runs before the pause check so
    /// panning the camera while paused still shows and hides things.
    /// </summary>
    void Update()
    {
        UpdateVisibilityToCamera();

        if (general.isPaused != 0)
        {
            return;
        }

        UpdatePoisonsAndOthers();
        DoubleClicksOnThis();

        // selectedStatus is refreshed before MouseMovement, which needs it to obey right-clicks.
        selectedStatus = manageUI.IsSelected(thing);

        MouseMovement();
        TweenVisuals();

        moveAgainToTargetTimer -= Time.deltaTime;

        // Scales the circle's slowdown by this thing's terrain penalty. With a circle speed factor
        // of 0.6 the result is 0.6 without a trait and 1 - 0.4 × 0.4 = 0.84 with the 0.4 terrain
        // trait.
        float terrainFactor = 1 - (terrainPenaltyFactor * (1 - circle.realSpeedFactors[player.id]));
        speedMultiplier = Mathf.Clamp(freezeFactor * terrainFactor, 0.005f, 100);

        // The type's water or ground factor is applied on top, with the same 0.005 to 100 bounds.
        if (circle.terrainType.isWater == 1)
        {
            speedMultiplier = Mathf.Clamp(speedMultiplier * thingType.waterSpeedFactor, 0.005f, 100);
        }
        else
        {
            speedMultiplier = Mathf.Clamp(speedMultiplier * thingType.groundSpeedFactor, 0.005f, 100);
        }

        // A freeze of 0.5 in a neutral circle gives 1 / 0.5 = 2, so both cooldowns drop at half
        // speed; the clamp keeps the value between 0.05 and 50.
        coolDownMultiplier = Mathf.Clamp(circle.realCoolDownFactors[player.id] / freezeFactor, 0.05f, 50);
        coolDown -= Time.deltaTime / coolDownMultiplier;
        nonFightActivityCoolDown -= Time.deltaTime / coolDownMultiplier;
        noTextBubblesDelay -= Time.deltaTime;

        if (thingType.isMobile == 1)
        {
            realSpeed = thingType.speed * speedMultiplier;
            realSpeed = Mathf.Min(realSpeed, general.speedMax);
        }
        else
        {
            realSpeed = 0;
        }
          
        // Sleeping things do no target-free work. For players other than the active one the reset
        // interval is divided by min(difficulty × 0.5, 2): difficulty 4 halves it, and difficulty
        // 1 doubles it.
        if (thingType.noTargetWorkCooldown >= 0 && sleepingUntil < general.levelDuration)
        {
            noTargetWorkTimer -= Time.deltaTime/coolDownMultiplier;
            if (noTargetWorkTimer <= 0)
            {
                noTargetWorkTimer = thingType.noTargetWorkCooldown;
                if (player != general.players[(int)General.PlayerType.Active])
                {
                    noTargetWorkTimer /= Mathf.Min(general.difficulty * 0.5f, 2);
                }
               
                WorkWithoutTarget();
            }
        }

        // When the delay runs out the thing is destroyed with a corpse and without a fragger;
        // extra lives still apply.
        if (thingType.unSpawnDelay >= 0)
        {
            unSpawnDelay -= Time.deltaTime;
            if (unSpawnDelay <= 0)
            {
                DestroyDetailed(null, null, 1, 0);
            }
        }

        // Regen runs while damaged, or always when natural regen is negative, so draining types
        // lose health even at full hp.
        if (hp < hpMax || (thingType.naturalRegen < 0))
        {
            realRegen = thingType.naturalRegen;
			realRegen *= regenFactor;          

            // A circle regen factor of 3 adds 2 hp per tick, and the sum is kept between -500 and
            // 500. Types that cannot be healed ignore the circle bonus.
            if (thingType.canBeHealed > 0 && circle.realRegenFactors[player.id] != 0)
            {
                realRegen += (circle.realRegenFactors[player.id] - 1);
                realRegen = Mathf.Clamp(realRegen, -500, 500);
            }
           
            // A tick fires every second. Drain damage has no dealer and an armor multiplier of 0,
            // so armor does not reduce it and nobody retaliates.
            if (realRegen != 0)
            {
                regenCoolDown -= Time.deltaTime;
                if (regenCoolDown <= 0)
                {
                    regenCoolDown = 1;
                    if (realRegen > 0)
                    {
                        GainHealth(realRegen, 1);  
                    }
                    else
                    {
                        TakeDamage(-realRegen, null, 0, 1, Vector2.zero, 0, 0, 0);  
                    }
                }
            }
        }

        // Runs each frame ahead of the range check below, hitting everything within splashRadius
        // of this thing's own position when the attack cooldown is ready.
        SplashMeleeIfPossible();

        // Act only when not being knocked back, or while the knockback is still delayed
        if (beingKnockedBack == 0 || delayBeforeKnockback > 0f)
        {
            // The knockback delay only counts down here, so a knockback starts after this short
            // wind-up.
            delayBeforeKnockback -= Time.deltaTime;

            if (targetThing != null && sleepingUntil < general.levelDuration)
            {
                // Non-combat actions use general.workDistance. The attack range replaces it for
                // fights against a fightable target and for loaded launchers.
                float realWorkRange = general.workDistance;
                
                if (thingType.isThingLauncher == 0 || transportingThing != null)
                {
                    if (thingType.canAttack == 1 && targetThing.CanBeFoughtByPlayer(player) == 1)
                    {
                        realWorkRange = thingType.range;
                    }
                }

                if (thingType.isThingLauncher == 1 && transportingThing != null)
                {
                    realWorkRange = thingType.range;
                }

                float distToTargetThing = Vector2.Distance(currentPos, targetThing.currentPos);
                // The target has to be within range and in this circle or a connected one. Every
                // AtTarget method then checks its own conditions, so only the ones that fit the
                // type act.
                if (distToTargetThing <= realWorkRange && ((targetThing.circle == circle) || (circle.connectedCircles.Contains(targetThing.circle))))
                {
                    // A freshly requested path toward the target is allowed to continue until the
                    // re-path timer expires.
                    if (moveAgainToTargetTimer <= 0f)
                    {
                        StopAllMovements();
                    }
                    NecromancyAtTarget();
                    WorkAtTarget();
                    HealAtTarget();
                    StealAtTarget();
                    FightAtTarget();
                    LaunchAtTarget();
                    StartTransportingThing();
                }
                else
                {
                    if (moveAgainToTargetTimer <= 0f)
                    {
						// Players other than the active one give up targets outside their circle
						// and its connected circles.
						if (player != general.players[(int)General.PlayerType.Active] && circle.PointIsInCircleOrConnectedCircles(targetThing.currentPos.x, targetThing.currentPos.y, 0) == 0)
                        {
                            StopAllMovements();
                            ResetTargetThing();
                        }
                        else if (movementList.Count < 2)
                        {
                            // Re-paths only when not already following a multi-waypoint path, and
                            // then waits general.moveAgainToTargetTimer before trying again.
                            StopAllMovements();
                            MoveToThing(targetThing);
                            moveAgainToTargetTimer = general.moveAgainToTargetTimer;
                        }
                    }

                }
            }

            // Types with a rally cooldown periodically call matching group members from their own
            // and all connected circles.
            if (thingType.rallyToMeCoolDown > -1)
            {
                rallyToMeCoolDown -= Time.deltaTime;
                if (rallyToMeCoolDown <= 0)
                {
                    rallyToMeCoolDown = thingType.rallyToMeCoolDown;
                    RallyThingsToMeFromCircle(circle);
                    foreach (Circle ccircle in circle.connectedCircles)
                    {
                        RallyThingsToMeFromCircle(ccircle);
                    }
                }
            }

            // Standing time resets whenever the thing moves. Overlap nudging happens only within
            // the first two seconds of standing, so a crowd spreads out once instead of jittering
            // forever.
            if (thingType.isMobile == 1 && sleepingUntil < general.levelDuration)
            {
                if (IsMoving() == 0)
                {
                    haveBeenStandingTime += Time.deltaTime;
                }
                else
                {
                    haveBeenStandingTime = 0;
                }

                if (player == general.players[(int)General.PlayerType.Active])
                {
                    

                    // The active player's units keep an ordered exact spot and are not nudged off
                    // it.
                    if (certainPosIsSet <= 0 && (haveBeenStandingTime > 0 && haveBeenStandingTime < 2) && ThingThatCollidesUsAtOffset(0, 0) != null)
                    {
                        MoveToRandomNearbyPoint();
                        moveAgainToTargetTimer = general.moveAgainToTargetTimer;
                    }
                }
                else if (haveBeenStandingTime > 0 && haveBeenStandingTime < 2 && ThingThatCollidesUsAtOffset(0, 0) != null)
                {
                    MoveToRandomNearbyPoint();
                    moveAgainToTargetTimer = general.moveAgainToTargetTimer;
                }
            }

            if (sleepingUntil < general.levelDuration)
            {
                // Seeking runs every 0.5 to 1.5 seconds while there is no target, in a fixed
                // priority: necromancy, work, healing, stealing, then fighting. Each of these
                // returns as soon as a target exists.
                seekTargetTimer -= Time.deltaTime;

                if (seekTargetTimer <= 0)
                {
                    seekTargetTimer = UnityEngine.Random.Range(0.5f, 1.5f);
                    if (targetThing == null)
                    {
                        SeekNecromancyTarget();
                        SeekWorkTarget();
                        SeekHealTarget();
                        SeekStealTarget();

                        // Units on an ordered move do not pick fights on the way.
                        if (targetThing == null && ignoreTargetSeekingUntilStop == 0)
                        {
                            SeekFightTarget();
                        }

                        // Runs after the seeks even if one of them found a target, but it returns
                        // early while the thing is on a longer path or an ordered move.
                        IdleGetOutOfConnection();
                    }
                }
            }
        }

        // Passive income pays each resource index its passiveIncomes value times profitFactor,
        // rounded, once per cooldown. For example 5 × 1.2 = 6.
        if (passiveIncomeCoolDown != -1)
        {
            passiveIncomeCoolDown -= Time.deltaTime;

            if (passiveIncomeCoolDown <= 0)
            {
                passiveIncomeCoolDown = thingType.passiveIncomeCoolDown;
                for (int i = 0; i < manageContent.resourceTypes.Count; i++)
                {
                    if (thingType.passiveIncomes[i] != 0)
                    {

                        int thisGain = Mathf.RoundToInt(thingType.passiveIncomes[i] * profitFactor);
                        player.GainResource(i, thisGain);


                        if (circle.isVisible == 1)
                        {
                            // The floating gain label appears only in visible circles, while the
                            // resource is credited either way.
                            manageUI.CreateFlyingLabel(currentPos.x, currentPos.y, "+" + thisGain, manageContent.resourceTypes[i].color);     
                        }
                    }                    
                }
            }
        }
        
        OneSecTimerUpdate();
        SlowTimerUpdate();
        UpdateAnimationWithSpeeds();

    }
    
    /// <summary>
    /// Once a second this grants the type's periodic XP and lets wandering types pick a new visible
    /// neighbouring circle.
    /// </summary>
    void OneSecTimerUpdate()
    {
        oneSecTimer -= Time.deltaTime;
        if (oneSecTimer <= 0)
        {
            oneSecTimer = 1;
            if (thingType.periodicXpGain != 0)
            {
                GainXp(thingType.periodicXpGain);    
            }
            if (thingType.isWandering > 0)
            {
                WanderAround();
            }
        }    
    }
    
    /// <summary>
    /// Shows sleep effects on sleeping things in visible circles every 2.5 seconds.
    /// </summary>
    void SlowTimerUpdate()
    {
        slowTimer -= Time.deltaTime;
        if (slowTimer <= 0)
        {
            if (sleepingUntil >= general.levelDuration)
            {
                if (circle.isVisible == 1)
                {
                    CreateSleepingEffect();
                }
            }
            slowTimer = 2.5f;
        }    
    }

    /// <summary>
    /// Double-click helper that adds all of the owner's workers in the current circle to the
    /// selection.
    /// </summary>
    void SelectWorkersInMyCircle()
    {
        foreach (Thing tthing in circle.things)
        {
            if (tthing.player == player)
            {
                if (tthing.thingType.isWorker == 1)
                {
                    manageUI.SelectAdd(tthing);
                }
            }
        }
    }

    /// <summary>
    /// Adds the owner's melee fighters in the circle, meaning attackers within meleeRange that are
    /// not healers, workers or transporters; the same test decides in OnMouseOver whether this
    /// helper runs.
    /// </summary>
    void SelectMeleeInMyCircle()
    {
        foreach (Thing tthing in circle.things)
        {
            if (tthing.player == player)
            {
                if (tthing.thingType.canAttack == 1 && tthing.thingType.range <= general.meleeRange && tthing.thingType.healAmount == 0 && tthing.thingType.isWorker == 0 && tthing.thingType.isTransporter == 0)
                {
                    manageUI.SelectAdd(tthing);
                }
            }
        }
    }

    /// <summary>
    /// Adds the owner's ranged things in the circle, excluding thing launchers.
    /// </summary>
    void SelectRangedInMyCircle()
    {
        foreach (Thing tthing in circle.things)
        {
            if (tthing.player == player)
            {
                if (tthing.thingType.range > general.meleeRange && tthing.thingType.isThingLauncher <= 0)
                {
                    manageUI.SelectAdd(tthing);
                }
            }
        }
    }

    /// <summary>
    /// Adds the owner's things with any heal amount in the circle.
    /// </summary>
    void SelectHealerInMyCircle()
    {
        foreach (Thing tthing in circle.things)
        {
            if (tthing.player == player)
            {
                if (tthing.thingType.healAmount != 0)
                {
                    manageUI.SelectAdd(tthing);
                }
            }
        }
    }

    /// <summary>
    /// Adds every thing of the owner with the exact same type in the circle. OnMouseOver runs it
    /// after the category helpers, so a double-click selects at least the same type.
    /// </summary>
    void SelectSameThingTypeInMyCircle()
    {
        foreach (Thing tthing in circle.things)
        {
            if (tthing.player == player && tthing.thingType == thingType)
            {
                manageUI.SelectAdd(tthing);
            }
        }
    }

    /// <summary>
    /// Unity calls this each frame while the cursor is over this thing's collider. For the active
    /// player a left click toggles selection with Shift, selects related things on a double-click,
    /// or otherwise selects only this thing. Holding the left button over another player's visible
    /// thing shows its details tooltip, and a right-click gives this thing as a target to every
    /// selected thing that can use it.
    /// </summary>
    void OnMouseOver()
    {   
        if (general.isPaused != 0)
        {
            return;
        }

        if (manageUI.ClickedOnUI() == 0)
        {
            if (player == general.players[(int)General.PlayerType.Active] && Input.GetMouseButtonDown(0))
            {            
                if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
                {
                    if (selectedStatus == 0)
                    {
                        manageUI.SelectAdd(thing);
                    }
                    else
                    {
                        manageUI.SelectRemove(thing, 1);
                    }
                }  
                else if (selectedStatus == 1 && doubleClickTimer > 0)
                {
                    if (thingType.isWorker == 1)
                    {
                        SelectWorkersInMyCircle();
                    }

                    if (thingType.range <= general.meleeRange && thingType.isWorker == 0 && thingType.healAmount == 0 && thingType.isTransporter == 0)
                    {
                        SelectMeleeInMyCircle();
                    }

                    if (thingType.range > general.meleeRange && thingType.isThingLauncher <= 0)
                    {
                        SelectRangedInMyCircle();
                    }

                    if (thingType.healAmount > 0)
                    {
                        SelectHealerInMyCircle();
                    } 

                    SelectSameThingTypeInMyCircle();

                }
                else
                {
                    // A plain click starts the double-click window and replaces the selection with
                    // this thing.
                    doubleClickTimer = manageUI.doubleClickDuration;
                    manageUI.SelectOnly(thing);
                }
            }

            if (player != general.players[(int)General.PlayerType.Active] && Input.GetMouseButton(0) && visualGroup.activeSelf)
            {
                manageUI.ShowToolTipFromWorldPoint(currentPos.x, currentPos.y, GetDetailsString());
            }

            //This thing is right-clicked on as a target
            if (Input.GetMouseButtonDown(1))
            {

                // Only one selection-circle flash is shown per right-click, even when several
                // selected things can act on this one.
                int gotFlashingCircle = 0;
                foreach (Thing tthing in manageUI.selectedThings)
                {
                    if (gotFlashingCircle == 0 && ThingCanTargetOtherThing(tthing, thing) == 1)
                    {
                        ShowSelectionCircleFlash();
                        gotFlashingCircle = 1;
                    }

                    // Selected things that are asleep ignore the order, and a sleep effect is
                    // spawned at the clicked thing's position.
                    if (tthing.sleepingUntil >= general.levelDuration)
                    {
                        CreateSleepingEffect();
                        continue;
                    }

                    // The checks below are independent, so a thing matching several roles takes
                    // this thing as its target and the last matching block sets the remaining
                    // fields.
                    if (tthing.thingType.isThingLauncher == 0 && tthing.thingType.canAttack == 1 && CanBeFoughtByPlayer(tthing.player) == 1)
                    {
                        tthing.StopAllMovements();
                        tthing.targetThing = thing;               
                    }

                    // Workers clicking a resource also remember it as the preferred harvest target
                    // and switch their preferred resource to its type.
                    if (tthing.thingType.isWorker == 1 && thingType.resourceType != null)
                    {
                        tthing.StopAllMovements();                   
                        tthing.preferredTargetThing = thing;
                        tthing.targetThing = thing;
                        tthing.preferredResource = thingType.resourceType;
                    }  

                    if (hp < hpMax && tthing.thingType.healAmount != 0 && thingType.canBeHealed > 0)
                    {
                        tthing.StopAllMovements();
                        tthing.targetThing = thing;
                    }

                    // Transporters pick up anything that is not itself a transporter or a wall,
                    // friendly or not.
                    if (tthing.thingType.isTransporter == 1 && tthing.transportingThing == null && thingType.isTransporter == 0 && thingType.isWall == 0)
                    {
                        tthing.StopAllMovements();
                        tthing.targetThing = thing;
                    }

                    if (tthing.thingType.isThingLauncher == 1 && tthing.transportingThing != null)
                    {
                        tthing.StopAllMovements();
                        tthing.targetThing = thing;
                    }
                }        
            }      
        }
    }

    /// <summary>
    /// Counts as moving when there is any non-zero speed or any queued waypoint.
    /// </summary>
    int IsMoving()
    {
        if (hspeed != 0 || vspeed != 0)
        {
            return 1;
        }

        if (movementList.Count > 0)
        {
            return 1;
        }
        return 0;
    }

    /// <summary>
    /// More than one waypoint means MoveToPoint queued at least one A* node before the final target
    /// point.
    /// </summary>
    public int IsCertainlyMovingToAnotherCircleOrCircleArea()
    {
        if (movementList.Count > 1)
        {
            return 1;
        }
        return 0;
    }

    /// <summary>
    /// Applies one tick of motion. Carried things copy the carrier's position and draw one above
    /// it. A knockback eases 10% of the remaining gap per tick, and 1.0 units away reach the 0.05
    /// cutoff after 29 ticks. Otherwise the thing adds its speeds. The circle and sub-area are
    /// refreshed afterwards whether or not it moved.
    /// </summary>
    void MoveThePositions()
    {
        if (transportedBy == null)
        {
            if ((hspeed != 0 || vspeed != 0) || (beingKnockedBack == 1 && delayBeforeKnockback <= 0))
            {
                if (beingKnockedBack == 1 && delayBeforeKnockback <= 0)
                {
                    if (Vector2.Distance(currentPos, knockBackTargetPos) > 0.05f)
                    {
                        Vector2 toAdd = (knockBackTargetPos - currentPos) * 0.1f;
                        SetCurrentPos(currentPos+ toAdd);

                        // The transform is only written for things in view; hidden things keep
                        // moving through currentPos alone.
                        UpdateVisibilityToCamera();

                        if (visibleToCamera > 0)
                        {                            
                            UpdateTransformPosition();
                        }
                    }
                    else
                    {
                        StopBeingKnockedBack();
                    }
                }
                else
                {
                    SetCurrentPos(currentPos + new Vector2(hspeed, vspeed));
                    
                    UpdateVisibilityToCamera();

                    if (visibleToCamera > 0)
                    {
                        UpdateTransformPosition();
                    }
                }
                // The sorting order follows y and only needs refreshing after an uncarried thing
                // has moved.
                RefreshSortingOrder();
            }  
        }
        else
        {         
            SetCurrentPos(transportedBy.currentPos);
            
            UpdateVisibilityToCamera();
            
            if (visibleToCamera > 0)
            {                
                UpdateTransformPosition();
            }
            
            spriteRenderer.sortingOrder = transportedBy.spriteRenderer.sortingOrder + 1;
        }
                        
        // Passing null lets RefreshCircle search the connected circles if the new position left
        // the current one.
        RefreshCircle(null);

        currentCircleArea = circle.AreaWithPoint(currentPos.x, currentPos.y, 1);
    }
    
    /// <summary>
    /// Returns 1 when myThing has some action on otherThing, using the same rules as the
    /// right-click orders in OnMouseOver. MouseMovement uses it to decide whether a right-click is
    /// an order to act or to move.
    /// </summary>
    int ThingCanTargetOtherThing(Thing myThing, Thing otherThing)
    {
        if (otherThing == null)
        {
            return 0;
        }

        // Can act on the thing under mouse in these cases: It is a worker and there is a resource.

        if (myThing.thingType.isWorker == 1 && otherThing.thingType.resourceType != null)
        {
            // Workers can act on any resource, whoever owns it.
            return 1;
        }

        if (myThing.thingType.isThingLauncher == 0 && myThing.thingType.canAttack == 1 && otherThing.CanBeFoughtByPlayer(myThing.player) == 1)
        {
            return 1;
        }
        // Seek other things if it can heal and that other thing is not fully healed
        if (myThing.thingType.healAmount != 0 && otherThing.hp < otherThing.hpMax && otherThing.player == myThing.player)
        {
            // Healers can act only on damaged things of their own owner.
            return 1;
        }

        // Can transfoprt to another thing thingtype, because it is now transfortable

        if (myThing.thingType.isTransporter == 1 && otherThing.thingType.isTransporter == 0 && otherThing.thingType.isWall == 0)
        {
            // If the myThing thingtype is a thinglauncher, only return 1 if it doesnt have a transportedThing
            if (myThing.thingType.isThingLauncher == 1)
            {
                // A loaded launcher cannot pick up anything more.
                if (myThing.transportingThing == null)
                {
                    return 1;
                }
            }
            else
            {
                // Ordinary transporters can act on any non-transporter, non-wall thing.
                return 1;
            }

        }

        // Can always target with a thinglauncher that is carrying something

        if (myThing.thingType.isThingLauncher == 1 && myThing.transportingThing != null)
        {
            // A loaded launcher can fire its cargo at any thing.
            return 1;
        }

        // Nothing matched, so a right-click here counts as a move order.
        return 0;
    }
    
    /// <summary>
    /// Each selected thing handles a right-click in its own Update. If anything under the mouse is
    /// a valid target, it does nothing here and OnMouseOver assigns the target instead. Otherwise
    /// it clears its target, reserves a free grid node near the click, paths to it and records it
    /// as the ordered exact spot. Sleeping things only show a sleep effect.
    /// </summary>
    void MouseMovement()
    {
        int cantMoveConfirmEffect= 0;

        if (Input.GetMouseButtonDown(1))
        {
            if (sleepingUntil < general.levelDuration)
            {         
                if (transportedBy == null && manageUI.ClickedOnUI() == 0 && selectedStatus == 1)
                {
                    List<Thing> everythingUnderMouse = manageUI.GetThingsUnderMouse();

                    int targetThingUnderMouse = 0;
                    foreach (Thing tthing in everythingUnderMouse)
                    {
                        if (ThingCanTargetOtherThing(thing, tthing) > 0)
                        {
                            targetThingUnderMouse = 1;
                            break;
                        }                        
                    }    


                    // The click point has to be reachable with 0.5 padding, which rules out points
                    // outside circles and terrain this type cannot enter.
                    if (targetThingUnderMouse == 0 && CanMoveToPoint(manageUI.currentMouseWorldPos.x, manageUI.currentMouseWorldPos.y, 0.5f) == 1)
                    {
                        StopAllMovements();
                        ResetTargetThing();
                        // Marks the move as an order so the seek methods stay idle until the thing
                        // arrives.
                        ignoreTargetSeekingUntilStop = 1;
                        Vector2 targetPos = new Vector2(manageUI.currentMouseWorldPos.x, manageUI.currentMouseWorldPos.y);

                        Circle tcircle = general.CircleWithPoint(targetPos.x, targetPos.y, 0);
                        if (tcircle == null)
                        {
                            Debug.LogError("Mousemovement circle null!");
                        }

                        // Vector2.zero is treated as "no free node found", and a random valid node
                        // is used instead.
                        Vector2 node = tcircle.FindUnReservedNode(targetPos);

                        if (node == Vector2.zero)
                        {
                            Debug.Log("FindUnReservedPos didnt find");
                            node = tcircle.reservationsValidNodes[Mathf.FloorToInt(UnityEngine.Random.Range(0, tcircle.reservationsValidNodes.Count - 1))];
                        }
 
                        int nodeX = (Mathf.FloorToInt(node.x));
                        int nodeY = (Mathf.FloorToInt(node.y));
                        // Stamps the node with the current level time so the same node is not
                        // handed to another unit ordered in the same click.
                        tcircle.reservations[nodeX, nodeY] = general.levelDuration + 0.001f;
                        // Nodes are half-unit cells counted from the circle's lower left corner,
                        // and 0.25 centres the point in its cell. For example node (3, 4) maps to
                        // the corner plus (1.75, 2.25).
                        Vector2 actualPoint = tcircle.lowerLeftCornerPos + 0.5f * node;
                        actualPoint += new Vector2(0.25f, 0.25f);

                        MoveToPoint(actualPoint.x, actualPoint.y); 

                        // Set after MoveToPoint because MoveToPoint clears the ordered exact spot.
                        SetCertainPos(actualPoint);

                        if (cantMoveConfirmEffect == 0)
                        {
                            manageUI.ShowMovingHere(new Vector2(Input.mousePosition.x, Input.mousePosition.y));
                            cantMoveConfirmEffect = 1;
                        }
                    }  
                }
            }
            else
            {
                CreateSleepingEffect();

            }
        }

    }

    /// <summary>
    /// Teleports the thing to a point. A point outside every circle is assigned to the closest
    /// circle, and it is then moved 10% of its original offset toward that circle's centre per try,
    /// up to 40 tries; a point 5 units out thus reaches the centre after 10 tries. Movement and
    /// knockback are cancelled and the circle is set explicitly.
    /// </summary>
    public void JumpToPoint(Vector2 point)
    {
        Circle tcircle = general.CircleWithPoint(point.x, point.y, 0);
        if (tcircle == null)
        {
            tcircle = general.ClosestCircleToPoint(point.x, point.y); 
        }
        Vector2 modToPoint = 0.1f * (tcircle.currentPos - point);
        int loopLimit = 40;
        while (tcircle.PointIsInCircle(point.x, point.y, 0) <= 0 && loopLimit > 0)
        {
            point += modToPoint;
            loopLimit--;
        }

        if (loopLimit < 0)
        {
            Debug.LogWarning("jump to point didnt find valid point");
            return;
        }

        StopAllMovements();
        StopBeingKnockedBack();
        SetCurrentPos(point);

        UpdateVisibilityToCamera();

        if (visibleToCamera > 0)
        {
            UpdateTransformPosition();
        }

        RefreshSortingOrder();
        // Passing the target circle makes RefreshCircle switch membership even if the point also
        // counts as inside the old circle.
        RefreshCircle(tcircle);
        currentCircleArea = circle.AreaWithPoint(currentPos.x, currentPos.y, 1);
        // A teleport voids any ordered exact spot.
        UnSetCertainPos();
    }

    /// <summary>
    /// The single removal path. In order, it wakes allies and triggers altars (only after the
    /// level's first 2 seconds), applies fragger effects, spends an extra life if one is available
    /// (returning with full health), drops cargo, leaves a corpse, credits frags, mystery-box
    /// results and loot, frees its wall slot, leaves the circle, global list, selection and owner
    /// lists, spawns drops, and may declare victory for a boss. Only then is the GameObject
    /// destroyed.
    /// </summary>
    public void DestroyDetailed(Player fraggingPlayer, Thing killingThing, int tcreateDeadThing, int ignoreExtraLives)
    {
        if (hasBeenDestroyed > 0)
        {
            return;
        }

        // Wake allies that are asleep until awaken
        if (general.levelDuration > 2)
        {
            // Altars get multiplier 1 for deaths that leave a corpse and 0.05 for other removals
            // such as harvest depletion or DestroySimple.
            WakeAlliesInCircle();
            if (tcreateDeadThing > 0)
            {
                circle.TriggerCircleAltars(thing, 1);
            }
            else
            {
                circle.TriggerCircleAltars(thing, 0.05f);
            }
        }

        // Some types hand extra lives to whoever destroyed them.
        if (thingType.givesExtraLivesToFragger > 0 && killingThing != null)
        {
            killingThing.GetExtraLives(thingType.givesExtraLivesToFragger, currentPosV3);
        }

        // The fragger effects below hit the killing thing and need a killer. Harvest, despawn and
        // DestroySimple pass none, so they skip all effects.
        if (thingType.effectOnFragger > -1)
        {
            switch (thingType.effectOnFragger)
            {
                // Gold chest
                case 1:
                {
                    if (killingThing != null)
                    {
                        // Gold reward is ceil(hpMax / 5) of the killer, so hpMax 120 gives 24. The
                        // killer then takes at least 250 damage or 30% of its current health, with
                        // poison for 10 s at 20 per second.
                        int bonusGold = Mathf.RoundToInt(Mathf.Ceil(killingThing.hpMax / 5f));
                        killingThing.player.resources[2] += bonusGold;
                        killingThing.TakeDamage(Mathf.Max(250, killingThing.hp * 0.3f), null, 0, 1, killingThing.currentPos, 0, 0, 0f);
                        killingThing.ApplyPoison(10, 20, null);
                        manageUI.CreateTextBubble("Arrgh", killingThing.gameObject, 1);
                        if (circle.isVisible == 1)
                        {
                            manageUI.CreateFlyingLabel(currentPos.x, currentPos.y + 0.5f, "+" + bonusGold + " gold", manageContent.resourceTypes[2].color);
                        }
                    }
                break;
                }

                // Diamond chest
                case 2:
                {
                    if (killingThing != null)
                    {
                        // Diamond reward is ceil(hpMax / 20), so hpMax 120 gives 6. The killer
                        // takes at least 450 damage or 75% of its current health and burns for 10
                        // s at 20 per second.
                        int bonusDiamonds = Mathf.RoundToInt(Mathf.Ceil(killingThing.hpMax / 20f));
                        killingThing.player.resources[3] += bonusDiamonds;
                        killingThing.TakeDamage(Mathf.Max(450, killingThing.hp * 0.75f), null, 0, 1, killingThing.currentPos, 0, 0, 0f);
                        killingThing.ApplyBurn(10, 20, null);
                        manageUI.CreateTextBubble("Arrgh", killingThing.gameObject, 1);
                        if (circle.isVisible == 1)
                        {
                            manageUI.CreateFlyingLabel(currentPos.x, currentPos.y + 0.5f, "+" + bonusDiamonds + " diamonds", manageContent.resourceTypes[3].color);
                        }
                    }
                break;
                }

                // Poison mushrooms
                case 3:
                {
                    if (killingThing != null)
                    {
                        // Poison mushroom: the killer loses 70% of its current health, rounded
                        // down, and is poisoned with this type's poison values.
                        killingThing.TakeDamage(Mathf.Floor(killingThing.hp * 0.7f), null, 0, 1, killingThing.currentPos, 0, 0, 0f);
                        killingThing.ApplyPoison(thingType.poisonDuration, thingType.poisonDps, thing);
                        manageUI.CreateTextBubble("Arrghhh!", killingThing.gameObject, 1);
                    }
                break;
                }

                // Burn mushrooms
                case 4: 
                {
                    if (killingThing != null)
                    {
                        // Burn mushroom: the killer loses half its current health, rounded down,
                        // and burns with this type's burn values.
                        killingThing.TakeDamage(Mathf.Floor(killingThing.hp * 0.5f), null, 0, 1, killingThing.currentPos, 0, 0, 0f);
                        killingThing.ApplyBurn(thingType.burnDuration, thingType.burnDps, thing);
                        manageUI.CreateTextBubble("Arrghhh!", killingThing.gameObject, 1);
                    }
                break;
                }

                // Villager morph
                case 5:
                {
                    if (killingThing != null)
                    {
                        // Morph candidates are tried from the last one down. Each passes when
                        // Random.Range(0, odds) is below 1, so odds of 4 give a 25% chance and
                        // odds at or below 1 always pass. The first pass spawns that type for the
                        // killer's owner and stops. The killer is destroyed afterwards either way,
                        // with this thing's owner credited.
                        for (int i = thingType.effectOnFraggerThingTypes.Count - 1; i >= 0; i--)
                        {
                            if (UnityEngine.Random.Range(0f, thingType.effectOnFraggerOddsForNotThis[i]) < 1)
                            {
                                Thing newThing = generateMap.CreateThing(killingThing.currentPos.x, killingThing.currentPos.y, thingType.effectOnFraggerThingTypes[i], circle, killingThing.player, null, 1, 0);
                                if (manageUI.IsSelected(killingThing) == 1)
                                {
                                    // The morphed result joins the selection if the killer was
                                    // selected.
                                    manageUI.SelectAdd(newThing);
                                }
                                if (circle.isVisible == 1)
                                {
                                    manageUI.CreateTextBubble("I'm a " + newThing.thingType.name + " now!", newThing.gameObject, 1);
                                }
                                break;
                            }
                        }
                        if (circle.isVisible == 1)
                        {
                            manageUI.CreateTextBubble("Arrgh", killingThing.gameObject, 1);
                        }
                        killingThing.DestroyDetailed(player, thing, 0, 0);
                    }
                break;
                }
            }
        }

        // An extra life cancels the removal: health resets to full and the method returns before
        // anything is unregistered, so the thing stays in play.
        if (extraLives > 0 && ignoreExtraLives <= 0)
        {
            LoseExtraLife();
            hp = hpMax;
            if (circle.isVisible == 1)
            {
                generateMap.CreateParticlesInWorld(currentPos, (int)General.Particles.Resurrect); // extralife particles
            }
            return;
        }

        // Cargo is released before the carrier disappears so it does not stay linked to a
        // destroyed object.
        UnLoadTransportingThing(0);

        // Corpses need an attackable type, a caller asking for one, and a type that allows one.
        if (thingType.canBeAttacked == 1 && tcreateDeadThing == 1 && thingType.canCreateDeadThing > 0)
        {
            generateMap.CreateDeadThing(currentPos.x, currentPos.y, circle, thingType, killingThing);
        }

        if (fraggingPlayer != null)
        {
            fraggingPlayer.thingsOfTypeFraggedEver[thingType.id] += 1;
            if (thingType.isMysteryBox == 1)
            {
                // Mystery boxes open only when a player destroyed them.
                OpenAsMysteryBox(fraggingPlayer, killingThing);
            }

            for (int i = 0; i < thingType.loots.Count; i++)
            {
                // Each loot slot pays with probability 1 / lootChances[i] when that is at least 1.
                // For a loot of 5 the fragger gets 5 and the owner 5 / 2 = 2, because the integer
                // division happens before rounding.
                if (thingType.loots[i] != 0 && UnityEngine.Random.Range(0f, thingType.lootChances[i]) < 1)
                {
                    int fraggerLoot = thingType.loots[i];
                    int ownerLoot = Mathf.RoundToInt(fraggerLoot / 2);

                    fraggingPlayer.resources[i] += fraggerLoot;
                    player.resources[i] += ownerLoot;

                    if (fraggingPlayer == general.players[(int)General.PlayerType.Active])
                    {
                        manageUI.CreateFlyingLabel(currentPos.x, currentPos.y, "+" + fraggerLoot, manageContent.resourceTypes[i].color);
                    }

                    if (player == general.players[(int)General.PlayerType.Active])
                    {
                        manageUI.CreateFlyingLabel(currentPos.x, currentPos.y, "+" + ownerLoot, manageContent.resourceTypes[i].color);
                    }
                }    
            }
        }

        // The wall slot is released only if it still points at this thing.
        if (wallPoint != null && wallPoint.thing == thing)
        {
            wallPoint.thing = null;
        }

        if (circle != null)
        {
            circle.RemoveThing(thing);
        }
        else
        {
            Debug.LogError("Thing destroy: circle null!");
        }
        general.allThings.Remove(thing);
        manageUI.SelectRemove(thing, 1);

        // Drops appear only when a player destroyed the thing; they belong to this thing's owner
        // and reuse its wall point.
        if (fraggingPlayer != null && thingType.dropsThingType != null)
        {
            for (int i = 0; i < thingType.dropsThingAmount; i++)
            {
                generateMap.CreateThing(currentPos.x, currentPos.y, thingType.dropsThingType, circle, player, wallPoint, 0, 0);
            }
        }

        player.things.Remove(thing); 
        // Keeps the owner's per-type count in step with the removal; Init reads this count to
        // choose the preferred resource.
        player.thingsOfType[thingType.id] -= 1;

        // Set before Destroy so that any further call this frame returns at the guard.
        hasBeenDestroyed += 1;

        // Losing a boss ends the level when no other victory condition is set.
        if (isBoss == 1 && general.victoryCondition == 0)
        {
            general.DeclareVictoryWithDelay();
        }

        // Unity defers the actual destruction to the end of the frame, so code still running this
        // frame can read this object.
        Destroy(this.gameObject);  
    }

    // Many external functions dont care about extra lives -> simpler call
    public void DestroySimple(Player fraggingPlayer, int ignoreExtraLives)
    {
        // Passes no killer and no corpse request, so fragger effects and corpses are skipped and
        // altars get the small multiplier.
        DestroyDetailed(fraggingPlayer, null, 0, ignoreExtraLives);
    }

    /// <summary>
    /// Two different things in the same circle collide when thing1, shifted by the offset, is at
    /// most 1 unit from thing2; things in different circles never collide.
    /// </summary>
    public int ThingsCollideAtOffSet(Thing thing1, Thing thing2, float offX, float offY)
    {
        if (thing1.circle != thing2.circle)
        {
            return 0;
        }

        Vector2 thing1pos = new Vector2(thing1.currentPos.x + offX, thing1.currentPos.y + offY);
        Vector2 thing2pos = new Vector2(thing2.currentPos.x, thing2.currentPos.y);

        if (Vector2.Distance(thing1pos, thing2pos) > 1)
        {
            return 0;
        }

        if (thing1 == thing2)
        {
            return 0;
        }
        return 1;
    }

    /// <summary>
    /// Same test as ThingsCollideAtOffSet, but at an explicit point for thing1 and with a
    /// caller-chosen distance.
    /// </summary>
    public int ThingsCollideAtPosition(Thing thing1, Thing thing2, float xx, float yy, float minDist)
    {
        if (thing1.circle != thing2.circle)
        {
            return 0;
        }

        Vector2 thing1pos = new Vector2(xx, yy);
        Vector2 thing2pos = new Vector2(thing2.currentPos.x, thing2.currentPos.y);

        if (Vector2.Distance(thing1pos, thing2pos) > minDist)
        {
            return 0;
        }

        if (thing1 == thing2)
        {
            return 0;
        }
        return 1;
    }
    
    /// <summary>
    /// Returns the first thing in the circle overlapping this one at the offset, skipping the
    /// carrier and cargo of this thing.
    /// </summary>
    public Thing ThingThatCollidesUsAtOffset(float offX, float offY)
    {
        foreach (Thing thing2 in circle.things)
        {
            if (thing2.transportedBy != thing && transportingThing != thing2)
            {
                if (ThingsCollideAtOffSet(thing, thing2, offX, offY) == 1)
                {
                    return thing2;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Unlike ThingThatCollidesUsAtOffset, carrier and cargo are not skipped here.
    /// JumpToFreeLocation uses it to test candidate spots.
    /// </summary>
    public Thing ThingThatCollidesUsAtPosition(float xx, float yy, float minDist)
    {
        foreach (Thing thing2 in circle.things)
        {
            if (ThingsCollideAtPosition(thing, thing2, xx, yy, minDist) == 1)
            {
                return thing2;
            }
        }
        return null;
    }

    /// <summary>
    /// A point is reachable when this type is mobile, the point lies in some circle with the given
    /// padding, the type can enter that circle's terrain, and the circle is either the current one
    /// or its content exists or the owner can discover new circles.
    /// </summary>
    public int CanMoveToPoint(float xx, float yy, float padding)
    {
        if (thingType.isMobile == 0)
        {
            return 0;
        }

        Circle circleOfPoint = general.CircleWithPoint(xx, yy, padding);
        if (circleOfPoint == null)
        {
            return 0;
        }

        if (CanMoveToCircle(circleOfPoint) == 0)
        {
            return 0;
        }

        if (circleOfPoint == circle)
        {
            return 1;
        }

        if (circleOfPoint.contentIsCreated == 0 && player.canDiscover == 0)
        {
            return 0;
        }

        return 1;
    }

    /// <summary>
    /// Ground circles need canWalkOnGround and water circles need canWalkInWater; terrain flagged
    /// as neither is never enterable.
    /// </summary>
    public int CanMoveToCircle(Circle tcircle)
    {
        if (tcircle.terrainType.isGround == 1 && thingType.canWalkOnGround == 1)
        {
            return 1;
        }

        if (tcircle.terrainType.isWater == 1 && thingType.canWalkInWater == 1)
        {
            return 1;   
        }
        return 0;
    }

    /// <summary>
    /// Pops the reached waypoint and stops the thing until FixedUpdate steers toward the next one.
    /// Reaching the last waypoint ends an ordered move so seeking can resume.
    /// </summary>
    public void StopThisMovement()
    {
        movementList.RemoveAt(0);
        hspeed = 0;
        vspeed = 0;
        if (movementList.Count <= 0)
        {
            ignoreTargetSeekingUntilStop = 0;
        }
        moveAgainToTargetTimer = 0;
    }

    /// <summary>
    /// Cancels the whole path and the ordered-move flag, and allows an immediate re-path by zeroing
    /// the throttle.
    /// </summary>
    public void StopAllMovements()
    {
        movementList.Clear();
        hspeed = 0;
        vspeed = 0;
        ignoreTargetSeekingUntilStop = 0;
        moveAgainToTargetTimer = 0;
    }

    /// <summary>
    /// Places the thing at a usable spot. First it walks the point toward the circle centre until
    /// it is inside with 0.5 padding, up to 100 steps, falling back to the centre. Mobile things
    /// stop there and return 1. Static things then get up to 200 further attempts: each attempt
    /// either pulls a point outside the padded circle inward or jitters it randomly while another
    /// thing is within the current minimum distance. The distance shrinks by minDistReduction per
    /// attempt, so 0.7 with 0.02 is 0.3 after 20 attempts. The method returns 0 on this path.
    /// </summary>
    public int JumpToFreeLocation( float initialMinDist, float minDistReduction)
    {
        Vector3 toPutV3 = currentPosV3;
        Vector3 toCenterV3 = new Vector3(circle.currentPos.x, circle.currentPos.y, currentPosV3.z);
        int loopLimit =100;

        // Make sure it gets at least into circle. C Points outside circle (and its neighbors) aren't valid anyway, thus must be inside circle for valid point
        if (circle.PointIsInCircle(toPutV3.x, toPutV3.y, 0.5f) == 0)
        {
            // The first step is taken unconditionally, so the loop below only has to cover the
            // remaining distance.
            toPutV3 += General.TranslateTowardsPointV3(toPutV3, toCenterV3, 1.0f);
          
            while ((circle.PointIsInCircle(toPutV3.x, toPutV3.y, 0.5f) == 0) && loopLimit > 0)
            {
                toPutV3 += General.TranslateTowardsPointV3(toPutV3, toCenterV3, 1.0f);
                loopLimit -= 1;
            }
            if (loopLimit <= 0)
            {
                // When the walk fails, the circle centre is used as a point known to be inside.
                toPutV3 = toCenterV3;
            }

        }
     
        // Mobile things are only moved into the circle
        if (thingType.isMobile == 1)
        {
            // Any knockback target is reset so it cannot pull the thing back from the new
            // position.
            StopBeingKnockedBack();
            SetCurrentPos(toPutV3);
            UpdateTransformPosition();
            return 1;
        }


        // Then make sure its away from other things
        loopLimit = 200;
        // The separation pass works on a copy so the starting point stays available.
        Vector3 toFixV3 = toPutV3;
        float tminDist = initialMinDist;
        for (int i = 0; i < loopLimit; i++)
        {
            
            if (circle.PointIsInCircle(toFixV3.x, toFixV3.y, 1) == 0)
            {
                toFixV3 +=General.TranslateTowardsPointV3(toFixV3, toCenterV3, 1.0f);
            }
            else if (ThingThatCollidesUsAtPosition(toFixV3.x, toFixV3.y, tminDist) != null)
            {
                float randomX = UnityEngine.Random.Range(-locationFixingSpeed, locationFixingSpeed);
                float randomY = UnityEngine.Random.Range(-locationFixingSpeed, locationFixingSpeed);
                toFixV3 += new Vector3(randomX, randomY, 0);
            }
            else
            {
                break;
            }
            tminDist -= minDistReduction;

        }

        // z should still equal the transform's z because every step keeps the circle centre's z; a
        // mismatch is only logged.
        if (toFixV3.z != transform.position.z)
        {
            Debug.LogWarning("Jumptofreelocation z issue. z = " + toFixV3.z);
        }


        StopBeingKnockedBack();
        SetCurrentPos(toFixV3);
        UpdateTransformPosition();
        return 0;
    }

    /// <summary>
    /// Picks a neighbouring point whose offsets are each -1, 0 or 1, retrying up to 20 times to
    /// avoid a zero offset. The thing moves only if that point is valid: inside the circle without
    /// its connections when it stands in area 4, or PointIsInCircle otherwise, both with padding 1.
    /// </summary>
    public void MoveToRandomNearbyPoint()
    {

        float ttargetPosX = currentPos.x;
        float ttargetPosY = currentPos.y;

        int safety = 20;

        while (ttargetPosX == currentPos.x && ttargetPosY == currentPos.y && safety > 0)
        {
            safety--;
            ttargetPosX = currentPos.x + Mathf.RoundToInt(UnityEngine.Random.Range(-1f, 1f));
            ttargetPosY = currentPos.y + Mathf.RoundToInt(UnityEngine.Random.Range(-1f, 1f));
        }

        if (currentCircleArea == 4)
        {
       
            if (circle.PointIsInCircleNoConnections(ttargetPosX, ttargetPosY, 1) == 1)
            {
                MoveToPoint(ttargetPosX, ttargetPosY);
            }
        }
        else
        {
            if (circle.PointIsInCircle(ttargetPosX, ttargetPosY, 1) == 1)
            {
                MoveToPoint(ttargetPosX, ttargetPosY);
            }
        }
    }
    /// <summary>
    /// Aims at a random point within ±circleSizeInNodes / 4 of the circle's centre on each axis, so
    /// a size of 16 gives ±4 units. An invalid point is only logged, and no move happens.
    /// </summary>
    public void MoveToRandomPointInCircle(Circle c)
    {
        float edgeMod = general.circleSizeInNodes / 4f;
        Vector2 ttargetPos = new Vector2(c.currentPos.x + UnityEngine.Random.Range(-edgeMod, edgeMod), c.currentPos.y + UnityEngine.Random.Range(-edgeMod, edgeMod));
      
         if (c.PointIsInCircleNoConnections(ttargetPos.x, ttargetPos.y, 0.5f) > 0)
        {
            MoveToPoint(ttargetPos.x, ttargetPos.y);
        }
        else
        {
            Debug.Log("Move to random point in circle: Not valid point: " + ttargetPos.x + "; " + ttargetPos.y);
        }
    }

    /// <summary>
    /// Moves into the first visible connected circle in shuffled order and marks the move as
    /// ordered so seeking pauses on the way. Things already on an ordered move do not wander.
    /// </summary>
    public void WanderAround()
    {
        if (ignoreTargetSeekingUntilStop <= 0 && circle.connectedCircles.Count > 0)
        {
            List<Circle> shuffledCircles = general.ListCircleShuffled(circle.connectedCircles);
            foreach (Circle c in shuffledCircles)
            {
                if (c != null && c.isVisible > 0)
                {
                    MoveToRandomPointInCircle(c);
                    ignoreTargetSeekingUntilStop = 1;
                    break;
                }  
            }
        }
    }
    
    /// <summary>
    /// Keeps circle membership in step with currentPos. It acts when the position has left the
    /// current circle or when a different circle is passed in. Without an explicit circle it
    /// searches only the connected circles. On a change it moves membership, updates shadow and
    /// sprite, discovers, updates visibility, puts out fire in water and rallies group members from
    /// the old circle.
    /// </summary>
    public void RefreshCircle(Circle specificCircle)
    {
        if (circle.PointIsInCircle(currentPos.x, currentPos.y, 0) == 0 || (specificCircle != null && specificCircle != circle))
        {
            Circle newCircle = specificCircle;
            Circle oldCircle = circle;      

            // Either the thing has just been reset to a new position and doesnt know where it is, or it actually moved into another circle
            if (newCircle == null)
            {
                // Only neighbours are searched, since one step of movement cannot skip past a
                // connected circle.
                foreach (Circle tcircle in circle.connectedCircles)
                {
                    if (tcircle.PointIsInCircle(currentPos.x, currentPos.y, 0) == 1)
                    {
                        newCircle = tcircle;
                        break;
                    } 
                }
            }

            if (newCircle == circle)
            {
                Debug.Log(thingType.name + " New circle == circle!!");
            }

            if (newCircle != null)
            {
                circle.RemoveThing(thing);
                circle = newCircle;
                // The Contains check prevents adding the same thing to a circle twice.
                if (circle.things.Contains(thing) == false)
                {
                    circle.AddThing(thing);

                    RefreshShadowAndSpriteFromTerrainType();

                    DiscoverMyCircle();

                    if (circle.isVisible == 0 && player.isVisible == 0)
                    {
                        HideVisual();
                    }
                    else
                    {
                        ShowVisual();
                    }
                
                    // Entering water extinguishes burning at once.
                    if (circle.terrainType.isWater == 1 && burnDuration != 0)
                    {
                        RemoveBurn();
                    }

					if (thingType.rallyToMeGroupId > -1)
					{
						RallyThingsToMeFromCircle(oldCircle);
					}
				}
            }
            else
            {
                // This happens if something - like an arrow - gets thrown outside map borders
                JumpToFreeLocation(0, 0);
                // No containing circle was found, and JumpToFreeLocation pulled the thing back
                // into its current circle before these warnings.
                Debug.LogWarning(thingType.name + "Refresh circle: newcircle null! Jumping to a valid point. Currentpos: " + currentPos.x + " ; " + currentPos.y);
                Debug.LogWarning(". Oldcircle: " + oldCircle.terrainType.name + " pos: " + oldCircle.currentPos.x + " ; " + oldCircle.currentPos.y);
            }
            
        }
    }
    public void MoveToThing(Thing tthing)
    {
        // Some uncertainity on positions to not all end up at same spot
        float xx = tthing.currentPos.x + UnityEngine.Random.Range(-0.8f, 0.8f);
        // The ±0.8 jitter spreads several followers around the target.
        float yy = tthing.currentPos.y + UnityEngine.Random.Range(-0.8f, 0.8f);
        
        // Walls dont have circles, because they are unequal shape, send them with 0 uncertainity
        Circle c = general.CircleWithPoint(xx, yy, 0);
        if (tthing.thingType.isWall == 0)
        {
            if (c != tthing.circle)
            {
                xx = tthing.currentPos.x;
                yy = tthing.currentPos.y;
            }
            // Here instead procect the splitted triangles/hexes
            else if (currentCircleArea != tthing.currentCircleArea)
            {
                xx = tthing.currentPos.x;
                yy = tthing.currentPos.y;
            }
            else if (CanMoveToPoint(xx, yy, 0.5f) == 0)
            {
                xx = tthing.currentPos.x;
                yy = tthing.currentPos.y;
            }
        }
        else
        {
            xx = tthing.currentPos.x;
            yy = tthing.currentPos.y;
        }


        // If even the chosen point is unreachable, the current movement is left as it is.
        if (CanMoveToPoint(xx, yy, 0) == 1)
        {
            MoveToPoint(xx, yy);
        }
    }

    /// <summary>
    /// Replaces the path with the A* result from general.DoAstar followed by the exact target
    /// point. A null result leaves the current movement and the ordered exact spot untouched. Every
    /// successful call clears the ordered exact spot, so a caller that wants one has to set it
    /// afterwards.
    /// </summary>
    public void MoveToPoint(float xx, float yy)
    {   
        Vector2 targetPos = new Vector2(xx, yy);
        
        List<Vector2> path = general.DoAstar(currentPos, new Vector2(xx, yy), player);

        if (path != null)
        {
            UnSetCertainPos();

            movementList.Clear();
            
            List<Vector2> tcopy = new List<Vector2>(path);
            
            for (int i = 0; i < tcopy.Count; i++)
            {          
                movementList.Add(tcopy[i]);
            }

            movementList.Add(targetPos);
        }
    }

    /// <summary>
    /// Also forgets the remembered connected circle used for ranged seeking.
    /// </summary>
    public void ResetTargetThing()
    {
        targetThing = null;
        seekTargetsInConnectedCircle = null;
    }

    /// <summary>
    /// Chooses a harvest target in this circle, in order: the preferred target if it is here, then
    /// the first harvestable of the preferred resource, then any harvestable.
    /// </summary>
    void SeekHarvest()
    {
        // Harvest only if there is a player dropoff building in this circle
        if (circle.ContainsPlayerDropOff(player) == 0) 
        {
            // Without a drop-off of the owner in this circle the worker does not harvest here.
            return;
        }

        if (preferredTargetThing != null && preferredTargetThing.circle == circle)
        {
            targetThing = preferredTargetThing;
        }

        if (targetThing == null && preferredResource != null)
        {
            foreach (Thing tthing in circle.things)
            {
                if (tthing.thingType.isHarvestable == 1 && tthing.thingType.resourceType == preferredResource)
                {
                    targetThing = tthing;
                    break;
                }
            }      
        }

        if (targetThing == null)
        {
            foreach (Thing tthing in circle.things)
            {
                if (tthing.thingType.isHarvestable == 1)
                {
                    targetThing = tthing;
                    break;
                }
            }
        }                
    }
  
    /// <summary>
    /// Picks the owner's drop-off in this circle with the highest type level, breaking ties by
    /// higher XP; among equals the first one found wins. For example level 2 with XP 8 beats level
    /// 2 with XP 5. targetThing becomes null when there is none.
    /// </summary>
    void SeekDropOff()
    {
        Thing bestDropOff = null;
        
        int highestLevelDropOff = -1;
        float highestXpDropOff = -1f;

        foreach (Thing tthing in circle.things)
        {
            if (tthing.thingType.isDropOff == 1 && tthing.player == player)
            {
                if (tthing.thingType.level > highestLevelDropOff)
                {
                    bestDropOff = tthing;
                    highestLevelDropOff = tthing.thingType.level;
                    highestXpDropOff = tthing.xp;
                }
                else if (tthing.thingType.level == highestLevelDropOff)
                {
                    if (tthing.xp > highestXpDropOff)
                    {
                        bestDropOff = tthing;
                        highestXpDropOff = tthing.xp;
                    }
                }
            }
        }

        targetThing = bestDropOff;
    }

    /// <summary>
    /// Empty-handed workers look for something to harvest, and loaded ones look for a drop-off.
    /// </summary>
    void SeekWorkTarget()
    {
        if (targetThing != null)
        {
            return;
        }

        if (ignoreTargetSeekingUntilStop == 1)
        {
            return;
        }

        if (thingType.isWorker == 0)
        {
            return;
        }

        if (carringResourceAmount == 0)
        {
            SeekHarvest();    
        }
        else
        {
            SeekDropOff();  
        }   
        
    }

    //healed thing seek own thing
    void SeekHealTarget()
    {
        // Chooses, in shuffled order, an attackable and healable thing of the same owner that is
        // damaged or has more than 1 second of poison left. If it is in this circle or is a wall,
        // the healer moves toward it when farther than its range; a target elsewhere is dropped.
        if (targetThing != null)
        {
            return;
        }

        if (ignoreTargetSeekingUntilStop == 1)
        {
            return;
        }

        if (thingType.healAmount == 0)
        {
            return;
        }

        // Shuffling spreads several healers over different patients.
        List<Thing> tthingsToSeekHealFrom = general.ListThingShuffled(circle.things);

        foreach (Thing tthing in tthingsToSeekHealFrom)
        {
            if (tthing.thingType.canBeAttacked == 1 && tthing.player == player)
            {
                // Heal it if it isnt maxhp, or heal it for toxin
                if (tthing.hp < tthing.hpMax || tthing.poisonDuration > 1)
                {       
                    if (tthing.thingType.canBeHealed > 0)
                    {
                        targetThing = tthing;
                        break;
                    }
                }
            }
        }
        if (targetThing != null)
        {
            if (targetThing.circle == circle || targetThing.thingType.isWall == 1)
            {
                if (Vector2.Distance(targetThing.currentPos, currentPos) > thingType.range)
                {
                    MoveToThing(targetThing);
                }
            }
            else
            {
                ResetTargetThing();
            }
        }
    }

    void SeekNecromancyTarget()
    {
        // Picks the first thing in this circle whose type is among the necromancy targets, whoever
        // owns it. A valid current target is kept, and movement follows the same rule as
        // SeekHealTarget.
        if (thingType.isNecromancer == 0)
        {
            return;
        }

        if (ignoreTargetSeekingUntilStop == 1)
        {
            return;
        }
       
        if (targetThing != null && (thingType.necromancyTargets.Contains(targetThing.thingType)))
        {
            return;
        }

        foreach (Thing tthing in circle.things)
        {
            if ((thingType.necromancyTargets.Contains(tthing.thingType)))
            {
                targetThing = tthing;
                break;
            }
        }

        if (targetThing != null)
        {
            if (targetThing.circle == circle || targetThing.thingType.isWall == 1)
            {
                if (Vector2.Distance(targetThing.currentPos, currentPos) > thingType.range)
                {
                    MoveToThing(targetThing);
                }
            }
            else
            {
                ResetTargetThing();
            }
        }
    }

    /// <summary>
    /// Only transporters of players other than the active one steal on their own. They take the
    /// first thing, in shuffled order, that belongs to another owner, is not a transporter or wall,
    /// and is not already carried.
    /// </summary>
    void SeekStealTarget()
    {
        if (targetThing != null)
        {
            return;
        }

        if (ignoreTargetSeekingUntilStop == 1)
        {
            return;
        }

        if (thingType.isTransporter == 0)
        {
            return;
        }

        if (transportingThing != null)
        {
            return;
        }

        if (player == general.players[(int)General.PlayerType.Active])
        {
            return;
        }

        List <Thing> shuffledThings = general.ListThingShuffled(circle.things);
        foreach (Thing tthing in shuffledThings)
        {
            if (tthing.player != player)
            {
                if (tthing.thingType.isTransporter == 0 && tthing.thingType.isWall == 0 && tthing.transportedBy == null)
                {
                    targetThing = tthing;
                    break;
                }
                
            }
        }
    }

    /// <summary>
    /// Idle mobile things outside area 4 move to a random point in their circle. Ordered spots,
    /// ordered moves and paths with more than one waypoint are left alone.
    /// </summary>
    void IdleGetOutOfConnection()
    {
        if (thingType.isMobile <= 0)
        {
            return;
        }
        if (certainPosIsSet > 0)
        {
            return;
        }
        if (ignoreTargetSeekingUntilStop > 0)
        {
            return;
        }
        // If we are going somewhere, dont interrupt
        if (movementList.Count > 1)
        {
            return;
        }

        if (currentCircleArea != 4)
        {
           MoveToRandomPointInCircle(circle);
        }
    }

    /// <summary>
    /// For workers, one cooldown-spaced action. At a harvestable it takes
    /// min(resourceAmountPerHarvest, remaining), so a harvest size of 10 with 4 left takes 4 and
    /// destroys the source. At a drop-off it banks the load. The target is cleared afterwards
    /// either way so the next seek switches between harvesting and dropping off.
    /// </summary>
    void WorkAtTarget()
    {    
        if (targetThing == null)
        {
            return;
        }

        if (thingType.isWorker == 0)
        {
            return;
        }

        // A worker with nothing to deliver can only act on a harvestable.
        if (carringResourceType == null && targetThing.thingType.isHarvestable == 0)
        {
            return;
        }

        if (nonFightActivityCoolDown <= 0)
        {
            nonFightActivityCoolDown = thingType.nonFightActivityCoolDown;
            
            if (targetThing.thingType.isHarvestable == 1)
            {

                carringResourceType = targetThing.thingType.resourceType;

                int loadAmount = Mathf.Min(targetThing.thingType.resourceAmountPerHarvest, targetThing.resourceAmountTotal);
                carringResourceAmount = loadAmount;

                ShowCarringResource(targetThing.thingType.sprite);

                targetThing.resourceAmountTotal -= loadAmount;

                if (circle.isVisible == 1)
                {
                    manageSound.PlaySoundInWorld(targetThing.thingType.harvestSoundList[Mathf.RoundToInt(UnityEngine.Random.Range(0, targetThing.thingType.harvestSoundList.Count))], targetThing.currentPos);
                }
            
                if (targetThing.resourceAmountTotal <= 0)
                {
                    if (circle.isVisible == 1)
                    {
                        generateMap.CreateParticlesInWorld(targetThing.currentPos, (int)General.Particles.Dust);
                    }
                    // The worker's owner is passed as fragger, so the depleted source's loot and
                    // drops apply.
                    targetThing.DestroyDetailed(player, null, 0, 0);
                }
                else
                {
                    // Shaking only plays while something is left.
                    targetThing.StartShake();
                }

                GainXp(1);
                ResetTargetThing();

            }
            else if (targetThing.thingType.isDropOff == 1)
            {

                // Other players that can discover new circles have their yield scaled by max(0.3,
                // activeAIStrength).
                float botYieldFactor = 1f;
                if (player != general.players[(int)General.PlayerType.Active] && player.canDiscover == 1)
                {
                    botYieldFactor = Mathf.Max(0.3f, general.activeAIStrength);
                }

                // Banked amount is the load times the drop-off multiplier, worker profit
                // multiplier, yield factor and profit trait, rounded. For example 10 × 1.5 × 1 × 1
                // × 1.2 = 18.
                int resourceAmountDoubleCheck = Mathf.RoundToInt(carringResourceAmount * targetThing.thingType.dropOffMultiplier * thingType.workerProfitMultiplier * botYieldFactor * profitFactor);
                player.GainResource(carringResourceType.id, resourceAmountDoubleCheck);

                if (circle.isVisible == 1)
                {
                    manageUI.CreateFlyingLabel(currentPos.x, currentPos.y, "+" + resourceAmountDoubleCheck, carringResourceType.color);
                }

                targetThing.GainXp(1);
                GainXp(1);
                carringResourceType = null;
                HideCarringResource();
                carringResourceAmount = 0;
                ResetTargetThing();
            }
        }
    }

    /// <summary>
    /// Heals a damaged thing of the same owner once per non-fight cooldown, and cures its poison on
    /// every such tick. The heal is min(healAmount, missing health), multiplied by 4 together with
    /// the XP gain when neither this circle nor its connected circles hold hostiles. With
    /// healAmount 5 and 30 missing that is 5 during a fight and 20 otherwise, and GainHealth caps
    /// the result at hpMax. The target is released once it is full.
    /// </summary>
    void HealAtTarget()
    {
        if (targetThing == null)
        {
            return;
        }

        if (thingType.healAmount == 0)
        {
            return;
        }

        if (targetThing.player != player)
        {
            return;
        }

        if (targetThing.thingType.canBeHealed <= 0)
        {
            return;
        }

        if (nonFightActivityCoolDown <= 0)
        {
            nonFightActivityCoolDown = thingType.nonFightActivityCoolDown;

            targetThing.RemovePoison();
          
            float healAmount;
            int healXpgain = 1;
            if (circle.HasNoHostilesAlsoInConnectedCircles(player) == 1)
            {
                healXpgain = 4;
            }

            healAmount = healXpgain * Mathf.Min(thingType.healAmount, (targetThing.hpMax - targetThing.hp));
            if (healAmount != 0)
            {
                targetThing.GainHealth(healAmount, 0);
                GainXp(healXpgain);     
            }

            if (targetThing.hp >= targetThing.hpMax)
            {
                ResetTargetThing();
            }

            
        }
    }

    /// <summary>
    /// For transporters, validates the target and grabs it once the non-fight cooldown allows.
    /// Players other than the active one then carry it away: first to a connected circle they own,
    /// else to one not owned by the victim, else to the first connected circle.
    /// </summary>
    void StealAtTarget()
    {
        if (targetThing == null)
        {
            return;
        }

        if (thingType.isTransporter == 0)
        {
            return;
        }

        // Walls, other transporters and things held by someone else cannot be stolen, so the
        // target is dropped.
        if (targetThing.thingType.isWall == 1 ||  targetThing.thingType.isTransporter == 1 || (targetThing.transportedBy != null && targetThing.transportedBy != thing))
        {
            ResetTargetThing();
            return;
        }

        if (transportingThing == null)
        {
            // Not ready to pick up yet: keep the target and try again
            if (nonFightActivityCoolDown > 0)
            {
                return;
            }
            StartTransportingThing();
            
            // Nothing was picked up, so the target is abandoned instead of retried.
            if (transportingThing == null)
            {
                ResetTargetThing();
                return;
            }
            GainXp(1);

            if (player != general.players[(int)General.PlayerType.Active])
            {
                foreach (Circle ccircle in circle.connectedCircles)
                {
                    if (ccircle.owner == player)
                    {
                        MoveToRandomPointInCircle(ccircle);
                        return;
                    }
                }
                foreach (Circle ccircle in circle.connectedCircles)
                {
                    if (ccircle.owner != transportingThing.player)
                    {
                        MoveToRandomPointInCircle(ccircle);
                        return;
                    }
                }
                MoveToRandomPointInCircle(circle.connectedCircles[0]);
            }          
        }

    }

    /// <summary>
    /// Picks up targetThing once the non-fight cooldown allows. Loaded launchers and
    /// non-transporters do nothing, and a target already carried by someone is dropped.
    /// </summary>
    void StartTransportingThing()
    {
        if (targetThing == null)
        {
            return;
        }

        if (thingType.isThingLauncher == 1 && transportingThing != null)
        {
            return;
        }

        // For instance if the target thing was stolen, then reset, which is causing null-pointers
        if (targetThing.transportedBy != null)
        {
            targetThing = null;
        }

        if (targetThing == null)
        {
            return;
        }

        if (thingType.isTransporter == 0)
        {
            return;
        }

        if (nonFightActivityCoolDown <= 0)
        {
            nonFightActivityCoolDown = thingType.nonFightActivityCoolDown;
            
            GainXp(1);

            manageUI.CreateTextBubble("Picked up a " + targetThing.thingType.name, this.gameObject, 1);
            // The cargo's own path is cleared so it stops steering while carried, and its sprite
            // is refreshed for the carrier's lift-out-of-water rule.
            SetTransportingThing(targetThing);
            targetThing.StopAllMovements();
            targetThing.RefreshShadowAndSpriteFromTerrainType();

            ResetTargetThing();
        }
    }

    // Use this also when creating thing that already has transportedby etc
    public void SetTransportingThing(Thing targetThing)
    {
        // Links carrier and cargo both ways and disables the cargo's circle collider;
        // UnLoadTransportingThing reverses all three steps.
        transportingThing = targetThing;
        transportingThing.transportedBy = thing;
        transportingThing.gameObject.GetComponent<CircleCollider2D>().enabled = false;
    }

    /// <summary>
    /// Attacks a fightable target when the attack cooldown is ready. Melee hits the target, or
    /// everything fightable within splashRadius in this and connected circles. Ranged attacks spawn
    /// an arrow. SplashMeleeIfPossible runs earlier in Update and resets the same cooldown, so
    /// splash melee usually fires from there.
    /// </summary>
    void FightAtTarget()
    {       
        if (targetThing == null)
        {
            return;
        }

        if (thingType.canAttack == 0)
        {
            return;
        }

        if (targetThing.CanBeFoughtByPlayer(player) == 0)
        {
            // Transporter should always switch to another target when they try to capture something and get attacked, because property is defended
            if (targetThing.thingType.ownerIsCircleOwner > 0 && targetThing.player == player && targetThing.thingType.canBeAttacked > 0)
            {
                // A transporter cannot fight its own owner's circle-owned property.
                ResetTargetThing();
            }
            return;
        }

        if (sleepingUntil >= general.levelDuration)
        {
            return;
        }

		// If you werent able to move to the new enemy before it stopped beind the border, then go to another target. Exception: unless its close enough to hit anyway
		// Ok: We reset targetthing even if the thing is in a connected circle that cant be attacked. Since causes weird stops when chasing inside and outside a circle
		if (targetThing.circle != circle && CanMoveToCircle(targetThing.circle) == 0 && Vector2.Distance(targetThing.currentPos, currentPos) >= thingType.range)
        {     
                // A target in another circle this type cannot enter is given up unless it is
                // already within range.
                ResetTargetThing();
                return;  
        }
    

        if (thingType.range >= general.meleeRange && thingType.isTransporter <= 0)
        {
            // Remembers where ranged fighting happened so AI seeking can look there next.
            seekTargetsInConnectedCircle = targetThing.circle;
        }

        if (coolDown <= 0)
        {
            coolDown = thingType.coolDown;

            if (thingType.range <= general.meleeRange)
            {
                int damageToUse = damage;

                if (circle.isVisible == 1)
                {
                    // The sound index is drawn from the hit sound list on each swing.
                    PlaySound(manageSound.hitSounds[Mathf.RoundToInt(UnityEngine.Random.Range(0, manageSound.hitSounds.Count))]);
                }

                //Melee attack
                if (thingType.splashRadius <= 0)
                {
                    ApplyPoisonAndOthersToAThing(targetThing);
                    targetThing.TakeDamage(damageToUse, thing, 0, 0, currentPos, thingType.knockBackDistance, 0, 1);   
                }
                else
                {
                    for (int i = 0; i < circle.things.Count; i++)
                    {
                        // Splash skips things such as chests and mushrooms that
                        // ValidForSplashDamage excludes, except when that thing is the chosen
                        // target.
                        if (circle.things[i].ValidForSplashDamage() == 1 || circle.things[i] == targetThing)
                        {
                            if (circle.things[i].CanBeFoughtByPlayer(player) == 1 && Vector2.Distance(currentPos, circle.things[i].currentPos) <= thingType.splashRadius)
                            {
                                ApplyPoisonAndOthersToAThing(circle.things[i]);
                                circle.things[i].TakeDamage(damageToUse, thing, 0, 0, currentPos, thingType.knockBackDistance, 0,1);
                            }
                        }
                    }

                    foreach (Circle c in circle.connectedCircles)
                    {
                        for (int i = 0; i < c.things.Count; i++)
                        {
                            if (c.things[i].ValidForSplashDamage() == 1 || c.things[i] == targetThing)
                            {
                                if (c.things[i].CanBeFoughtByPlayer(player) == 1 && Vector2.Distance(currentPos, c.things[i].currentPos) <= thingType.splashRadius)
                                {
                                    ApplyPoisonAndOthersToAThing(c.things[i]);
                                    c.things[i].TakeDamage(damageToUse, thing, 0, 0, currentPos, thingType.knockBackDistance, 0,1);
                                }
                            }
                        }      
                    }
                }
            }
            else
            {
                //Ranged attack

                if (circle.isVisible == 1)
                {
                    PlaySound(manageSound.arrowFlySounds[Mathf.RoundToInt(UnityEngine.Random.Range(0, manageSound.arrowFlySounds.Count))]);
                }

                // The arrow is created from the current position and aimed at targetThing by
                // Arrow.Init.
                CreateArrow(0f, 0f, thing, null, damage);     

                float targetDiffX = targetThing.currentPos.x - currentPos.x;
                // The sprite only turns toward targets more than 2 units away horizontally, which
                // avoids flipping back and forth over nearby targets.
                if ( Mathf.Abs(targetDiffX) > 2) {
                    UpdateVisualWithHorisontal(targetDiffX);
                }

                // An idle AI ranged unit shooting into another circle from near maximum range
                // closes in when its own circle has no hostiles, and each shot has a 20% chance of
                // dropping the target.
                if (IsMoving() == 0 && player != general.players[(int)General.PlayerType.Active] && targetThing != null && circle != targetThing.circle && 
                    Vector2.Distance(currentPos, targetThing.currentPos) >= thingType.range-0.2f )
                {
                    if (circle.ContainsHostilesToPlayer(player) <= 0)
				    {
                    	MoveToThing(targetThing);
                    }
                    if (UnityEngine.Random.value < 0.2)
                    {
                        ResetTargetThing();
                    }
                }
            }
        }  
    }

    /// <summary>
    /// For a loaded launcher with a target, each ready cooldown fires the cargo as the projectile.
    /// </summary>
    void LaunchAtTarget()
    {
        if (targetThing == null)
        {
            return;
        }

        if (thingType.isThingLauncher == 0)
        {
            return;
        }

        if (transportingThing == null)
        {
            return;
        }

        if (targetThing == transportingThing)
        {
            Debug.LogError("Transportingthing = targetthing at launching");
        }
    
        if (coolDown <= 0)
        {
            coolDown = thingType.coolDown;

            if (circle.isVisible > 0)
            {
                PlaySound(manageSound.arrowFlySounds[Mathf.RoundToInt(UnityEngine.Random.Range(0, manageSound.arrowFlySounds.Count))]);
            }          

            Thing lastTransportedThing = transportingThing;

            // The cargo is unloaded first, so it is no longer linked to this launcher when it is
            // handed to the projectile.
            UnLoadTransportingThing(0);

            CreateArrow(0f, 0f, thing, lastTransportedThing, damage);   
   
            ResetTargetThing();

        }
    }

    /// <summary>
    /// Lets splash melee types strike as soon as the cooldown is ready, whatever the distance to
    /// the target, hitting every fightable thing within splashRadius of this thing's own position
    /// in this and connected circles.
    /// </summary>
    void SplashMeleeIfPossible()
    {
        if (targetThing == null)
        {
            return;
        }

        if (thingType.canAttack == 0)
        {
            return;
        }

        if (targetThing.CanBeFoughtByPlayer(player) == 0)
        {
            return;
        }

        if (thingType.range > general.meleeRange)
        {
            return;
        }

        if (thingType.splashRadius <= 0)
        {
            return;
        }

        if (coolDown <= 0)
        {
            coolDown = thingType.coolDown;

            int damageToUse = damage;

            if (circle.isVisible > 0)
            {
                PlaySound(manageSound.hitSounds[Mathf.RoundToInt(UnityEngine.Random.Range(0, manageSound.hitSounds.Count))]);
            }

            for (int i = 0; i < circle.things.Count; i++)
            {
                if (circle.things[i].ValidForSplashDamage() == 1 || circle.things[i] == targetThing)
                {
                    if (circle.things[i].CanBeFoughtByPlayer(player) == 1 && Vector2.Distance(currentPos, circle.things[i].currentPos) <= thingType.splashRadius)
                    {
                        ApplyPoisonAndOthersToAThing(circle.things[i]);
                        circle.things[i].TakeDamage(damageToUse, thing, 0, 0, currentPos, thingType.knockBackDistance,0,1);
                    }
                }
            }

            foreach (Circle c in circle.connectedCircles)
            {
                for (int i = 0; i < c.things.Count; i++)
                {
                    if (c.things[i].ValidForSplashDamage() == 1 || c.things[i] == targetThing)
                    {
                        if (c.things[i].CanBeFoughtByPlayer(player) == 1 && Vector2.Distance(currentPos, c.things[i].currentPos) <= thingType.splashRadius)
                        {
                            ApplyPoisonAndOthersToAThing(c.things[i]);
                            c.things[i].TakeDamage(damageToUse, thing, 0, 0, currentPos, thingType.knockBackDistance,0,1);
                        }
                    }
                }
            }

         
                  
        }
    }

    /// <summary>
    /// Spawns things on a timer without needing a target. Remembered spawns that were destroyed or
    /// left this circle are pruned first, so only live local ones count against the cap. The number
    /// spawned is min(noTargetSpawnCount, cap minus live count); with a count of 3, a cap of 5 and
    /// 4 alive, one is spawned. The thing gains XP equal to its level even when none are spawned.
    /// </summary>
    void WorkWithoutTarget()
    {
        if (thingType.noTargetSpawnThingTypes.Count > 0)
        {
            for (int i = 0; i < noTargetSpawnedThings.Count; i++)
            {
                // Unity's overloaded == treats destroyed objects as null, which catches spawns
                // that have since died.
                if (noTargetSpawnedThings[i] == null)
                {
                    noTargetSpawnedThings.RemoveAt(i);
                    i--;
                }
                else if (noTargetSpawnedThings[i].circle != circle)
                {
                    noTargetSpawnedThings.RemoveAt(i);
                    i--;
                }
            }
            
            // Floor of a value in [0, n - 0.01) gives every index from 0 to n - 1 once per call.
            ThingType toSpawnType = thingType.noTargetSpawnThingTypes[Mathf.RoundToInt(Mathf.Floor(UnityEngine.Random.Range(0f, thingType.noTargetSpawnThingTypes.Count - 0.01f)))];
            int toSpawnAmount = Mathf.Min(thingType.noTargetSpawnCount, thingType.noTargetSpawnCountMaxPerCircle - noTargetSpawnedThings.Count);
            for (int i = 0; i < toSpawnAmount; i++)
            {      
                int ignoreFreePlaceFinding;
                // Mobile spawners or mobile spawns keep the spawner's position instead of
                // searching for a free spot.
                if (toSpawnType.isMobile > 0 || thingType.isMobile > 0)
                {
                    ignoreFreePlaceFinding = 1;
                }
                else
                {
                    ignoreFreePlaceFinding = 0;
                }
                //Spawn on site
                noTargetSpawnedThings.Add(generateMap.CreateThing(currentPos.x, currentPos.y, toSpawnType, circle, player, null, ignoreFreePlaceFinding, 0));

                // Type id 129 has a 20% chance of a seasonal shout per spawned thing.
                if (thingType.id == 129 && UnityEngine.Random.value < 0.2f)
                {
                    ScreamSanta();
                }
            }
            GainXp(thingType.level);
        }
    }

    /// <summary>
    /// Applies this type's on-hit effects to one victim. Sleep either starts or extends an existing
    /// sleep.
    /// </summary>
    void ApplyPoisonAndOthersToAThing(Thing tthing)
    {
        if (thingType.poisonDuration > 0)
        {
            tthing.ApplyPoison(thingType.poisonDuration, thingType.poisonDps, thing);
        }
        
        if (thingType.burnDuration > 0)
        {
            tthing.ApplyBurn(thingType.burnDuration, thingType.burnDps, thing);
        }
        
        if (thingType.freezeDuration > 0)
        {
            tthing.ApplyFreeze(thingType.freezeDuration, thingType.freezeFactor, thing);
        }

        if (thingType.targetSleepDuration > 0)
        {
            if (tthing.sleepingUntil < general.levelDuration)
            {
                tthing.FallAsleep(thingType.targetSleepDuration);
            }
            else
            {
                tthing.PotentiallyGainSleepTime(thingType.targetSleepDuration);
            }
        }
    }

    /// <summary>
    /// Replaces a necromancy target with necromancyResultsNr new things of the result type, owned
    /// by the necromancer and placed at the target's position, circle and wall point. The target is
    /// then removed without a fragger, so it leaves no corpse or loot.
    /// </summary>
    void NecromancyAtTarget()
    {
        if (targetThing == null)
        {
            return;
        }

        if (thingType.isNecromancer == 0)
        {
            return;
        }

        if (thingType.necromancyTargets.Contains(targetThing.thingType) == false)
        {
            return;
        }

        if (nonFightActivityCoolDown <= 0)
        {
            nonFightActivityCoolDown = thingType.nonFightActivityCoolDown;
        
            Vector2 targetPos = targetThing.currentPos;

            for (int i = 0; i < thingType.necromancyResultsNr; i++)
            {
                generateMap.CreateThing(targetPos.x, targetPos.y, thingType.necromancyResult, targetThing.circle, player, targetThing.wallPoint, 0, 0);
            }
            
            targetThing.DestroySimple(null, 0);

            ResetTargetThing();

        }
    }

    /// <summary>
    /// Picks a fight target in one circle by five passes, each from the end of a shuffled copy. The
    /// passes take, in order: awake attackers that are neither workers nor buildings; awake
    /// attacking buildings as well; awake attacking workers as well; any awake thing; and finally
    /// sleeping ones too. Dummies and unfightable things are skipped in every pass.
    /// </summary>
    Thing SeekFightTargetInCircle(Circle tcircle)
    {
        Thing tthing = null;

        // Shuffling makes ai attack random thing from lowest damage taking category

        List<Thing> tthings = general.ListThingShuffled(new List<Thing>(tcircle.things));

        // The first pass leaves buildings and worker fighters for later.
        for (int i = tthings.Count - 1; i >= 0; i--)
        {
            // Worker attackers are deprio.
            // Also dont attack buildings until other things are dealt with
            if (tthings[i].thingType.canAttack == 1 && tthings[i].thingType.isWorker == 0 && tthings[i].thingType.isBuilding == 0 && tthings[i].thingType.isDummy == 0 && tthings[i].sleepingUntil < general.levelDuration && tthings[i].CanBeFoughtByPlayer(player) == 1)
            {
                tthing = tthings[i];
                break;
            }
        }

        if (tthing == null)
        {
            for (int i = tthings.Count - 1; i >= 0; i--)
            {
                if (tthings[i].thingType.canAttack == 1 && tthings[i].thingType.isWorker == 0 && tthings[i].thingType.isDummy == 0 && tthings[i].sleepingUntil < general.levelDuration && tthings[i].CanBeFoughtByPlayer(player) == 1)
                {
                    tthing = tthings[i];
                    break;
                }
            }
        }

        if (tthing == null)
        {
            for (int i = tthings.Count - 1; i >= 0; i--)
            {
                if (tthings[i].thingType.canAttack == 1 && tthings[i].thingType.isDummy == 0 && tthings[i].sleepingUntil < general.levelDuration && tthings[i].CanBeFoughtByPlayer(player) == 1)
                {
                    tthing = tthings[i];
                    break;
                }
            }
        }

        if (tthing == null)
        {
            for (int i = tthings.Count - 1; i >= 0; i--)
            {
                if (tthings[i].thingType.isDummy == 0 && tthings[i].sleepingUntil < general.levelDuration && tthings[i].CanBeFoughtByPlayer(player) == 1)
                {
                    tthing = tthings[i];
                    break;
                }
            }
        }

        if (tthing == null)
        {
            // Finally also sleeping things
            for (int i = tthings.Count - 1; i >= 0; i--)
            {
                if (tthings[i].thingType.isDummy == 0 && tthings[i].CanBeFoughtByPlayer(player) == 1)
                {
                    tthing = tthings[i];
                    break;
                }
            }
        }
        return tthing;
    }

    Thing SeekFightTargetInCircleOrConnectedCircles(Circle tcircle)
    {
        // Own circle first, then connected circles in list order, returning the first hit.
        Thing tthing = SeekFightTargetInCircle(tcircle);
        
        if (tthing == null)
        {
            foreach (Circle ccircle in tcircle.connectedCircles)
            {
                tthing = SeekFightTargetInCircle(ccircle);
                if (tthing != null)
                {
                    return tthing;
                }
            }
        }

        return tthing;
    }

    /// <summary>
    /// Picks a fight target for an idle attacker that is not a launcher. It searches its own circle
    /// first. AI ranged units then try the remembered connected circle if they can enter it. The
    /// active player's ranged units in a peaceful circle have a 40% chance per seek to help in a
    /// connected circle where the owner's things face hostiles.
    /// </summary>
    void SeekFightTarget()
    {
        if (targetThing != null)
        {
            return;
        }

        if (thingType.canAttack == 0)
        {
            return;
        }

         // If it is already moving to target, then dont seek new fight targets, while it is ignore nearby stuff
        if (IsMoving() == 1 && ignoreTargetSeekingUntilStop == 1)
        {
            // A unit walking an ordered path keeps going instead of fighting.
            return;
        }

        if (thingType.isThingLauncher == 1)
        {
            return;
        }

        // Search its own circle for things it can attack first. Case ranged: only then look for diagonal targets (things in other circles)
        targetThing = SeekFightTargetInCircle(circle);
        if (targetThing == null)
        {
            if (player != general.players[(int)General.PlayerType.Active] && seekTargetsInConnectedCircle != null && thingType.range > 0)
            {
                if (CanMoveToCircle(seekTargetsInConnectedCircle) == 1 && circle.connectedCircles.Contains(seekTargetsInConnectedCircle))
                {
                    targetThing = SeekFightTargetInCircle(seekTargetsInConnectedCircle);
                }
            }
        }

        // Ranged things of the player without enemies in their own circle sometimes help in connected circles where a fight is going on

        if (UnityEngine.Random.value < 0.4f && player == general.players[(int)General.PlayerType.Active] && thingType.canAttack > 0 && thingType.isWorker <= 0 && targetThing == null && ignoreTargetSeekingUntilStop <= 0 && thingType.range > general.meleeRange && circle.HasNoHostiles(player) > 0)
        {
            foreach (Circle ccircle in circle.connectedCircles)
            {
                if (ccircle.HasPlayersThings(player) > 0 && ccircle.HasNoHostiles(player) <= 0)
                {
                    targetThing = SeekFightTargetInCircle(ccircle);
                    if (targetThing != null)
                    {
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Spawns an arrow at currentPos plus the offset with z 0, parents it under the things group,
    /// initialises it with this thing's type, owner and current target, and registers it once in
    /// general.arrows.
    /// </summary>
    public Arrow CreateArrow(float offX, float offY, Thing shootingThing, Thing wasTransportingThing, int tdamage)
    {
        Vector3 tcurrentPosV3 = new Vector3(currentPos.x + offX, currentPos.y + offY, 0);
        GameObject arrowObject = Instantiate(prefArrow, tcurrentPosV3, Quaternion.identity) as GameObject;
        arrowObject.transform.SetParent(generateMap.thingsGroup.transform);
        Arrow arrow = arrowObject.GetComponent<Arrow>();
        arrow.Init(thingType, circle, player, targetThing, shootingThing, wasTransportingThing, tdamage);

        if (!general.arrows.Contains(arrow))
        {
            general.arrows.Add(arrow);
        }
        return arrow;
    }

    /// <summary>
    /// Frees the cargo, re-enables its collider, cancels its knockback and path, and updates its
    /// terrain sprite.
    /// </summary>
    public void UnLoadTransportingThing(int destroy)
    {
        if (transportingThing != null)
        {
            transportingThing.transportedBy = null;
            transportingThing.gameObject.GetComponent<CircleCollider2D>().enabled = true;
            transportingThing.beingKnockedBack = 0;
            transportingThing.StopAllMovements();
            transportingThing.RefreshShadowAndSpriteFromTerrainType();
            transportingThing = null;
        }
    }

    /// <summary>
    /// Things are fightable by any other owner when their type can be attacked; a player cannot
    /// fight its own things.
    /// </summary>
    public int CanBeFoughtByPlayer(Player tplayer)
    {
        if (tplayer == player)
        {
            return 0;
        }

        if (thingType.canBeAttacked == 1)
        {
            return 1;
        }
        return 0;
    }

    /// <summary>
    /// Applies damage as (1 - m × (1 - damageTakeFactor)) × amount, where m is tarmorMultiplier.
    /// With a damageTakeFactor of 0.8, 100 damage becomes 80 at m = 1 and stays 100 at m = 0. The
    /// method then handles effects, knockback, waking, XP, lifesteal, death and ally retaliation.
    /// Status effects and regen pass ignore flags, so they give no XP and trigger no retaliation.
    /// </summary>
    public void TakeDamage(float toriginalAmount, Thing dealingThing, int ignoreVisualAndXpGain, int dontTargetDealingThing, Vector2 knockingPos, float knockBackDistance, int dontGetXp, float tarmorMultiplier)
    {
        float amount = (1 - (tarmorMultiplier * (1 - damageTakeFactor))) * toriginalAmount;
        hp -= amount;
        // Records the level time of the last fight in this circle for the victim's owner.
        circle.aiLastBattleEndedMoments[player.id] = general.levelDuration;

        if (circle.isVisible == 1 && ignoreVisualAndXpGain == 0)
        {
            // Blood appears for melee hits without a line attack, and for hits without a dealer.
            if (dealingThing != null && dealingThing.thingType.range <= general.meleeRange && dealingThing.thingType.lineAttackRadius <= 0)
            {
                generateMap.CreateParticlesInWorld(currentPos, 1); // blood particles
            }
            if (dealingThing == null)
            {
                generateMap.CreateParticlesInWorld(currentPos, 1); // blood particles
            }
        }

        if (knockBackDistance != 0)
        {
            GetKnockedBack(knockingPos, knockBackDistance);
        }

        if (ignoreVisualAndXpGain == 0)
        {
            spriteRenderer.material = flashMaterial;
            removeFlashTimer = manageUI.flashDuration;
        }
        

        // A sleeping thing doesnt wake up if the attacker itself puts targets to sleep
        if (sleepingUntil >= general.levelDuration)
        {
            // Waking on damage is skipped when the attacker itself puts targets to sleep.
            if (dealingThing != null)
            {      
                if (dealingThing.thingType.targetSleepDuration <= 0)
                {
                    WakeUp();           
                    if (thingType.isSleepingUntilAwaken == 1)
                    {
                        WakeAlliesInCircle();
                    }
                }       
            }
            else
            {
                WakeUp();
                if (thingType.isSleepingUntilAwaken == 1)
                {
                    WakeAlliesInCircle();
                }
            }
        }
     
        Player tfragPlayer = null;

        if (dealingThing != null)
        {
            // Kill credit goes to the dealer's owner even when XP is suppressed, so poison and
            // burn kills still count for whoever applied them.
            tfragPlayer = dealingThing.player;

            if (ignoreVisualAndXpGain == 0 && dontGetXp == 0)
            {
                dealingThing.GainXp(thingType.xpForFight);   
            }

            //lifesteal thingtype
            if (dealingThing.thingType.lifeStealFactor != 0)
            {
                // Lifesteal heals the dealer by a share of the damage after armor; 80 damage at
                // factor 0.25 heals 20.
                dealingThing.GainHealth(amount * dealingThing.thingType.lifeStealFactor, 1);
            }
        }


        if (hp <= 0)
        {
            if (dealingThing != null && ignoreVisualAndXpGain == 0 && dontGetXp == 0)
            {
                dealingThing.GainXp(thingType.xpForFrag);
            }

            // Death leaves a corpse where the type allows one.
            DestroyDetailed(tfragPlayer, dealingThing, 1, 0);

        }
        
        // Runs even after a lethal hit, since the object is destroyed only at the end of the
        // frame.
        UpdateHealthBar();

        // Attack-capable non-worker allies of the victim in its circle that are awake and have no
        // target take on the dealer. For the active player only ranged allies do so. Each one
        // needs a reachable path to the dealer or already has it within range.
        if (dealingThing != null && dontTargetDealingThing == 0)
        {
            foreach (Thing tthing in circle.things)
            {
                if (tthing.player == player)
                {
                    if (tthing.thingType.canAttack == 1 && tthing.thingType.isWorker == 0 && tthing.targetThing == null && tthing.sleepingUntil < general.levelDuration)
                    {
                        if (tthing.IsMoving() == 0 || tthing.ignoreTargetSeekingUntilStop == 0)
                        {
                            if (player != general.players[(int)General.PlayerType.Active] || tthing.thingType.range > general.meleeRange)
                            {
                                if (tthing.CanMoveToPoint(dealingThing.currentPos.x, dealingThing.currentPos.y, 0) == 1 || Vector2.Distance(tthing.currentPos, dealingThing.currentPos) < tthing.thingType.range)
                                {
                                    tthing.targetThing = dealingThing;
                                }
                            }
                        }
                    }
                }
            }
            // A victim standing idle without a target steps aside randomly.
            if (IsMoving() == 0 && targetThing == null)
            {
                MoveToRandomNearbyPoint();
            }
        }             
    }

    /// <summary>
    /// Adds health up to hpMax; ignoreVisuals 0 shows the heal flash.
    /// </summary>
    public void GainHealth(float tamount, int ignoreVisuals)
    {
        if (ignoreVisuals == 0)
        {
            spriteRenderer.material = flashHealMaterial;
            removeFlashTimer = manageUI.flashDuration;
        }

        hp += tamount;
        hp = Mathf.Min(hp, hpMax);

        UpdateHealthBar();
    }
    
    
    /// <summary>
    /// Knocks a mobile, uncarried thing away from knockingPos. The distance is
    /// beingKnockbackedFactor × baseDistance × min(1, 1 - (1 - terrain speedFactor)^1.5). On
    /// terrain with speed factor 0.75 that is 1 - 0.125 = 0.875, so a base of 2 gives 1.75. The
    /// distance is halved until the landing point is inside the circle with 0.5 padding and in the
    /// same sub-area. At 0.05 or less the knockback is cancelled. loopLimit only caps retries
    /// caused by a sub-area mismatch.
    /// </summary>
    public void GetKnockedBack(Vector2 knockingPos, float baseDistance)
    {
        if (thingType.isMobile == 0)
        {
            return;
        }

        if (transportedBy != null)
        {
            return;
        }

        // Lower than -0.5 is used to prevent roundings
        if (delayBeforeKnockback > -0.5f)
        {
            delayBeforeKnockback = 0.05f;
        }

        beingKnockedBack = 1;
        Vector2 difference = currentPos - knockingPos;
        float actualDistance = thingType.beingKnockbackedFactor * baseDistance * Mathf.Min(1, 1 - Mathf.Pow(1 - circle.terrainType.speedFactor, 1.5f));
        knockBackTargetPos = currentPos + (difference / difference.magnitude) * actualDistance;

        int loopLimit = 50;
        while (circle.PointIsInCircle(knockBackTargetPos.x, knockBackTargetPos.y, 0.5f) == 0 || (circle.AreaWithPoint(knockBackTargetPos.x, knockBackTargetPos.y, 1) != currentCircleArea && loopLimit > 0))
        {
            actualDistance /= 2;
            knockBackTargetPos = currentPos + (difference / difference.magnitude) * actualDistance;

            if (actualDistance <= 0.05)
            {
                StopBeingKnockedBack();
                break;
            }
            loopLimit--;
        }
    }

    /// <summary>
    /// Also sets the knockback target to the current position so no leftover target pulls the thing
    /// later.
    /// </summary>
    public void StopBeingKnockedBack()
    {
        beingKnockedBack = 0;
        knockBackTargetPos = currentPos;
    }

    /// <summary>
    /// Applies the layer to every child too, so sprites and colliders share it.
    /// </summary>
    void SetLayer(int layerNr)
    {
        Transform[] transforms = GetComponentsInChildren<Transform>();

        foreach (Transform t in transforms)
        {
            t.gameObject.layer = layerNr;
        }

        gameObject.layer = layerNr;
    }
    
    /// <summary>
    /// The sorting order is -10 × (y + sortOrderOffSet), rounded, so y 3.24 gives -32 and things
    /// lower on screen draw on top. The carried resource, burn and freeze overlays sit 1, 2 and 3
    /// above the sprite.
    /// </summary>
    void RefreshSortingOrder()
    {
        spriteRenderer.sortingOrder = Mathf.RoundToInt(-10* (currentPos.y + thingType.sortOrderOffSet));
        carringResourceRenderer.sortingOrder = spriteRenderer.sortingOrder + 1;
        burningRenderer.sortingOrder = spriteRenderer.sortingOrder + 2;
        freezeRenderer.sortingOrder = spriteRenderer.sortingOrder + 3;
    }

    /// <summary>
    /// Discovers the current circle and all its neighbours for owners that can discover, passing
    /// the owner's visibility.
    /// </summary>
    public void DiscoverMyCircle()
    {
        if (circle != null && player.canDiscover == 1) 
        {
            circle.Discover(player.isVisible);
            foreach (Circle ccircle in circle.connectedCircles)
            {
                ccircle.Discover(player.isVisible);
            }
        }
    }
    
    /// <summary>
    /// Checks before toggling so repeated calls do not reactivate the hierarchy.
    /// </summary>
    public void HideVisual()
    {
        if (visualGroup.activeSelf == true)
        {
            visualGroup.SetActive(false);
        }
    }

    public void ShowVisual()
    {
        if (visualGroup.activeSelf == false)
        {
            visualGroup.SetActive(true);
        }
    }

    /// <summary>
    /// The bar is hidden at full health. Otherwise its width is the hp ratio times
    /// manageUI.healthBarWidthScale, so 30 of 120 gives a quarter of the full width.
    /// </summary>
    public void UpdateHealthBar()
    {
        if (hp >= hpMax)
        {
            healthBarGroup.SetActive(false);
        }
        else
        {
            healthBarGroup.SetActive(true);
            healthBarFront.transform.localScale = new Vector3(manageUI.healthBarWidthScale * (hp / hpMax), healthBarFront.transform.localScale.y, healthBarFront.transform.localScale.z);
        }
    }

    /// <summary>
    /// The XP bar is shown only for selected things that have at least half the XP needed.
    /// </summary>
    public void UpdateXpBar()
    {
        if (xp < xpMax / 2f || selectedStatus == 0)
        {
            xpBarGroup.SetActive(false);
        }
        else
        {
            xpBarGroup.SetActive(true);
            xpBarFront.transform.localScale = new Vector3(manageUI.xpBarWidthScale * (xp / xpMax), xpBarFront.transform.localScale.y, xpBarFront.transform.localScale.z);
        }
    }

    /// <summary>
    /// Starts a 15 degree shake. A thing already shaking keeps its side and jumps back to the full
    /// angle.
    /// </summary>
    public void StartShake()
    {
        float amount = 15f;

        if (visualRotation == 0)
        {
            if (UnityEngine.Random.value < 0.5)
            {
                visualRotation = amount;
            }
            else
            {
                visualRotation = -amount;
            }
        }
        else
        {
            visualRotation = Mathf.Sign(visualRotation) * amount;
        }
    }

    // Used for rotation and flashing of the circle when target is known
    void TweenVisuals()
    {
        // Removing 10% per frame brings 15 degrees below the 0.1 snap threshold after 48 frames.
        if (visualRotation != 0)
        {
            visualRotation = visualRotation + (-visualRotation * 0.1f); 
            if (Mathf.Abs(visualRotation) < 0.1f)
            {
                visualRotation = 0f;
            }

            visual.transform.rotation = Quaternion.Euler(new Vector3(0, 0, visualRotation));
        }

        selectionCircleFlashTimer -= Time.deltaTime;
        // The -999 value marks the flash as handled, so HideSelectionCircleFlash runs once per
        // flash and leaves selected things' circles on.
        if (selectionCircleFlashTimer < 0 && selectionCircleFlashTimer != -999)
        {
            selectionCircleFlashTimer = -999;
            HideSelectionCircleFlash();
        }
    }

    /// <summary>
    /// Shows the selection circle for 0.2 seconds to confirm a right-click target.
    /// </summary>
    public void ShowSelectionCircleFlash()
    {
        selectionCircle.SetActive(true);
        selectionCircleFlashTimer = 0.2f;
    }

    void HideSelectionCircleFlash()
    {
        if (selectedStatus == 0)
        {
            selectionCircle.SetActive(false);
        }
    }



    /// <summary>
    /// Also runs the hit and heal flash timer, restoring the default material once it expires.
    /// </summary>
    void DoubleClicksOnThis()
    {
        doubleClickTimer -= Time.deltaTime;


        removeFlashTimer -= Time.deltaTime;
        if (removeFlashTimer < 0 && removeFlashTimer != -999)
        {
            removeFlashTimer = -999;
            spriteRenderer.material = defaultMaterial;
        }
    }

	/// <summary>
	/// Adds XP and, on reaching xpMax, replaces the thing with its next-level type at the same
	/// position, owner and wall point. Traits, selection, boss status, harvest depletion, extra
	/// lives and control groups carry over, along with overflow XP; with 8 of 10 and a gain of 5, 3
	/// is passed on. Returns 1 when a level-up happened and 0 otherwise, including for types
	/// without a next level.
	/// </summary>
	public int GainXp(float amount)
    {
        if (thingType.nextLevelThingType == null)
        {
            return 0;
        }

        if (xp < xpMax)
        {
            // Overflow is computed before adding, because it depends on the gap still left.
            int howMuchToPreserve = Mathf.RoundToInt(Mathf.Max(0, (amount - (xpMax - xp))));

            xp += amount;
            
            if (xp >= xpMax)
            {
                if (general.levelDuration >= 2 && circle.isVisible == 1)
                {
                    generateMap.CreateParticlesInWorld(currentPos, (int)General.Particles.Sparkles); // levelup particles
                    if (player == general.players[(int)General.PlayerType.Active] && thingType.makesLevelUpSound > 0)
                    {
                        manageSound.PlaySoundInWorld(manageSound.levelUpSound, currentPos);
                    }
                    
                }

                // Counts the level-up for the owner's statistics.
                player.levelsGainedEver++;
                if (thingType.nextLevelThingType == null)
                {
                    hp = hpMax;
                    xp = 0;
                }
                else
                {
                    // Free-place finding is skipped so the upgraded thing appears exactly where
                    // the old one stood.
                    Thing newThing = generateMap.CreateThing(currentPos.x, currentPos.y, thingType.nextLevelThingType, circle, player, wallPoint, 1, 0);
                    newThing.CopyTraitsFromThing(thing);

                    if (manageUI.selectedThings.Contains(thing))
                    {
                        manageUI.SelectAdd(newThing);
                    }

                    if (isBoss == 1)
                    {
                        newThing.MakeBoss();
                        isBoss = 0;
                    }

                    if (thingType.isHarvestable > 0 && newThing.thingType.isHarvestable > 0)
                    {
                        // The new type starts from its own total minus what was already harvested,
                        // and keeps at least 1. With an old type total of 100 and 60 left, 40 are
                        // removed, so a new total of 150 becomes 110.
                        int resAmToRemove = Mathf.Max(0, thingType.resourceAmountTotal - resourceAmountTotal);
                        newThing.resourceAmountTotal = Mathf.Max(1, newThing.resourceAmountTotal - resAmToRemove);
                    }

                    if (extraLives > 0)
                    {
                        // Creates one new orb per remaining life for the new thing.
                        newThing.GetExtraLives(extraLives, newThing.currentPosV3);
                    }
                    if (howMuchToPreserve > 0)
                    {
                        // Overflow is fed to the new thing, which can level it up again in the
                        // same call.
                        newThing.GainXp(howMuchToPreserve);
                    }


                    if (player == general.players[(int)General.PlayerType.Active])
                    {
                        manageUI.AddThingToControlGroupsWithThing(newThing, thing);
                    }
                
                    // The old thing is removed without a corpse, killer or extra-life check, so
                    // its lives are not spent.
                    DestroySimple(null, 1);
                    
                }
                return 1;
            }
            else
            {
                UpdateXpBar();
            }
        }
        return 0;
    }


    /// <summary>
    /// Each frame has a 1 in 4 chance of dealing four frames' worth of poison or burn damage. The
    /// expected rate therefore equals dps × the resistance factor: 10 dps deals about 10 per second
    /// while the effect lasts. The damage ignores armor and gives no XP or retaliation.
    /// </summary>
    public void UpdatePoisonsAndOthers()
    {
        float statusVisualFrequency = 4;

        if (poisonDuration > 0)
        {
            if (UnityEngine.Random.Range(0, statusVisualFrequency) < 1)
            {
                TakeDamage(poisonDps * poisonDamageFactor * statusVisualFrequency * Time.deltaTime, lastThingThatAppliedPoison, 1, 1, Vector2.zero, 0, 0, 0);
            }
            poisonDuration -= Time.deltaTime;
            if (poisonDuration <= 0)
            {
                RemovePoison();
            }
        }

        if (burnDuration > 0)
        {
            if (UnityEngine.Random.Range(0, statusVisualFrequency) < 1)
            {
                TakeDamage(burnDps * fireDamageFactor * statusVisualFrequency * Time.deltaTime, lastThingThatAppliedBurn, 1, 1, Vector2.zero , 0, 0, 0);
            }
            burnDuration -= Time.deltaTime;
            if (burnDuration <= 0)
            {
                RemoveBurn();
            }
        }

        if (freezeDuration > 0)
        {
            freezeDuration -= Time.deltaTime;
            if (freezeDuration <= 0)
            {
                RemoveFreeze();
            }
        }
    }

    /// <summary>
    /// Buildings are immune. Duration and dps are each kept at their maximum, so 2 s at 30 followed
    /// by 8 s at 5 becomes 8 s at 30.
    /// </summary>
    public void ApplyPoison(float tduration, float tdps, Thing dealingThing)
    {
        if (thingType.isBuilding == 1)
        {
            return;
        }

        ShowPoisonVisual();
        poisonDuration = Mathf.Max(poisonDuration, tduration);
        poisonDps = Mathf.Max(poisonDps, tdps);

        if (dealingThing != null)
        {
            lastThingThatAppliedPoison = dealingThing;
        }
    }

    /// <summary>
    /// Burn uses the same maximum rule, but in water the duration is set to 0.3 seconds.
    /// </summary>
    public void ApplyBurn(float tduration, float tdps, Thing dealingThing)
    {
        ShowBurnVisual();
        burnDuration = Mathf.Max(burnDuration, tduration);

        if (circle.terrainType.isWater == 1)
        {
            burnDuration = 0.3f;
        }

        burnDps = Mathf.Max(burnDps, tdps);

        if (dealingThing != null)
        {
            lastThingThatAppliedBurn = dealingThing;
        }
    }

    /// <summary>
    /// Resistance scales the slowdown: a 0.4 freeze against a 0.5 resistance gives 1 - 0.5 × 0.6 =
    /// 0.7. The strongest (smallest) factor is kept until the freeze expires.
    /// </summary>
    public void ApplyFreeze(float tduration, float tslowDown, Thing dealingThing)
    {
        ShowFreezeVisual();
        freezeDuration = Mathf.Max(freezeDuration, tduration);
        float resistedSlowDown = 1 - freezeFactorFactor * (1 - tslowDown);
        freezeFactor = Mathf.Min(freezeFactor, resistedSlowDown);
    }

    // The visuals dont update by themselves, while the numbers are applied.
    // Use this method when loading a game
    public void UpdateVisualsByFreezeEtc()
    {
        // Rebuilds visuals from the stored effect values, since those values change without
        // touching visuals.
        if (freezeFactor != 1)
        {
            ShowFreezeVisual();
        }

        if (poisonDps != 0)
        {
            ShowPoisonVisual();
        }

        if (burnDps != 0)
        {
            ShowBurnVisual();
        }
    }


    /// <summary>
    /// Clearing dps as well makes UpdateVisualsByFreezeEtc treat the effect as gone.
    /// </summary>
    public void RemoveBurn()
    {
        HideBurnVisual();
        burnDuration = 0;
        burnDps = 0;
    }

    public void RemovePoison()
    {
        HidePoisonVisual();
        poisonDuration = 0;
        poisonDps = 0;
    }

    public void RemoveFreeze()
    {
        HideFreezeVisual();
        freezeDuration = 0;
        freezeFactor = 1;
    }

    /// <summary>
    /// Poison tints the whole sprite; HidePoisonVisual and HideFreezeVisual both restore
    /// defaultSpriteColor.
    /// </summary>
    void ShowPoisonVisual()
    {
        spriteRenderer.color = manageUI.colorPoisoned;
    }

    void HidePoisonVisual()
    {
        spriteRenderer.color = defaultSpriteColor;
    }

    void ShowBurnVisual()
    {
        visualBurn.SetActive(true);
        burningParticles.SetActive(true);
    }

    void HideBurnVisual()
    {
        visualBurn.SetActive(false);
        burningParticles.SetActive(false);
    }

    void ShowFreezeVisual()
    {
        visualFreeze.SetActive(true);
    }

    void HideFreezeVisual()
    {
        visualFreeze.SetActive(false);

        spriteRenderer.color = defaultSpriteColor;
    }
    
    /// <summary>
    /// Calls the owner's things in a circle whose group matches this type's rally group, unless
    /// they are already on an ordered move. Each one drops its target and walks to this thing as an
    /// ordered move.
    /// </summary>
    public void RallyThingsToMeFromCircle(Circle tcircle)
    {
        foreach (Thing tthing in tcircle.things)
        {
            if (tthing.player == player)
            {
                if (tthing.thingType.groupId == thingType.rallyToMeGroupId)
                {
                    if (tthing.ignoreTargetSeekingUntilStop == 0)
                    {
                        tthing.ResetTargetThing();
                        tthing.MoveToThing(thing);
                        tthing.ignoreTargetSeekingUntilStop = 1;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Boss status shows the boss label, and DestroyDetailed uses it to end the level.
    /// </summary>
    public void MakeBoss()
    {
        bossFakeTextObject.SetActive(true);
        isBoss = 1;
    }

    /// <summary>
    /// The owner badge appears only on other players' attackable things, tinted with the owner's
    /// colour.
    /// </summary>
    public void RefreshOwnerSprite()
    {
        if (player == general.players[(int)General.PlayerType.Active] || thingType.canBeAttacked == 0)
        {
            ownerSprite.SetActive(false);
        }
        else
        {
            ownerSprite.SetActive(true);
            ownerSpriteRenderer.color = player.color;
            ownerSpriteRenderer.sprite = thingType.ownerSprite;
        }
    }

    /// <summary>
    /// Shadows are off in water and for types without one. The water sprite is used in water unless
    /// the carrier lifts its cargo out of the water.
    /// </summary>
    void RefreshShadowAndSpriteFromTerrainType()
    {
        shadow.SetActive(false);

        if (circle.terrainType.isWater == 1 || thingType.canHaveShadow == 0)
        {
            shadow.SetActive(false);
        }
        else
        {
            shadow.SetActive(true);
        }

        if (thingType.spriteWater != null)
        {
            if (circle.terrainType.isWater == 1)
            {
                if (transportedBy == null)
                {
                    spriteRenderer.sprite = thingType.spriteWater;
                }
                else
                {
                    if (transportedBy.thingType.transportedThingIsLiftedOutOfWater == 0)
                    {
                        spriteRenderer.sprite = thingType.spriteWater;
                    }
                    else
                    {
                        spriteRenderer.sprite = thingType.sprite;
                    }
                }
            }
            else
            {
                spriteRenderer.sprite = thingType.sprite;
            }
        }
    }

    void UpdateVisualWithNewSpeeds()
    {
        UpdateVisualWithHorisontal(hspeed);
    }

    /// <summary>
    /// A zero value leaves the facing unchanged, so things keep their last direction when they
    /// stop.
    /// </summary>
    void UpdateVisualWithHorisontal(float horisontal)
    {
        if (horisontal > 0)
        {
            spriteRenderer.flipX = false;
        }

        if (horisontal < 0)
        {
            spriteRenderer.flipX = true;
        }
    }

    /// <summary>
    /// Cross-fades only when the state differs, so a running animation is not restarted every
    /// frame. Non-mobile types play their fixed animation, and mobile ones switch between "Idle"
    /// and their moving animation.
    /// </summary>
    public void UpdateAnimationWithSpeeds()
    {
        if (thingType.isMobile == 0)
        {
            AnimatorStateInfo stateInfo = animator.GetCurrentAnimatorStateInfo(0);
            if (stateInfo.IsName(thingType.nonMobileAnimation) == false)
            {
                animator.CrossFade(thingType.nonMobileAnimation, 0); 
            }
        }
        else
        {
            if (IsMoving() <= 0 && movementList.Count <= 0)
            {
                AnimatorStateInfo stateInfo = animator.GetCurrentAnimatorStateInfo(0);
                if (stateInfo.IsName("Idle") == false)
                {
                    animator.CrossFade("Idle", 0); 
                }
                
            }
            else
            {
                AnimatorStateInfo stateInfo = animator.GetCurrentAnimatorStateInfo(0);
                if (stateInfo.IsName(thingType.mobileAnimation) == false)
                {
                    animator.CrossFade(thingType.mobileAnimation, 0); 
                }
            }
        }
    }
    
    /// <summary>
    /// Opens a mystery box for the player who destroyed it. Shuffled types with rarity other than
    /// -1 each get a roll, and the first success is created; if none succeeds,
    /// manageContent.thingTypes[1] is used. Dummy and harvestable results go to the Gaia player
    /// instead.
    /// </summary>
    void OpenAsMysteryBox(Player tplayer, Thing openingThing)
    {
        if (tplayer == null)
        {
            return;
        }


        List<ThingType> shuffledThingTypes = new List<ThingType>(manageContent.thingTypes);
        shuffledThingTypes = general.ListThingTypeShuffled(shuffledThingTypes);
        ThingType toCreate = manageContent.thingTypes[1];
        foreach (ThingType ttype in shuffledThingTypes)
        {
            if (ttype.mysteryBoxRarity != -1)
            {
                if (UnityEngine.Random.Range(0, ttype.mysteryBoxRarity) <= 1)
                {
                    toCreate = ttype;
                    break;
                }
            }
        }

        if (toCreate.isDummy == 1 || toCreate.isHarvestable == 1)
        {
            tplayer = general.players[(int)General.PlayerType.Gaia];
        }

        Thing tthing = generateMap.CreateThing(currentPos.x, currentPos.y, toCreate, circle, tplayer, null, 1, 0);
        if (circle.isVisible == 1)
        {
            general.manageSound.PlaySound(general.manageSound.createSound);
        }

        if (tthing != null)
        {
            manageUI.CreateTextBubble("" + tthing.thingType.name + "!", tthing.gameObject, 1);
        }


    }

    public int ValidForSplashDamage()
    {
        // Dont count loot chest and mushesm
        if (thingType.effectOnFragger != -1)
        {
            return 0;
        }

        return 1;
    }

    /// <summary>
    /// Sound setting 0 mutes; otherwise the clip only plays while the audio source is active and
    /// enabled.
    /// </summary>
    public void PlaySound(AudioClip clip)
    {
        if (general.soundSetting == 0)
        {
            return;
        }

        audioSource.clip = clip;

        if (audioSource.isActiveAndEnabled == true)
        {
            audioSource.Play();
        }
    }

    /// <summary>
    /// Speech for the active player's new things. Level 1 or lower has a 10% chance of a greeting,
    /// and higher levels announce their improvement.
    /// </summary>
    void GreetWithTextBubble()
    {
        // Dont create one if ones were recently created
        if (noTextBubblesDelay > 0)
        {
            return;
        }

        if (player == general.players[(int)General.PlayerType.Active])
        {
            if (thingType.level <= 1)
            {
                if (thingType.isWall == 0 && UnityEngine.Random.value < 0.1)
                {
                    // Floor of a value in [0, 2.99) gives 0, 1 or 2, with 2 slightly less likely.
                    switch (Mathf.RoundToInt(Mathf.Floor(UnityEngine.Random.Range(0f, 2.99f))))
                    {
                        case 0: manageUI.CreateTextBubble("Hi", this.gameObject, 1); break;
                        case 1: manageUI.CreateTextBubble("Hello", this.gameObject, 1); break;
                        case 2: manageUI.CreateTextBubble("Hello", this.gameObject, 1); break;
                    }
                }
            }
            else
            {
                string toShow = string.Empty;

                if (thingType.levelupImprovementText != string.Empty)
                {
                    toShow = "I have " + thingType.levelupImprovementText + "!";
                }
                else
                {
                    toShow = "Level up!";
                }

                manageUI.CreateTextBubble(toShow, this.gameObject, 1);
            }
        }
    }

    /// <summary>
    /// Battle shout, shown only in visible circles, after which the owner's things in the circle
    /// stay silent for 8 seconds with a 20% chance each of being missed.
    /// </summary>
    public void ScreamCharge()
    {
        if (noTextBubblesDelay > 0)
        {
            return;
        }
        
        if (circle.isVisible <= 0)
        {
            return;
        }
        
        switch (Mathf.RoundToInt(Mathf.Floor(UnityEngine.Random.Range(0f, 2.99f))))
        {
            case 0: manageUI.CreateTextBubble("Attack!", this.gameObject, 1); break;
            case 1: manageUI.CreateTextBubble("Charge!", this.gameObject, 1); break;
            case 2: manageUI.CreateTextBubble("Get em!", this.gameObject, 1); break;
        }

        SilenceAlliesTextsInCircle(8, 0.2f);
    }

    void ScreamRetreat()
    {
        if (noTextBubblesDelay > 0)
        {
            return;
        }
        switch (Mathf.RoundToInt(Mathf.Floor(UnityEngine.Random.Range(0f, 2.99f))))
        {
            case 0: manageUI.CreateTextBubble("Run!", this.gameObject, 1); break;
            case 1: manageUI.CreateTextBubble("Help!", this.gameObject, 1); break;
            case 2: manageUI.CreateTextBubble("Retreat!", this.gameObject, 1); break;
        }

        SilenceAlliesTextsInCircle(8, 0.2f);
    }

    void ScreamCantRetreat()
    {
        if (noTextBubblesDelay > 0)
        {
            return;
        }
        switch (Mathf.RoundToInt(Mathf.Floor(UnityEngine.Random.Range(0f, 2.99f))))
        {
            case 0: manageUI.CreateTextBubble("Nowhere to run!", this.gameObject, 1); break;
            case 1: manageUI.CreateTextBubble("Can't retreat!", this.gameObject, 1); break;
            case 2: manageUI.CreateTextBubble("Can't escape!", this.gameObject, 1); break;
        }

        // This one silences allies for 15 seconds instead of 8.
        SilenceAlliesTextsInCircle(15, 0.2f);
    }

    public void ScreamPowerToName()
    {
        if (noTextBubblesDelay > 0)
        {
            return;
        }
        if (player == general.players[(int)General.PlayerType.Active])
        {
            // Picks 0 or 1 from [0, 1.99).
            switch (Mathf.RoundToInt(Mathf.Floor(UnityEngine.Random.Range(0f, 1.99f))))
            {
                case 0: manageUI.CreateTextBubble("Power to " + general.playerName, this.gameObject, 1); break;
                case 1: manageUI.CreateTextBubble("This circle is yours now!", this.gameObject, 1); break;
            }
        }
        else
        {
            manageUI.CreateTextBubble("Power to " + player.name, this.gameObject, 1);
        }        

        // A miss chance of 0 silences every ally in the circle.
        SilenceAlliesTextsInCircle(8, 0);
    }

    void ScreamSanta()
    {
        if (noTextBubblesDelay > 0)
        {
            return;
        }
        switch (Mathf.RoundToInt(Mathf.Floor(UnityEngine.Random.Range(0f, 2.99f))))
        {
            case 0: manageUI.CreateTextBubble("Ho-ho-ho!", this.gameObject, 1); break;
            case 1: manageUI.CreateTextBubble("Merry Christmas!", this.gameObject, 1); break;
            case 2: manageUI.CreateTextBubble("And one for you...", this.gameObject, 1); break;
        }

        SilenceAlliesTextsInCircle(8, 0.2f);
    }

    /// <summary>
    /// Each of the owner's things in the circle is silenced for the duration unless its roll falls
    /// below chanceToMiss.
    /// </summary>
    public void SilenceAlliesTextsInCircle(float duration, float chanceToMiss)
    {
        foreach (Thing tthing in circle.things)
        {
            if (tthing.player == player)
            {
                if (UnityEngine.Random.value >= chanceToMiss)
                {
                    tthing.noTextBubblesDelay = duration;
                }
            }
        }
    }

    /// <summary>
    /// Rewards this altar's owner when something in its circle is destroyed. Random.Range(0, 5) on
    /// integers gives 0 to 4, so each reward fires 2 times in 5. Every reward is at least 1 because
    /// of the 0.1 added before rounding up.
    /// </summary>
    public void TriggerAltar(Thing destroyedThing, float multiplier )
    {
        int levelableThings;

        switch (thingType.altarType)
        {
            case 0:
            {
                if (UnityEngine.Random.Range(0, 5) <=1)
                {
                    levelableThings = 0;
                    for (int i = 0; i < circle.things.Count; i++)
                    {
                        if (circle.things[i] != destroyedThing && circle.things[i].thingType.nextLevelThingType!=null)
                        {
                            levelableThings += 1;
                        }
                    }
                    levelableThings = Mathf.Max(levelableThings, 1);

                    // The XP share is ceil(0.1 + 0.1 × multiplier × hpMax / levelable count);
                    // hpMax 100, multiplier 1 and 4 levelable things give 3 XP each.
                    int bonusXp = Mathf.RoundToInt(Mathf.Ceil(0.1f + 0.1f * multiplier * destroyedThing.hpMax / levelableThings));
                    for (int i = 0; i < circle.things.Count; i++)
                    {
                        if (circle.things[i] != destroyedThing && circle.things[i].thingType.nextLevelThingType != null)
                        {
                            circle.things[i].GainXp((bonusXp));
                        }
                    }
                    if (circle.isVisible == 1)
                    {
                        manageUI.CreateFlyingLabel(currentPos.x, currentPos.y + 0.5f, "+" + bonusXp + " xp", manageUI.colorXp);
                    }
                }
            break;
            }
                
            case 1:
             {
                 if (UnityEngine.Random.Range(0, 5) <= 1)
                 {
                     // With hpMax 100 and multiplier 1 this gives ceil(2.6) = 3 gold, and at
                     // multiplier 0.05 it gives 1.
                     int bonusGold = Mathf.RoundToInt(Mathf.Ceil(0.1f + 0.025f * multiplier * destroyedThing.hpMax));
                     player.resources[2] += bonusGold;
                     if (circle.isVisible == 1)
                     {
                         manageUI.CreateFlyingLabel(currentPos.x, currentPos.y + 0.5f, "+" + bonusGold, manageContent.resourceTypes[2].color);
                     }
                 }
             break;
             }

            case 2:
            {
                if (UnityEngine.Random.Range(0, 5) <= 1)
                {
                    // With hpMax 100 and multiplier 1 this gives ceil(0.6) = 1 diamond.
                    int bonusDiamonds = Mathf.RoundToInt(Mathf.Ceil(0.1f + 0.005f * multiplier * destroyedThing.hpMax));
                    player.resources[3] += bonusDiamonds;
                    if (circle.isVisible == 1)
                    {
                        manageUI.CreateFlyingLabel(currentPos.x, currentPos.y + 0.5f, "+" + bonusDiamonds, manageContent.resourceTypes[3].color);
                    }
                }
            break;
            }
        }     
    }

    /// <summary>
    /// Removes one life and the first orb of type 0 that represents it.
    /// </summary>
    public void LoseExtraLife()
    {
        extraLives--;
        for (int i = 0; i < orbs.Count; i++)
        {     
            if (orbs[i].type == 0)
            {
                orbs[i].Remove();
                orbs.RemoveAt(i);
                break;
            }
        }        
    }

    /// <summary>
    /// Each life is backed by a new orb created at pos.
    /// </summary>
    public void GetExtraLife(Vector3 pos)
    {
        extraLives++;
        orbs.Add(generateMap.CreateOrb(thing, 0, pos));
    }

    public void GetExtraLives(int count, Vector3 pos)
    {
        for (int i = 0; i < count; i++)
        {
            GetExtraLife(pos);
        }
    }

    // Some roudings issoues if I just set currentPosV3.x and .y
    void SetCurrentPos(Vector2 pos)
    {
        // Both vectors are rebuilt together, and z is taken from the transform so the sprite keeps
        // its depth.
        currentPos = pos;
        currentPosV3 = new Vector3(currentPos.x, currentPos.y, transform.position.z);
    }

    /// <summary>
    /// Writes the transform only when the position actually changed.
    /// </summary>
    public void UpdateTransformPosition()
    {
        if (transform.position != currentPosV3)
        {
            transform.position = currentPosV3;
        }
    }

    // Use and UnSet this at additional upstream functions, which are line movetopoint.
    // The downstream ones, e.g. after pathing is done, dont need to set or unset
    void SetCertainPos(Vector2 tcertainPos)
    {
        // Records the exact ordered spot, which blocks overlap nudging and idle drifting for the
        // active player's unit.
        certainPos = tcertainPos;
        certainPosIsSet = 1;
    }

    void UnSetCertainPos()
    {
        certainPosIsSet = 0;
    }

    /// <summary>
    /// Walls take their slot from the wall point, register themselves in it, drop the shadow and
    /// circle collider, and enable only the polygon collider for their side. Side 0 uses the side
    /// sprite, 1 the top sprite, 2 the mirrored side sprite and 3 the bottom sprite.
    /// </summary>
    void UpdateWallSpritesAndColliders(WallPoint twallPoint)
    {
        if (thingType.isWall == 0)
        {
            return;
        }
     
        wallPoint = twallPoint;
        if (wallPoint == null)
        {
            Debug.LogError("Is wall but wallpoint null!");
        }
        wallPoint.thing = thing;

        visual.transform.localScale = new Vector3(1f, 1f, 1f);

        shadow.SetActive(false);
        colliderCircle.enabled = false;

        // Turn on only the collider of the relevant side
        collidersPolygon[wallPoint.circleAreaToSplit].enabled = true;

        switch (wallPoint.circleAreaToSplit)
        {
            case 0: spriteRenderer.sprite = thingType.spriteSide; break;
            case 1: spriteRenderer.sprite = thingType.spriteTop; break;
            case 2: spriteRenderer.sprite = thingType.spriteSide; spriteRenderer.flipX = true;  break;
            case 3: spriteRenderer.sprite = thingType.spriteBottom;  break;
        }
    }

    // Sleeping
    public void FallAsleep(float duration)
    {
        // Sleep is stored as an absolute end time in level time and cancels movement; visible
        // sleepers show three sleep effects.
        sleepingUntil = general.levelDuration + duration;

        StopAllMovements();

        if (circle.isVisible > 0)
        {
            for (int i = 0; i < 3; i++)
            {
                CreateSleepingEffect();
            }
        }
    }

    public void PotentiallyGainSleepTime(float duration)
    {
        // Extends sleep but never shortens it.
        sleepingUntil = Mathf.Max(general.levelDuration + duration, sleepingUntil);
    }

    // Wakes thing up without doing anything else
    public void WakeUp()
    {
        // 0 is below any positive level time, so the thing counts as awake from here on.
        sleepingUntil = 0;
    }

    public void WakeAlliesInCircle()
    {
        for (int i = 0; i < circle.things.Count; i++)
        {
            // The null test also skips things destroyed earlier in the frame.
            if (circle.things[i] != null && circle.things[i].player == player)
            {
                if (general.levelDuration <= circle.things[i].sleepingUntil)
                {
                    circle.things[i].WakeUp();
                }
            }
        }
    }

    public void CreateSleepingEffect()
    {
        // Walls show no sleep effect.
        if (thingType.isWall == 1)
        {
            return;
        }

        GameObject sleepingZObject = Instantiate(prefSleepingZ, currentPos, Quaternion.identity) as GameObject;
        sleepingZObject.transform.SetParent(generateMap.thingsGroup.transform);
    }

    /// <summary>
    /// Resets all trait factors to 1 and reapplies them, so the live stats return to the plain type
    /// values.
    /// </summary>
    public void ResetTraits()
    {
        traitHpMaxFactor = 1;
        traitXpMaxFactor = 1f;
        traitDamageFactor = 1;
        traitRegenFactor = 1;
        traitProfitFactor = 1;
        traitFireDamageFactor = 1;
        traitFreezeFactorFactor = 1;
        traitPoisonDamageFactor = 1;
        traitTerrainPenaltyFactor = 1;
        ApplyTraitEffects();
    }

    public void ApplyTraitEffects()
    {
        //hp and xp when loading saved games
        float ratioHp = hp / hpMax;
        // hpMax is rebuilt from the type and trait, and health is raised to keep the previous
        // ratio but never lowered. At 50 of 100 with factor 1.2, hpMax becomes 120 and 10 health
        // is added.
        hpMax = Mathf.Ceil(traitHpMaxFactor * thingType.hp);
        float hpDifference = Mathf.Max(0, Mathf.Ceil((hpMax * ratioHp) - hp));
        GainHealth(hpDifference, 1);

        // XP is rescaled the same way, ignoring gains below 1. GainXp is used for the increase, so
        // the rescale can trigger a level-up.
        if (thingType.nextLevelThingType != null)
        {
            float ratioXp = xp / xpMax;
            xpMax = Mathf.Ceil(traitXpMaxFactor * thingType.xpToNextLevel);
            float xpDifference = Mathf.Max(0, (ratioXp * xpMax) - xp);
            if (xpDifference < 1)
            {
                xpDifference = 0;
            }
            GainXp(xpDifference);
        }

        // Damage is recomputed from the trait and researched techs.
        CalcDamage();

        regenFactor = traitRegenFactor; 
        profitFactor = traitProfitFactor; 
        fireDamageFactor = traitFireDamageFactor; 
        freezeFactorFactor = traitFreezeFactorFactor; 
        poisonDamageFactor = traitPoisonDamageFactor;
        terrainPenaltyFactor = traitTerrainPenaltyFactor;
    }

    /// <summary>
    /// Gives the thing one random trait that suits its type. Candidate indexes 1 to 9 are zeroed
    /// when the trait is pointless, for example damage on a type that cannot attack or XP on a type
    /// without a next level. The zeroed ones are removed, the rest are shuffled, and the first is
    /// applied. Walls and types with no candidates get no trait.
    /// </summary>
    public void SetTraitsToRandom()
    {
        if (thingType.isWall == 1)
        {
            return;
        }
        
        List<int> indexes = new List<int>();
        int totalTraits = 9;
        int numberOfTraits = 1;
        for (int i = 0; i < totalTraits; i++)
        {
            indexes.Add(i + 1);
        }

        // If it cant be attacked
        if (thingType.canBeAttacked <= 0)
        {
            // Maxhp factor
            indexes[0] = 0;
        }

        if (thingType.nextLevelThingType == null)
        {
            // xp needed
            indexes[1] = 0;
        }

        if (thingType.canAttack <= 0)
        {
            // Damage
            indexes[2] = 0;
        }

        // Can be attacked and has natural regen
        if (thingType.canBeAttacked <= 0 || thingType.naturalRegen <= 0)
        {
            indexes[3] = 0;
        }
        
        // Is worker or has passive income
        if (thingType.isWorker <= 0 && thingType.passiveIncomeCoolDown <= 0)
        {
            indexes[4] = 0;
        }

        // Fire resist
        if (thingType.canBeAttacked <= 0)
        {
            indexes[5] = 0;
        }

        // Frost resist needs to be mobile or can attack
        if (thingType.canBeAttacked <= 0 || (thingType.isMobile <= 0 && thingType.canAttack <= 0))
        {
            indexes[6] = 0;
        }

        // Poison resist
        if (thingType.canBeAttacked <= 0 || thingType.isBuilding == 1)
        {
            indexes[7] = 0;
        }

        // Terrain passable
        if (thingType.isMobile <= 0 || thingType.canWalkOnGround == 0 || thingType.isTransporter > 0)
        {
            indexes[8] = 0;
        }

        // Stepping i back after each removal keeps the scan from skipping the next entry.
        for (int i = 0; i < indexes.Count; i++)
        {
            if (indexes[i] == 0)
            {
                indexes.RemoveAt(i);
                i--;
            }        
        }

        if (indexes.Count <= 0)
        {
            return;
        }

        indexes = general.ListIntShuffled(indexes);
      
        for (int i = 0; i < Mathf.Min(numberOfTraits, indexes.Count); i++)
        {
            switch (indexes[i])
            {
                case 1: traitHpMaxFactor = 1.2f; break;
                case 2: traitXpMaxFactor = 0.8f; break;
                case 3: traitDamageFactor = 1.25f; break;
                case 4: traitRegenFactor = 3f; break;
                case 5: traitProfitFactor = 1.2f; break;
                case 6: traitFireDamageFactor = 0.4f; break;
                case 7: traitFreezeFactorFactor = 0.5f; break;
                case 8: traitPoisonDamageFactor = 0.4f; break;
                case 9: traitTerrainPenaltyFactor = 0.4f; break;
            }
        }

        ApplyTraitEffects();

        /*Trait indexes:
        * 1. traitHpMaxFactor =           1.2f
        * 2. traitXpMaxFactor;            0.8
        * 3. traitDamageFactor;            1.25
        * 4. traitRegenFactor;
        * 5. traitProfitFactor;
        * 6. traitFireDamageFactor;
        * 7. traitFreezeFactorFactor;
        * 8. traitPoisonDamageFactor;
        * 9. traitTerrainPenaltyFactor;.
        */
    }

    /// <summary>
    /// Used on level-up so the new thing keeps the old one's trait.
    /// </summary>
    public void CopyTraitsFromThing(Thing tthing)
    {
        traitHpMaxFactor = tthing.traitHpMaxFactor;
        traitXpMaxFactor = tthing.traitXpMaxFactor;
        traitDamageFactor = tthing.traitDamageFactor;
        traitRegenFactor = tthing.traitRegenFactor;
        traitProfitFactor = tthing.traitProfitFactor;
        traitFireDamageFactor = tthing.traitFireDamageFactor;
        traitFreezeFactorFactor = tthing.traitFreezeFactorFactor;
        traitPoisonDamageFactor = tthing.traitPoisonDamageFactor;
        traitTerrainPenaltyFactor = tthing.traitTerrainPenaltyFactor;
        ApplyTraitEffects();
    }

    /// <summary>
    /// Walks all tech types and applies each one the owner has researched.
    /// </summary>
    public void GainAllValidTechs()
    {
        for (int i = 0; i < manageContent.techTypes.Count; i++)
        {
            if (player.techTypeIsResearched[i] > 0)
            {
                GainTechIfApplicable(manageContent.techTypes[i]);
            }     
        }
    }

    public void GainTechIfApplicable(TechType techType)
    {
        // Techs not listed for this type have no effect on it.
        if (!thingType.applicableTechs.Contains(techType))
        {
            return;
        }

        // The affected stat is recomputed from scratch, so applying the same tech twice does not
        // stack.
        if (techType.damageFactor != 1)
        {
            CalcDamage();
        }
        if (techType.armorBonus != 1)
        {
            CalcArmorAndDamageReduction();
        }
    }

    /// <summary>
    /// Damage is the type's damage times the trait factor times each researched damage factor,
    /// rounded: 10 × 1.25 × 1.2 = 15.
    /// </summary>
    void CalcDamage()
    {
        float baseDamage = traitDamageFactor * thingType.damage;
        foreach (TechType tech in thingType.applicableTechs)
        {
            if (tech.damageFactor != 1 && player.techTypeIsResearched[tech.id] > 0)
            {
                baseDamage *= tech.damageFactor;
            }
        }
        damage = Mathf.RoundToInt(baseDamage);

    }

    /// <summary>
    /// Armor adds the bonuses of researched techs to the type's armor, and damageTakeFactor is
    /// derived from the rounded sum.
    /// </summary>
    void CalcArmorAndDamageReduction()
    {
        float baseArmor = thingType.armor;
        foreach (TechType tech in thingType.applicableTechs)
        {
            if (tech.armorBonus != 1 && player.techTypeIsResearched[tech.id] > 0)
            {
                baseArmor += tech.armorBonus;
            }
        }
        armor = Mathf.RoundToInt(baseArmor);
        damageTakeFactor = general.CalcDamageTakeFactor(armor);
    }

    /// <summary>
    /// Shows the visual when the thing enters the camera's visible world rectangle inside a visible
    /// circle, and hides it when it leaves. Acting only on transitions avoids toggling every frame.
    /// </summary>
    public void UpdateVisibilityToCamera()
    {
        if (circle.isVisible > 0 && manageUI.cameraMoves.visibleRectWorld.Contains(currentPos))
        {
            if (visibleToCamera == 0)
            {
                visibleToCamera = 1;
                UpdateTransformPosition();
                ShowVisual();
            }
        }
        else if (visibleToCamera == 1)
        {
            visibleToCamera = 0;
            HideVisual();
        }
    }

    // Used for details panels
    public string GetTraitsString()
    {
        // Produces the personal-bonus text for tooltips. A trait factor of 1.2 reads " +20% max
        // health", and resistance factors such as 0.4 are shown as 60%.
        string ret = string.Empty;

        if (traitHpMaxFactor != 1)
        {
            ret += (" +" + ((traitHpMaxFactor - 1) * 100) + "% max health");
        }
        if (traitXpMaxFactor != 1)
        {
            ret += (" -" + ((1 - traitXpMaxFactor) * 100) + "% XP needed");
        }
        if (traitDamageFactor != 1)
        {
            ret += (" +" + ((traitDamageFactor - 1) * 100) + "% damage");
        }
        if (traitRegenFactor!= 1)
        {
            ret += (" +" + (traitRegenFactor) + "x faster natural healing");
        }
        if (traitProfitFactor != 1)
        {
            ret += (" +" + ((traitProfitFactor - 1)  * 100) + "% profit ");
        }
        if (traitFireDamageFactor != 1)
        {
            ret += (" +" + ((1 - traitFireDamageFactor) * 100) + "% fire resistance");
        }
        if (traitFreezeFactorFactor != 1)
        {
            ret += (" +" + ((1 - traitFreezeFactorFactor) * 100) + "% frost resistance");
        }
        if (traitPoisonDamageFactor != 1)
        {
            ret += (" +" + ((1 - traitPoisonDamageFactor) * 100) + "% poison resistance");
        }
        if (traitTerrainPenaltyFactor != 1)
        {
            ret += (" +" + ((1 - traitTerrainPenaltyFactor) * 100) + "% faster movement on rough terrain");
        }

        return ret;
    }

    /// <summary>
    /// Shows the harvested source's own sprite above the worker as the carried load.
    /// </summary>
    void ShowCarringResource(Sprite tsprite)
    {
        carringResourceObject.SetActive(true);
        carringResourceRenderer.sprite = tsprite;
    }

    void HideCarringResource()
    {
        carringResourceObject.SetActive(false);
    }

    // To get info to the tooltips
    public string GetDetailsString()
{
        // Builds the tooltip text with Unity rich-text colour tags. The description is shown only
        // for other players' things and for altars. Armor appears as its protection share, so a
        // damageTakeFactor of 0.8 reads 20%. Worker and drop-off multipliers below 1 show as
        // negative waste percentages, so 0.8 reads -20%.
        string ret = thingType.name;

        if (player != general.players[(int)General.PlayerType.Active] || thingType.altarType >= 0)
        {
            if (thingType.description != string.Empty)
            {
                ret += ". " + thingType.description;
            }
        }

        if (thingType.isWorker == 1)
        {
            ret += ". Gathers resources.";
            if (thingType.workerProfitMultiplier > 1f)
            {
                ret += " <color=#7fcf20>Bonus resources: " + Mathf.RoundToInt(100 * (thingType.workerProfitMultiplier - 1)) + "%</color>";
            }
            if (thingType.workerProfitMultiplier < 1f)
            {
                ret += " <color=#ff6c6c>Resource waste: " + Mathf.RoundToInt(100 * (thingType.workerProfitMultiplier - 1)) + "%</color>";
            }
        }

        if (thingType.circleRegenFactor != 1f)
        {
            ret += ". <color=#7fcf20>Friends in the circle regenerate health " + Mathf.Round((thingType.circleRegenFactor - 1) * 100) + "% faster</color>";
        }

        if (thingType.circleCoolDownFactor != 1f)
        {
            ret += ". <color=#7fcf20>Friends in the circle attack " + Mathf.Round((1 - thingType.circleCoolDownFactor) * 100) + "% faster</color>";
        }

        if (thingType.canBeAttacked == 1)
        {
            // Health is rounded up so a thing with a fraction of a point left never reads 0.
            ret += "\nHealth: " + Mathf.Ceil(hp) + " / " + hpMax;
            if (armor != 0)
            {
                ret += ", Armor: " + armor + " <color=#cccccc>(" + Mathf.Round((1 - damageTakeFactor) * 100) + "% protection)</color>";
            }

            if (extraLives > 0)
            {
                ret += ", <color=#55ffc6>Extra Lives: " + extraLives + "</color>";
            }

            if (poisonDuration > 0)
            {
                ret += "<color=#ff6c6c>, Poisoned: -" + poisonDps + "</color>";
            }

            if (burnDuration > 0)
            {
                ret += "<color=#ff6c6c>, Burning: -" + burnDps + "</color>";
            }

            if (freezeDuration > 0)
            {
                ret += "<color=#6bbeee>, Frozen: " + Mathf.Round((1 - freezeFactor) * 100) + "%</color>";
            }

            if (thingType.canBeHealed <= 0 && thingType.isWall == 0)
            {
                ret += "<color=#ff6c6c>, can't be healed</color>";
            }

            if (sleepingUntil > general.levelDuration)
            {
                if (thingType.isSleepingUntilAwaken == 1)
                {
                    ret += "<color=#ff6c6c>, sleeping until awaken</color>";
                }
                else
                {
                    ret += "<color=#ff6c6c>, sleeping for " + Mathf.FloorToInt(sleepingUntil - general.levelDuration) + " s</color>";
                }
            }

            if (thingType.unSpawnDelay > 0)
            {
                ret += "<color=#ff6c6c>, degrades in " + Mathf.RoundToInt(unSpawnDelay) + " seconds</color>";
            }
        }

        if (thingType.canAttack == 1)
        {
            ret += "\nDamage: " + Mathf.Ceil(thingType.damage);
            // The bonus shows the difference between trait-and-tech damage and the type's base
            // damage.
            if (damage != thingType.damage)
            {
                ret += " <color=#7fcf20>+" + Mathf.Ceil(damage - thingType.damage) + "</color>";
            }

            if (thingType.poisonDuration > 0)
            {

                ret += "<color=#7fcf20> +" + thingType.poisonDps + " poison damage (" + thingType.poisonDuration + " s)</color>";
            }

            if (thingType.targetSleepDuration > 0)
            {
                ret += "<color=#7fcf20> + target falls asleep for " + thingType.targetSleepDuration + " s</color>";
            }

            if (thingType.burnDuration > 0)
            {
                ret += "<color=#7fcf20> +Burning damage: " + thingType.burnDps + " (for " + thingType.burnDuration + " s)</color>";
            }

            if (thingType.freezeDuration > 0)
            {
                ret += "<color=#6bbeee> +Freezing: " + Mathf.Round((1 - thingType.freezeFactor) * 100) + "% slow down (for " + thingType.freezeDuration + " s)</color>";
            }

            if (thingType.lifeStealFactor > 0)
            {
                ret += "<color=#7fcf20> +Lifesteal: " + Mathf.Round((thingType.lifeStealFactor) * 100) + "%</color>";
            }
        }

        if (thingType.isHarvestable == 1)
        {
            ret += "\n" + resourceAmountTotal + " " + thingType.resourceType.name;
        }

        if (thingType.nextLevelThingType != null)
        {
            if (thingType.canAttack == 1 || thingType.canBeAttacked == 1 || thingType.nextLevelThingType != null)
            {
                // XP turns highlighted once at least half the XP needed has been reached, the same
                // point at which the selected XP bar appears.
                if (xp < xpMax / 2f)
                {
                    ret += "\nXp: " + xp + " / " + xpMax;
                }
                else
                {
                    ret += "\n<color=#7fcf20>Xp: " + xp + " / " + xpMax + "</color>";
                }
            }
        }

        if (thingType.isDropOff == 1)
        {
            ret += "\nYou can bring resources here.";

            if (thingType.dropOffMultiplier > 1)
            {
                ret += " <color=#7fcf20>Bonus resources: " + Mathf.RoundToInt(100 * (thingType.dropOffMultiplier - 1)) + "%</color>";
            }
            if (thingType.dropOffMultiplier < 1)
            {
                ret += " <color=#ff6c6c>Resource waste: " + Mathf.RoundToInt(100 * (thingType.dropOffMultiplier - 1)) + "%</color>";
            }


        }

        if (thingType.nextLevelThingType != null)
        {
            ret += " Next level: " + thingType.nextLevelThingType.name;

            if (thingType.nextLevelThingType.levelupImprovementText != string.Empty)
            {
                ret += " <color=#7fcf20>(" + thingType.nextLevelThingType.levelupImprovementText + ")</color>";
            }
        }

        string traitsText = GetTraitsString();
        if (traitsText != string.Empty)
        {
            ret += ". <color=#cccccc>Personal bonus:" + traitsText + "</color>";
        }


        return ret;
    }
}
