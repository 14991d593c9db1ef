/*
 * Tracks stunts for the local player's vehicle and turns them into score. Each physics step reads
 * ground and skid state from VehiclePhysics: leaving the ground or skidding starts a combo, tricks
 * add amounts to it, and touching ground without skidding ends it. Combos gather into a sequence,
 * and after enough idle time the sequence score times the integer multiplier is added to total
 * score, cash and level score. Scores are recomputed from raw trick amounts before every display
 * or payout. The multiplier grows with each ended combo, decays after long inactivity, and an
 * airborne collision lasting too long wipes the combo.
 */
using UnityEngine;
using System.Collections.Generic;
using ExitGames.Client.Photon;
using System;

public class VehicleStunting : Photon.MonoBehaviour {
	
	VehiclePhysics physics;

    #region vars
	
	[HideInInspector]
	public int totalScore = 0;//total score for the race(completed sequences only(everything in the past))

    [HideInInspector]
	public bool isStunting;                       //determines whether the combo logic is being run
	
    /// <summary>
    /// Seconds since the combo last had a nonzero score, also counting between combos; it drives
    /// both sequence end and multiplier decay.
    /// </summary>
    private float trickResetTime;                // timer for reseting tricks

    /// <summary>
    /// StartCombo appends each new combo to currentSequence, so its score counts toward the
    /// sequence.
    /// </summary>
    public Combo currentCombo;

    public Sequence currentSequence = new Sequence();

	/// <summary>
	/// Stays between 1 and maxTrickMultiplier; scoring uses only its integer part, so 2.9 pays
	/// double.
	/// </summary>
	public float trickMultiplier = 1;

    /// <summary>
    /// Tricks on the newest-combo line at the last print; an increase triggers PopStuntText.
    /// </summary>
    private int printedTricks = 0;

    int maxTrickMultiplier = 5;
    /// <summary>
    /// A 1000-point combo adds 1.0 to the multiplier.
    /// </summary>
    float trickMultiplierAddedPerPoint = 0.001f;
    float trickMultiplierDecay = 0.15f;
    /// <summary>
    /// Decay starts once trickResetTime passes the sum of these two, i.e. 4 s after the last
    /// scoring.
    /// </summary>
    float timeOfNoTricksTillSequenceEnds = 3;
    float timeUntilMultiplierDecay = 1;

    /// <summary>
    /// Clean-landing limits: heading against travel in degrees (forwards or backwards), tilt from
    /// the ground normal in degrees, and the share of speed along the normal.
    /// </summary>
    float maxYAngleForCleanLanding = 35;
    float maxXZAngleForCleanLanding = 25;
    float maxVerticalVelcocityFactorForCleanLanding = 0.45f;

    private bool colliding;
    /// <summary>
    /// Seconds of airborne contact; OnCollisionStay wipes the combo past 1 s.
    /// </summary>
    private float collisionTime = 0f;

    /// <summary>
    /// Starting at -1 means gaps during the first second of play are ignored by the check in
    /// TriggerGap.
    /// </summary>
    private float lastGap = -1f;

	#endregion

    void Awake() {
		if (GameManager.SP != null)
			GameManager.SP.CheckMyViewID(gameObject);
		
		// Remote copies disable themselves and never fetch physics, which is why OnCollisionStay
		// checks physics for null.
		if (!GameUtils.IsLocalPlayer(photonView, false)) {
			this.enabled = false;
			return;
		}
		
		physics = GetComponent<VehiclePhysics>();
	}

	#region combos

	/// <summary>
	/// collisionTime resets so earlier contact does not count against the new combo.
	/// </summary>
	void StartCombo() {
		isStunting = true;
		currentCombo = new Combo();
		currentSequence.combos.Add(currentCombo);

		collisionTime = 0f;
	}

