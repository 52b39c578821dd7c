// Stands in for Microsoft.Xna.Framework.GamerServices (XNA 3.1): Xbox Live's guide, sign-in and
// marketplace, billing and sign-in services that are not rebuilt. The game stays in trial mode,
// the marketplace unlocks nothing, no gamer is signed in, and the guide's dialogs complete at once.
using System;
using System.Threading;
using Microsoft.Xna.Framework.Storage;

namespace Microsoft.Xna.Framework.GamerServices
{
    public static class Guide
    {
        /// <summary>
        /// Trial (unpaid) unless a test sets it to false; nothing in the program does.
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

        public static void ShowMarketplace(PlayerIndex player)
        {
        }

        public static IAsyncResult BeginShowStorageDeviceSelector(PlayerIndex player, AsyncCallback callback, object state)
        {
            return Complete(new StorageDevice(), callback, state);
        }

        public static StorageDevice EndShowStorageDeviceSelector(IAsyncResult result)
        {
            return (StorageDevice)((CompletedResult)result).Value;
        }

        public static IAsyncResult BeginShowKeyboardInput(PlayerIndex player, string title, string description, string defaultText, AsyncCallback callback, object state)
        {
            return Complete(defaultText, callback, state);
        }

        public static string EndShowKeyboardInput(IAsyncResult result)
        {
            return (string)((CompletedResult)result).Value;
        }

        static IAsyncResult Complete(object value, AsyncCallback callback, object state)
        {
            CompletedResult result = new CompletedResult(value, state);
            if (callback != null)
                callback(result);
            return result;
        }

        class CompletedResult : IAsyncResult
        {
            public readonly object Value;
            readonly object state;

            public CompletedResult(object value, object state)
            {
                Value = value;
                this.state = state;
            }

            public object AsyncState { get { return state; } }
            public WaitHandle AsyncWaitHandle { get { return new ManualResetEvent(true); } }
            public bool CompletedSynchronously { get { return true; } }
            public bool IsCompleted { get { return true; } }
        }
    }

    public abstract class Gamer
    {
        public static SignedInGamerCollection SignedInGamers { get; } = new SignedInGamerCollection();
    }

    /// <summary>
    /// Never made: no Live profile is signed in.
    /// </summary>
    public sealed class SignedInGamer : Gamer
    {
        SignedInGamer()
        {
        }

        public bool IsSignedInToLive { get; }
        public GamerPrivileges Privileges { get; }
    }

    public sealed class GamerPrivileges
    {
        public bool AllowPurchaseContent { get; }
    }

    /// <summary>
    /// Holds no gamer.
    /// </summary>
    public sealed class SignedInGamerCollection
    {
        internal SignedInGamerCollection()
        {
        }

        public SignedInGamer this[PlayerIndex index]
        {
            get { return null; }
        }
    }

    /// <summary>
    /// Does nothing: there are no gamer services to pump.
    /// </summary>
    public class GamerServicesComponent : GameComponent
    {
        public GamerServicesComponent(Game game)
            : base(game)
        {
        }
    }
}
