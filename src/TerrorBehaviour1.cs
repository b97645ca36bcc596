/*
 * Drives an enemy that, once the game starts, either fires at the target straight away (level 1 or
 * below) or moves along one of three waypoint paths picked at random (higher levels). While
 * moveFlag is set, Update walks the enemy toward the current waypoint. Arriving within 2 units
 * stops the walk and starts AttackPlayer. AttackPlayer turns toward the target on each fixed step
 * and fires through ShotAction, which paces shots by clearing shotFlag. Higher-level enemies break
 * off after a few shots and call doCommand(0) to pick a new path. Pauses, hits and death change
 * moveSpeed and the animation components.
 */
using UnityEngine; 
using System.Collections;
using UnityEngine.UI;

public class TerrorBehaviour1 : MonoBehaviour {

	// Enemy State
	private bool isFirstTime;
	private bool isHide;
	public int enemyLevel;
	private enum State{Idlle,Runawayable,Hidable,Agressive};
	private State currentState;

	private int currentPathType=0;
	private int currentPathNo=0;
	private int currentcommandno;

	/// <summary>
	/// Holds whichever attack array SetWaypoints picked; waypointId indexes it and is reset to 0 by
	/// doCommand and IdleAction.
	/// </summary>
	private Transform[] waypoints;
	private int waypointId;
	private bool moveFlag;

	public string IdleactName;
    //Action Variables

    public string shootStyle = "ShootForward"; //The shooting and walking animations this enemy uses (ShootStand/Stand)
    public float rotationSpeed = 5.0f; //The speed the enemy rotates to shoot at the player
    public float moveSpeed = 2; //How fast the enemy walks
    public float rotInterpolation = 10.0f; //How fast the enemy moves to a new rotation
    public float shotRange = 100f; //How far the enemy can hit player with raycast
    public float shotDelay = 0.5f; //How fast enemy shoots Bullets
    public float shootAccuracy = 1.5f; //How accurate enemy shooting is (max is 2 or 3 is bad)

	public Transform[] attackwaypoints1;
	public Transform[] attackwaypoints2;
	public Transform[] attackwaypoints3;

	public bool isMoveable;
	/// <summary>
	/// Keeps the speed zeroed by SetPauseAnimation so Update can restore it when the pause ends.
	/// </summary>
	private float tmpMoveSpeed;

	private float pauseT;
	private bool pauseFlag;
	private float setPauseTime;

    public bool autoattackplayerflag;

    //Shooting Variables
    public GameObject bullet; //The Bullet Object
    public Transform shotPos; //The point the Bullets are instantiated from (muzzle)
    public AudioSource shotAudio; //the AudioSource
    public Transform target; //The player

	private bool startaction;
    private bool shotFlag = false; //makes sure enough time has passed before shooting again
    private bool inRange = false; //if player is in range or not
    private bool shotFirstTime = false; //first time, so timer doesn't have to pass

	private bool idleFirstTime = false;
	private bool isHideEnabled;

    //Miscellaneous
    private CharacterController characterCtrl;
    private Transform myTransform;
    public Slider slider;
    public GameObject blood; 
	private Animator myani;
	private string animName;
	private float speedBeforeHit;

	// Use this for initialization
	void Start () {
		currentState=State.Idlle;
        // Always cleared at startup, so only a setAttack call made after Start leaves it set.
        if (autoattackplayerflag) {
			autoattackplayerflag = false;
        }

        characterCtrl = GetComponent<CharacterController>();
        myTransform = transform;

	    myani = GetComponent<Animator>();		
	    isFirstTime=true;		
	    isHideEnabled=true;		
	    shotFirstTime=false;
	}

   

    public void setAttack() {
        autoattackplayerflag = true;
    }

	private void IdleAction(string IdleactName){	
	    myani.Play("idel");		
		GetComponent<Animation>().CrossFade(IdleactName);

		waypointId=0;

		print (currentPathNo+":"+currentPathType);

		StartCoroutine(CheckingAction());
	}

