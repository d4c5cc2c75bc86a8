namespace AdventureCore
{
    // Cast to and from the cursor's animator int "Troll"
    public enum HeroRace
    {
        Human,
        Troll
    }
}
