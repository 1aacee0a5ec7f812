/*
 * Keeps per-race best-time tables and the campaign unlock count in XML files inside one storage
 * container, with in-memory copies held on RunnerGame. Each entry point first checks for a
 * connected storage device. If there is one, it calls its callback directly with a null result;
 * otherwise it asks the Guide to show the device selector, and that same callback receives the
 * chosen device before doing the file work. Loading fills RunnerGame.fastestTimeData in the order
 * of RunnerGame.BestTimesFileNames, and every later lookup relies on list index i belonging to
 * file name i. The static currentFileName carries the table to save or clear from the caller to
 * the callback.
 */
using System;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Storage;
using System.IO;
using System.Xml.Serialization;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Media;

namespace Spacewar
{
    public class Leaderboards
    {

        /// <summary>
        /// Set by SaveFastestTime and DeleteFastestTimes and read by the save and clear callbacks,
        /// since a selector callback receives no table name of its own. ClearFastestTimes does not
        /// set it, so it acts on whichever name was last stored here.
        /// </summary>
        public static string currentFileName = "";
        /// <summary>
        /// Holds one leaderboard as parallel arrays, where row k of PlayerName, FinishTime and
        /// DateRaced describe the same entry. FinishTime holds milliseconds as strings, which
        /// SaveFastestTime parses with double.Parse to compare. Public fields let XmlSerializer
        /// write and read the table.
        /// </summary>
        [Serializable]
        public struct FastestTimeData
        {
            public string[] PlayerName;
            public string[] FinishTime;
            public DateTime[] DateRaced;
            public int Count;

            /// <summary>
            /// Sizes all three arrays to count and records count in Count. The strings start as
            /// null and the dates as default, so every shown caller fills each row before the table
            /// is compared.
            /// </summary>
            public FastestTimeData(int count)
            {
                PlayerName = new string[count];
                FinishTime = new string[count];
                DateRaced = new DateTime[count];
                Count = count;
            }
        }

        /// <summary>
        /// Wraps the single unlocked-level count so that it can be written and read as its own XML
        /// file.
        /// </summary>
        [Serializable]
        public struct LevelsUnlockedData
        {
            public LevelsUnlockedData(int iLevelsUnlocked)
            {
                LevelsUnlocked = iLevelsUnlocked;
            }
            public int LevelsUnlocked;

        }

        /// <summary>
        /// Clears the retry flag, then either loads at once from a connected device or sets the
        /// flag and opens the selector. The flag stays true when the Guide is already visible or
        /// the selector call throws, because in those cases no load was started.
        /// </summary>
        public static void LoadFastestTimes()
        {
            RunnerGame.tryLoadFastestTimes = false;
            if ((RunnerGame.StorageDevice != null) && RunnerGame.StorageDevice.IsConnected)
            {
                LoadFastestTimesCallback(null);
            }
            else
            {
                RunnerGame.tryLoadFastestTimes = true;
                if (!Guide.IsVisible)
                {
                    try
                    {
                        Guide.BeginShowStorageDeviceSelector(LoadFastestTimesCallback, null);
                    }
                    catch (Exception)
                    { }
                }
            }
        }