    //when a combo ends it should take favor over tricks
    public void EndCombo()
    {
		// The multiplier only grows when a combo was running; the refresh, print, tag event and
		// achievement check run either way.
		if (isStunting) {
			int prevMultiplier = (int)trickMultiplier; //previous multiplier to probe increae
			
			// Example: multiplier 1.6 and a 600-point combo give 2.2; the integer part rises from
			// 1 to 2, so the sound plays at pitch 1.22.
			trickMultiplier += currentCombo.score * trickMultiplierAddedPerPoint;
	        if (trickMultiplier > maxTrickMultiplier) {
	            trickMultiplier = maxTrickMultiplier;
			}

			if (((int)trickMultiplier) > prevMultiplier)
				AudioManager.SP.PlaySound("multiplier", Camera.main.transform, false, 1, true, 1f + trickMultiplier * .1f);
		}
		
		UpdateSequenceInfo(currentSequence);
        PrintSequence();
		
		if (EventManager.SP.GetComponent<Event_Tag>() != null)
			EventManager.SP.GetComponent<Event_Tag>().ComboEnded(currentCombo.score * (int)trickMultiplier);
		
		Achievements.SP.CheckCombo(currentCombo, (int)trickMultiplier);
		
		// Clearing the flag lets the next FixedUpdate start a fresh combo as soon as the car
		// leaves ground or skids.
		isStunting = false;
    }

    //add score to the total score then make a new sequence
    public void EndSequence()
    {
        // Refreshing first makes the paid amount match the current trick amounts.
        UpdateSequenceInfo(currentSequence);
		// Example: a 2500-point sequence at multiplier 2.4 pays 5000 points and 100 cash, since
		// cash is integer-divided by 50.
		int finalStuntScore = currentSequence.score * (int)trickMultiplier;
		
		if (finalStuntScore != 0) {
			totalScore += finalStuntScore;
			PlayerManager.SP.GiveCash(finalStuntScore / 50);
			PlayerManager.SP.totalScore += finalStuntScore;
			LevelManager.SP.AddScore(finalStuntScore);
			
			//ambience
			AudioManager.SP.PlaySound("stuntfinished", Camera.main.transform, false, 0.5f, true, 1);
		}
        
        // With no combos the refresh and print below push a zero score and empty text to the GUI.
        currentSequence.combos.Clear();

        UpdateSequenceInfo(currentSequence);
        PrintSequence();
    }
	
	public void TriggerGap(string gapName, int gapPoints)
	{
		if (lastGap > Time.time - 2) //this is a band-aid fix to avoid accidentally triggering a gap twice
			return;
		
		// The gap needs a combo to join; if the car is grounded and not skidding, the next
		// FixedUpdate ends that combo again.
		if (!isStunting)
			StartCombo();
		
		currentCombo.DoGap(gapName, gapPoints);
		AudioManager.SP.PlaySound("gap");
		
		lastGap = Time.time;
	}
	#endregion

	#region tricks

	public static TrickType[] instantTricks = new TrickType[]
	{
		TrickType.Cleanlanding,
		TrickType.Gap,
		TrickType.Reverse
	};

