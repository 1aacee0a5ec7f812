using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using System.Collections;

namespace Spacewar
{
    /// <summary>
    /// Runner data plus a default ordering for sorting; a finishTime of TimeSpan.Zero means "not
    /// finished" to both comparers in this class.
    /// </summary>
    public class RunnerInfo : IComparer
    {
        #region Public Fields

        public List<PlayerIndex> playerIndex;

        public int colorIndex;

        public int textureIndex;

        public string name = "unkown";

        /// <summary>
        /// Zero is the "not finished" marker, so a runner whose recorded time is exactly zero sorts
        /// as unfinished.
        /// </summary>
        public TimeSpan finishTime = TimeSpan.Zero;
        #endregion

        #region Constructors

        public RunnerInfo(int iColorIndex, int iTextureIndex)
        {
            colorIndex = iColorIndex;

            textureIndex = iTextureIndex;
        }

        #endregion

        /// <summary>
        /// The base version just returns the stored name. HumanRunnerInfo overrides it to refresh
        /// the name from the signed-in gamer.
        /// </summary>
        public virtual string UpdateName()
        {
            return name;
        }

        /// <summary>
        /// Implements Comparer so the list of runners can be sorted by
        /// finish time, unfinished runners first and slowest first.
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        /// <returns></returns>
        int IComparer.Compare(object a, object b)
        {
            // The casts throw InvalidCastException if the sorted collection holds anything other
            // than RunnerInfo.
            RunnerInfo r1 = (RunnerInfo)a;
            RunnerInfo r2 = (RunnerInfo)b;
            //if the finish times are both zero return 0
            if (r1.finishTime == TimeSpan.Zero && r2.finishTime == TimeSpan.Zero)
            {
                return 0;
            }
            //if r1 is zero put it before r2
            if (r1.finishTime == TimeSpan.Zero && r2.finishTime != TimeSpan.Zero)
            {
                return -1;
            }

            //if r2 is zero put it before r1
            if (r2.finishTime == TimeSpan.Zero && r1.finishTime != TimeSpan.Zero)
            {
                return 1;
            }
            //otherwise sort by descending finish time
            else
            {
                if (r1.finishTime > r2.finishTime)
                {
                    return -1;
                }
                else if (r1.finishTime < r2.finishTime)
                {
                    return 1;
                }

                return 0;
            }
        }

        /// <summary>
        /// The IComparer interface requires a separate implementation for
        /// achieving different sort orders.
        /// </summary>
        /// <returns></returns>
        public static IComparer SortPlaces()
        {
            // Returns a new comparer on every call. It orders fastest first with unfinished
            // runners last, the reverse of the default order for finished runners.
            return new sortPlaceHelper();
        }

        /// <summary>
        /// Sorts by finishing place
        /// </summary>
        class sortPlaceHelper : IComparer
        {
            /// <summary>
            /// Implements Comparer so the list of runners can be sorted by
            /// finish time, fastest first and unfinished runners last.
            /// </summary>
            /// <param name="a"></param>
            /// <param name="b"></param>
            /// <returns></returns>
            int IComparer.Compare(object a, object b)
            {
                RunnerInfo r1 = (RunnerInfo)a;
                RunnerInfo r2 = (RunnerInfo)b;
                if (r1.finishTime == TimeSpan.Zero && r2.finishTime == TimeSpan.Zero)
                {
                    return 0;
                }
                if (r1.finishTime == TimeSpan.Zero && r2.finishTime != TimeSpan.Zero)
                {
                    return 1;
                }

                if (r2.finishTime == TimeSpan.Zero && r1.finishTime != TimeSpan.Zero)
                {
                    return -1;
                }
                else
                {
                    if (r1.finishTime > r2.finishTime)
                    {
                        return 1;
                    }
                    else if (r1.finishTime < r2.finishTime)
                    {
                        return -1;
                    }

                    return 0;
                }
            }
        }
    }

    class HumanRunnerInfo : RunnerInfo
    {
        #region Public Fields

        public PlayerIndex humanPlayerIndex;

        public bool isPlaying;
        #endregion

        #region constructors

        public HumanRunnerInfo(int iColorIndex, int iTextureIndex, PlayerIndex iPlayerIndex, bool iIsPlaying)
            : base(iColorIndex, iTextureIndex)
        {
            humanPlayerIndex = iPlayerIndex;

            isPlaying = iIsPlaying;

            // Called here so a human runner never keeps the base default name.
            UpdateName();
        }
        #endregion

        public override string UpdateName()
        {
            // PlayerIndex is zero-based, so PlayerIndex.One gives "Player 1". This is the fallback
            // when no gamer is signed in on that controller.
            name = "Player " + ((int)humanPlayerIndex + 1);

            // The first signed-in gamer on this controller wins, and its gamertag replaces the
            // fallback name.
            foreach (SignedInGamer gamer in SignedInGamer.SignedInGamers)
            {
                if (gamer.PlayerIndex == humanPlayerIndex)
                {
                    name = gamer.Gamertag;

                    return name;
                }
            }

            return name;
        }
    }
}
