/*
 * Defines the game modes as two shared static instances, each holding a display name, whether
 * missiles reset between levels and a success time in seconds. Get finds a mode by its ID through
 * a linear search of list.
 */
using System;

namespace Missile_Escape___x86
{
    public class GameMode
    {
        public enum ID { Campaign, Survival };

        public ID id;
        public string Name;
        public bool ResetMissilesBetweenLevels;
        public float TimeForSuccesSeconds;

        public static GameMode Campaign = new GameMode(ID.Campaign,
            "Missions",             //     Name
            true,                   //     ResetMissilesBetweenLevels
            10);                    //     TimeForSuccesSeconds

        public static GameMode Survival = new GameMode(ID.Survival,
           "Survival",             //     Name
           false,                   //     ResetMissilesBetweenLevels
           5);                    //     TimeForSuccesSeconds

        /// <summary>
        /// Static initializers run in textual order, so Campaign and Survival must be declared
        /// above this line or the array would hold nulls.
        /// </summary>
        public static GameMode[] list = {Campaign, Survival};

        public static GameMode Get(ID id)
        {
            foreach (GameMode gm in list)
            {
                if (gm.id == id)
                {
                    return gm;
                }
            }
            // Only reached for an ID with no matching entry in list.
            throw new Exception("game mode " + id + " not found");
        }

        public GameMode(ID id, string name, bool reset, float timeSeconds)
        {
            this.id = id;
            Name = name;
            ResetMissilesBetweenLevels = reset;
            TimeForSuccesSeconds = timeSeconds;
        }
    }
}