    /// <summary>
    /// colliding was set by OnCollisionStay during the previous physics step, is read here and is
    /// cleared near the end.
    /// </summary>
    void FixedUpdate() {

        // While touching something, no tricks are tracked and the idle timer stands still; only
        // the timeout, decay and GUI steps below run.
        if(!colliding) {
			collisionTime = 0;
			
			trickResetTime += Time.fixedDeltaTime;
			
			if(!isStunting)	{ // check for start of combo
				if(!physics.chassis.onGround || physics.chassis.skidding) {
					StartCombo();
				}
			}
			
			if(isStunting) {


				// These edge checks call LeftGround and LandedOnGround when the two ground flags
				// differ.
				if(physics.chassis.wasOnGround && !physics.chassis.onGround) {
					LeftGround();
				}
				if(!physics.chassis.wasOnGround && physics.chassis.onGround) {
					LandedOnGround();
				}

				if (!physics.chassis.onGround) {
					InAir();
				}
				else {
					OnGround();
				}
				
				// Rescoring every step keeps the display and the score check below current.
				UpdateSequenceInfo(currentSequence);
				PrintSequence();

				// Any scoring holds the idle timer at zero, delaying sequence end and decay.
				if(currentCombo.score != 0){
					trickResetTime = 0;
				}
				
				// After LandedOnGround opens a new combo, this closes it on a clean touchdown, so
				// only landing into a skid keeps the chain going.
				if(physics.chassis.onGround && !physics.chassis.skidding) { //end trick combo if on ground, and wheels are on the ground
					EndCombo();
				}
			}
        }

		//End sequence if time out
		if (!isStunting && trickResetTime > timeOfNoTricksTillSequenceEnds && currentSequence.combos.Count != 0) {
			// Example: with a 3 s limit and 0.02 s steps, about 150 non-colliding idle steps pay
			// out the sequence.
			EndSequence();
		}

		// OnCollisionStay sets it again during the physics step if contact persists.
		colliding = false;

		int prevMultiplier = (int)trickMultiplier; //previous multiplier to check for decrease

        // decay trick multiplier
        if (trickResetTime > (timeOfNoTricksTillSequenceEnds + timeUntilMultiplierDecay)) {
            // Example: at 0.15 per second, falling from 3.0 to 2.0 takes about 6.7 s, and crossing
            // that boundary plays the decrease sound below.
            trickMultiplier -= trickMultiplierDecay * Time.fixedDeltaTime;
		}

        if (trickMultiplier < 1) {
            trickMultiplier = 1;
		}

        if (((int)trickMultiplier) < prevMultiplier)
			AudioManager.SP.PlaySound("multiplierdecrease", Camera.main.transform, false, 1, true, 1f + trickMultiplier * .1f);

		GameGUI.SP.SetMultiplier(trickMultiplier);
    }

    /// <summary>
    /// Takeoff finishes the drift trick, and moving backwards faster than 1 unit/s adds a reverse
    /// trick.
    /// </summary>
    void LeftGround() {
        currentCombo.FinishTrick(TrickType.Drift);

        if (physics.chassis.forwardVelocity < -1)
            currentCombo.DoTrick(TrickType.Reverse);
    }

    /// <summary>
    /// Landing finishes every air trick, may add a clean landing, then ends the combo and opens a
    /// fresh one.
    /// </summary>
    void LandedOnGround() {

        currentCombo.FinishTrick(TrickType.Airtime);
        currentCombo.FinishTrick(TrickType.Spin);
        currentCombo.FinishTrick(TrickType.Frontflip);
        currentCombo.FinishTrick(TrickType.Backflip);

		// Requiring speed above 10 also keeps the division below away from zero.
		if (rigidbody.velocity.magnitude > 10) {
			// Share of speed along the normal: e.g. speed 20 with 6 along the normal gives 0.3,
			// under the 0.45 limit.
			float verticalVelocity = Mathf.Abs(Vector3.Dot(rigidbody.velocity, physics.chassis.groundNormal)) / rigidbody.velocity.magnitude;
			float xzAngle = Vector3.Angle(physics.chassis.groundNormal, transform.up);
			
			// Both vectors are projected onto the ground plane so yAngle measures heading against
			// travel only; near 0° or near 180° passes, so landing backwards also counts.
			Vector3 velocity = rigidbody.velocity - Vector3.Dot(rigidbody.velocity, physics.chassis.groundNormal) * physics.chassis.groundNormal;
			Vector3 carForward = transform.forward - Vector3.Dot(transform.forward, physics.chassis.groundNormal) * physics.chassis.groundNormal;
			
			float yAngle = Vector3.Angle(velocity, carForward);

			Debug.DrawRay(transform.position, physics.chassis.groundNormal, Color.red, 5);
			Debug.DrawRay(transform.position, transform.up, Color.magenta, 5);
			Debug.DrawRay(transform.position, velocity.normalized, Color.green, 5);
			Debug.DrawRay(transform.position, carForward.normalized, Color.magenta, 5);

			if (xzAngle < maxXZAngleForCleanLanding) {
				if (yAngle < maxYAngleForCleanLanding || 180 - yAngle < maxYAngleForCleanLanding) {
					if (verticalVelocity < maxVerticalVelcocityFactorForCleanLanding) {
						currentCombo.DoTrick(TrickType.Cleanlanding);
					}
				}
			}
		}

		// Ending first sends the landing's tricks into the multiplier; the new combo can catch a
		// drift right after landing.
		EndCombo();

		StartCombo();
    }

