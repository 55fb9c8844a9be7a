/*
 * Holds one shared, lazily created list of power-up records. CreatePowerUp fills a record, gives
 * it a new GameObject named after its type and placed at its position, then appends it. Clear
 * destroys each record's object and empties the list.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds the power-ups lying in the arena during a battle (created from CreatePowerUpMessage
/// values) and clears them when a round or battle is left.
/// </summary>
public class PowerUpManager
{
    public enum PowerUpType
    {
        SPEED,
        SHIELD,
        STAMINA,
        SPIRIT,
        /// <summary>
        /// Not a real type: its value, 4, is the number of types listed above it.
        /// </summary>
        NUMTYPES,
    }

    public class PowerUp
    {
        public int mId;
        public PowerUpType mType;
        public Vector3 mPos;
        public Vector3 mVel;
        public GameObject mObject;
    }

    private List<PowerUp> mPowerUps = new List<PowerUp>();

    #region Singleton
    static PowerUpManager s_Instance;
    public static PowerUpManager Instance { get { if (s_Instance == null) s_Instance = new PowerUpManager(); return s_Instance; } }
    #endregion

    public PowerUp CreatePowerUp(Vector3 pos, Vector3 vel, PowerUpType type, int id)
    {
        PowerUp powerUp = new PowerUp();
        powerUp.mId = id;
        powerUp.mType = type;
        powerUp.mPos = pos;
        powerUp.mVel = vel;
        // The object gets only a name such as "PowerUp_SHIELD" and the position, with no
        // components; mVel is stored in the record but not applied here.
        powerUp.mObject = new GameObject("PowerUp_" + type);
        powerUp.mObject.transform.position = pos;
        mPowerUps.Add(powerUp);
        return powerUp;
    }

    public int GetNumPowerUps()
    {
        return mPowerUps.Count;
    }

    public void Clear()
    {
        for (int i = 0; i < mPowerUps.Count; i++)
        {
            if (mPowerUps[i].mObject != null)
            {
                // Unity destroys the object at the end of the frame, but the list is emptied at
                // once.
                GameObject.Destroy(mPowerUps[i].mObject);
            }
        }
        mPowerUps.Clear();
    }
}
