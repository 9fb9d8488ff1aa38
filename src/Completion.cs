/*
 * Keeps a static 2×3×20 grid of finished levels, one flag per mode, difficulty and level, and
 * derives all progress from it. FinishLevel marks a level and reports any plane the change unlocks
 * by comparing IsPlaneUnlocked before and after. The unlock rules read the grid through Value,
 * which takes 1-based level numbers. Percentage and GlobalCompletionString count flags to build
 * the ScreenMessage1 text. SaveData flattens the grid in mode, difficulty, level order, and Load
 * reads a flat array back in that same order, so the two must stay in step.
 */
using System;
using System.Collections.Generic;

namespace Missile_Escape___x86
{
    public class Completion
    {
        public const int nbModes = 2, nbDifficulty = 3, nbLevels = 20;
        /// <summary>
        /// Total flag count, 2 × 3 × 20 = 120; it sizes the save array and is the global percentage
        /// denominator.
        /// </summary>
        public const int valueLength = nbModes * nbDifficulty * nbLevels;     // 2 modes, 3 difficulties in each, 20 levels
        /// <summary>
        /// Built at type load, so every level reads unfinished until Load or FinishLevel sets
        /// flags.
        /// </summary>
        private static bool[, ,] values = InitializeValues();      // modes, difficulty, levels

        public static bool[, ,] InitializeValues()
        {
            bool[, ,] values = new bool[nbModes, nbDifficulty, nbLevels];
            for (int mode = 0; mode < nbModes; mode++)
            {
                for (int difficulty = 0; difficulty < nbDifficulty; difficulty++)
                {
                    for (int level = 0; level < nbLevels; level++)
                    {
                        values[mode, difficulty, level] = false;
                    }
                }
            }
            return values;
        }

        public static bool Value(int mode, int difficulty, int level)
        {
            // Levels are 1-based here: level 1 reads index 0 and level 20 reads index 19; level 0
            // or 21 throws out of range.
            return values[mode, difficulty, level - 1];
        }

        public static void FinishLevel(int mode, int difficulty, int level, out bool newPlaneJustUnlocked, out int planeUnlockedNumber)
        {
            // Snapshot of every plane's unlock state taken before the flag changes, so the loop
            // below can spot planes that only this finish unlocked.
            List<bool> planesUnlockedOld = new List<bool>();
            for(int i = 0; i<Plane.Textures.Length; i++)
            {
                planesUnlockedOld.Add(IsPlaneUnlocked(i));
            }
            // Finishing an already finished level changes nothing, so no plane is reported as
            // newly unlocked.
            values[mode, difficulty, level - 1] = true;
            planeUnlockedNumber = -1;
            newPlaneJustUnlocked = false;
            for (int i = 0; i < Plane.Textures.Length; i++)
            {
                // If one finish unlocks several planes, the flag is set and the highest index
                // wins, since later matches overwrite planeUnlockedNumber.
                if (planesUnlockedOld[i] == false && IsPlaneUnlocked(i))
                {
                    newPlaneJustUnlocked = true;
                    planeUnlockedNumber = i;
                }
            }
        }

        public static string Percentage(int mode, int difficulty)
        {
            float percentage = 0;
            for (int level = 1; level <= nbLevels; level++)
            {
                if (Value(mode, difficulty, level))
                {
                    percentage++;
                }
            }
            // Example: 7 of 20 finished gives 7/20 × 100 = 35, shown as "35%"; 1 finished gives 5,
            // padded to "05%"; all 20 give "100%".
            return ((percentage / nbLevels) * 100).ToString("00") + "%";
        }

        public static string ScreenMessage1
        {
            get
            {
                string message = "";
                for (int mode = 0; mode < nbModes; mode++)
                {
                    message += Maximinus.Utils.newLine;
                    message += GameMode.Get((GameMode.ID) mode).Name + Maximinus.Utils.newLine;
                    for (int difficulty = 0; difficulty < nbDifficulty; difficulty++)
                    {
                        message += "  " + GameMenus.DifficultyStringFixedWidth(difficulty) + "[ ";
                        for (int i = 1; i <= 19; i++)
                        {
                            message += " ";
                        }
                        message += " ] " + Percentage(mode, difficulty) + Maximinus.Utils.newLine;
                    }
                }
                message += Maximinus.Utils.newLine + GlobalCompletionString;
                return message;
            }
        }

        public static string ScreenMessage2
        {
            get
            {
                string message = "";
                return message;
            }
        }