    /// <summary>
    /// Combines steering turnSpeed scaled by the step with local angular velocity; dividing spin by
    /// 180 and flips by 360 matches UpdateTrickInfo, which reads spin in half turns and flips in
    /// whole turns. Positive local x rotation counts as a front flip.
    /// </summary>
    void InAir() {
        Vector3 inputVelocity = physics.steering.turnSpeed;
        Vector3 angularVelocity = transform.InverseTransformDirection(rigidbody.angularVelocity);
        Vector3 velocity = inputVelocity * Time.fixedDeltaTime + angularVelocity;

        currentCombo.DoTrick(TrickType.Spin, Mathf.Abs(velocity.y) / 180f);

        if (velocity.x > 0)
            currentCombo.DoTrick(TrickType.Frontflip, Mathf.Abs(velocity.x) / 360f);
        else
            currentCombo.DoTrick(TrickType.Backflip, Mathf.Abs(velocity.x) / 360f);

		currentCombo.DoTrick(TrickType.Airtime, Time.fixedDeltaTime);
    }

    void OnGround() {
		// Drift grows by the distance covered this step, which is also added to the player's
		// lifetime drift total.
		if (physics.chassis.skidding) { // driving
			currentCombo.DoTrick(TrickType.Drift, rigidbody.velocity.magnitude * Time.fixedDeltaTime);
			PlayerManager.SP.totalDriftDistance += rigidbody.velocity.magnitude * Time.fixedDeltaTime;
		}
    }

    /// <summary>
    /// The first line lists the newest scoring combo's tricks; the second lists older combos, one
    /// per line.
    /// </summary>
    void PrintSequence()
    {
		int origPrintedTricks = printedTricks;
        printedTricks = 0;

        string firstLine = string.Empty;
        string secondLine = string.Empty;

        if (currentSequence.score != 0) {

            // printing
            int maxComboNumber = 4;
            int comboCount = 0;

            // Walking backwards puts the newest combo on the first line.
            for (int i = currentSequence.combos.Count - 1; i >= 0; i--) {
				
                Combo combo = currentSequence.combos[i];
                bool comboScored = false;

                if (combo.score != 0) {
                    foreach (Trick trick in combo.tricks) {
                        if (trick.score != 0) { // check if there is something in the combo
                            comboScored = true;

							if (comboCount == 0) {
                                firstLine += trick.trickString + " + ";
								++printedTricks;
							}
							else {
                                secondLine += trick.trickString + " + ";
                            }

                        }
                    }

                    if (comboScored) { //remove extra symbols
						if (comboCount == 0) {
							// Dropping two characters turns "A + B + " into "A + B ".
							firstLine = firstLine.Remove(firstLine.Length - 2);
						}
						else {
                            secondLine = secondLine.Remove(secondLine.Length - 2);
                            secondLine += '\n';
                        }
                    }

                }

                // go to next line
                if (comboScored) {
					// From the fifth scoring combo on, the line just added is cut back to the
					// previous newline and replaced by "...", so the second line holds at most
					// three older combos.
					comboCount++;
                    if (comboCount > maxComboNumber) {
                        secondLine = secondLine.Remove(secondLine.Length - 1);
                        secondLine = secondLine.Substring(0, secondLine.LastIndexOf('\n')+1);
                        secondLine += "...";
                    }
				}
            }
        }
		
		// Both figures below use the integer multiplier: a 700-point combo at 2.8 shows 1400.
		int lastComboScore = 0;
		for (int i = currentSequence.combos.Count - 1; i >= 0; i--) { //find last nonzero combo score
			if (lastComboScore == 0)
				lastComboScore = currentSequence.combos[i].score;
		}
		
		// Pops the text only when the newest combo line gained a trick since the last call.
		if (printedTricks > origPrintedTricks) {
			GameGUI.SP.PopStuntText();
		}
		GameGUI.SP.UpdateStuntText(lastComboScore * (int)trickMultiplier, currentSequence.score * (int)trickMultiplier, firstLine, secondLine);
    }