        /// <summary>
        /// Runs either directly with a null result or as the selector's completion, and only a
        /// completed result replaces RunnerGame.StorageDevice.
        /// </summary>
        static void LoadFastestTimesCallback(IAsyncResult result)
        {
            RunnerGame.tryLoadFastestTimes = false;
            if ((result != null) && result.IsCompleted)
                RunnerGame.StorageDevice = Guide.EndShowStorageDeviceSelector(result);

            if ((RunnerGame.StorageDevice != null) && RunnerGame.StorageDevice.IsConnected)
            {
                try
                {
                    using (StorageContainer container = RunnerGame.StorageDevice.OpenContainer("1337Runner"))
                    {
                        // Clearing first means a repeated load replaces the tables instead of
                        // appending duplicates, which keeps list index i matched with
                        // BestTimesFileNames[i].
                        RunnerGame.fastestTimeData.Clear();
                        for (int i = 0; i < RunnerGame.BestTimesFileNames.Length; i++)
                        {
                            string fileName = Path.Combine(container.Path, RunnerGame.BestTimesFileNames[i]);
                            if (File.Exists(fileName))
                            {
                                using (FileStream stream = File.Open(fileName, FileMode.Open))
                                {
                                    XmlSerializer serializer = new XmlSerializer(typeof(FastestTimeData));
                                    FastestTimeData loadedTimes = (FastestTimeData)serializer.Deserialize(stream);
                                    RunnerGame.fastestTimeData.Add(loadedTimes);
                                }
                            }
                            else
                            {
                                // A missing file gets a fresh 25-row table in memory so that the
                                // list stays aligned. That table is written only when a later save
                                // names this file.
                                FastestTimeData fastestTimes = new FastestTimeData(25);
                                for (int k = 0; k < 25; k++)
                                {
                                    fastestTimes.PlayerName[k] = "Pat";
                                    // Every seeded row has the same time,
                                    // TimeSpan.FromMinutes(31337) in milliseconds. A first finish
                                    // faster than that value is therefore strictly less than row 0
                                    // and goes in at the top.
                                    fastestTimes.FinishTime[k] = TimeSpan.FromMinutes(31337).TotalMilliseconds.ToString();
                                    fastestTimes.DateRaced[k] = DateTime.Now;
                                }
                                RunnerGame.fastestTimeData.Add(fastestTimes);
                            }
                        }
                        string levelsFileName = Path.Combine(container.Path, "CampaignLevelsUnlocked");
                        // When this file is absent, RunnerGame.levelsUnlockedData keeps its
                        // previous value and Unlockables.LoadUnlockables is not called.
                        if (File.Exists(levelsFileName))
                        {
                            using (FileStream stream = File.Open(levelsFileName, FileMode.Open))
                            {
                                XmlSerializer serializer = new XmlSerializer(typeof(LevelsUnlockedData));
                                LevelsUnlockedData data = (LevelsUnlockedData)serializer.Deserialize(stream);
                                RunnerGame.levelsUnlockedData = data;
                                Unlockables.LoadUnlockables();
                            }
                        }
                        // Reached only when every file opened and deserialized without throwing.
                        RunnerGame.fastestTimesLoaded = true;
                    }
                }
                catch (Exception)
                {
                    // Any exception, such as an unreadable XML file, resets the unlock count to 0,
                    // requests another load attempt and marks the tables as not loaded. Tables
                    // already added to fastestTimeData before the failure stay in the list.
                    RunnerGame.levelsUnlockedData = new LevelsUnlockedData(0);
                    RunnerGame.tryLoadFastestTimes = true;
                    RunnerGame.fastestTimesLoaded = false;
                }
            }
        }

        /// <summary>
        /// Reached from SaveFastestTime and DeleteFastestTimes after currentFileName is set. An
        /// exception from the selector call is swallowed, and nothing is saved in that case.
        /// </summary>
        static void SaveFastestTimes()
        {
            if ((RunnerGame.StorageDevice != null) && RunnerGame.StorageDevice.IsConnected)
                SaveFastestTimesCallback(null);
            else
            {
                try
                {
                    Guide.BeginShowStorageDeviceSelector(SaveFastestTimesCallback, null);
                }
                catch (Exception)
                { }
            }
        }

        /// <summary>
        /// Saves whatever RunnerGame.levelsUnlockedData holds when the callback runs, so that field
        /// must already hold the new count before this is called.
        /// </summary>
        public static void SaveCampaignLevels()
        {
            if ((RunnerGame.StorageDevice != null) && RunnerGame.StorageDevice.IsConnected)
                SaveCampaignLevelsCallback(null);
            else
            {
                try
                {
                    Guide.BeginShowStorageDeviceSelector(SaveCampaignLevelsCallback, null);
                }
                catch (Exception)
                { }
            }
        }

