/*
 * Builds the lists of characters, character tints and tracks a player may choose from. Defaults
 * always go in, and each unlockable goes in only when the saved count of unlocked levels reaches
 * its threshold, while a parallel list keeps every entry. LoadUnlockables must run after
 * RunnerGame.levelsUnlockedData is available and before anything indexes these lists. Each call
 * replaces the lists, so it can rebuild them after more levels open.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;

namespace Spacewar
{
    public class Unlockables // This class takes lists of characters tracks and colors and loads the unlocked ones into a dynamic list
    {
        static string[] defaultCharacters = { "Male", "Female" };
        static string[] unlockableCharacters = { "Ben", "Katie", "Bean", "Zombie", "Ninja", "Pirate", "Robot", "Cheetah", "Pingas"};

        static string[] defaultTracks = { "cement", "grass" };
        static string[] unlockableTracks = { "asphalt", "water", "space", "lava" };

        static Color[] defaultCharacterColors = { Color.Red, Color.Green, Color.Blue, Color.Yellow, Color.Violet };
        static Color[] unlockableCharacterColors = { Color.White, Color.PowderBlue, new Color(75, 50, 50), Color.LightSteelBlue, Color.Orange, Color.PapayaWhip, Color.Silver, Color.LemonChiffon, Color.Gray, Color.Brown, Color.DarkOrange, Color.Firebrick, Color.AntiqueWhite, Color.DarkSlateBlue };

        /// <summary>
        /// The filtered lists keep array order with locked entries removed, so an index into them
        /// shifts as items unlock. The all- lists keep the full order, with defaults first.
        /// </summary>
        public static List<string> characters;
        public static List<string> allCharacters;

        public static List<string> tracks;
        public static List<string> allTracks;

        public static List<Color> characterColors;
        public static List<Color> allCharacterColors;
        /// <summary>
        /// Each category fills its filtered and full list in one pass with defaults first, so the
        /// leading entries of both lists match.
        /// </summary>
        public static void LoadUnlockables()
        {

            characters = new List<string>();
            allCharacters = new List<string>();
            foreach (string s in defaultCharacters)
            {
                characters.Add(s);
                allCharacters.Add(s);
            }
            foreach (string s in unlockableCharacters)
            {
                if (IsCharacterUnlocked(s))
                    characters.Add(s);
                allCharacters.Add(s);
            }

            characterColors = new List<Color>();
            allCharacterColors = new List<Color>();
            foreach (Color c in defaultCharacterColors)
            {
                characterColors.Add(c);
                allCharacterColors.Add(c);
            }
            foreach (Color c in unlockableCharacterColors)
            {
                if (IsCharacterColorUnlocked(c))
                    characterColors.Add(c);
                allCharacterColors.Add(c);
            }

            tracks = new List<string>();
            allTracks = new List<string>();
            foreach (string s in defaultTracks)
            {
                tracks.Add(s);
                allTracks.Add(s);
            }
            foreach (string s in unlockableTracks)
            {
                if (IsTrackUnlocked(s))
                    tracks.Add(s);
                allTracks.Add(s);
            }
        }
        /// <summary>
        /// Names not listed keep threshold 0, so they count as unlocked whenever LevelsUnlocked is
        /// at least 0. For example, with 5 levels unlocked, a folder mapped to 3 is available and
        /// one mapped to 6 is not.
        /// </summary>
        static bool IsCharacterUnlocked(string characterFolder)
        {
            int characterLevel = 0;
            if (characterFolder == "Bean") { characterLevel = 3; }
            else if (characterFolder == "Ninja") { characterLevel = 1; }
            else if (characterFolder == "Zombie") { characterLevel = 4; }
            else if (characterFolder == "Pirate") { characterLevel = 9; }
            else if (characterFolder == "Robot") { characterLevel = 6; }
            else if (characterFolder == "Ben") { characterLevel = 10; }
            else if (characterFolder == "Pingas") { characterLevel = 12; }
            else if (characterFolder == "Katie") { characterLevel = 7; }
            else if (characterFolder == "Cheetah") { characterLevel = 18; }

            // The comparison is inclusive, so reaching the threshold level is enough.
            if (RunnerGame.levelsUnlockedData.LevelsUnlocked >= characterLevel)
                return true;
            return false;
        }
        /// <summary>
        /// Uses the same threshold rule as characters. With 9 levels unlocked, three of the four
        /// unlockable tracks qualify, and the one needing 10 stays locked.
        /// </summary>
        static bool IsTrackUnlocked(string trackFolder)
        {
            int trackLevel = 0;
            if (trackFolder == "space") { trackLevel = 5; }
            else if (trackFolder == "water") { trackLevel = 9; }
            else if (trackFolder == "lava") { trackLevel = 10; }
            else if (trackFolder == "asphalt") { trackLevel = 2; }

            if (RunnerGame.levelsUnlockedData.LevelsUnlocked >= trackLevel)
                return true;
            return false;
        }
        /// <summary>
        /// Color is compared by value, so the constructed colour matches the array entry with the
        /// same components. Every unlockable tint has an entry here; one added to the array without
        /// an entry would get threshold 0 and be available from the start.
        /// </summary>
        static bool IsCharacterColorUnlocked(Color characterColor)
        {
            int colorLevel = 0;
            if (characterColor == Color.White) { colorLevel = 2; }
            else if (characterColor == Color.PowderBlue) { colorLevel = 3; }
            else if (characterColor == Color.LightSteelBlue) { colorLevel = 5; }
            else if (characterColor == Color.Silver) { colorLevel = 6; }
            else if (characterColor == Color.Firebrick) { colorLevel = 7; }
            else if (characterColor == new Color(75, 50, 50)) { colorLevel = 8; }
            else if (characterColor == Color.PapayaWhip) { colorLevel = 9; }
            else if (characterColor == Color.LemonChiffon) { colorLevel = 10; }
            else if (characterColor == Color.Orange) { colorLevel = 11; }
            else if (characterColor == Color.DarkSlateBlue) { colorLevel = 12; }
            else if (characterColor == Color.DarkOrange) { colorLevel = 13; }
            else if (characterColor == Color.Gray) { colorLevel = 15; }
            else if (characterColor == Color.Brown) { colorLevel = 16; }
            else if (characterColor == Color.AntiqueWhite) { colorLevel = 17; }

            if (RunnerGame.levelsUnlockedData.LevelsUnlocked >= colorLevel)
                return true;
            return false;
        }
    }
}
