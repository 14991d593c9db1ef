/*
 * Pickup crate that drops to the ground, rewards the vehicle that touches it and is handed back to
 * EventManager when taken or when its timer runs out. Start raycasts down for the landing height
 * and, in tank mode, first moves the crate near a random player and picks one of three reward
 * types, recoloring it to match. FixedUpdate counts down the timeout and lowers the crate at 10
 * units per second until it lands. OnTriggerEnter handles locally controlled vehicles, the human
 * player or local AI, and GetReward applies the chosen effect.
 */
using UnityEngine;

public class PickupCrate : Photon.MonoBehaviour
{
    /// <summary>
    /// World height of the surface below the crate; stays 0 if the downward ray hits nothing.
    /// </summary>
    float groundHeight;

    public Renderer balloon;
    public Renderer crate;

    public Color nitroColor;
    public Color rapidFireColor;

    public Texture nitroTexture;
    public Texture rapidTexture;

    bool falling = true;
    int type = 0;

    /// <summary>
    /// Seconds before the crate is collected unclaimed.
    /// </summary>
    float timeOutTime = 900;

    void Start()
    {
        transform.Rotate(0, Random.Range(0, 360), 0);

        if (GameUtils.IsInTankMode())
        {
            // A random point 10 units from a random player's position; its height is then replaced
            // by the crate's own, so it still drops from above.
            Vector3 spawnPosition = GameManager.SP.GetAllPlayers()[Random.Range(0, GameManager.SP.GetAllPlayers().Length)].transform.position + (Random.onUnitSphere * 10);
            spawnPosition.y = transform.position.y;
            transform.position = spawnPosition;

            // Integer Random.Range excludes the maximum, so type is 0, 1 or 2.
            type = Random.Range(0, 3); //0 = normal, 1 = rapid fire type, 2 = nitro refill type
            if (type == 1)
            {
                balloon.material.SetColor("_Color", rapidFireColor);
                crate.material.SetTexture("_MainTex", rapidTexture);
            }
            else if (type == 2)
            {
                balloon.material.SetColor("_Color", nitroColor);
                crate.material.SetTexture("_MainTex", nitroTexture);
            }
        }

        // Runs after any tank-mode move so the height is measured under the final position.
        RaycastHit hitInfo;
        if (Physics.Raycast(transform.position, Vector3.down, out hitInfo))
        {
            groundHeight = hitInfo.point.y;
        }
    }

    void FixedUpdate()
    {
        //Timeout crate:
        timeOutTime -= Time.deltaTime;
        // Time.deltaTime inside FixedUpdate returns the fixed step, so this counts physics time.
        if (timeOutTime < 0)
        {
            TimeOutCrate();
        }

        if (falling)
        {
            transform.position += (Vector3.down * 10f * Time.fixedDeltaTime);
            // Snaps to the ground so the crate never ends below it; a crate spawned below
            // groundHeight stops on the first step.
            if (transform.position.y < groundHeight)
            {
                transform.position = new Vector3(transform.position.x, groundHeight, transform.position.z);
                falling = false;
            }
        }
    }

    /// <summary>
    /// Cash goes only to the human player; rapid fire and nitro are applied to AI too, with only
    /// the on-screen feedback skipped.
    /// </summary>
    void GetReward(GameObject target, bool isAI = false)
    {
        if (type == 0) //cash
        {
            if (!isAI)
            {
                EventGUI.SP.ShowFeedback(Language.Get("YOU_FOUND", "Game") + " $500!", new Color(1, 0.85f, 0f), 4f);
                PlayerManager.SP.GiveCash(500);
                PlayerManager.SP.SaveInfo();
            }
        }
        else if (type == 1) //rapid fire
        {
            if (!isAI)
            {
                EventGUI.SP.ShowFeedback(Language.Get("TANKBATTLE_RAPIDFIRE", "TankBattle"), new Color(1, 0.85f, 0f), 2f);
            }

            //apply rapid fire
            foreach (Shooter s in target.GetComponentsInChildren<Shooter>())
            {
                // Sets the timer on every Shooter under the target, not just the first.
                s.fastFirePowerupTime = 10;
            }
        }
        else if (type == 2) //nitro refill
        {
            if (!isAI)
            {
                EventGUI.SP.ShowFeedback(Language.Get("TANKBATTLE_NITROREFILL", "TankBattle"), new Color(1, 0.85f, 0f), 2f);
            }
            
            //apply nitro refill
            target.GetComponent<PlayerController>().boostLeft = target.GetComponent<PlayerController>().maxBoost;
        }
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.GetComponent<VehiclePhysics>())
        {
            PhotonView view = other.gameObject.GetComponent<PhotonView>();
            // The first branch, for the local human player, records a stat, pays out and plays
            // effect and sound; the second gives the AI reward only.
            if (GameUtils.IsLocalPlayer(view, false))
            {
                LevelManager.SP.AddStatCratePickup();

                GetReward(other.gameObject);
                // Collider and renderers are switched off at once so the crate cannot trigger
                // again or be seen while CollectPickup takes over.
                collider.enabled = false;
                foreach (Renderer r in GetComponentsInChildren<Renderer>())
                    r.enabled = false;
                EffectsManager.SP.SpawnEffect("Coingrab", transform.position);
                AudioManager.SP.PlaySound("crate");
                EventManager.SP.CollectPickup(gameObject);
            }
            else if (GameUtils.IsLocalPlayer(view, true))
            {
                //player is AI and run normal pickup units
                GetReward(other.gameObject, true);
                collider.enabled = false;
                foreach (Renderer r in GetComponentsInChildren<Renderer>())
                    r.enabled = false;
                EventManager.SP.CollectPickup(gameObject);
            }
        }
    }

    /// <summary>
    /// Hands the crate to EventManager with no reward, the same call a pickup ends with.
    /// </summary>
    void TimeOutCrate()
    {
        EventManager.SP.CollectPickup(gameObject);
    }
}
