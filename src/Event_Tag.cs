/*
 * Runs a timed tag event over the props under the stunt objects root. Props touched during a stunt
 * combo are remembered with a timestamp. When the combo ends, every remembered prop whose best
 * recorded combo score the new combo equals or beats is claimed, and the claim is sent to the
 * other clients, which raise their own bars and give up those props. The score is the count of
 * props owned right now, so it rises on claims and falls on steals.
 */
using UnityEngine;
using System.Collections.Generic;

public class Event_Tag : BaseEvent
{
    private int numStuntProps;
    /// <summary>
    /// A prop's position in this list is its id in every array and in network messages, so all
    /// clients must collect the renderers in the same order.
    /// </summary>
    private List<Transform> allStuntProps;
    /// <summary>
    /// Best combo score that has claimed each prop; it stays 0 until the prop is first claimed.
    /// </summary>
    private float[] maxScore;
    /// <summary>
    /// Prop ids touched in the current combo, kept in step with objectHitTime by position.
    /// </summary>
    private List<int> objectsHit = new List<int>();
    private List<float> objectHitTime = new List<float>();
    /// <summary>
    /// Seconds after its last touch that a prop is dropped while no combo is scoring.
    /// </summary>
    private float objectHitTimeOut = 5;
    private bool[] ownedByMe;
    private VehicleStunting playerStunting;

    public override void EventStart()
    {
        EventGUI.SP.SetScoreTabText(Language.Get("SCORETAB_TAG"));

        timeLeft = 180;
        playerStunting = GameManager.SP.GetPlayer().GetComponent<VehicleStunting>();
        SetupSingleplayer(6, 2, Language.Get("EVENT_LOST_SINGLEPLAYER"));
        ResetStats();
    }

    void ResetStats()
    {
        // Each renderer under the root counts as one prop, so an object with several renderers
        // yields several entries.
        Renderer[] allrends = EventManager.SP.stuntObjectsRoot.GetComponentsInChildren<Renderer>();
        numStuntProps = allrends.Length;
        allStuntProps = new List<Transform>();
        maxScore = new float[numStuntProps];
        ownedByMe = new bool[numStuntProps];
        for (int i = 0; i < numStuntProps; i++)
        {
            allStuntProps.Add(allrends[i].transform);
            maxScore[i] = 0;
            ownedByMe[i] = false;
        }
    }

    public override void EventUpdate()
    {
        // Expiry runs only while no combo is scoring, so a running combo keeps the props it
        // touched.
        if (playerStunting.currentCombo == null || playerStunting.currentCombo.score == 0)
        {
            for (int i = 0; i < objectsHit.Count; i++)
            {
                if (Time.time > objectHitTime[i] + objectHitTimeOut)
                {
                    objectsHit.RemoveAt(i);
                    objectHitTime.RemoveAt(i);
                }
            }
        }

        if (IsSingleplayer())
        {
            EventGUI.SP.SetEventText(Language.Get("EVENTINFO_TAG_SP1") + " " + singlePlayerGoal +
                                   "  " + Language.Get("EVENTINFO_TAG_SP2") + " " + Language.Get("TIME_LEFT")+": ",
                                   (int)timeLeft);
        }
        else
        {
            EventGUI.SP.SetEventText(Language.Get("EVENTINFO_TAG")+" " + Language.Get("TIME_LEFT") + ": ", (int)timeLeft);
        }

        Achievements.SP.CheckAchievement(Achievement.TAGGED_25_OBJECTS, currentScore >= 25);
    }

    public void ComboEnded(int comboScore)
    {
        // A disabled event or an empty combo claims nothing and leaves the touched list as it is.
        if (comboScore == 0 || !enabled)
        {
            return;
        }
        List<int> claimedObjects = new List<int>();
        int newProps = 0, stolenProps = 0, unbeatenProps=0, highestscore=0;
        foreach (int objecthit in objectsHit)
        {
            // Ties go to the newcomer: a prop at 300 is claimed by a 300 or a 500 combo, and its
            // bar becomes that score.
            if (comboScore >= maxScore[objecthit])
            {
                claimedObjects.Add(objecthit);
                SetColorOfObject(allStuntProps[objecthit], new Color(0.5f, 1, 0));
                if (ownedByMe[objecthit] == false)
                {
                    ownedByMe[objecthit] = true;
                    newProps++;
                    // A bar above 0 on a prop this player doesn't own means someone else had
                    // claimed it, so taking it counts as a steal.
                    if (maxScore[objecthit] > 0)
                    {
                        stolenProps++;
                    }
                }
                maxScore[objecthit] = comboScore;
            }
            else
            {
                // Only props held by others are reported, with the highest bar among them as the
                // score to beat; bars 300 and 800 report 800.
                if (ownedByMe[objecthit] == false)
                {
                    unbeatenProps++;
                    if (maxScore[objecthit] > highestscore)
                    {
                        highestscore = (int)maxScore[objecthit];
                    }
                }
            }
        }
        objectsHit.Clear();
        objectHitTime.Clear();

        // Claim feedback takes priority; the score-needed hint shows only when nothing new was
        // claimed.
        if (newProps > 0)
        {
            currentScore += newProps;
            string feedback = Language.Get("EVENT_TAGGED") + " " + newProps + " " + Language.Get("EVENT_TAGGED_2");
            
            if (stolenProps > 0)
            {
                feedback += " (" + stolenProps + " " + Language.Get("EVENT_STOLEN") + ")";
            }
            EventGUI.SP.ShowFeedback(feedback, new Color(0.5f, 1, 0), 3);
            AudioManager.SP.PlaySound("tag");
        }
        else if (unbeatenProps>0)
        {
            EventGUI.SP.ShowFeedback(Language.Get("EVENT_TAG_SCORENEEDED") + " " + highestscore.ToString("N0") + " "+Language.Get("EVENT_TAG_SCORENEEDED_2"), new Color(0.95f, 0.1f, 0.1f), 4.5f);
        }

        // Props already owned but beaten again raise their bar too, so they are sent as well.
        int[] claimedIndices = claimedObjects.ToArray();
        if (claimedIndices.Length > 0 && PhotonNetwork.connected)
        {
            photonView.RPC("ObjectsClaimed", PhotonTargets.Others, comboScore, claimedIndices);
        }
    }

