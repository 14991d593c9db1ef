/*
 * Empty event skeleton: it does nothing at start or on updates, and at the end it passes 1 to
 * CheckSPWin.
 */
using UnityEngine;

public class Event__Template : BaseEvent
{
    public override void EventStart()
    {
    
    }

    public override void EventFixedUpdate()
    {
    
    }

    public override void EventUpdate()
    {

    }

    public override void EventEnd(PhotonPlayer winner)
    {
        CheckSPWin(1);
    }
}
