/*
 * Holds one car's shop and unlock state. isNew reports a car the player may now unlock, and
 * buyMaxLevelCost prices the part of the car level not yet reached.
 */
using UnityEngine;

public class CarInfo
{
    public int carNR;
    public int cost = 1000;
    public bool unlocked;
    public int levelNeeded = 1;
    public bool wasJustUnlocked = true;
    public float topSpeedCounter;
    public float accelCounter;
    public float handlingCounter;
    public float boostCounter;
    public bool canBePurchased;
    public CarSpecialUnlockType specialUnlockType;
    public bool lockedOnWeb;
    public bool isNew
    {
        get
        {
            // True only while the car is locked, still flagged, within the player's level and has
            // no special unlock type; on the web player it also needs lockedOnWeb off.
            return !unlocked && wasJustUnlocked && levelNeeded <= PlayerManager.SP.GetPlayerLevel() && specialUnlockType == CarSpecialUnlockType.None && (!lockedOnWeb || !Application.isWebPlayer);
        }
    }

    public int buyMaxLevelCost
    {
        get
        {
            float carLevel = GameUtils.GetCarLevel(this);

            // With cost 1000 and a car level of 0.3, 1000*2*0.7 gives 1400, and the line below
            // rounds that up to 1500; the int cast truncates before rounding.
            int price = (int)(cost * 2 * (1f - carLevel));
            //round it up so its a visible rounded number
            price = (int)Mathf.Ceil(price / 500f) * 500;
            return price;
        }
    }
}