    [RPC]
    void ObjectsClaimed(int newScore, int[] propsList, PhotonMessageInfo info)
    {
        int loseProps = 0;
        if (propsList == null)
        {
            return;
        }
        foreach (int obj in propsList)
        {
            // Indices outside this client's prop list are skipped.
            if (obj < 0 || obj >= numStuntProps)
            {
                continue;
            }
            // The same tie rule as a local claim applies, so an equal remote score takes the prop
            // from this player.
            if (newScore >= maxScore[obj])
            {
                if (enabled) SetColorOfObject(allStuntProps[obj], new Color(0.95f, 0.1f, 0.1f));
                maxScore[obj] = newScore;
                if (ownedByMe[obj])
                {
                    ownedByMe[obj] = false;
                    loseProps++;
                }
            }
        }
        if (loseProps > 0)
        {
            // Each lost prop removes the one point its claim gave.
            currentScore -= loseProps;
            EventGUI.SP.ShowFeedback(GameManager.SP.GetName(info.sender) + " " + Language.Get("EVENT_STOLE") + " " + loseProps + " " + Language.Get("EVENT_STOLE_2"), new Color(0.95f, 0.1f, 0.1f), 3);
            AudioManager.SP.PlaySound("tag-stolen");
        }
    }
    
    public override void EventEnd(PhotonPlayer winner)
    {
        if (GameUtils.IsMobile())
        {
            PlatformQualitySettings.SetMobileShader();
        }
        if (playerStunting != null)
        {
            playerStunting.EndCombo();
        }
        else
        {
            Debug.LogError("eventtag has a null playerstunting: eventend is called but eventstart was nevr called!? :S");
        }
        // Judged after the last combo, whose props count.
        CheckSPWin((int)currentScore);
        EventGUI.SP.SetEventText(Language.Get("EVENT_DONE"));
        EventGUI.SP.SetEventAnnouncement(Language.Get("EVENT_FINALSCORE")+": " + currentScore);

        foreach (Transform obj in allStuntProps)
        {
            SetColorOfObject(obj, Color.white);
        }

        if (EventManager.SP.ranking == 1 && (!IsSingleplayer() || WonSingleplayer()))
        {
            AudioManager.SP.PlaySound("eventwon");
        }
        else
        {
            AudioManager.SP.PlaySound("event-done");
        }
    }

    public void SetColorOfObject(Transform objectToColorize, Color color)
    {
        // The shader is set on the shared material, which every renderer using it sees, while the
        // colour goes to each of this renderer's own material instances.
        objectToColorize.renderer.sharedMaterial.shader = Shader.Find("Diffuse");
        foreach (Material mat in objectToColorize.renderer.materials)
        {
            mat.color = color;
        }
    }

    void OnObjectHit(Transform newObjectHit)
    {
        // Terrain touches never count; other objects count only if they are one of the props.
        if (!newObjectHit.GetComponent<TerrainCollider>())
        {
            int newObj = allStuntProps.IndexOf(newObjectHit);
            if (newObj!=-1)
            {
                // A prop touched again keeps its single entry and only refreshes its time,
                // restarting its expiry.
                int indexOf = objectsHit.IndexOf(newObj);
                if (indexOf == -1)
                {
                    objectsHit.Add(newObj);
                    objectHitTime.Add(Time.time);
                }
                else
                {
                    objectHitTime[indexOf] = Time.time;
                }
            }
        }
    }

    public override int GetPlayerReward()
    {
        // Integer division pays 1000 per full five props: 12 props give 2 × 1000 = 2000, and 4
        // props give 0.
        int rewardMultiplier = (int)currentScore / 5;
        return rewardMultiplier * 1000;
    }
}