	/// <summary>
	/// After 8 seconds this sets moveFlag with startaction still false, so Update picks the run
	/// speed itself.
	/// </summary>
	IEnumerator CheckingAction(){
		yield return new WaitForSeconds(8);		
		moveFlag=true;

		currentPathType++;

	}

	public int getCurcommandNO(){
		return currentcommandno;
	}

	public int getCurpathNO(){
		return currentPathNo;
	}

	/// <summary>
	/// The pause ends on the first frame where Time.time - setPauseTime exceeds pauseTime; for
	/// example, a 1.5 second pause set at time 10 ends just after 11.5.
	/// </summary>
	public void SetPauseAnimation(float pauseTime){
		pauseT=pauseTime;
		pauseFlag=true;
		setPauseTime=Time.time;
		myani.enabled=false;
		tmpMoveSpeed=moveSpeed;
		moveSpeed=0;
	}

    // Update is called once per frame
    void Update() {
		// Runs once, on the first frame after the game has started.
		if(GameManager.Instance.isGameStart&&isFirstTime){
			if(enemyLevel>1)
		        doCommand(0);
			else
				StartCoroutine("AttackPlayer");


			isFirstTime=false;
		}
		//Flag process..
		if (pauseFlag)
		    if (Time.time - setPauseTime > pauseT)
		    {
					pauseFlag = false;
					myani.enabled = true;
					moveSpeed = tmpMoveSpeed;
		    }

							

		if(moveFlag){
			// doCommand chooses run or walk and the speed itself; only a move started elsewhere gets
			// them here, once, so a walk, a pause or a hit keeps its speed.
			if(!startaction){
				startaction=true;
				// A hurt enemy (hp below 100) runs at 2 units per second and a healthy one at 3.
				if(this.transform.GetComponent<Status>().hp<100){
				
					myani.Play ("run");	
				
					moveSpeed=2f; 
				}else{
				
					myani.Play("run");	
				
					moveSpeed=3f;
				}			
			}
				transform.LookAt(waypoints[waypointId]);
				transform.Translate(0,0,moveSpeed*Time.deltaTime);				
				// waypointId is advanced here, but doCommand resets it to 0 before the next walk.
				if(Vector3.Distance (waypoints[waypointId].position, myTransform.position)<2){				
				    waypointId++;
					shotFirstTime=false;
					StartCoroutine("AttackPlayer");	
					moveFlag=false;						
					startaction=false;

			}
		
		}

	}

    IEnumerator ShotAnimChange() {
	    myani.Play("fire");
	    yield return new WaitForSeconds(0.5f);
    }

    IEnumerator IdleAnimChange() {
	    myani.Play("idel");
	    yield return new WaitForEndOfFrame();
    }


    //Shooting 
    float distance;

    IEnumerator ShotAction() {
        // Scatters the aim point inside a sphere of radius shootAccuracy, so 1.5 lands up to 1.5
        // units from the target.
        Vector3 aimPos = target.position + Random.insideUnitSphere * shootAccuracy;
        Instantiate(bullet, shotPos.position, Quaternion.LookRotation(aimPos - shotPos.position));

        Debug.DrawLine(shotPos.position, (aimPos - shotPos.position).normalized, Color.red);
        RaycastHit hit;

        if (Physics.Raycast(shotPos.position, (aimPos - shotPos.position).normalized, out hit, shotRange)) {
			// The blood overlay runs on any raycast hit while isAttackPos is set; only a collider
			// tagged Player costs 10 health.
			if(GameManager.Instance.isAttackPos){
				if (hit.collider.tag == "Player") {
					GameManager.Instance.PlayerHealth = GameManager.Instance.PlayerHealth-10;       

				}
				StartCoroutine(showBlood());
			}
        }
        // Waits a random time from shotDelay to shotDelay + 2 (0.5 to 2.5 by default) before
        // clearing shotFlag, which lets AttackPlayer fire again.
        yield return new WaitForSeconds(Random.Range(shotDelay, shotDelay + 2));

        shotFlag = false;
    }