        static void SaveFastestTimesCallback(IAsyncResult result)
        {
            if ((result != null) && result.IsCompleted)
                RunnerGame.StorageDevice = Guide.EndShowStorageDeviceSelector(result);

            if ((RunnerGame.StorageDevice != null) && RunnerGame.StorageDevice.IsConnected)
            {
                try
                {
                    using (StorageContainer container = RunnerGame.StorageDevice.OpenContainer("1337Runner"))
                    {
                        // Finds the in-memory table whose position matches currentFileName in
                        // BestTimesFileNames and writes only that one file. File.Create truncates
                        // any existing copy. Write errors are swallowed, so the table in memory
                        // can then differ from the file on disk.
                        for (int i = 0; i < RunnerGame.fastestTimeData.Count; i++)
                        {
                            if (RunnerGame.BestTimesFileNames[i] == currentFileName)
                            {
                                string fileName = Path.Combine(container.Path, currentFileName);
                                using (FileStream stream = File.Create(fileName))
                                {
                                    XmlSerializer serializer = new XmlSerializer(typeof(FastestTimeData));
                                    serializer.Serialize(stream, RunnerGame.fastestTimeData[i]);
                                }
                                break;
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Overwrites the single unlock-count file in the container and ignores any exception.
        /// </summary>
        static void SaveCampaignLevelsCallback(IAsyncResult result)
        {
            if ((result != null) && result.IsCompleted)
                RunnerGame.StorageDevice = Guide.EndShowStorageDeviceSelector(result);

            if ((RunnerGame.StorageDevice != null) && RunnerGame.StorageDevice.IsConnected)
            {
                try
                {
                    using (StorageContainer container = RunnerGame.StorageDevice.OpenContainer("1337Runner"))
                    {
                        string fileName = Path.Combine(container.Path, "CampaignLevelsUnlocked");
                        using (FileStream stream = File.Create(fileName))
                        {
                            XmlSerializer serializer = new XmlSerializer(typeof(LevelsUnlockedData));
                            serializer.Serialize(stream, RunnerGame.levelsUnlockedData);
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// The new time goes in above the first row that is strictly slower, so a tie stays below
        /// the older entry. Example: beating row 3 moves rows 3..23 down to 4..24, drops old row
        /// 24, and puts the new time at 3. If no row is slower, or the table is not loaded, nothing
        /// changes or is saved.
        /// </summary>
        public static void SaveFastestTime(string fileName, TimeSpan finishTime, string playerName)
        {
            // Stored before the early return as well, so the save callback knows which file to
            // write.
            currentFileName = fileName;
            int fastestTimesIndex = -1;
            // Finds the table by position, where index i of fastestTimeData belongs to
            // BestTimesFileNames[i].
            for (int i = 0; i < RunnerGame.fastestTimeData.Count; i++)
            {
                if (RunnerGame.BestTimesFileNames[i] == fileName)
                {
                    fastestTimesIndex = i;
                    break;
                }
            }
            // A table that is not loaded takes no time, rather than another table's rows.
            if (fastestTimesIndex == -1)
                return;

            int index = -1;
            for (int i = 0; i < 25; i++)
            {
                // Stored times are millisecond strings. For example, a 95.5 s finish is 95500 and
                // goes in above the first row holding a larger number.
                if (finishTime.TotalMilliseconds < double.Parse(RunnerGame.fastestTimeData[fastestTimesIndex].FinishTime[i]))
                {
                    index = i;
                    break;
                }
            }
            if (index > -1)
            {
                // Walks from the last row downward so each row is copied before it is overwritten.
                // Walking upward would copy row index into every later row.
                for (int i = RunnerGame.fastestTimeData[fastestTimesIndex].Count - 1; i > index; i--)
                {
                    RunnerGame.fastestTimeData[fastestTimesIndex].PlayerName[i] = RunnerGame.fastestTimeData[fastestTimesIndex].PlayerName[i - 1];
                    RunnerGame.fastestTimeData[fastestTimesIndex].FinishTime[i] = RunnerGame.fastestTimeData[fastestTimesIndex].FinishTime[i - 1];
                    RunnerGame.fastestTimeData[fastestTimesIndex].DateRaced[i] = RunnerGame.fastestTimeData[fastestTimesIndex].DateRaced[i - 1];
                }
                RunnerGame.fastestTimeData[fastestTimesIndex].PlayerName[index] = playerName;
                RunnerGame.fastestTimeData[fastestTimesIndex].FinishTime[index] = finishTime.TotalMilliseconds.ToString();
                RunnerGame.fastestTimeData[fastestTimesIndex].DateRaced[index] = DateTime.Now;
                // Runs only when a row was inserted, so a time that places nowhere causes no
                // storage access.
                SaveFastestTimes();
            }
        }

        /// <summary>
        /// Deletes only the file whose name equals currentFileName. The matching table in
        /// fastestTimeData is left unchanged in memory.
        /// </summary>
        static void ClearFastestTimesCallback(IAsyncResult result)
        {
            if ((result != null) && result.IsCompleted)
                RunnerGame.StorageDevice = Guide.EndShowStorageDeviceSelector(result);

            if ((RunnerGame.StorageDevice != null) && RunnerGame.StorageDevice.IsConnected)
            {
                try
                {
                    using (StorageContainer container = RunnerGame.StorageDevice.OpenContainer("1337Runner"))
                    {
                        string fileNameToDelete = currentFileName;
                        for (int i = 0; i < RunnerGame.BestTimesFileNames.Length; i++)
                        {
                            if (RunnerGame.BestTimesFileNames[i] == fileNameToDelete)
                            {
                                string fileName = Path.Combine(container.Path, RunnerGame.BestTimesFileNames[i]);
                                if (File.Exists(fileName))
                                {
                                    File.Delete(fileName);
                                }
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Takes no table name and relies on currentFileName as last set by SaveFastestTime or
        /// DeleteFastestTimes.
        /// </summary>
        public static void ClearFastestTimes()
        {
            if ((RunnerGame.StorageDevice != null) && RunnerGame.StorageDevice.IsConnected)
            {
                ClearFastestTimesCallback(null);
            }
            else
            {
                try
                {
                    Guide.BeginShowStorageDeviceSelector(ClearFastestTimesCallback, null);
                }
                catch (Exception)
                { }
            }
        }

        /// <summary>
        /// Replaces one table in memory with a freshly seeded one and saves it over its file,
        /// whereas ClearFastestTimes deletes the file. fastestTimesIndex must be valid for both
        /// BestTimesFileNames and fastestTimeData.
        /// </summary>
        public static void DeleteFastestTimes(int fastestTimesIndex)
        {
            currentFileName = RunnerGame.BestTimesFileNames[fastestTimesIndex];

            Leaderboards.FastestTimeData fastestTimes = new FastestTimeData(25);
            for (int i = 0; i < 25; i++)
            {
                fastestTimes.PlayerName[i] = "Pat";
                fastestTimes.FinishTime[i] = TimeSpan.FromMinutes(31337).TotalMilliseconds.ToString();
                fastestTimes.DateRaced[i] = DateTime.Now;
            }
            RunnerGame.fastestTimeData[fastestTimesIndex] = fastestTimes;
            Leaderboards.SaveFastestTimes();
        }

        /// <summary>
        /// Appends one seeded table per file name without clearing first. It must therefore run on
        /// an empty list for the indexes to line up with BestTimesFileNames.
        /// </summary>
        public static void SeedFastestTimes()
        {
            for (int j = 0; j < RunnerGame.BestTimesFileNames.Length; j++)
            {
                Leaderboards.FastestTimeData fastestTimes = new FastestTimeData(25);
                for (int i = 0; i < 25; i++)
                {
                    fastestTimes.PlayerName[i] = "Pat";
                    fastestTimes.FinishTime[i] = TimeSpan.FromMinutes(31337).TotalMilliseconds.ToString();
                    fastestTimes.DateRaced[i] = DateTime.Now;
                }
                RunnerGame.fastestTimeData.Add(fastestTimes);
            }
        }
    }
}
