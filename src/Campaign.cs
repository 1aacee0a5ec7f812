/*
 * Builds the campaign's fixed roster of computer opponents, one per level in list order. It also
 * builds a per-level unlock table from the saved count of unlocked levels. LoadCampaign fills both
 * static lists and must run before anything reads them; CampaignSelectionScreen, for example,
 * sizes its level list from levelUnlocked.Count. Each opponent bundles the text shown before its
 * race, its folder and tint, its pace, and the track and length of its race.
 * Unlockables.LoadUnlockables is called only after both lists are built, so it runs with them
 * already in place.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;

namespace Spacewar
{
    public class Campaign
    {
        /// <summary>
        /// Opponents in level order, so index 0 is level 1. Null until LoadCampaign runs, and
        /// replaced by a fresh list on each call.
        /// </summary>
        public static List<CampaignComputer> computerCharacters;

        /// <summary>
        /// Entry k is true when the saved unlocked-level count is at least k + 1. It holds one more
        /// entry than there are opponents: 19 for the 18 added below.
        /// </summary>
        public static List<bool> levelUnlocked;

        /// <summary>
        /// Settings for one computer opponent. Because it is a struct, a copy read out of the list
        /// doesn't change the stored entry.
        /// </summary>
        public struct CampaignComputer
        {
            public string name;

            public string chatter;

            public string characterFolder;

            public Color characterColor;

            /// <summary>
            /// Some calls below pass float literals such as 1.5f, which widen to double when stored
            /// here.
            /// </summary>
            public double stepsPerSecond;

            public string track;

            public int raceLength;

            public bool randomRace;

            public double randomFactor;

            public CampaignComputer(string iName, string iChatter, string iCharacterFolder, Color iCharacterColor, double iStepsPerSecond, string iTrack, int iRaceLength, bool iRandomRace, double iRandomFactor)
            {
                name = iName;

                chatter = iChatter;

                characterFolder = iCharacterFolder;

                characterColor = iCharacterColor;

                stepsPerSecond = iStepsPerSecond;

                track = iTrack;

                raceLength = iRaceLength;

                randomRace = iRandomRace;

                randomFactor = iRandomFactor;
            }
        }

        public static void LoadCampaign()
        {
            // A new list on each call, so loading twice doesn't duplicate opponents.
            computerCharacters = new List<CampaignComputer>();

            computerCharacters.Add(new CampaignComputer("Ninja", "You: I have finally found you!\nI will avenge the murder\nof my family!\nNinja: You'll have to catch me first.", "Ninja", Color.White, 4, "grass", 50, false, .01));

            computerCharacters.Add(new CampaignComputer("Random kid on the street", "Kid: Hey mister.\nWant to race?\nYou: Not right now I'm busy.\nKid: Pleeeeeease?\nYou: Maybe just once...", "Male", Color.White, 5, "asphalt", 100, false, .05));

            computerCharacters.Add(new CampaignComputer("Bean", "Beans Beans...\nI'm sick of the stereotype.\nYou humans are all so mean.\nNot every bean is high in protein.\n", "Bean", Color.PowderBlue, 1, "grass", 50, true, .1));

            computerCharacters.Add(new CampaignComputer("Zombie", "Announcers: AHHHH PLAGUE!!\nPLAYGOOOO!!!\nPLAYGOO AHHHH!\nYAH PLAYGU GAH!\nZombie: I like turtles.", "Zombie", Color.Red, 1.5f, "cement", 50, true, .01));

            computerCharacters.Add(new CampaignComputer("Bad Dude", "ALL YOUR BASE ARE BELONG\nTO US.", "Male", Color.LightSteelBlue, 6, "space", 100, false, .2));

            computerCharacters.Add(new CampaignComputer("Robot", "In 5000 BC alien robots\ndiscovered Earth and gave humans\nthe wheel in exchange for fire.\nThey said they would be back.", "Robot", Color.Silver, 6, "asphalt", 200, false, .01));

            computerCharacters.Add(new CampaignComputer("A Girl", "You're in kindergarten and you're\nenjoying recess.\nA girl tries to kiss you.\nShe has cooties. Run.", "Katie", Color.Firebrick, 9, "grass", 100, false, .05));

            computerCharacters.Add(new CampaignComputer("Bean", "With the price of gas rising\npeople are considering\nalternative sources for energy.\nYou people are so stupid.\nJust eat your broccoli.", "Bean", new Color(75, 50, 50), 1.5f, "cement", 100, true, .001));

            computerCharacters.Add(new CampaignComputer("Pirates", "Pirate: ARRR. Walk the plank.\nYou: Ok. I can walk on water!\nKW: Yo playername, I'm really happy\nfor you, I'mma let you finish but\nJesus had one of the best walks\non water of all time. Of all time!", "Pirate", Color.PapayaWhip, 1.5f, "water", 100, true, .05));

            computerCharacters.Add(new CampaignComputer("Jeff", "Hey nub.\nI'm 1337er than a heater.\n", "Ben", Color.LemonChiffon, 9, "lava", 200, false, .01));

            computerCharacters.Add(new CampaignComputer("Gordan", "You see a man running towards you.\nThen notice he is being chased by\nzombie like people with\ncrab like creatures on their heads.\nHe asks if you have a crowbar.", "Male", Color.Orange, 10, "asphalt", 400, false, .01));

            computerCharacters.Add(new CampaignComputer("Dr. Bean", "Dr. Bean: Snooping as usual I see.\nYou: I'm the fastest\nthing alive.", "Pingas", Color.White, 1.75, "asphalt", 100, true, .01));

            computerCharacters.Add(new CampaignComputer("Your Best Friend", "You and your best friend\nare being chased by a\ngroup of hungry lions.\nOne of you should be enough\nto satisfy their hunger.", "Katie", Color.DarkOrange, 11, "grass", 100, false, .01));

            computerCharacters.Add(new CampaignComputer("Bean", "I'm green but I'm not mean.\nI'm nicer than any person\nyou've ever seen. *licks lips*\nIf I don't get enough meat\nin my diet I get gas.", "Bean", Color.Green, 11, "grass", 800, false, .05));

            computerCharacters.Add(new CampaignComputer("Old Man", "You are playing frisby with\nyour dog and it goes over the\nfence into the neighbor's yard.\nOld Man: Get off my lawn!\nYou: *yawn*\nThe old man chases you with a stick.", "Ben", Color.Gray, 1.8, "grass", 200, true, .05));

            computerCharacters.Add(new CampaignComputer("Sarah", "It's so hot out.\nI would do anything 4\na swim in the pool.\nI have to rush to the fishery.\nkekeke", "Katie", Color.Brown, 14, "water", 50, false, .1));

            computerCharacters.Add(new CampaignComputer("Bean", "I'm the cream of the crop.\nI break records as\nI rise to the top.\nOnce I start running\nI just don't stop.", "Bean", Color.AntiqueWhite, 11, "asphalt", 1337, false, .01));

            computerCharacters.Add(new CampaignComputer("Cat", "You see a cat running towards\na keyboard in the distance.", "Cheetah", Color.Orange, 13.9, "grass", 400, false, .01));

            // Rebuilt from scratch each call, like computerCharacters above.
            levelUnlocked = new List<bool>();

            // Runs i from 1 to Count + 1 inclusive, adding Count + 1 flags. With 18 opponents and
            // a saved count of 3, entries 0 to 2 are true and entries 3 to 18 are false.
            for (int i = 1; i < computerCharacters.Count + 2; i++)
            {
                levelUnlocked.Add(IsLevelUnlocked(i));
            }

            Unlockables.LoadUnlockables();
        }

        /// <summary>
        /// True when the saved count reaches levelNumber. A count of 0 unlocks nothing, and level 1
        /// needs a count of at least 1.
        /// </summary>
        private static bool IsLevelUnlocked(int levelNumber)
        {
            if (RunnerGame.levelsUnlockedData.LevelsUnlocked >= levelNumber)
            {
                return true;
            }

            return false;
        }
    }
}