    /// <summary>
    /// Most cases recompute score from the accumulated amount: spin 0.8 gives 100 and "180"; drift
    /// 73.4 m gives 73 once past 50; airtime 1.37 s gives 137 once past 1 s; 1.6 flips round to 2
    /// for 1000. Drift and airtime keep their previous score below their thresholds.
    /// </summary>
    void UpdateTrickInfo(Trick trick, Combo comboTrickIsPartOf) {

        switch (trick.trickType) {
            case TrickType.Spin:
                trick.score = ((int)(trick.amount + 0.25f)) * 100;
				trick.trickString = "" + ((180 * trick.score / 100)) + " " + Language.Get("STUNT_SPIN", "Game");
                break;
            case TrickType.Drift:
                if(trick.amount > 50) {
                    trick.score = (int)(trick.amount);
                }
				trick.trickString = trick.score.ToString("N0") + "m " + Language.Get("STUNT_DRIFT", "Game");
                break;
            case TrickType.Airtime:
                if(trick.amount > 1) {
                    trick.score = (int)(trick.amount * 100);
                }
				trick.trickString = trick.amount.ToString("N1")+"s " + Language.Get("STUNT_AIRTIME", "Game");
                break;
            case TrickType.Frontflip:
                int numFlips = (int)(trick.amount + 0.5f);
                trick.score = numFlips * 500;
				trick.trickString = numFlips + "x " + Language.Get("STUNT_FF", "Game");
                break;
            case TrickType.Backflip:
                int numBackFlips = (int)(trick.amount + 0.5f);
                trick.score = numBackFlips * 500;
				trick.trickString = numBackFlips + "x " + Language.Get("STUNT_BF", "Game");
                break;
            case TrickType.Cleanlanding:
                // This combo score is from the previous refresh, since UpdateComboInfo assigns it
                // after the loop.
                if(comboTrickIsPartOf != null)
                    if(comboTrickIsPartOf.score != 0) {
                        trick.score = 500;
						trick.trickString = Language.Get("STUNT_CLEAN", "Game");
					}
				break;
			case TrickType.Reverse:
                if (comboTrickIsPartOf != null)
                    if (comboTrickIsPartOf.score != 0) {
                        trick.score = 250;
						trick.trickString = Language.Get("STUNT_REVERSE", "Game");
					}
				break;
			case TrickType.Gap:
				//nothing, is made its own combo on creation
				break;
			default:
                Debug.LogWarning("Help! I don't have a scoring formula yet for " + trick.trickType.ToString());
                break;
        }
    }

    /// <summary>
    /// Sums freshly rescored tricks and assigns the combo score only after all are updated.
    /// </summary>
    void UpdateComboInfo(Combo combo) {
        int comboScore = 0;

        foreach (Trick trick in combo.tricks) {
            UpdateTrickInfo(trick, combo);
            comboScore += trick.score;
        }

        combo.score = comboScore;
    }

    /// <summary>
    /// Each sequence refresh rescores every trick of every combo, so callers need only this.
    /// </summary>
    void UpdateSequenceInfo(Sequence seq) {
        int sequenceScore = 0;
        foreach (Combo combo in seq.combos)
        {
            UpdateComboInfo(combo);
            sequenceScore += combo.score;
        }
        seq.score = sequenceScore;
    }
	
	#endregion

	void OnCollisionStay(Collision collision) {
		colliding = true;
		
        // Contact accumulates only while airborne; past one second the combo is emptied, ended and
        // resetMode is set.
        if (physics != null && !physics.chassis.onGround)
            if (GameUtils.IsLocalPlayer(photonView, false)) {
				collisionTime += Time.fixedDeltaTime;
				if (collisionTime > 1) {
					if (currentCombo != null) {
						currentCombo.score = 0;
						currentCombo.tricks.Clear();

						// Clearing first means the multiplier, tag event and achievements get
						// nothing from this combo.
						EndCombo();
						UpdateSequenceInfo(currentSequence);
						PrintSequence();
					}

					physics.stunting.resetMode = true;
                }
            }
    }
	
	public int GetRealtimeScore() {
		// Example: 12000 paid plus a 900-point open sequence at 2.3 returns 13800.
		return totalScore + currentSequence.score * (int)trickMultiplier;
	}
}
