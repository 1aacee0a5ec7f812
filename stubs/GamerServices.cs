// Stand-in for XNA's Microsoft.Xna.Framework.GamerServices (sign-in, Guide and store), which
// MonoGame does not have and which is not rebuilt here. Nobody is ever signed in, so games fall
// back to "Player N"; the store answers unpaid (trial) and no purchase or sign-in happens through
// the Guide; the storage device selector completes at once with the folder-backed StorageDevice.
using System;
using System.Collections.Generic;
using System.Threading;
using Microsoft.Xna.Framework.Storage;

namespace Microsoft.Xna.Framework.GamerServices
{
    public class GamerServicesComponent : GameComponent
    {
        public GamerServicesComponent(Game game)
            : base(game)
        {
        }
    }

    public abstract class Gamer
    {
        /// <summary>
        /// Empty: this stand-in signs nobody in.
        /// </summary>
        public static IEnumerable<SignedInGamer> SignedInGamers
        {
            get { return new SignedInGamer[0]; }
        }

        public string Gamertag { get; protected set; }
    }

    public class SignedInGamer : Gamer
    {
        private SignedInGamer()
        {
        }

        public PlayerIndex PlayerIndex { get; private set; }

        public bool IsSignedInToLive { get; private set; }
    }

    public class GamerPrivilegeException : Exception
    {
    }

    public static class Guide
    {
        /// <summary>
        /// The store stand-in answers unpaid, so the game runs as the trial. Only a test's own call
        /// switches it.
        /// </summary>
        public static bool SimulateTrialMode { get; set; } = true;

        public static bool IsTrialMode
        {
            get { return SimulateTrialMode; }
        }

        public static bool IsVisible
        {
            get { return false; }
        }

        /// <summary>
        /// No store is reachable: nothing is bought.
        /// </summary>
        public static void ShowMarketplace(PlayerIndex player)
        {
        }

        /// <summary>
        /// No sign-in service is reachable: nobody signs in.
        /// </summary>
        public static void ShowSignIn(int paneCount, bool onlineOnly)
        {
        }

        public static IAsyncResult BeginShowStorageDeviceSelector(AsyncCallback callback, object state)
        {
            return CompletedResult.Complete(new StorageDevice(), callback, state);
        }

        public static StorageDevice EndShowStorageDeviceSelector(IAsyncResult result)
        {
            return (StorageDevice)((CompletedResult)result).Value;
        }
    }

    /// <summary>
    /// The result of an operation that finished when it was begun; the callback has been called.
    /// </summary>
    internal class CompletedResult : IAsyncResult
    {
        public object Value;

        public static CompletedResult Complete(object value, AsyncCallback callback, object state)
        {
            CompletedResult result = new CompletedResult { Value = value, AsyncState = state };
            if (callback != null)
            {
                callback(result);
            }
            return result;
        }

        public object AsyncState { get; private set; }

        public WaitHandle AsyncWaitHandle
        {
            get { return new ManualResetEvent(true); }
        }

        public bool CompletedSynchronously
        {
            get { return true; }
        }

        public bool IsCompleted
        {
            get { return true; }
        }
    }
}