	private int shootcount=0;

    IEnumerator AttackPlayer() {
		shootcount=0;

        while (target != null) {
            // The target is flattened to this enemy's own height, so the enemy turns only about
            // the vertical axis.
            Vector3 levelTarget = new Vector3(target.position.x, myTransform.position.y, target.position.z) ;
            myTransform.rotation = Quaternion.Slerp(myTransform.rotation, Quaternion.LookRotation(levelTarget - myTransform.position), rotInterpolation * Time.deltaTime);
            
			distance = Vector3.Distance(target.position, myTransform.position);
            
			if (distance < shotRange) {
                // shotFirstTime and idleFirstTime make the fire and idle animations play once per
                // change of range, not on every step.
                if (shotFirstTime == false) {
                    StartCoroutine(ShotAnimChange());
                    shotFirstTime = true;
                }
                inRange = true;
                idleFirstTime = false;
            } else {
                if (idleFirstTime == false) {
                    StartCoroutine(IdleAnimChange());
                    idleFirstTime = true;
                }
                shotFirstTime = false;
                inRange = false;
            }
            if (inRange) {
                if (!shotFlag) {
                    if (target) {
						shootcount++;
						// The integer Random.Range(4,6) returns 4 or 5 and is drawn again on each
						// shot, so a higher-level enemy breaks off on its 5th or 6th shot. Level 1
						// enemies never break off.
						if(shootcount>Random.Range(4,6)&&enemyLevel>1){
							// Stopping by name matches the string-started coroutine. This step's
							// ShotAction still fires after doCommand has started the new walk.
							StopCoroutine("AttackPlayer");
							myani.Play ("fire");
							Debug.Log ("Bullets limit reached !");
							doCommand(0);
						}
                        StartCoroutine(ShotAction());
                        shotFlag = true;
                    }
                }
            }
			yield return new WaitForFixedUpdate(); 

		}
	}

	private Vector3 direction;
	private Vector3 forward;
	private float speedModifier;
	private int cnt;
	/// <summary>
	/// Command 4 looks around, command 5 halts everything and disables this component, and any
	/// other value starts a walk on a random path.
	/// </summary>
	public void doCommand(int command){
		waypointId=0;
		if(command==4){//idle
			StartCoroutine(LookingAround());
			return;
		}else if(command==5){//death
			myani.enabled=false;
			moveFlag=false;
			StopAllCoroutines();
			this.enabled=false;
			return;
		}else{
			int idx=Random.Range(0,3);
			SetWaypoints(idx);
			
			// Values 0 to 7 out of 0 to 9 give an 80% chance of running. In the other 20%, only a
			// healthy enemy walks at 1.5; a hurt one still runs at 2.
			if(Random.Range(0,10)<8){
				if(this.transform.GetComponent<Status>().hp<100){
					
					myani.Play ("run");	
					
					moveSpeed=2f;
				}else{
					
					myani.Play("run");	
					
					moveSpeed=3f;
				}
			}else{
				if(this.transform.GetComponent<Status>().hp<100){
					
					myani.Play ("run");	
					
					moveSpeed=2f;
				}else{
					myani.Play("walk");
					moveSpeed=1.5f;
				}
			}

			// Setting startaction keeps Update from overwriting the speed and animation chosen
			// here.
			startaction=true;
			moveFlag=true;
		}
	}

