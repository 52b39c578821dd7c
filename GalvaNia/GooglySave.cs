using System;

namespace GalvaNia
{
    [Serializable]
    public class GooglySave
    {
        bool[] _isUnlocked;//indicates the unlocked status of each level
        LevelRank[] _ranking;//indicates the ranking of each level

        #region Constructors

        /// <summary>
        /// Leaves both arrays null, so Initialise must run before UnlockLevel or ChangeRank.
        /// </summary>
        public GooglySave()
        {
        }

        #endregion Constructors

        //for new user setups only
        public void Initialise()
        {
            //setup defaults

            //first level is always unlocked
            _isUnlocked = new bool[40];
            // Every level starts locked and unranked, and only index 0 is unlocked afterwards.
            for (int i = 0; i < 40; i++)
            { _isUnlocked[i] = false; }

            _ranking = new LevelRank[40];
            for (int i = 0; i < 40; i++)
            { _ranking[i] = LevelRank.NONE; }

            //set up the first level
            _isUnlocked[0] = true;//first is unlcoked!
        }

        //unlocks a single level
        public void UnlockLevel(byte lev)
        {
            // Levels are indexed 0 to 39, and an index of 40 or more throws
            // IndexOutOfRangeException.
            this._isUnlocked[lev] = true;
        }
        public void ChangeRank(byte lev, byte rnk)
        {
            // The byte is cast without a check, so a value LevelRank does not define is stored as
            // it is.
            this._ranking[lev] = (LevelRank)rnk;
        }
        public LevelRank[] Ranking
        {
            get { return this._ranking; }
            set { _ranking = value; }
        }
        public bool[] IsUnlocked
        {
            get { return this._isUnlocked; }
            set { _isUnlocked = value; }
        }
    }
}