        private static string GlobalCompletionString
        {
            get
            {
                float globalPercentage = 0;
                for (int mode = 0; mode < nbModes; mode++)
                {
                    for (int difficulty = 0; difficulty < nbDifficulty; difficulty++)
                    {
                        for (int level = 0; level < nbLevels; level++)
                        {
                            if (values[mode, difficulty, level])
                            {
                                globalPercentage++;
                            }
                        }
                    }
                }
                // Counts finished flags over all 120 cells; 30 finished gives 30/120 × 100 = 25,
                // shown as "25 %".
                return "               Global : " + ((globalPercentage / valueLength) * 100).ToString("0") + " %";
            }
        }

        /// <summary>
        /// Plane 0 is always available, and planes 1 to 5 each unlock when any one of the listed
        /// levels is finished. Any other index throws, so loops over Plane.Textures reach the throw
        /// if it holds more than six entries.
        /// </summary>
        public static bool IsPlaneUnlocked(int planeNum)
        {
            switch (planeNum)
            {
                case 0:
                    return true;
                case 1:
                    return Value((int)GameMode.ID.Campaign, (int)UserData.Settings.DifficultyValues.Easy, 5) || Value((int)GameMode.ID.Campaign, (int)UserData.Settings.DifficultyValues.Medium, 3);
                case 2:
                    return Value((int)GameMode.ID.Survival, (int)UserData.Settings.DifficultyValues.Easy, 5) || Value((int)GameMode.ID.Survival, (int)UserData.Settings.DifficultyValues.Medium, 3);
                case 3:
                    // Passing nbLevels means the last level, 20, of that difficulty.
                    return Value((int)GameMode.ID.Campaign, (int)UserData.Settings.DifficultyValues.Easy, nbLevels) || Value((int)GameMode.ID.Campaign, (int)UserData.Settings.DifficultyValues.Medium, nbLevels);
                case 4:
                    return Value((int)GameMode.ID.Survival, (int)UserData.Settings.DifficultyValues.Easy, 12) || Value((int)GameMode.ID.Survival, (int)UserData.Settings.DifficultyValues.Medium, 10) ||
                        Value((int)GameMode.ID.Survival, (int)UserData.Settings.DifficultyValues.Hard, 10);
                case 5:
                    return Value((int)GameMode.ID.Campaign, (int)UserData.Settings.DifficultyValues.Hard, nbLevels);
            }
            throw new Exception("plane num unsupported : " + planeNum);
        }

        public static List<Microsoft.Xna.Framework.Color> PlaneUnlockInfoColor
        {
            get
            {
                List<Microsoft.Xna.Framework.Color> planeUnlockInfoColor = new List<Microsoft.Xna.Framework.Color>();
                for (int i = 0; i < Plane.Textures.Length; i++)
                {
                    Microsoft.Xna.Framework.Color color;
                    if (IsPlaneUnlocked(i))
                    {
                        color = Microsoft.Xna.Framework.Color.White;
                    }
                    else
                    {
                        // Locked planes get black at alpha 128, a half-transparent dark tint, and
                        // unlocked ones plain white.
                        color = new Microsoft.Xna.Framework.Color(Microsoft.Xna.Framework.Color.Black, (byte)128);
                    }
                    planeUnlockInfoColor.Add(color);
                }
                return planeUnlockInfoColor;
            }
        }

        public static bool[] SaveData
        {
            get
            {
                // Flat index is mode × 60 + difficulty × 20 + level index, e.g. mode 1, difficulty
                // 2, level index 4 lands at 104.
                bool[] saveData = new bool[valueLength];
                int index = 0;
                for (int mode = 0; mode < nbModes; mode++)
                {
                    for (int difficulty = 0; difficulty < nbDifficulty; difficulty++)
                    {
                        for (int level = 0; level < nbLevels; level++)
                        {
                            saveData[index++] = values[mode, difficulty, level];
                        }
                    }
                }
                return saveData;
            }
        }

        /// <summary>
        /// Reads flags in the same nested order SaveData writes them; newData needs at least
        /// valueLength entries, and any extra entries are ignored.
        /// </summary>
        public static void Load(bool[] newData)
        {
            int i = 0;
            for (int mode = 0; mode < nbModes; mode++)
            {
                for (int difficulty = 0; difficulty < nbDifficulty; difficulty++)
                {
                    for (int level = 0; level < nbLevels; level++)
                    {
                        values[mode, difficulty, level] = newData[i++];
                    }
                }
            }
        }
    }
}
