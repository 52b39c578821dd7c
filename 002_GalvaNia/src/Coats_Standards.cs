namespace GalvaNia
{
    /// <summary>
    /// Ways the instanced model can be drawn.
    /// </summary>
    public enum InstancingTechnique { VFetchInstancing, NoInstancing, NoInstancingOrStateBatching };

    /// <summary>
    /// Object kinds; the values are explicit, so existing numbers must stay fixed, and 2 is unused.
    /// </summary>
    public enum TypeEnum
    {
        NOTHING = 0,
        FLOOR = 1,
        SPLITTER = 3,
        BOULDER = 4,
        TOGGLE = 5,
        SPRING = 6,
        DISSAPEARING = 7,
        FALLING = 8,
        LAVA = 9,
        GOAL = 10,
        CANNON = 11,
        AIRLIFT = 12,
        LAVABALL = 13,
        LAVAMAKER = 14,
        BASKET = 15,
        WINDMILL = 16,
        COIN = 17,
        GATE = 18,
        HOLDSWITCH = 19,
        ICYCLE = 20,
        MOVING = 21,
        LAVABOULDER = 22,
        ICEBLOCK = 23,
        FILLER = 24
    }
}
