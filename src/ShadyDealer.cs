/*
 * NavMesh-driven opponent car for the dealer race, reachable through the static SP. Awake decides
 * from saved progress whether willWin is set. Start moves the wheels, mesh and other children onto
 * a separate ShadyGraphics object, and FixedUpdate keeps that object on the car's pose while
 * racing. Go starts driving to the given finish; Update then, unless willWin is set, retunes agent
 * speed and acceleration each frame from how far the car and the player are from that finish.
 */
using UnityEngine;

public class ShadyDealer : MonoBehaviour {

    public static ShadyDealer SP;
	private NavMeshAgent agent;
	private VehicleGraphics graphics;

	public bool willWin;

	private Transform graphicTransCopy;

    bool racing = false;

    void Awake()
    {
        SP = this;
        rigidbody.isKinematic = true;
		graphics = GetComponent<VehicleGraphics>();
        gameObject.tag = "AI";

		// Set outright by the stored flag; otherwise only after more than five losses on this
		// level, and then only when a roll falls below the loss count. Level 3 rolls 3 + 2..9,
		// i.e. 5..12; with 8 losses, 5, 6 and 7 set it.
		if(ShadyDealerStart.shouldWinShadyDealer)
		{
			willWin = true;
			Debug.Log("IAPmustWinShady=" + ShadyDealerStart.shouldWinShadyDealer);
		}
		else if (ShadyDealerStart.lostShadyDealer > 5)
		{
			int lostShady = ShadyDealerStart.lostShadyDealer;
			int randomResult = (Application.loadedLevel + UnityEngine.Random.Range(2, 7 + Application.loadedLevel));
			if(randomResult < lostShady)
				willWin = true;
			Debug.Log("willWin: " + this.willWin + " tries=" + lostShady + " rand=" + randomResult);
		}
		else
			Debug.Log("willWin:" + this.willWin + "  ShadyDealerStart.lostShadyDealer=" + ShadyDealerStart.lostShadyDealer);
    }

	void Start()
	{
		// The graphics object shares the car's parent rather than being its child, so it is placed
		// each physics step instead of following the car's transform.
		GameObject go = new GameObject("ShadyGraphics");
		graphicTransCopy = go.transform;
		graphicTransCopy.parent = transform.parent;

		graphicTransCopy.localPosition = Vector3.zero;
		graphicTransCopy.localRotation = Quaternion.identity;

		Wheel[] wheels = transform.GetComponentsInChildren<Wheel>();
		// Wheels are moved last-first, like the child loop below.
		for(int i = wheels.Length - 1; i >= 0; --i)
		{
			wheels[i].transform.parent = graphicTransCopy;
		}

		Transform meshTrans = transform.Find("mesh");
		meshTrans.parent = graphicTransCopy;
		meshTrans.localPosition = Vector3.zero;

		//make trails non child! (backwards, as each move shifts the children after it)
		for(int i = transform.childCount - 1; i >= 0; --i)
		{
			transform.GetChild(i).parent = graphicTransCopy;
		}
	}

	void OnDestroy()
	{
		// The graphics object is a sibling, so it is not destroyed with the car and is removed
		// here.
		if(graphicTransCopy != null)
		{
			Destroy(graphicTransCopy.gameObject);
		}
	}
	
	public void Go(Vector3 position)
	{
		if(ShadyDealerStart.shouldWinShadyDealer)
		{
			Debug.Log("HAD BOUHGT SHOULDWIN!");
			willWin = true;
		}
		// Searched under the parent, so it finds the agent that ShadyDealerStart added to this
		// car.
		agent = transform.parent.GetComponentInChildren<NavMeshAgent>();
        racing = true;
		agent.SetDestination(position);
	}

    float lastDiff = 0f;
    void Update()
    {
        if (!racing) { return; }

        GameObject playerObj = GameObject.FindGameObjectWithTag("Player");
        if (playerObj == null) { return; }
        Transform playerTransform = playerObj.transform;

        float distAhead = Vector3.Distance(agent.destination, transform.position);
        float distBehind = Vector3.Distance(agent.destination, playerTransform.position);

        if (!willWin)
        {
            // Player's distance to the finish minus the car's, less 10: car 150 away and player
            // 200 away gives 40. When diff falls between frames, as the player catches up, diffDif
            // is positive, so the car speeds up and shows boost; when it rises, the car slows.
            float diff = distBehind - distAhead - 10f;
            // Crossing within 100 units drops diff by 10 in one frame, a one-off push in speed.
            if (distAhead < 100) //speed up AI faster when it's closer to finish
                diff -= 10f;
            
            float diffDif = lastDiff - diff;
            lastDiff = diff;
            graphics.SetBoost(diffDif > 0);
			agent.speed += 2f * diffDif * Time.deltaTime;
            agent.acceleration += 2f * diffDif * Time.deltaTime;

            // Whatever the gap, speed stays in 50..99 and acceleration in 40..99.
            agent.speed = Mathf.Clamp(agent.speed, 50, 99);
            agent.acceleration = Mathf.Clamp(agent.acceleration, 40, 99);
        }
        else
        {
            // Fixed values replace the adaptive tuning when willWin is set.
            agent.speed = 50;
            agent.acceleration = 35;
        }
    }
	
	void FixedUpdate()
    {
        if (racing && graphicTransCopy != null)
        {
            // Copied every physics step so the detached graphics follow the agent-driven car.
            graphicTransCopy.position = transform.position;
            graphicTransCopy.eulerAngles = transform.eulerAngles;
        }
	}
}