	public void SetWaypoints(int pathNo){
		switch(pathNo){
		case 0:
			waypoints=attackwaypoints1;		
			break;
		case 1:
			waypoints=attackwaypoints2;		
			break;
		case 2:
			waypoints=attackwaypoints3;		
			break;
		// Any other pathNo leaves waypoints as it was.
		default:
			break;
		}
	}
	public void DeadAction(){
		StartCoroutine(DeathAction());		
	}
	/// <summary>
	/// Turning off the controller and every child collider keeps raycasts from hitting the body.
	/// After 0.5 seconds, disabling the component stops Update.
	/// </summary>
	IEnumerator DeathAction(){
		moveFlag=false;
		GetComponent<CharacterController>().enabled=false;		
		foreach(Collider col in GetComponentsInChildren<Collider>()){
			col.enabled=false;
		}		
		myani.Play ("death");	
		yield return new WaitForSeconds(0.5f);
		StopAllCoroutines();
		this.enabled=false;
	}

    public void HittedAction() {
	    StartCoroutine(HitReaction());
    }

    IEnumerator HitReaction() {
		// Takes the name of the last enabled legacy animation state with weight above 0.6. If none
		// qualifies, animName keeps its previous value.
		foreach(AnimationState s in GetComponent<Animation>()){
			if(s.enabled&&s.weight>0.6f){
			animName=s.name;			
			}
		}
		
		// A moving enemy's speed is saved before being zeroed, and a standing one saves 0, so a
		// moving enemy can be told apart after the reaction.
		speedBeforeHit=moveFlag?moveSpeed:0;
		if(	animName=="SitdownLookAround"||
			animName=="Fishing"||
			animName=="IdleFishing"||
			animName=="IdleSitdownOnce"||
			animName=="Standup"||
			animName=="StandupSlowly"){
			GetComponent<Animation>().CrossFade("HittedSitdown");			
			moveSpeed=0;			
		}else if(animName=="ShootStand"||
				 animName=="ShootPos"||
			     animName=="ShootForward"){
			// The integer range gives 1 or 2, a 50/50 choice between the two hit clips.
			if(Random.Range(1,3)==1){
			GetComponent<Animation>().CrossFade("HittedShootPos");						
			}else{
			GetComponent<Animation>().CrossFade("HittedStand");
			}
			moveSpeed=0;			
		}else{
		   GetComponent<Animation>().CrossFade("HittedStand");						
		   moveSpeed=0;			
		}
		
		// Waits for the HittedShootPos clip's length minus 0.1, whichever hit clip is playing.
		yield return new WaitForSeconds(GetComponent<Animation>().GetClip("HittedShootPos").length-0.1f);
				
		// A moving enemy, or one that was playing a run or walk clip, resumes with InjuryRun at
		// speed 2. Any other enemy returns to its previous clip with moveSpeed left at 0.
		if(
			animName=="Run"||
			animName=="Run2"||
			animName=="Walking"||
			animName=="Walking2"||
			animName=="InjuryRun"||speedBeforeHit!=0){
			
			GetComponent<Animation>().CrossFade("InjuryRun");
			moveSpeed=2;			
		}else{
			GetComponent<Animation>().CrossFade(animName);						
		}
    }

	public int getcurPathtype(){
		return currentPathType;
	}

	IEnumerator LookingAround(){		
		yield return new WaitForSeconds(0.2f);
		moveFlag=false;
		// Values 1 and 2 both choose SitdownLookAround, giving it half the chances.
		int lookNo=Random.Range(0,4);
		if(lookNo==0){
			GetComponent<Animation>().CrossFade("LookAround2");
		}else if(lookNo==1){
			GetComponent<Animation>().CrossFade("SitdownLookAround");
		}else if(lookNo==2){
			GetComponent<Animation>().CrossFade("SitdownLookAround");
		}else{
			GetComponent<Animation>().CrossFade("IdleSitdownOnce");
		}
		yield return new WaitForSeconds(Random.Range(2f,3f));
	}

    /// <summary>
    /// Shows the blood overlay for 0.5 seconds and syncs the slider with the player's health.
    /// </summary>
    IEnumerator showBlood() {
        blood.SetActive(true);
        slider.value = GameManager.Instance.PlayerHealth;       
        yield return new WaitForSeconds(0.5f);
        blood.SetActive(false);
        yield return new WaitForSeconds(0.5f);
    }	
}
